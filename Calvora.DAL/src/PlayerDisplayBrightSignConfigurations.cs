/*
 * Holds the network, time and video output settings for one BrightSign display, linked to that
 * display through the key named Id. Required fields must be set, and each string has a length cap.
 */
using Calvora.Common;
using System;
using System.ComponentModel.DataAnnotations;

namespace Calvora.DAL.Entities;

/// <summary>
/// Display configuration settings for bright sign Displays.
/// </summary>
public partial class PlayerDisplayBrightSignConfigurations : NorleTroEntity, INorleTroEntityWithDates
{
    [CreationDate]
    public DateTimeOffset CreationDate { get; set; }

    [ModificationDate]
    public DateTimeOffset LastUpdate { get; set; }

    /// <summary>
    /// Up to 20 characters.
    /// </summary>
    [Required]
    [StringLength(20)]
    public string Resolution { get; set; }

    [Required]
    [StringLength(8)]
    public string ColorSpace { get; set; }

    [Required]
    [StringLength(8)]
    public string Depth { get; set; }

    [Required]
    [StringLength(8)]
    public string NetworkCard { get; set; }

    [Required]
    [StringLength(8)]
    public string IpAddressType { get; set; }

    [StringLength(15)]
    public string IpAddress { get; set; }

    [StringLength(15)]
    public string SubnetMask { get; set; }

    [StringLength(15)]
    public string Broadcast { get; set; }

    [StringLength(15)]
    public string Gateway { get; set; }

    [StringLength(15)]
    public string Dns1 { get; set; }

    [StringLength(15)]
    public string Dns2 { get; set; }

    [Required]
    [StringLength(20)]
    public string Timezone { get; set; }

    /// <summary>
    /// The time server allows 60 characters, longer than the address fields, so a host name fits.
    /// </summary>
    [Required]
    [StringLength(60)]
    public string TimeServer { get; set; }

    [RelatedEntity(RelationType.Requirement, "Id", false)]
    public virtual PlayerDisplay Display { get; set; }
}
