/*
 * Each StartSession call opens a new dependency-injection scope on IclientCore.Container. Services
 * resolve from that scope until the session is disposed, which disposes the scope and its scoped
 * services.
 */
using System;
using Calvora.Common;
using Microsoft.Extensions.DependencyInjection;


namespace Calvora.EvtaVel.Iclient.Core;

internal class SessionProvider : ISessionProvider
{
    public ISession StartSession()
    {
        return new Session(IclientCore.Container.CreateScope());
    }
}

internal class Session(IServiceScope scope) : ISession
{
    public void Dispose()
    {
        scope.Dispose();
    }

    public object GetService(Type serviceType)
    {
        return scope.ServiceProvider.GetService(serviceType);
    }
}
