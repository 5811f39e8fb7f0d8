/*
 * Clip type for external data, registered with IExternalClipDataProvider with no sub-type and with
 * two named sub-types. Its data is described by a list of ExternalDataSettings.
 * DataUniqueIdentifiers maps each setting's datasource name to that setting's identifier.
 * GetEntitiesInUse adds the files that the settings point to onto the base usage.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Calvora.Common;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Files;

namespace Calvora.EvtaVel.Playlist.Clips;

[ClipType(PlaylistClipType.ExternalData)]
[DataProviderInterface(typeof(IExternalClipDataProvider))]
[DataProviderInterface(typeof(IExternalClipDataProvider), PlaylistClipSubType.JDM_ParkingData)]
[DataProviderInterface(typeof(IExternalClipDataProvider), PlaylistClipSubType.RSS)]
public class ExternalDataClip : Clip, IEntityWithRefreshRate
{
    /// <summary>
    /// Matches only the ExternalData type; the sub-type is ignored.
    /// </summary>
    public static bool ValidateType(PlaylistClipType clipType, string? clipSubType = null)
    {
        return clipType == PlaylistClipType.ExternalData;
    }

    public override bool UseData => true;

    public ExternalDataClip() : base(PlaylistClipType.ExternalData)
    {
    }
    
    public ExternalDataClip(PlaylistClipSubType clipSubType) : base(PlaylistClipType.ExternalData, clipSubType)
    {
    }

    public int RefreshRate { get; set; }

    [RelatedEntityList(RelationType.Component, "Id")]
    public List<ExternalDataSettings> ExternalDataSettings { get; set; }
    
    public override Dictionary<string, string> DataUniqueIdentifiers
    {
        // Only a lone settings entry is back-filled, and reading this getter changes it; with
        // several entries, blank names stay blank.
        get
        {
            // Temp hack to ensure each external data settings has a ModelDsName
            if (ExternalDataSettings.Count == 1 && string.IsNullOrEmpty(ExternalDataSettings[0].ModelDsName))
                ExternalDataSettings[0].ModelDsName = Template?.DataSources?.FirstOrDefault()?.ModelDsName;

            // Empty names fall back to the key "items", so two settings with the same name, or
            // both blank, make ToDictionary throw. Each value is built against the template
            // datasource whose ModelDsName matches, or against null if none does.
            return ExternalDataSettings.ToDictionary(
                s => !string.IsNullOrEmpty(s.ModelDsName) ? s.ModelDsName : "items",
                s => s.GetUniqueIdentifier(Template?.DataSources?.FirstOrDefault(d => d.ModelDsName == s.ModelDsName)));
        }
    }

    public bool RefreshOnDateChange => false;

    public override IDictionary<string, ICollection<object>> GetEntitiesInUse()
    {
        var entityUsage = base.GetEntitiesInUse();

        // LinkedFileId and DataNafileId each count as File usage when set; null ids are skipped.
        foreach (var externalDataSetting in ExternalDataSettings)
        {
            if (externalDataSetting.LinkedFileId != null)
                AddEntityUsage(entityUsage, typeof(EvtaVel.Files.File).FullName!, externalDataSetting.LinkedFileId.Value);
            if (externalDataSetting.DataNafileId != null)
                AddEntityUsage(entityUsage, typeof(EvtaVel.Files.File).FullName!, externalDataSetting.DataNafileId.Value);
        }
        
        return entityUsage;
    }
}
