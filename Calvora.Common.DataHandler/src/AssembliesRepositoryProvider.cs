/*
 * Finds a repository for an entity type by scanning the types of the assemblies given to the
 * constructor, then leaves creation of the instance to the derived class's Resolve. Both
 * GetRepository overloads look for a type tied to IRepository<> and the entity type and share one
 * resolution fallback, while GetRepositoryRelated walks every type's generic interfaces itself.
 * Each lookup returns null when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Calvora.Common.DataHandler
{
    public abstract class AssembliesRepositoryProvider : IRepositoryProvider
    {
        private List<Assembly> _assemblies = new List<Assembly>();

        protected AssembliesRepositoryProvider(List<Assembly> assemblies)
        {
            _assemblies = assemblies;
        }

        public IRepository<IBaseEntity> GetRepository(Type type)
        {
            var t = ReflectionUtils.GetTypeWithGeneric(_assemblies.SelectMany(a => a.GetTypes()),
                typeof(IRepository<>), type);

            if (t == null)
            {
                return null;
            }

            return _GetRepositoryInstance(t);
        }

        /// <summary>
        /// Resolves the found type first and, when Resolve yields null, retries with the first
        /// closed IRepository&lt;&gt; interface that type implements, so a resolver that knows only
        /// the interface still returns an instance.
        /// </summary>
        private IRepository<IBaseEntity> _GetRepositoryInstance(Type type)
        {
            object repository = Resolve(type);

            if (repository == null && type.GetInterfaces().Length > 0)
            {
                repository = Resolve(type.GetInterfaces().First(i =>
                    i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IRepository<>)));
            }

            if (repository != null)
            {
                return (IRepository<IBaseEntity>) repository;
            }

            return null;
        }

        public IRepository<IBaseEntity> GetRepository(string fullTypeName)
        {
            // typeToFind comes from ReflectionUtils.GetTypes rather than from _assemblies, so the
            // entity type is not limited to the scanned assemblies.
            var typeToFind = ReflectionUtils.GetTypes().Where(t => t.FullName == fullTypeName).FirstOrDefault();

            var t = ReflectionUtils.GetTypeWithGeneric(_assemblies.SelectMany(a => a.GetTypes()),
                typeof(IRepository<>), typeToFind);

            if (t == null)
            {
                return null;
            }

            return _GetRepositoryInstance(t);
        }

        public IRepositoryRelated<IBaseEntity, IEnumerable<IBaseEntity>, IBaseEntity> GetRepositoryRelated(Type type, Type relatedType)
        {
            foreach (Assembly assembly in _assemblies)
            {
                foreach (Type t in assembly.GetTypes())
                {
                    foreach (Type interfaceType in t.GetInterfaces().Where(i=>i.IsGenericType))
                    {
                        if (interfaceType.GetGenericTypeDefinition() == typeof(IRepositoryRelated<,,>)
                            && interfaceType.GenericTypeArguments.Length > 1)
                        {
                            // Matches the exact entity type or a subclass of it: asking for a
                            // Derived type finds an implementer of IRepositoryRelated<Base, X, Y>
                            // when relatedType is X. The first hit in assembly and type order
                            // wins, and the interface, not the implementing class, is what gets
                            // resolved.
                            if (interfaceType.GenericTypeArguments[0] == type || type.IsSubclassOf(interfaceType.GenericTypeArguments[0]))
                            {
                                if (interfaceType.GenericTypeArguments[1] == relatedType)
                                {
                                    return (IRepositoryRelated<IBaseEntity, IEnumerable<IBaseEntity>, IBaseEntity>) Resolve(interfaceType);
                                }
                            }
                        }
                    }
                }
            }

            return null;
        }

        protected abstract object Resolve(Type type);
    }
}
