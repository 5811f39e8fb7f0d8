/*
 * Display configuration for the watchdog-attached model. It fixes Type to
 * EDisplayModel.WatchdogAttached and holds integer minimum and maximum limits for external
 * temperature, humidity and dew point.
 */
using Calvora.Common;
using Calvora.Common.Hardware.Display;

namespace Calvora.EvtaVel.Display.Watchdog
{
    [CopyRestrictions(CopyRestriction.ExplicitOnly)]
    public class DisplayConfigWatchdog : DisplayConfigBase
    {
        public override EDisplayModel Type => EDisplayModel.WatchdogAttached;

        public int ExternalTemperatureMin { get; set; }
        public int ExternalTemperatureMax { get; set; }
        public int HumidityMin { get; set; }
        public int HumidityMax { get; set; }
        public int DewPointMin { get; set; }
        public int DewPointMax { get; set; }
    }
}
