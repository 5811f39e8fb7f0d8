namespace Calvora.Common.Extensions
{
    /// <summary>
    /// SingleInstance is 0, so an unset lifetime reads as SingleInstance.
    /// </summary>
    public enum DependencyInjectionLifetime
    {
        SingleInstance,
        PerSession,
        PerDependency
    }

    public interface IBaseExtension
    {
        DependencyInjectionConfiguration GetDependencyInjectionConfiguration();
    }
}
