/*
 * Clip type for Facebook data, whose attributes to load are read from the template's content
 * source. GetAttributesToLoad pulls Page paths out of that text, turns them into slash paths and
 * caches the result. UniqueIdentifier combines those paths with the period, day count, content
 * filter and post count.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.Json;
using System.Text.RegularExpressions;
using Calvora.Common;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Data.Facebook;

namespace Calvora.EvtaVel.Playlist.Clips;

[ClipType(PlaylistClipType.Facebook)]
[DataProviderInterface(typeof(IFacebookClipDataProvider))]
public class FacebookClip : Clip, IEntityWithRefreshRate
{
    public static bool ValidateType(PlaylistClipType clipType, string? clipSubType = null)
    {
        return clipType == PlaylistClipType.Facebook;
    }

    [Required(ErrorMessageResourceName = nameof(Calvora.Common.Resources.Validation_RequiredField), ErrorMessageResourceType = typeof(Calvora.Common.Resources))]
    public int AmountOfPostsToLoad { get; set; } = 25;
    
    public FacebookClip() : base(PlaylistClipType.Facebook)
    {
    }

    public override bool UseData => true;

    /// <summary>
    /// For attributes /name and /cover/source, the tail is &gt;name|&gt;cover&gt;source, because
    /// slashes become '&gt;' and the entries are joined with '|'.
    /// </summary>
    protected override string UniqueIdentifier => $"Facebook_{DataProviderId}_{(int)PeriodToDisplay}_{NumberOfDays}_{(int)ContentToDisplay}_{AmountOfPostsToLoad}_{string.Join("|", GetAttributesToLoad().Select(f => f.Replace("/", ">")))}";
    
    public int RefreshRate { get; set; }

    public bool RefreshOnDateChange => false;
    
    public PeriodToDisplay PeriodToDisplay { get; set; }
    public int NumberOfDays { get; set; }
    
    public RecommendationFilter ContentToDisplay { get; set; }
    
    /// <summary>
    /// Null means not yet computed; a list set through SetAttributesToLoad, even an empty one, is
    /// returned as is.
    /// </summary>
    private List<string>? attributesToLoadCache;

    public void SetAttributesToLoad(IEnumerable<string> value)
    {
        attributesToLoadCache = value.ToList();
    }
    
    /// <summary>
    /// The result is cached after the first call, so a later Template change is not seen until
    /// SetAttributesToLoad replaces it. With no template, or one without content source, an empty
    /// list is returned and nothing is cached.
    /// </summary>
    public List<string> GetAttributesToLoad()
    {
        if (attributesToLoadCache != null)
            return attributesToLoadCache;
        
        if (Template?.ContentSource == null)
            return [];

        attributesToLoadCache = GetAttributesToLoad(Template.ContentSource);
        return attributesToLoadCache;
    }

    public static List<string> GetAttributesToLoad(string contentSource)
    {
        // The greedy leading '.+' stops at line ends and the trailing '.+' uses up the rest of the
        // line. As a result, each line yields at most one path, the last Page path on it that has
        // at least one character before and after it.
        var regex = new Regex(".+(Page[\\._a-zA-Z]+).+");
        var matches = regex.Matches(contentSource);
            
        var dataProjection = new List<string>();
        foreach (Match match in matches)
        {
            // For example, "Page.cover.source" becomes "/cover/source": each "Page." turns into a
            // slash, and then the remaining dots do too.
            dataProjection.Add(match.Groups[1].Value.Replace("Page.", "/").Replace('.', '/'));
        }

        return dataProjection;
    }
}
