/*
 * Resolves a repository instance for an entity type. It scans the assemblies registered through
 * AddAssembly for a type implementing IRepository<> over that entity type, caches that mapping,
 * and asks the service provider for an instance. If nothing matches, the lookup retries with the
 * entity's base type. The assembly list and cache are static, so every instance shares them.
 * Before AddAssembly has been called, every lookup returns null.
 */
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.EvtaVel.BusinessLayer.Util;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Calvora.EvtaVel.BusinessLayer
{
    public class RepositoryProvider : IRepositoryProvider
    {
        private static List<Assembly> assemblies = new List<Assembly>();
        /// <summary>
        /// Maps an entity type to its repository implementation type. Only non-null results are
        /// stored, so a type with no repository is rescanned on every call.
        /// </summary>
        private static ConcurrentDictionary<Type, Type> typesCache = new ConcurrentDictionary<Type, Type>();
        private IServiceProvider _serviceProvider;

        public RepositoryProvider(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }

        /// <summary>
        /// Asks the container for the implementation type first, then for the first entry
        /// GetInterfaces returns. The result is cast, so a registered service that does not
        /// implement IRepository&lt;IBaseEntity&gt; throws InvalidCastException instead of
        /// returning null.
        /// </summary>
        private IRepository<IBaseEntity> _GetRepositoryInstance(Type type)
        {
            var repository = _serviceProvider.GetService(type);

            if ((repository == null) && (type.GetInterfaces().Length > 0))
            {
                repository = _serviceProvider.GetService(type.GetInterfaces()[0]);
            }

            if (repository != null)
            {
                return (IRepository<IBaseEntity>)repository;
            }

            return null;
        }

        /// <summary>
        /// Walks up the inheritance chain. If Derived : Base has no repository of its own, the Base
        /// repository is returned. The walk ends with null once BaseType is null past object.
        /// </summary>
        public IRepository<IBaseEntity> GetRepository(Type type)
        {
            IRepository<IBaseEntity> repository = this._GetRepository(type);

            if ((repository == null) && (type.BaseType != null))
            {
                repository = this.GetRepository(type.BaseType);
            }

            return repository;
        }

        /// <summary>
        /// Gets the repository.
        /// </summary>
        /// <param name="fullTypeName">Full name of the type.</param>
        /// <returns>IRepository&lt;IBaseEntity&gt;.</returns>
        public IRepository<IBaseEntity> GetRepository(string fullTypeName)
        {
            // Only loaded assemblies whose full name starts with "evvavio", ignoring case, are
            // searched. The first type with that exact full name wins.
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies().Where(a => a.FullName.ToLower().StartsWith("evvavio")))
            {
                // Comparison is exact and case-sensitive on the full name, including namespace.
                var type = assembly.GetTypes().Where(t => t.FullName == fullTypeName).FirstOrDefault();

                if (type != null)
                {
                    return this.GetRepository(type);
                }
            }

            return null;
        }

        private IRepository<IBaseEntity> _GetRepository(Type type)
        {
            Type resultType;

            if (!typesCache.TryGetValue(type, out resultType))
            {
                resultType = Calvora.Common.ReflectionUtils.GetTypeWithGeneric(assemblies.SelectMany(a => a.GetTypes()), typeof(IRepository<>), type);

                if (resultType != null)
                {
                    // AddOrUpdate tolerates concurrent callers that computed the same mapping for
                    // the same key.
                    typesCache.AddOrUpdate(type, key => resultType, (key, oldValue) => resultType);
                }
            }

            if (resultType == null)
            {
                return null;
            }

            return _GetRepositoryInstance(resultType);
        }

        /// <summary>
        /// Scans every type of every registered assembly on each call, with no cache, and returns
        /// the first match. The first generic argument may equal the entity type or be one of its
        /// base classes; the second must equal relatedType exactly.
        /// </summary>
        public IRepositoryRelated<IBaseEntity, IEnumerable<IBaseEntity>, IBaseEntity> GetRepositoryRelated(Type type, Type relatedType)
        {
            foreach (Assembly assembly in assemblies)
            {
                foreach (Type t in assembly.GetTypes())
                {
                    foreach (var itype in t.GetInterfaces().Where(i => i.IsGenericType))
                    {
                        if (itype.GetGenericTypeDefinition() == typeof(IRepositoryRelated<,,>) && itype.GenericTypeArguments.Length > 1)
                        {
                            if (itype.GenericTypeArguments[0] == type || type.IsSubclassOf(itype.GenericTypeArguments[0]))
                            {
                                if (itype.GenericTypeArguments[1] == relatedType)
                                {
                                    return (IRepositoryRelated<IBaseEntity, IEnumerable<IBaseEntity>, IBaseEntity>)_serviceProvider.GetService(itype);
                                }
                            }
                        }
                    }
                }
            }

            return null;
        }

        public static void AddAssembly(Assembly assembly)
        {
            if (!assemblies.Contains(assembly))
            {
                assemblies.Add(assembly);
                // The cache is cleared because a newly added assembly may supply repositories for
                // types already cached.
                typesCache.Clear();
            }
        }
    }
}
