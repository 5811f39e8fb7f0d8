/*
 * Player alert raised with its own code, carrying exception text as a plain string.
 */
using Calvora.EvtaVel.Alerts;
using System;

namespace Calvora.EvtaVel.Products.Player.Alerts
{
    public class IClientFailedToStart : PlayerAlert
    {

        public IClientFailedToStart():base(AlertCode.IClientFailedToStart)
        {

        }
        public string Exception { get; set; }
    }
}
