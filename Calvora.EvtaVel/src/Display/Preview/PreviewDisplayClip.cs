/*
 * Turns a single clip into a complete one-zone display definition that a preview can play.
 * GetDisplayDefinition puts the clip in a playlist, puts the playlist in the single full-size zone
 * of a one-playlist template, and puts that template on one active template link valid from today
 * for a month. Width and Height size the display, the template and the playlist alike, while
 * ColorTheme and LanguageCode are copied onto the link. GetIdentifier keys the preview by ClipId
 * alone.
 */
using Calvora.Common;
using Calvora.EvtaVel.Components;
using Calvora.EvtaVel.Playlist.Clips;
using Calvora.EvtaVel.Playlist;
using Calvora.EvtaVel.Playlist.Transitions;
using Calvora.EvtaVel.Template;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Calvora.EvtaVel.Display.Preview
{
    public class PreviewDisplayClip : BaseEntity, IPreviewDisplay
    {
        public Int64 PlayerId { get; set; }

        public Int64 ClipId { get; set; }

        /// <summary>
        /// Excluded from data-contract serialization and tied to ClipId as a required related
        /// entity. GetDisplayDefinition puts this object, as it is, into the playlist's clip list.
        /// </summary>
        [IgnoreDataMember]
        [RelatedEntity(RelationType.Requirement, "ClipId")]
        public Clip Clip { get; set; }

        public string? LanguageCode { get; set; }

        public long? ColorThemeId { get; set; }

        [IgnoreDataMember]
        [RelatedEntity(RelationType.Requirement, "ColorThemeId")]
        public ColorTheme? ColorTheme { get; set; }

        /// <summary>
        /// Both must hold a value before GetDisplayDefinition is called. It reads Width.Value and
        /// Height.Value, which throw InvalidOperationException when null.
        /// </summary>
        public long? Width { get; set; }
        public long? Height { get; set; }


        /// <summary>
        /// Becomes the Id of the generated display definition.
        /// </summary>
        public long DummyDisplayId { get; set; }



        /// <summary>
        /// Builds a new object graph on every call. Name follows ClipId, so ClipId 42 gives
        /// "42_Preview".
        /// </summary>
        public DisplayDefinition GetDisplayDefinition()
        {
            return new DisplayDefinition()
            {
                Active = true,
                Id = DummyDisplayId,
                PlayerId = PlayerId,
                Name = ClipId + "_Preview",
                ResolutionWidth = (int)Width.Value,
                ResolutionHeight = (int)Height.Value,
                TemplateLinks =
                [
                    new()
                    {
                        Active = true,
                        DynamicFieldList = [],
                        ColorThemes =
                        [
                            new DisplayTemplateLinkColorTheme()
                            {
                                ColorTheme = ColorTheme,
                            }
                        ],
                        LanguageCode = LanguageCode,
                        ValidityDates =
                        [
                            new DisplayDates()
                            {
                                // Read on each call, so the window runs from midnight today to the
                                // same day next month. AddMonths clamps the day, so a call on 31
                                // January ends on the last day of February.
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
                            Width = (int)Width.Value,
                            Height = (int)Height.Value,
                            DataSources = new List<TemplateDataSourceLink>(),
                            Definition = "<?xml version=\"1.0\"?><objects>\r\n <playlist>\r\n <id>" + ClipId + "_Zone" + "</id>\r\n <depth>0</depth>\r\n </playlist>\r\n</objects>",
                        },
                        Components =
                        [
                        ],

                        Playlists =
                        [
                            new DisplayTemplateLinkPlaylist()
                            {
                                // Its Name and the playlist id in the template Definition above
                                // are both ClipId + "_Zone" (ClipId 42 gives "42_Zone"). This
                                // keeps the zone declared in the template and the component
                                // carrying the playlist on one name, so change them together.
                                TemplateComponent = new TemplateComponent()
                                {
                                    Name = ClipId + "_Zone",
                                    X = 0,
                                    Y = 0,
                                },
                                TemplateComponentId = -3,
                                Playlist = new PlaylistDefinition()
                                {
                                    PreferredHeight = (int)Height.Value,
                                    PreferredWidth= (int)Width.Value,
                                    Id = -4,
                                    TransitionType = TransitionType.None,
                                    TransitionLength = 0M,
                                    Clips = [Clip],
                                }
                            }
                        ],
                    }
                ],
            };
        }

        /// <summary>
        /// Two previews of the same clip share this identifier even when their size, theme or
        /// language differ.
        /// </summary>
        public override object GetIdentifier()
        {
            return ClipId;
        }

        /// <summary>
        /// Set once when the object is created and never changed, so repeated GetDisplayDefinition
        /// calls don't move it.
        /// </summary>
        public DateTimeOffset LastUpdate { get; } = DateTimeOffset.Now;
    }
}
