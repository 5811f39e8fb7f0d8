/*
 * Describes one window by its title, minimized flag, stacking order and bounds.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Calvora.EvtaVel.Products.Player
{
    public class Window
    {
        public string? Title { get; set; }
        public bool IsMinimized { get; set; } = false;
        public int Zindex { get; set; } = 0;
        public Rectangle Rectangle { get; set; }

        /// <summary>
        /// Keeps windows that are above this one (strictly higher Zindex), visible, intersecting
        /// its rectangle and not the On-Screen Keyboard. This instance is excluded by reference.
        /// </summary>
        public List<Window> GetOverlappingWindows(IEnumerable<Window> windows)
        {
            return windows.Where(w => w.Title != "On-Screen Keyboard" && !w.IsMinimized && w != this && w.Zindex > this.Zindex && this.Rectangle.IntersectsWith(w.Rectangle)).ToList();
        }
    }
}
