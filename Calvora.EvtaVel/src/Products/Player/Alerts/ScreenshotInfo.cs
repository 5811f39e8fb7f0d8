/*
 * Records a screenshot by display Id, capture time and a byte hash.
 */
using System;

namespace Calvora.EvtaVel.Products.Player.Alerts
{
    public class ScreenshotInfo
    {
        public long DisplayId { get; set; }
        public DateTimeOffset CaptureDate { get; set; }
        public byte[] Hash { get; set; }
    }
}
