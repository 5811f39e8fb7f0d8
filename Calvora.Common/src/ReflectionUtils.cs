/*
 * Finds types from the application's own assemblies by reflection and caches them. GetTypes fills
 * a list and a full-name dictionary on first use. GetTypeFromString and GetTypeWithGeneric call it
 * first, so callers need no setup step. GetTypeWithGeneric walks each candidate's base chain and
 * generic interfaces for a first generic argument that accepts a given type. It then keeps the
 * match whose argument is deepest in the inheritance chain. The other helpers measure inheritance
 * depth, list the base chain, or compare types by generic definition.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace Calvora.Common
{
    public static class ReflectionUtils
    {
        /// <summary>
        /// Null until the first GetTypes call fills it; after that the loop is skipped and the same
        /// list is returned on every call.
        /// </summary>
        private static List<Type> typesCache = null;
        /// <summary>
        /// Keyed by full name and rebuilt from typesCache on each refresh; ToDictionary throws
        /// ArgumentException if two kept types share a full name.
        /// </summary>
        private static Dictionary<string, Type> typesCacheDictionary = new Dictionary<string, Type>();
        public static List<Type> GetTypes()
        {
            var refreshCount = 0;
            // ToList never yields null, so a single pass fills the cache; the counter only bounds
            // the loop at ten passes.
            while (typesCache == null && refreshCount < 10)
            {
                Console.WriteLine("Refreshing types cache");
                // Only assemblies whose full name starts with "Calvora." are scanned. Only types
                // whose full name has that same prefix are kept.
                typesCache = AppDomain.CurrentDomain.GetAssemblies()
                    .Where(a => a != null && a.FullName.StartsWith("Calvora."))
                    .SelectMany(a =>
                    {
                        try
                        {
                            return a.GetTypes();
                        }
                        catch (ReflectionTypeLoadException e)
                        {
                            if (a.FullName.StartsWith("Calvora"))
                            {
                                throw;
                            }
                            return e.Types;
                        }
                    })
                    .Where(t => t != null && t?.FullName.StartsWith("Calvora.") == true)
                    .ToList();

                typesCacheDictionary = typesCache.ToDictionary(e => e.FullName);
                refreshCount++;
            }
            return typesCache;
        }

        public static Type GetTypeWithGeneric(Type baseType, Type genericType)
        {
            return GetTypeWithGeneric(GetTypes(), baseType, genericType);
        }

        /// <summary>
        /// Returns the non-abstract type whose matched first generic argument is most derived, or
        /// null when none of the given types match.
        /// </summary>
        public static Type GetTypeWithGeneric(IEnumerable<Type> types, Type baseType, Type genericType)
        {
            var subTypes = new List<TypeInfo>();
            foreach (var type in types)
            {
                // Binds to the single-Type overload that returns TypeInfo, since an exact
                // parameter match is preferred over the params form.
                var info = ReflectionUtils.IsSubclassOfRawGeneric(baseType, type, true, genericType);
                if (!type.IsAbstract && info != null)
                {
                    subTypes.Add(info);
                }
            }

            if (subTypes.Count == 0)
            {
                return null;
            }
            // Example: a match on Handler<Entity> has level 2 (Entity, object), and one on
            // Handler<Order> with Order deriving from Entity has level 3, so the second wins;
            // OrderByDescending is stable, so ties keep cache order.
            return subTypes.OrderByDescending(t => GetInheritanceLevel(t.GenericTypeArguments[0])).First().Type;

        }

        /// <summary>
        /// Returns null when no cached type matches; the cache is loaded first so the dictionary is
        /// populated before the lookup.
        /// </summary>
        public static Type GetTypeFromString(string className, bool caseSensitive = true)
        {
            // Refresh types cache if needed
            var allTypes = GetTypes();

            // Direct dictionary lookup
            if (caseSensitive && typesCacheDictionary != null && typesCacheDictionary.TryGetValue(className, out var type))
            {
                return type;
            }

            // Case-insensitive requests, and case-sensitive misses, fall through to a linear scan
            // over the cached list; with several case variants, the first in cache order is
            // returned.
            return GetTypes().FirstOrDefault(t => t.FullName.Equals(className, caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Counts the type itself and every base up to object: object gives 1, a class deriving
        /// directly from object gives 2, and null gives 0.
        /// </summary>
        public static int GetInheritanceLevel(Type type)
        {
            var baseType = type;
            var level = 0;
            while (baseType != null)
            {
                level++;
                baseType = baseType.BaseType;
            }
            return level;
        }

        /// <summary>
        /// Pairs the candidate that matched with the generic arguments of the base type or
        /// interface where the match was found.
        /// </summary>
        private class TypeInfo
        {
            public Type Type { get; set; }
            public Type[] GenericTypeArguments { get; set; }
        }

        /// <summary>
        /// The list starts with the given type and ends with object, or is empty for null.
        /// </summary>
        public static List<Type> GetInheritanceTree(Type type)
        {
            var baseType = type;
            List<Type> inheritanceTree = new();
            while (baseType != null)
            {
                inheritanceTree.Add(baseType);
                baseType = baseType.BaseType;
            }
            return inheritanceTree;
        }

        private static bool IsSubclassOfRawGeneric(Type generic, Type toCheck, bool isAssignableFrom, params Type[] genericTypes)
        {
            while (toCheck != null && toCheck != typeof(object))
            {
                var cur = toCheck.IsGenericType ? toCheck.GetGenericTypeDefinition() : toCheck;
                if (generic == cur)
                {
                    if (toCheck.GenericTypeArguments.Length == genericTypes.Length)
                    {
                        bool inheritsTypes = true;
                        bool isSameType = true;
                        for (int i = 0; i < genericTypes.Length; i++)
                        {
                            if (isAssignableFrom && toCheck.GenericTypeArguments[i].IsAssignableFrom(genericTypes[i]))
                            {
                                inheritsTypes = false;
                            }
                            if (!isAssignableFrom && toCheck.GenericTypeArguments[i] == genericTypes[i])
                            {
                                isSameType = false;
                            }
                        }

                        if (inheritsTypes || isSameType)
                        {
                            return true;
                        }
                    }
                }
                toCheck = toCheck.BaseType;
            }
            return false;
        }

        /// <summary>
        /// Returns a TypeInfo holding the type originally passed in, not the base where the match
        /// was found, or null when nothing matches.
        /// </summary>
        private static TypeInfo IsSubclassOfRawGeneric(Type generic, Type toCheck, bool isAssignableFrom, Type genericType)
        {

            var originalToCheck = toCheck;
            // The walk continues only while the current type is assignable from generic or
            // implements an interface built from it, so it can stop before object.
            while (toCheck != null && toCheck != typeof(object) && (toCheck.IsAssignableFrom(generic) || (toCheck.GetInterfaces().Where(i => i.IsGenericType).Any(i => i.GetGenericTypeDefinition() == generic))))
            {
                if (toCheck.GenericTypeArguments.Length > 0)
                {
                    // Only the first generic argument is compared; with isAssignableFrom it must
                    // accept genericType, otherwise it must equal it.
                    bool inheritsTypes = isAssignableFrom && toCheck.GenericTypeArguments[0].IsAssignableFrom(genericType);
                    bool isSameType = !isAssignableFrom && toCheck.GenericTypeArguments[0] == genericType;

                    if (inheritsTypes || isSameType)
                    {
                        return new TypeInfo
                        {
                            Type = originalToCheck,
                            GenericTypeArguments = toCheck.GenericTypeArguments
                        };
                    }
                }

                // Interfaces are checked at each level too, so a match through a generic interface
                // returns that interface's arguments.
                foreach (var interfaceType in toCheck.GetInterfaces().Where(i => i.GenericTypeArguments.Length > 0))
                {
                    bool inheritsTypes = isAssignableFrom && interfaceType.GenericTypeArguments[0].IsAssignableFrom(genericType);
                    bool isSameType = !isAssignableFrom && interfaceType.GenericTypeArguments[0] == genericType;

                    if (inheritsTypes || isSameType)
                    {
                        return new TypeInfo
                        {
                            Type = originalToCheck,
                            GenericTypeArguments = interfaceType.GenericTypeArguments
                        };
                    }

                }

                toCheck = toCheck.BaseType;
            }
            return null;
        }

        /// <summary>
        /// Beyond plain assignability, also accepts matches by generic definition. Example:
        /// baseType IEnumerable&lt;int&gt; and List&lt;string&gt; are not assignable. The base
        /// chain gives List&lt;&gt; and object. The interface IEnumerable&lt;string&gt; then
        /// matches IEnumerable&lt;&gt; on recursion, so the result is true.
        /// </summary>
        public static bool TypeIsAssignableFrom(Type baseType, Type validatedType)
        {

            if (baseType.IsAssignableFrom(validatedType))
            {
                return true;
            }

            // check that at least one of the parent types has exactly the same base type  
            var typeToValidate = validatedType;
            while (typeToValidate != null)
            {
                // Generic arguments are ignored here: each side is reduced to its open generic
                // definition before the comparison.
                var cur = baseType.IsGenericType ? baseType.GetGenericTypeDefinition() : baseType;
                var curValidated = typeToValidate.IsGenericType ? typeToValidate.GetGenericTypeDefinition() : typeToValidate;
                if (cur == curValidated)
                {
                    return true;
                }
                typeToValidate = typeToValidate.BaseType;
            }

            // also check that at least one implemented interface is of the same type
            foreach (var interfaceType in validatedType.GetInterfaces())
            {
                // Recurses with the interface itself, whose empty base chain means only its own
                // definition is compared.
                if (TypeIsAssignableFrom(baseType, interfaceType))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
