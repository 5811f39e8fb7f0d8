/*
 * GTFS trip record extended with passage flags and notes, and with a departure time that an
 * override can replace.
 */
using Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs;
using System.Runtime.Serialization;

namespace Calvora.EvtaVel.BusinessLayer.Extensions.TeltaTia;

public class TeltaTiaTripData : GtfsTripData
{
    /// <summary>
    /// Data-contract serialization skips this property, so an override is not written out with the
    /// trip.
    /// </summary>
    [IgnoreDataMember]
    public string DepartureTimeOverride { get; set; }

    /// <summary>
    /// This property hides the base member rather than overriding it, so reading it through a
    /// GtfsTripData reference returns the base value and ignores any override.
    /// </summary>
    public new string DepartureTime
    {
        get
        {
            // Only null falls back to the base value; an empty-string override is still returned.
            if(DepartureTimeOverride == null)
                return base.DepartureTime;

            return DepartureTimeOverride;
        }
    }

    public bool Congestion { get; set; }

	public string NotesVoyage { get; set; }

    public string Direction { get; set; }

    public bool ArriveeImminente { get; set; }

    public bool HasMessage { get; set; }

    public string Wing { get; set; }
}
