/*
 * Builds preview displays for urgent messages. One type previews a single urgent message config
 * drawn with a template; the other wraps a player's whole list of urgent messages. Both return an
 * active display definition whose UrgentMessage list carries the configs, sized either from a
 * template or from explicit Width and Height.
 */
using Calvora.Common;
using Calvora.EvtaVel.Data.Messages;
using Calvora.EvtaVel.Template;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Calvora.EvtaVel.Display.Preview
{
    public class PreviewDisplayUrgentMessage : BaseEntity, IPreviewDisplay
    {
        public Int64 UrgentMessageId { get; set; }

        public long TemplateId { get; set; }

        [IgnoreDataMember]
        [RelatedEntity(RelationType.Requirement, "TemplateId")]
        public TemplateDefinition Template { get; set; }

        /// <summary>
        /// When not loaded, GetDisplayDefinition builds a config of its own from Template and
        /// TemplateId and stores it here.
        /// </summary>
        [IgnoreDataMember]
        [RelatedEntity(RelationType.Requirement, "UrgentMessageId")]
        public UrgentMessageConfig UrgentMessageConfig { get; set; }

        public long DummyDisplayId { get; set; }


        public DisplayDefinition GetDisplayDefinition()
        {
            // The new config is assigned to the property, so later calls reuse it. On either path
            // UrgentMessageConfig.Template is dereferenced below for the size, so it must be set.
            if(UrgentMessageConfig == null)
            {
                UrgentMessageConfig = new UrgentMessageConfig
                {
                    Id = -1,
                    Active = true,
                    LastUpdate = DateTimeOffset.Now,
                    Template = Template,
                    TemplateId = TemplateId
                };
            }
            else
            {
                // Activates the loaded config in place, changing the related entity itself.
                UrgentMessageConfig.Active = true;
            }

            return new DisplayDefinition
            {
                Active = true,
                Id = DummyDisplayId,
                PlayerId = -1,
                Name = UrgentMessageId + "_Preview",
                ResolutionWidth = UrgentMessageConfig.Template.Width,
                ResolutionHeight = UrgentMessageConfig.Template.Height,
                UrgentMessage =
                [
                    UrgentMessageConfig,
                ],

                TemplateLinks = new List<DisplayTemplateLink>()
                {
                    new DisplayTemplateLink()
                    {
                        // The only template link carries just a template sized like the urgent
                        // message template. Its other fields stay at their defaults.
                        Template = new TemplateDefinition
                        {
                            Width = UrgentMessageConfig.Template.Width,
                            Height = UrgentMessageConfig.Template.Height
                        }
                    }
                }
            };
        }

        public override object GetIdentifier()
        {
            return UrgentMessageId;
        }

        public DateTimeOffset LastUpdate { get; } = DateTimeOffset.Now;
    }

    /// <summary>
    /// Shows a player's urgent messages at an explicit size; this display has no template links.
    /// </summary>
    public class PreviewDisplayUrgentMessages : BaseEntity, IPreviewDisplay
    {
        public long PlayerId { get; set; }
        public List<UrgentMessageConfig> UrgentMessages { get; set; }

        public string? LanguageCode { get; set; }
        public long? ColorThemeId { get; set; }

        [IgnoreDataMember]
        [RelatedEntity(RelationType.Requirement, "ColorThemeId")]
        public ColorTheme? ColorTheme { get; set; }

        public long? Width { get; set; }
        public long? Height { get; set; }


        public long DummyDisplayId { get; set; }



        /// <summary>
        /// Width and Height must be set, since .Value throws InvalidOperationException on null.
        /// UrgentMessages goes in as the same list instance, and Name follows PlayerId, so 7 gives
        /// "7_Preview".
        /// </summary>
        public DisplayDefinition GetDisplayDefinition()
        {
            return new DisplayDefinition()
            {
                Active = true,
                Id = DummyDisplayId,
                PlayerId = PlayerId,
                Name = PlayerId + "_Preview",
                ResolutionWidth = (int)Width.Value,
                ResolutionHeight = (int)Height.Value,
                UrgentMessage = UrgentMessages,
            };
        }

        /// <summary>
        /// Previews for the same player share this identifier.
        /// </summary>
        public override object GetIdentifier()
        {
            return PlayerId;
        }

        public DateTimeOffset LastUpdate { get; } = DateTimeOffset.Now;
    }
}
