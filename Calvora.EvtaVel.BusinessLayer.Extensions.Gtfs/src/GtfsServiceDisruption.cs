/*
 * Closes the generic service disruption base over string and UrgencyLevel, adding no members.
 */
using Calvora.EvtaVel.Data.Transport;

namespace Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs;

public class GtfsServiceDisruption : ServiceDisruption<string, UrgencyLevel>;
