/*
 * Carries a settable list of hostnames that starts empty rather than null.
 */
using System.Collections.Generic;

namespace Calvora.EvtaVel.BusinessLayer.Configuration
{
    public class ConfigurationFilter
    {
        public List<string> Hostnames { get; set; } = new List<string>();
    }
}
