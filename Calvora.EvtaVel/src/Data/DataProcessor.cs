/*
 * Base for string transformers that are found by reflection and created by class name.
 * GetAllDataProcessorTypes scans once under a lock and caches the concrete DataProcessor
 * subclasses. GetDataProcessor picks one by simple name and instantiates it with or without a
 * string argument. DataProcessorComparer treats two processors as equal when their runtime types
 * match, whatever parameters built them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Calvora.EvtaVel.Data
{
    public abstract class DataProcessor
    {
        static List<Type> _DataProcessorTypes = new List<Type>();

        /// <summary>
        /// Set only after the list is complete, so the unlocked check can safely return the cached
        /// list. The second check inside the lock stops two first callers from both scanning.
        /// </summary>
        static bool _ListChecked = false;

        static readonly object _DataProcessorTypesLock = new object();

        public abstract string ProcessString(string data);

        /// <summary>
        /// Scans loaded assemblies whose full name contains "Calvora" only once. Assemblies loaded
        /// after the first scan are never seen.
        /// </summary>
        public static IEnumerable<Type> GetAllDataProcessorTypes()
        {
            if (_ListChecked)
            {
                return _DataProcessorTypes;
            }

            lock (_DataProcessorTypesLock)
            {
                if (!_ListChecked)
                {
                    _DataProcessorTypes = new List<Type>();
                    foreach (TypeInfo type in from a in AppDomain.CurrentDomain.GetAssemblies()
                                              where a.FullName.IndexOf("Calvora") != -1
                                              from t in a.DefinedTypes
                                              where !t.IsAbstract
                                              select t)
                    {
                        // Keeps every non-abstract type assignable to DataProcessor, including
                        // indirect subclasses.
                        if (typeof(DataProcessor).IsAssignableFrom(type))
                        {
                            _DataProcessorTypes.Add(type);
                        }
                    }

                    _DataProcessorTypes = _DataProcessorTypes.Where(t => t != null).ToList();
                    _ListChecked = true;
                }
            }

            return _DataProcessorTypes;
        }

        public static DataProcessor GetDataProcessor(string name, string parameters)
        {
            Type type = null;
            try
            {
                // Matches on Type.Name without the namespace, so if two processors share a class
                // name, the first one found in the scan is used.
                type = GetAllDataProcessorTypes().FirstOrDefault(t => t.Name == name);
            }
            catch (Exception e)
            {
                // The exception is rethrown with the cached type names, the requested name and the
                // parameters, to help trace a failing scan.
                var from = "";
                if(_DataProcessorTypes != null)
                {
                    from = String.Join(", ", _DataProcessorTypes.Select(s => s != null ? s.FullName : "null"));
                }
                throw new Exception("List of uri dataProcessorType: " + from + " + dataProcessor name: " + name + " + parameters: " + parameters + " ", e);
            }

            if (type != null)
            {
                // Non-empty parameters need a public constructor taking one string, while null or
                // empty ones use the parameterless constructor. Activator throws
                // MissingMethodException when the needed constructor is absent.
                if (!string.IsNullOrEmpty(parameters))
                {
                    return Activator.CreateInstance(type, parameters) as DataProcessor;
                }

                return Activator.CreateInstance(type) as DataProcessor;
            }

            // An unknown name yields null rather than an exception.
            return null;
        }
    }

    public class DataProcessorComparer : IEqualityComparer<DataProcessor>
    {
        public bool Equals(DataProcessor x, DataProcessor y)
        {
            if (ReferenceEquals(x, y)) return true;

            if (x == null || y == null)
                return false;

            // Only the runtime type is compared, so two instances built with different parameters
            // count as equal and collapse to one in a set.
            return x.GetType() == y.GetType();
        }

        public int GetHashCode(DataProcessor obj)
        {
            // Null hashes to 0, matching the null handling in Equals.
            if (obj == null)
                return 0;

            return obj.GetType().GetHashCode();
        }        
    }
}
