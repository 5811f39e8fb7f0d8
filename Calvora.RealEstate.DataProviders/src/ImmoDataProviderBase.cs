/*
 * Base class that strips provider prefixes from firm codes; subclasses override the two prefixes,
 * which default to empty and then skip stripping.
 */
namespace Calvora.RealEstate.DataProviders;

public abstract class ImmoDataProviderBase
{
    public virtual string ProviderPrefix => "";
    public virtual string SecondaryPrefix => "";

    public string GetOriginalFirmId(string firmCode)
    {
        var firmId = firmCode;
        if (!string.IsNullOrEmpty(ProviderPrefix))
            firmId = firmId.Replace(ProviderPrefix, "");
        if (!string.IsNullOrEmpty(SecondaryPrefix))
            firmId = firmId.Replace(SecondaryPrefix, "");
        return firmId;
    }

}
