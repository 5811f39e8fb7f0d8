/*
 * Builds a full-screen preview display for one message. GetDisplayDefinition puts the loaded
 * message, or an empty-titled one when none is loaded, into a generated message collection. That
 * collection goes into a single message clip drawn with MessageCollectionTemplate, and the clip is
 * wrapped in a one-zone playlist, template and template link valid from today for a month.
 * MessageCollectionTemplate's width and height size every level, so it must be loaded before the
 * call. Names and zone ids derive from MessageId, which is also the identifier.
 */
using Calvora.Common;
using Calvora.EvtaVel.Components;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Data.Messages;
using Calvora.EvtaVel.Playlist;
using Calvora.EvtaVel.Playlist.Clips;
using Calvora.EvtaVel.Playlist.Transitions;
using Calvora.EvtaVel.Template;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Calvora.EvtaVel.Display.Preview
{
    public class PreviewDisplayMessage : BaseEntity, IPreviewDisplay
    {
        /// <summary>
        /// Keys both the Message relation and the identifier. It is also written into the clip's
        /// MessageClipItem even when Message is not loaded.
        /// </summary>
        public Int64 MessageId { get; set; }

        [IgnoreDataMember]
        [RelatedEntity(RelationType.Requirement, "MessageId")]
        public MessageItem? Message { get; set; }


        /// <summary>
        /// Key for MessageCollectionTemplate. GetDisplayDefinition dereferences that template
        /// without a null check for the sizes and for the clip's template.
        /// </summary>
        public long MessageCollectionTemplateId { get; set; }

        [IgnoreDataMember]
        [RelatedEntity(RelationType.Requirement, "MessageCollectionTemplateId")]
        public TemplateDefinition MessageCollectionTemplate { get; set; }
        /// <summary>
        /// When ColorTheme is not loaded, the template link gets null ColorThemes rather than an
        /// empty list.
        /// </summary>
        public long? ColorThemeId { get; set; }

        [IgnoreDataMember]
        [RelatedEntity(RelationType.Requirement, "ColorThemeId")]
        public ColorTheme? ColorTheme { get; set; }

        /// <summary>
        /// Copied to the template link's LanguageCode.
        /// </summary>
        public string DisplayLinkLanguage { get; set; }


        /// <summary>
        /// Becomes the Id of the generated display definition.
        /// </summary>
        public long DummyDisplayId { get; set; }



        /// <summary>
        /// Every call builds a new graph, but the loaded Message object itself is modified and
        /// placed in it, not copied.
        /// </summary>
        public DisplayDefinition GetDisplayDefinition()
        {
            List<MessageItem> messages = new List<MessageItem>();
            // Marking the loaded message active changes the related entity in place, so anyone
            // else holding it sees the change.
            if (Message != null)
            {
                Message.Active = true;
                messages.Add(Message);
            }
            else
            {
                // With no message loaded, an active, always-shown message with an empty title
                // keeps the collection non-empty, so messages.First() below cannot throw.
                messages.Add(new MessageItem()
                {
                    Active = true,
                    AlwaysShow = true,
                    LastUpdate = DateTimeOffset.Now,
                    Title = ""
                });
            }

            // PlayerId is fixed at -1 rather than taken from a field. Name follows MessageId, so
            // 15 gives "15_Preview".
            return new DisplayDefinition()
            {
                Active = true,
                Id = DummyDisplayId,
                PlayerId = -1,
                Name = MessageId + "_Preview",
                ResolutionWidth = MessageCollectionTemplate.Width,
                ResolutionHeight = MessageCollectionTemplate.Height,
                TemplateLinks =
                [
                    new()
                    {
                        Active = true,
                        DynamicFieldList = [],
                        ColorThemes = ColorTheme == null
                            ? null
                            : new List<DisplayTemplateLinkColorTheme>()
                            {
                                new DisplayTemplateLinkColorTheme()
                                {
                                    ColorTheme = ColorTheme,
                                }
                            },
                        LanguageCode = DisplayLinkLanguage,
                        ValidityDates =
                        [
                            new DisplayDates()
                            {
                                // Evaluated on each call, from midnight today through the same day
                                // next month, matching the clip dates further down.
                                StartDate = DateTime.Today,
                                EndDate = DateTime.Today.AddMonths(1),
                            }
                        ],
                        Playlength = 0,
                        TransitionType = TransitionType.None,
                        TransitionDuration = 0M,
                        Template = new TemplateDefinition()
                        {
                            Id = -2,
                            Width = MessageCollectionTemplate.Width,
                            Height= MessageCollectionTemplate.Height,
                            Definition = "<?xml version=\"1.0\"?><objects>\r\n <playlist>\r\n <id>" + MessageId + "_Zone" + "</id>\r\n <depth>0</depth>\r\n </playlist>\r\n</objects>",
                        },
                        Components =
                        [
                        ],

                        Playlists =
                        [
                            new DisplayTemplateLinkPlaylist()
                            {
                                // Name equals the playlist id in the template Definition above,
                                // both "{MessageId}_Zone", so the zone and the component carrying
                                // the playlist match. Change them together.
                                TemplateComponent = new TemplateComponent()
                                {
                                    Name = MessageId + "_Zone",
                                    X = 0,
                                    Y = 0,
                                },
                                TemplateComponentId= -3,

                                Playlist = new PlaylistDefinition()
                                {
                                    PreferredHeight = MessageCollectionTemplate.Height,
                                    PreferredWidth= MessageCollectionTemplate.Width,
                                    Id = -4,
                                    TransitionType = TransitionType.None,
                                    TransitionLength = 0M,
                                    Clips = 
                                    [
                                        new MessageClip()
                                        {
                                            // Id 1 is the value that MessageClipId refers to in
                                            // MessagesToShow below. The title comes from the first
                                            // and only message, so the empty-titled message yields
                                            // an empty ClipTitle.
                                            Id = 1,
                                            ClipTitle = messages.First().Title,
                                            TransitionType = TransitionType.None,
                                            TransitionDuration = 0M,
                                            ValidityDates =
                                            [
                                                new ClipDates()
                                                {
                                                    StartDate = DateTime.Today,
                                                    EndDate = DateTime.Today.AddMonths(1),
                                                }
                                            ],
                                            PlayLength = 0U,
                                            ClipDynamicFieldList = null,
                                            PlayFullScreen = true,
                                            PlayAllInASingleSlide = false,
                                            ShuffleData = false,

                                            TemplateId = MessageCollectionTemplate.Id,
                                            Template = MessageCollectionTemplate,

                                            MessagesToShow = new List<MessageClipItem>()
                                            {
                                                new MessageClipItem()
                                                {
                                                    // Points back at the clip with Id 1 and names
                                                    // MessageId as the item, also when the collection
                                                    // holds the empty-titled message built above.
                                                    MessageClipId = 1,
                                                    MessageItemId = MessageId,
                                                }
                                            },

                                            MessageCollection = new MessageCollection()
                                            {
                                                Generated = MessageCollectionGenerated.InstantMessageGenerated,
                                                Messages = messages
                                            }
                                        },
                                    ],
                                }
                            }
                        ],
                    }
                ],
            };
        }

        /// <summary>
        /// Previews of the same message share this identifier whatever template, theme or language
        /// they use.
        /// </summary>
        public override object GetIdentifier()
        {
            return MessageId;
        }

        /// <summary>
        /// Set once at construction.
        /// </summary>
        public DateTimeOffset LastUpdate { get; } = DateTimeOffset.Now;
    }
}
