/*
 * Resource manager that looks a key up across many generated resource classes, trying those in
 * deeper namespaces first so that more specific text overrides shared text. InitList must run
 * before any GetString call, because it builds the manager list that the lookup walks. Each
 * construction replaces the static InstanceLatest.
 */
using System.Resources;
using System.Reflection;

namespace Calvora.Common.Utils;

public class InheritableResourceManager : ResourceManager
{
    private Type[] KnownResources;
    const string RESOURCEMANAGER_PROPERTYNAME = "ResourceManager";
    private ResourceManager[] resourceManagers;

    public InheritableResourceManager()
    {
        InstanceLatest = this;
    }

    public InheritableResourceManager(string[] assemblyPrefixes)
    {
        InstanceLatest = this;
        // The field initializer runs first, so this replaces the default prefix list.
        this.assemblyPrefixes = assemblyPrefixes;
    }

    public static InheritableResourceManager? InstanceLatest
    {
        get; private set;
    }

    private string [] assemblyPrefixes = new string[] { "Calvora" };
    
    public void InitList()
    {
        var types = ReflectionUtils.GetTypes().Where(t => (t.Name.StartsWith("Resource") || t.Name.StartsWith("Global")));
        KnownResources = types.Where(t => t.GetProperty(RESOURCEMANAGER_PROPERTYNAME, typeof(ResourceManager)) != null).ToArray();
        resourceManagers =
            KnownResources.Where(t => assemblyPrefixes.Any(p => t.Assembly.GetName().Name.StartsWith(p)))
                .OrderByDescending(a => a.Namespace.Split('.').Count())
                .Select(
                    t =>
                        t.GetProperty(RESOURCEMANAGER_PROPERTYNAME).GetValue(null, null) as ResourceManager)
                .ToArray();

    }

    public override string GetString(string name)
    {
        return GetString(name, System.Threading.Thread.CurrentThread.CurrentCulture);
    }

    public override string GetString(string name, System.Globalization.CultureInfo culture)
    {
        var result = "";
        foreach (var rm in resourceManagers)
        {
            result = rm.GetString(name, culture);
            if (!string.IsNullOrEmpty(result))
            {
                break;
            }
        }

        // With no non-empty hit, this is the last manager's answer, or empty when the list is
        // empty.
        return result;
    }
}
