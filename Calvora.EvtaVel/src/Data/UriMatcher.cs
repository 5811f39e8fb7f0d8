/*
 * Base for URI tests, plus a registry that finds every concrete UriMatcher subtype in loaded
 * Calvora assemblies and builds one by its simple type name. GetUriMatcher calls
 * GetAllUriMatcherTypes, which fills a shared static list once under a lock, then creates the
 * instance by reflection with or without a string argument.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Calvora.EvtaVel.Data
{
    public abstract class UriMatcher
    {
        #region Members
        /// <summary>
        /// Shared by all callers; the scan assigns a new list and then a filtered copy rather than
        /// clearing this one.
        /// </summary>
        private static List<Type> _UriMatcherTypes = new List<Type>();
        /// <summary>
        /// Set only after the list is fully built, so the unlocked check skips the scan on later
        /// calls.
        /// </summary>
        private static bool _ListChecked = false;
        private static readonly object _UriMatcherTypesLock = new object();
        #endregion

        #region Properties

        #endregion


        #region Methods
        public abstract bool ValidateUri(Uri uri);

        /// <summary>
        /// Double-checked lock, so the assembly scan runs once per process. Only non-abstract types
        /// from assemblies whose full name contains "Calvora" are included. Assemblies loaded
        /// after the first call are never scanned.
        /// </summary>
        public static IEnumerable<Type> GetAllUriMatcherTypes()
        {
            if (!_ListChecked)
            {
                lock (_UriMatcherTypesLock)
                {
                    if (!_ListChecked)
                    {
                        _UriMatcherTypes = new List<Type>();
                        foreach (TypeInfo t in AppDomain.CurrentDomain.GetAssemblies()
                            .Where(a => a.FullName.IndexOf("Calvora") != -1).SelectMany(a => a.DefinedTypes).Where(t => !t.IsAbstract))
                        {
                            // IsAssignableFrom also accepts UriMatcher itself, but abstract types
                            // were already filtered out.
                            if (typeof(UriMatcher).IsAssignableFrom(t))
                            {
                                _UriMatcherTypes.Add(t);
                            }
                        }
                        _UriMatcherTypes = _UriMatcherTypes.Where(t => t != null).ToList();
                        _ListChecked = true;
                    }
                }
            }
            return _UriMatcherTypes;
        }

        /// <summary>
        /// Matches on simple Name, not namespace, so the first scanned type with that name wins;
        /// returns null when none matches.
        /// </summary>
        public static UriMatcher GetUriMatcher(string name, string parameters)
        {
            Type t = null;
            try
            {
                t = GetAllUriMatcherTypes().FirstOrDefault(t => t.Name == name);
            }
            catch (Exception ex)
            {
                // Wraps any scan failure with the type names found so far and the requested name
                // and parameters.
                var typeList = "";
                if (_UriMatcherTypes != null)
                {
                    typeList = string.Join(", ", _UriMatcherTypes.Select(s => s != null ? s.FullName : "null"));
                }
                throw new Exception($"List of uri matcherType: {typeList} + uriMatcher name: {name} + parameters: {parameters} ", ex);
            }


            if (t != null)
            {
                // This constructor -if defined in the child class- can throw a MissingMethodException if called from here.
                if (String.IsNullOrEmpty(parameters))
                    return Activator.CreateInstance(t) as UriMatcher;
                else
                    return Activator.CreateInstance(t, parameters) as UriMatcher;
            }
            return null;
        }

        /// <summary>
        /// Any two instances of the same runtime type are equal; subclasses such as RegexUriMatcher
        /// narrow this.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj.GetType() == GetType())
            {
                return true;
            }
            else
                return base.Equals(obj);
        }
        #endregion
    }
}
