/*
 * CPU temperature alert that exposes the inherited nullable Value unchanged as its temperature
 * reading.
 */
using Calvora.EvtaVel.Alerts;
using System;

namespace Calvora.EvtaVel.Products.Player.Alerts
{
    public class CpuTempPlayerAlert : PlayerAlert
    {
        public CpuTempPlayerAlert() : base(AlertCode.CpuTemp)
        {
        }

        public Int64? Temperature => Value;
    }
}
