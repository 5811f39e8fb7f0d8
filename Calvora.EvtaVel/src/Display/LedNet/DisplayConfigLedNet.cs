/*
 * Holds the LedNet display model's settings: Type reports LedNet, and three decimal Min/Max pairs
 * cover CPU temperature, battery temperature and battery percentage. The setters accept any
 * decimal, with no check that a Min stays at or below its Max.
 */
using Calvora.Common.Hardware.Display;
using Calvora.EvtaVel.Components;
using System;
using Calvora.Common;

namespace Calvora.EvtaVel.Display.LedNet
{
    [CopyRestrictions(CopyRestriction.Never)]
    public class DisplayConfigLedNet : DisplayConfigBase
    {
        public override EDisplayModel Type => EDisplayModel.LedNet;

        public decimal CpuTemperatureMin { get; set; }
        public decimal CpuTemperatureMax { get; set; }

        public decimal BatteryTemperatureMin { get; set; }
        public decimal BatteryTemperatureMax { get; set; }

        public decimal BatteryPercentageMin { get; set; }
        public decimal BatteryPercentageMax { get; set; }
    }
}
