/*
 * Builds a one-zone preview display for a player from a list of clips. GetDisplayDefinition puts
 * the clip list in a playlist, the playlist in a single full-size zone, and the zone on one active
 * template link valid from today for a month. Width and Height set the size at every level. Names
 * and zone ids derive from PlayerId, which is also the identifier.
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
    public class PreviewDisplayClips : BaseEntity, IPreviewDisplay
    {
        public long PlayerId { get; set; }
        /// <summary>
        /// Handed to the playlist as the same list instance, so items added or removed here later
        /// also show up in a definition that was already built.
        /// </summary>
        public List<Clip> Clips { get; set; }

        public string? LanguageCode { get; set; }
        public long? ColorThemeId { get; set; }

        [IgnoreDataMember]
        [RelatedEntity(RelationType.Requirement, "ColorThemeId")]
        public ColorTheme? ColorTheme { get; set; }

        /// <summary>
        /// Required before GetDisplayDefinition: both are read through .Value, which throws
        /// InvalidOperationException when null.
        /// </summary>
        public long? Width { get; set; }
        public long? Height { get; set; }


        /// <summary>
        /// Used as the Id of the generated display definition.
        /// </summary>
        public long DummyDisplayId { get; set; }



        /// <summary>
        /// Name and zone follow PlayerId: PlayerId 7 gives "7_Preview" and "7_Zone".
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
                                // Evaluated on each call, giving a window from midnight today to
                                // the same day next month.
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
                            Definition = "<?xml version=\"1.0\"?><objects>\r\n <playlist>\r\n <id>" + $"{PlayerId}_Zone" + "</id>\r\n <depth>0</depth>\r\n </playlist>\r\n</objects>",
                        },
                        Components =
                        [
                        ],

                        Playlists =
                        [
                            new DisplayTemplateLinkPlaylist()
                            {
                                // Name matches the playlist id written into the template
                                // Definition above, both "{PlayerId}_Zone", so the zone and the
                                // component holding the playlist line up. Change both together.
                                TemplateComponent = new TemplateComponent()
                                {
                                    Name = PlayerId + "_Zone",
                                    X = 0,
                                    Y = 0,
                                },
                                Playlist = new PlaylistDefinition()
                                {
                                    PreferredHeight = (int)Height.Value,
                                    PreferredWidth= (int)Width.Value,
                                    Id = -4,
                                    TransitionType = TransitionType.None,
                                    TransitionLength = 0M,
                                    Clips= Clips,
                                }
                            }
                        ],
                    }
                ],
            };
        }

        /// <summary>
        /// Previews for the same player share this identifier regardless of clips, size or theme.
        /// </summary>
        public override object GetIdentifier()
        {
            return PlayerId;
        }

        /// <summary>
        /// Fixed at construction.
        /// </summary>
        public DateTimeOffset LastUpdate { get; } = DateTimeOffset.Now;
    }
}
