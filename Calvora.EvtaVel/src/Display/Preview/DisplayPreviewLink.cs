/*
 * Preview link record with a string Guid, a LinkId, an optional expiration date and an optional
 * display id.
 */
using Calvora.Common;
using System;

namespace Calvora.EvtaVel.Display.Preview
{
    [CopyRestrictions(CopyRestriction.Never)]
    public class DisplayPreviewLink : BaseEntity
    {
        public long? DisplayId { get; set; }

        public string Guid { get; set; }

        public string LinkId { get; set; }

        public DateTimeOffset? ExpirationDate { get; set; }

    }
}
