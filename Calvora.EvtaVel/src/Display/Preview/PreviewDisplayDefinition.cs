/*
 * Wraps a display definition already loaded through the DummyDisplayId relation and hands it back
 * unchanged from GetDisplayDefinition. DummyDisplayId also serves as the identifier.
 */
using Calvora.Common;
using System;
using System.Runtime.Serialization;

namespace Calvora.EvtaVel.Display.Preview
{
    public class PreviewDisplayDefinition : BaseEntity, IPreviewDisplay
    {       
        public long DummyDisplayId { get; set; }

        [IgnoreDataMember]
        [RelatedEntity(RelationType.Requirement, "DummyDisplayId")]
        public DisplayDefinition Display { get; set; }

        /// <summary>
        /// Returns the same instance held in Display, or null if it was not loaded.
        /// </summary>
        public DisplayDefinition GetDisplayDefinition()
        {
            return Display;
        }

        public override object GetIdentifier()
        {
            return DummyDisplayId;
        }

        public DateTimeOffset LastUpdate { get; } = DateTimeOffset.Now;
    }
}
