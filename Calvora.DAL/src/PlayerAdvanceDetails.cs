/*
 * Entity holding one inventory record of a player's machine: processor, memory, disks, operating
 * system, browser, starter, up to three network cards and up to four monitors. It implements
 * INorleTroEntityWithDates through CreationDate and LastUpdate, and links back to its Player,
 * which holds a reference to it in turn.
 */
using Calvora.Common;
using System.ComponentModel.DataAnnotations;
using Microsoft.EntityFrameworkCore;
namespace Calvora.DAL.Entities;

public class PlayerAdvanceDetails : NorleTroEntity, INorleTroEntityWithDates
{
    /// <summary>
    /// No length limit, unlike the per-card addresses below, which only fit IPv4.
    /// </summary>
    public string ExternalIp { get; set; }


    public string ProcessorBrand { get; set; }

    public decimal? TotalRam { get; set; }

    public string ComputerName { get; set; }

    [StringLength(60)]
    public string OperatingSystem { get; set; }

    [StringLength(120)]
    public string OperatingSystemVersion { get; set; }

    [StringLength(30)]
    public string OperatingSystemReleaseChannel { get; set; }

    [StringLength(30)]
    public string OperatingSystemEdition { get; set; }

    /// <summary>
    /// Non-Unicode column of up to 60 characters, unlike the other version strings.
    /// </summary>
    [StringLength(60)]
    [Unicode(false)]
    public string StarterVersion { get; set; }

    [StringLength(60)]
    public string Browser { get; set; }

    [StringLength(30)]
    public string BrowserVersion { get; set; }

    [StringLength(60)]
    public string Manufacturer { get; set; }

    [StringLength(60)]
    public string ModelName { get; set; }

    [StringLength(4000)]
    public string UserAgent { get; set; }

    public string NetworkCard1 { get; set; }

    public string NetworkCard2 { get; set; }

    public string NetworkCard3 { get; set; }

    [StringLength(15)]
    public string NetworkCard1Ipv4Address { get; set; }

    [StringLength(15)]
    public string NetworkCard2Ipv4Address { get; set; }

    [StringLength(15)]
    public string NetworkCard3Ipv4Address { get; set; }

    /// <summary>
    /// Seventeen characters fit six two-digit hex groups with five separators, e.g.
    /// "00:1A:2B:3C:4D:5E".
    /// </summary>
    [StringLength(17)]
    public string NetworkCard1MacAddress { get; set; }

    [StringLength(17)]
    public string NetworkCard2MacAddress { get; set; }

    [StringLength(17)]
    public string NetworkCard3MacAddress { get; set; }

    public string VideoCardBrand { get; set; }

    public string NetFrameworkVersion { get; set; }

    [StringLength(40)]
    public string CPlusPlusVersion { get; set; }

    public int? Hdd1Size { get; set; }

    public int? Hdd2Size { get; set; }

    [ModificationDate]
    public DateTimeOffset LastUpdate { get; set; }

    [CreationDate]
    public DateTimeOffset CreationDate { get; set; }

    public int? ProcessorClockSpeed { get; set; }

    /// <summary>
    /// A nullable decimal, so a long digit sequence is held exactly rather than rounded as a double
    /// would be.
    /// </summary>
    public decimal? SimCardNumber { get; set; }

    [StringLength(100)]
    public string DisplayMonitor1 { get; set; }

    [StringLength(100)]
    public string DisplayMonitor2 { get; set; }

    [StringLength(100)]
    public string DisplayMonitor3 { get; set; }

    [StringLength(100)]
    public string DisplayMonitor4 { get; set; }

    public byte? InstallationMode { get; set; }

    public Player Player { get; set; }
}
