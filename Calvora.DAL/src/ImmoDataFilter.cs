/*
 * Stores one filter as an object type, a condition byte and a string value.
 * ImmoClip.BeforeTrackAsync matches stored and incoming filters on these three fields alone.
 */
using System;
using System.Collections.Generic;

namespace Calvora.DAL.Entities
{
    /// <summary>
    /// Filter. Was named 'FilterQuery' in GTC6.5.
    /// </summary>
    public class ImmoDataFilter : NorleTroEntity
    {
        public ImmoDataFilter()
        {
            // Both link collections start empty rather than null, so a new filter can take links
            // at once.
            LinkImmoClipDataFilters = new HashSet<LinkImmoClipDataFilter>();
            LinkRealEstateComponentImmoDataFilters = new HashSet<LinkRealEstateComponentImmoDataFilter>();
        }

        public Byte ObjectType  { get; set; }
        public Byte FilterCondition  { get; set; }
        public String FilterValue  { get; set; }

        public ICollection<LinkImmoClipDataFilter> LinkImmoClipDataFilters { get; set; }

        public ICollection<LinkRealEstateComponentImmoDataFilter> LinkRealEstateComponentImmoDataFilters { get; set; }
    }
}
