namespace Calvora.Common.Extensions
{
    /// <summary>
    /// SingleInstance is 0, so an unset lifetime reads as SingleInstance.
    /// </summary>
    public enum DependencyInjectionLifetime
    {
        SingleInstance,
        PerSession,
        PerDependency,
        /// <summary>
        /// One instance per tenant; hosts without tenants do not register it.
        /// </summary>
        Tenant
    }

    public interface IBaseExtension
    {
        DependencyInjectionConfiguration GetDependencyInjectionConfiguration();
    }
}
