/*
 * Builds a private dependency-injection container for business-layer repositories. The constructor
 * registers every repository type found in the given assemblies as scoped and copies a fixed set
 * of shared services out of the caller's provider. It then adds the services declared by each
 * registered extension, builds the container, and opens the scope held in _scope. Disposal closes
 * that scope before the container, and a completed Dispose or DisposeAsync turns later calls into
 * no-ops.
 */
using Calvora.Common.DataHandler;
using Calvora.DAL.Entities;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Web;
using Calvora.EvtaVel.Iclient.Extensions;
using Calvora.Common.Extensions;
using Calvora.EvtaVel.Iclient.Core;
using Calvora.Common.Logging;
using Newtonsoft.Json.Serialization;
using Microsoft.AspNetCore.Authorization;
using Calvora.ServerFileStore;
using AutoMapper;

namespace Calvora.EvtaVel.Iclient.Core.Repositories
{
    public class BusinessLayerRepositoryProvider : RepositoryProvider, IDisposable, IAsyncDisposable
    {
        private readonly IServiceProvider _container;
        private bool _disposed = false;

        public BusinessLayerRepositoryProvider(IEnumerable<System.Reflection.Assembly> assemblies, IServiceProvider baseScope) : base([.. assemblies])
        {
            var asms = assemblies.ToArray();
            var serviceCollection = new ServiceCollection();
            // Matches any type implementing a closed IRepository<>, for example a class
            // implementing IRepository<Clip>; the next call does the same for
            // IRepositoryRelated<,,>.
            serviceCollection.RegisterAssemblyTypes(asms, t => t.GetInterfaces().Where(i => i.IsGenericType).Any(i => i.GetGenericTypeDefinition() == typeof(IRepository<>)), serviceLifetime: ServiceLifetime.Scoped, true);
            serviceCollection.RegisterAssemblyTypes(asms, t => t.GetInterfaces().Where(i => i.IsGenericType).Any(i => i.GetGenericTypeDefinition() == typeof(IRepositoryRelated<,,>)), serviceLifetime: ServiceLifetime.Scoped, true);

            // These services are resolved once, here, and the same instances are shared for the
            // container's whole life; a missing service makes the constructor throw.
            serviceCollection.AddSingleton<IxraNix>(baseScope.GetRequiredService<IxraNix>());
            serviceCollection.AddSingleton<IAuthorizationService>(baseScope.GetRequiredService<IAuthorizationService>());
            serviceCollection.AddSingleton<Microsoft.Extensions.Logging.ILogger>(baseScope.GetRequiredService<Microsoft.Extensions.Logging.ILogger>());
            serviceCollection.AddSingleton<Microsoft.Extensions.Logging.ILoggerFactory>(baseScope.GetRequiredService<Microsoft.Extensions.Logging.ILoggerFactory>());
            serviceCollection.AddSingleton<IFileStoreManager>(baseScope.GetRequiredService<IFileStoreManager>());
            // Inside this container, IRepositoryProvider resolves to this very instance.
            serviceCollection.AddSingleton<IRepositoryProvider>(this);
            serviceCollection.AddSingleton<IMapper>(IclientCore.mapper);
            serviceCollection.AddSingleton(baseScope.GetRequiredService<Calvora.EvtaVel.BusinessLayer.Players.PlayerInfo>());
            // Unlike the singletons above, this is resolved from the outer provider on every
            // request, so its lifetime follows that provider's registration.
            serviceCollection.AddTransient(_ => baseScope.GetRequiredService<EntitiesCrawler>());

            // Extension registrations follow the defaults, so a single-service resolve returns the
            // extension's type for a service registered by both. A per-tenant type is scoped, as in
            // the player's container.
            foreach (var t in baseScope.GetRequiredService<IEnumerable<IIclientExtension>>().Select(e => e.GetDependencyInjectionConfiguration()).SelectMany(ec => ec.Types))
            {
                switch(t.Lifetime)
                {
                    // With an Instance, that object itself is registered; otherwise the container
                    // creates one from Type on first use. Lifetimes not listed in this switch
                    // register nothing.
                    case Calvora.Common.Extensions.DependencyInjectionLifetime.SingleInstance:
                        if(t.Instance != null)
                            serviceCollection.AddSingleton(t.AsType, t.Instance);
                        else
                            serviceCollection.AddSingleton(t.AsType, t.Type);
                        break;
                    case Calvora.Common.Extensions.DependencyInjectionLifetime.Tenant:
                    case Calvora.Common.Extensions.DependencyInjectionLifetime.PerSession:
                        serviceCollection.AddScoped(t.AsType, t.Type);
                        break;
                    case Calvora.Common.Extensions.DependencyInjectionLifetime.PerDependency:
                        serviceCollection.AddTransient(t.AsType, t.Type);
                        break;
                }
            }

            // ValidateScopes makes resolving a scoped service from the root container throw, so
            // scoped repositories must come through the scope created next.
            _container = serviceCollection.BuildServiceProvider(new ServiceProviderOptions() { ValidateScopes = true });
            _scope = _container.CreateScope();
        }

        public void Dispose()
        {
            if (_disposed)
                return;
            // The scope is disposed before the container that created it.
            this._scope.Dispose();
            if (this._container is IDisposable)
                ((IDisposable)this._container).Dispose();
            this._disposed = true;
            GC.SuppressFinalize(this);
        }

        public async ValueTask DisposeAsync()
        {
            if (_disposed)
                return;
            // Each object is disposed asynchronously when it supports that, otherwise through
            // Dispose; the order is the same as in Dispose.
            if (this._scope is IAsyncDisposable)
                await ((IAsyncDisposable)this._scope).DisposeAsync().ConfigureAwait(false);
            else
                this._scope.Dispose();
            if (this._container is IAsyncDisposable)
                await ((IAsyncDisposable)this._container).DisposeAsync().ConfigureAwait(false);
            else if (this._container is IDisposable)
                ((IDisposable)this._container).Dispose();
            this._disposed = true;
            GC.SuppressFinalize(this);
        }
    }
}
