/*
 * Clip type backed by a Directory referenced by DirectoryId, with optional category filters held
 * as link entities. GetDataAsync wraps that Directory in a DirectoryData for the current day,
 * passing the filter ids only when UseCategoryFilter is set. UniqueIdentifier and LastDataUpdate
 * describe that data.
 */
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using Calvora.Common;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Data.Directory;
using Calvora.EvtaVel.Data.Schedule;
using Calvora.EvtaVel.Files;

namespace Calvora.EvtaVel.Playlist.Clips;

[ClipType(PlaylistClipType.Directory)]
[DataProviderInterface(typeof(IDirectoryClipDataProvider))]
public class DirectoryClip : Clip
{
    /// <summary>
    /// Matches only the Directory type; the sub-type is ignored.
    /// </summary>
    public static bool ValidateType(PlaylistClipType clipType, string? clipSubType = null)
    {
        return clipType == PlaylistClipType.Directory;
    }

    [RelatedEntityList(RelationType.Component, "Id")]
    public List<DirectoryCategoryFilter> DirectoryCategoryFilters { get; set; } = [];

    [Obsolete]
    public List<long>? CategoryFilters => DirectoryCategoryFilters.Select(f => f.DirectoryCategoryId).ToList();
    
    public bool UseCategoryFilter { get; set; }

    public DirectoryClip() : base(PlaylistClipType.Directory)
    {
    }

    public override bool UseData => true;
    
    /// <summary>
    /// For directory 4 with filtering on and categories 2 and 9, this gives
    /// Directory_4_0_0_0_1_False_True_2_9; category ids are included even when filtering is off.
    /// </summary>
    protected override string UniqueIdentifier => $"Directory_{DirectoryId}_0_0_0_1_False_{UseCategoryFilter}_{string.Join("_", DirectoryCategoryFilters.Select(f => f.DirectoryCategoryId))}";

    public override DateTimeOffset? LastDataUpdate
    {
        get
        {
            // Starting at MinValue means the result is the directory's update time only when that
            // is later, else MinValue, so it is never null.
            var lastDataUpdate = DateTimeOffset.MinValue;

            var directoryDataLastUpdate = DirectoryData.GetLastDataUpdate(Directory, null);
            if (directoryDataLastUpdate > lastDataUpdate)
                lastDataUpdate = directoryDataLastUpdate;
            
            return lastDataUpdate;
        }
    }
    
    [Required(ErrorMessageResourceName = nameof(Calvora.Common.Resources.Validation_RequiredField), ErrorMessageResourceType = typeof(Calvora.Common.Resources))]
    public long DirectoryId { get; set; }
    [IgnoreDataMember]
    [RelatedEntity(RelationType.Parent, "DirectoryId")]
    public Data.Directory.Directory Directory { get; set; }

    /// <summary>
    /// When UseCategoryFilter is false, null is passed instead of the ids, even if filter entries
    /// exist.
    /// </summary>
    public override Task<IDatasourceData> GetDataAsync(IFilenameProvider filenameProvider)
    {
        return Task.FromResult<IDatasourceData>(
            new DirectoryData(Directory, null, ScheduleLengthType.CURRENT_DAY, 1, false, null, 
                UseCategoryFilter
                    ? DirectoryCategoryFilters.Select(f => f.DirectoryCategoryId).ToList()
                    : null)
        );
    }
}
