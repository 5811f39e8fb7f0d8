/*
 * Previews one existing template link by wrapping it in an active display for PlayerId, sized from
 * the link's template. TemplateLink and its Template must be loaded, and TemplateLinkId serves as
 * the identifier.
 */
using Calvora.Common;
using System;
using System.Runtime.Serialization;

namespace Calvora.EvtaVel.Display.Preview
{
    public class PreviewDisplayTemplateLink : BaseEntity, IPreviewDisplay
    {
        public long PlayerId { get; set; }

        public long TemplateLinkId { get; set; }

        [IgnoreDataMember]
        [RelatedEntity(RelationType.Requirement, "TemplateLinkId")]
        public DisplayTemplateLink TemplateLink { get; set; }

        public Guid Guid { get; set; }

        public long DummyDisplayId { get; set; }


        public DisplayDefinition GetDisplayDefinition()
        {
            // Sets Active on the loaded link itself, so the link plays in the preview whatever its
            // stored state, and the shared object stays active after this call.
            TemplateLink.Active = true;

            return new()
            {
                Active = true,
                Id = DummyDisplayId,
                PlayerId = PlayerId,
                ResolutionWidth = TemplateLink.Template.Width,
                ResolutionHeight = TemplateLink.Template.Height,
                TemplateLinks =
                [
                    TemplateLink
                ]
            };
        }

        public override object GetIdentifier()
        {
            return TemplateLinkId;
        }

        public DateTimeOffset LastUpdate { get; } = DateTimeOffset.Now;
    }
}
