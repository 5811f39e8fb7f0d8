/*
 * Describes a licence group of a group account valid from StartDate to EndDate, holding a count
 * per tier across the standard, real-estate and transit families, with its assigned players in
 * LicencesGroupPlayers, which the constructor starts empty. HubspotId and HubspotLastUpdate tie
 * the row to an external record, and the required name is limited to 255 characters.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Calvora.Common;

namespace Calvora.DAL.Entities;

public class LicencesGroup : NorleTroEntity, INorleTroEntityWithDates
{
    public LicencesGroup()
    {
        LicencesGroupPlayers = new HashSet<LicencesGroupPlayer>();
    }

    public long GroupAccountId { get; set; }
    public long? HubspotId { get; set; }
    /// <summary>
    /// HubspotLastUpdate is a DateTime without offset, unlike every other timestamp in the class.
    /// </summary>
    public DateTime? HubspotLastUpdate { get; set; }
    public DateTimeOffset StartDate { get; set; }
    public DateTimeOffset EndDate { get; set; }
    [Required]
    [StringLength(255)]
    public string Name { get; set; }
    [CreationDate] public DateTimeOffset CreationDate { get; set; }
    [ModificationDate] public DateTimeOffset LastUpdate { get; set; }

    /// <summary>
    /// Counts are short, so each tier holds at most 32767.
    /// </summary>
    public short StarterCount { get; set; }
    public short ProCount { get; set; }
    public short PremiumCount { get; set; }

    public short RealEstateStarterCount { get; set; }
    public short RealEstateProCount { get; set; }
    public short RealEstatePremiumCount { get; set; }

    public short RealEstateInteractiveCount { get; set; }

    public short TransitStarterCount { get; set; }

    public short TransitProCount { get; set; }

    public short TransitPremiumCount { get; set; }

    [RelatedEntity(RelationType.ParentContainer, nameof(GroupAccountId))]
    public GroupAccount GroupAccount { get; set; }

    public ICollection<LicencesGroupPlayer> LicencesGroupPlayers { get; set; }
}
