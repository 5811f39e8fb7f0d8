/*
 * Alert for an app that is not visible, with overlapping window titles and the display's id and
 * name. IsMinimized is true only when the inherited Value is exactly 1.
 */
using Calvora.EvtaVel.Alerts;
using System.Collections.Generic;

namespace Calvora.EvtaVel.Products.Player.Alerts
{
    public class AppNotVisible : PlayerAlert
    {
        public List<string> OverlappingWindows { get; set; } = new List<string>();

        public AppNotVisible() : base(AlertCode.AppNotVisible)
        {
        }

        public bool IsMinimized => Value == 1;
        public long DisplayId { get; set; }
        public string? DisplayName { get; set; }
    }
}
