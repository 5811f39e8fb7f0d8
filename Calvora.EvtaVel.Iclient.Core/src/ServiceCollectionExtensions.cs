using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Extensions.DependencyInjection;

namespace Calvora.EvtaVel.Iclient.Core
{
    /// <summary>
    /// Registers the types of scanned assemblies in the player's containers.
    /// </summary>
    public static class ServiceCollectionExtensions
    {
        /// <summary>
        /// Classes that can be instantiated: not abstract and not open generic.
        /// </summary>
        public static IEnumerable<Type> GetConcreteTypes(this IEnumerable<Assembly> assemblies)
        {
            return assemblies.Distinct().SelectMany(a => a.GetTypes()).Where(t => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters);
        }

        /// <summary>
        /// The interfaces a type is resolved by; the runtime's own (IDisposable and the like) are left out.
        /// </summary>
        public static IEnumerable<Type> GetServiceInterfaces(this Type type)
        {
            return type.GetInterfaces().Where(i => i.Namespace == null || !i.Namespace.StartsWith("System"));
        }

        /// <summary>
        /// Registers every concrete type matching the predicate as itself and, with autoAssignInterface,
        /// under each of its service interfaces (the same instance within the lifetime).
        /// </summary>
        public static IServiceCollection RegisterAssemblyTypes(this IServiceCollection services, IEnumerable<Assembly> assemblies, Func<Type, bool> predicate, ServiceLifetime serviceLifetime = ServiceLifetime.Scoped, bool autoAssignInterface = true)
        {
            foreach (var type in assemblies.GetConcreteTypes().Where(predicate))
            {
                services.Add(new ServiceDescriptor(type, type, serviceLifetime));
                if (autoAssignInterface)
                {
                    foreach (var serviceInterface in type.GetServiceInterfaces())
                    {
                        services.Add(new ServiceDescriptor(serviceInterface, sp => sp.GetRequiredService(type), serviceLifetime));
                    }
                }
            }
            return services;
        }
    }
}
