using Calvora.Common;
using System.ComponentModel.DataAnnotations;
namespace Calvora.DAL.Entities;

/// <summary>
/// This does not derive from NorleTroEntity and carries its own Id. Serial is at most 20
/// characters. UsedDate stays null while no use is recorded.
/// </summary>
public class PlayerActivationSerial
{
    public long Id { get; set; }

    public long PlayerId { get; set; }

    [CreationDate] public DateTimeOffset CreationDate { get; set; }

    public DateTimeOffset? UsedDate { get; set; }

    [StringLength(20)]
    public string Serial { get; set; }

    /// <summary>
    /// GeneratedBy is optional, so Iuser may be null.
    /// </summary>
    public long? GeneratedBy { get; set; }

    public Player Player { get; set; }

    public Iuser Iuser { get; set; }
}
