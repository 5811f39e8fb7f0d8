/*
 * Builds a full-screen preview display for a single template. GetDisplayDefinition places one
 * static clip showing Template inside a playlist, fills a one-zone wrapper template with that
 * playlist, and puts it on a single active template link valid from today for a month. Template's
 * width and height size the display, the wrapper template and the playlist, so Template must be
 * loaded before the call. The identifier is TemplateId.
 */
using Calvora.Common;
using Calvora.EvtaVel.Components;
using Calvora.EvtaVel.Playlist;
using Calvora.EvtaVel.Playlist.Clips;
using Calvora.EvtaVel.Playlist.Transitions;
using Calvora.EvtaVel.Template;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Calvora.EvtaVel.Display.Preview
{
    public class PreviewDisplayTemplate : BaseEntity, IPreviewDisplay
    {
        /// <summary>
        /// Key for Template and the identifier. It also goes into the preview's Name, so 9 gives
        /// "9_Preview".
        /// </summary>
        public long TemplateId { get; set; }

        [IgnoreDataMember]
        [RelatedEntity(RelationType.Requirement, "TemplateId")]
        public TemplateDefinition Template { get; set; }
        /// <summary>
        /// When ColorTheme is not loaded, ColorThemes on the link is null, not an empty list.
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
        /// Used as the generated display's Id.
        /// </summary>
        public long DummyDisplayId { get; set; }



        /// <summary>
        /// Each call builds a new graph that holds the loaded Template object itself as the clip's
        /// template.
        /// </summary>
        public DisplayDefinition GetDisplayDefinition()
        {
            return new DisplayDefinition()
            {
                Active = true,
                Id = DummyDisplayId,
                PlayerId = -1,
                Name = TemplateId + "_Preview",
                ResolutionWidth = Template.Width,
                ResolutionHeight = Template.Height,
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
                                // Read on each call, from midnight today to the same day next
                                // month. AddMonths clamps the day, so 31 March ends on 30 April.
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
                            Width = Template.Width,
                            Height= Template.Height,
                            Definition = "<?xml version=\"1.0\"?><objects>\r\n <playlist>\r\n <id>" + (-3) + "_Zone" + "</id>\r\n <depth>0</depth>\r\n </playlist>\r\n</objects>",
                        },
                        Components =
                        [
                        ],

                        Playlists =
                        [
                            new DisplayTemplateLinkPlaylist()
                            {
                                // The zone name here does not depend on any id: (-3) + "_Zone"
                                // concatenates to "-3_Zone". That is the same text written as the
                                // playlist id in the wrapper Definition above, and -3 is also the
                                // TemplateComponentId below, so all three change together.
                                TemplateComponent = new TemplateComponent()
                                {
                                    Name = (-3) + "_Zone",
                                    X = 0,
                                    Y = 0,
                                },
                                TemplateComponentId= -3,
                                Playlist = new PlaylistDefinition()
                                {
                                    PreferredHeight = Template.Height,
                                    PreferredWidth= Template.Width,
                                    Id = -4,
                                    TransitionType = TransitionType.None,
                                    TransitionLength = 0M,
                                    Clips = 
                                    [
                                        new StaticClip()
                                        {
                                            // The static clip shows Template full screen with zero
                                            // play length, no dynamic fields and no shuffle. Its
                                            // dates repeat the link's window.
                                            Id = 1,                                            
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
                                            ShuffleData = false,
                                            Template = Template,
                                            TemplateId = Template?.Id
                                        }
                                    ],
                                }
                            }
                        ],
                    }
                ],
            };
        }

        /// <summary>
        /// Previews of the same template share this identifier regardless of theme or language.
        /// </summary>
        public override object GetIdentifier()
        {
            return TemplateId;
        }

        /// <summary>
        /// Fixed when the object is created.
        /// </summary>
        public DateTimeOffset LastUpdate { get; } = DateTimeOffset.Now;
    }
}
