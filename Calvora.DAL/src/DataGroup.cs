/*
 * A named, typed group that can sit under a parent group and an optional group account. It owns
 * collections of themes, scenarios, files, templates, playlists, providers, transport-message
 * collections and child groups. Its creation and modification dates are marked by attributes.
 */
using System.Collections.Generic;
using Calvora.Common;

namespace Calvora.DAL.Entities;

public class DataGroup : NorleTroEntity, INorleTroEntityWithDates
{
    /// <summary>
    /// Every collection starts as an empty HashSet, so a new group can receive members without null
    /// checks.
    /// </summary>
    public DataGroup()
    {
        ColorThemes = new HashSet<ColorTheme>();
        DisplayScenarios = new HashSet<DisplayScenario>();
        Files = new HashSet<File>();
        Templates = new HashSet<Template>();
        Playlists = new HashSet<Playlist>();
        DataProviders = new HashSet<DataProvider>();
        TransportMessageDisplayGroupCollections = new HashSet<TransportMessageDisplayGroupCollection>();
        TransportMessageCollections = new HashSet<TransportMessageCollection>();
        Children = new HashSet<DataGroup>();
    }

    /// <summary>
    /// This id is nullable, so a group may have no parent.
    /// </summary>
    public long? ParentGroup { get; set; }
    public DataGroup ParentDataGroup { get; set; }
    public string Name { get; set; }
    public string GroupType { get; set; }
    [CreationDate]
    public System.DateTimeOffset CreationDate { get; set; }
    [ModificationDate]
    public System.DateTimeOffset LastUpdate { get; set; }
    /// <summary>
    /// This id is nullable, so a group need not belong to any group account.
    /// </summary>
    public long? GroupAccountId { get; set; }
    public GroupAccount GroupAccount { get; set; }

    public ICollection<ColorTheme> ColorThemes { get; set; }
    public ICollection<DisplayScenario> DisplayScenarios { get; set; }
    public ICollection<File> Files { get; set; }
    public ICollection<Template> Templates { get; set; }
    public ICollection<Playlist> Playlists { get; set; }
    public ICollection<DataProvider> DataProviders { get; set; }
    public ICollection<TransportMessageDisplayGroupCollection> TransportMessageDisplayGroupCollections { get; set; }
    public ICollection<TransportMessageCollection> TransportMessageCollections { get; set; }
    /// <summary>
    /// These are the groups nested directly beneath this one.
    /// </summary>
    public ICollection<DataGroup> Children { get; set; }
}
