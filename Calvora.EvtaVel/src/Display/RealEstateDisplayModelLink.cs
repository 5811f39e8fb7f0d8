/*
 * A display template link that also carries real-estate filter rules; the list is null until
 * assigned.
 */
using System.Collections.Generic;
using Calvora.EvtaVel.Data.RealEstate;

namespace Calvora.EvtaVel.Display
{
    public class RealEstateDisplayModelLink : DisplayTemplateLink
    {
        public List<ImmoDataFilter> ImmoDataFilterList { get; set; }
    }
}
