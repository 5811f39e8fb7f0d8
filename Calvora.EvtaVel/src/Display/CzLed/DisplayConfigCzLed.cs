/*
 * Holds the settings for one display model, whose Type reports CZLED, plus three integer Min/Max
 * pairs for internal temperature, external temperature and humidity; nothing here checks that a
 * Min stays at or below its Max.
 */
using Calvora.Common;
using Calvora.Common.Hardware.Display;
using Calvora.EvtaVel.Components;
using System;

namespace Calvora.EvtaVel.Display.CzLed
{
    [CopyRestrictions(CopyRestriction.Never)]
    public class DisplayConfigCzLed : DisplayConfigBase
    {
        public override EDisplayModel Type => EDisplayModel.CZLED;

        public int InternalTemperatureMin { get; set; }
        public int InternalTemperatureMax { get; set; }

        public int ExternalTemperatureMin { get; set; }
        public int ExternalTemperatureMax { get; set; }

        public int HumidityMin { get; set; }
        public int HumidityMax { get; set; }
    }
}
