/*
 * Builds a preview display that plays one existing playlist in a single full-size zone.
 * GetDisplayDefinition takes the size from Width and Height, or from the playlist's preferred size
 * when they are null. It then wraps the loaded Playlist in a one-zone template on one active
 * template link valid from today for a month. The link takes the ColorThemes list and LanguageCode
 * as given. PlaylistId supplies the names, the zone id and the identifier.
 */
using Calvora.Common;
using Calvora.EvtaVel.Components;
using Calvora.EvtaVel.Playlist;
using Calvora.EvtaVel.Playlist.Transitions;
using Calvora.EvtaVel.Template;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Calvora.EvtaVel.Display.Preview
{
    public class PreviewPlaylist : BaseEntity, IPreviewDisplay
    {
        public long PlayerId { get; set; }

        /// <summary>
        /// Optional overrides for the playlist's preferred size, applied separately for each axis.
        /// </summary>
        public Int32? Width { get; set; }
        public Int32? Height { get; set; }

        public string? LanguageCode { get; set; }

        public long? ColorThemeId { get; set; }

        [IgnoreDataMember]
        [RelatedEntity(RelationType.Requirement, "ColorThemeId")]
        public ColorTheme? ColorTheme { get; set; }

        public long PlaylistId { get; set; }

        [IgnoreDataMember]
        [RelatedEntity(RelationType.Requirement, "PlaylistId")]
        public PlaylistDefinition Playlist { get; set; }

        /// <summary>
        /// Assigned to the template link as the same list instance, null included.
        /// </summary>
        public List<DisplayTemplateLinkColorTheme> ColorThemes { get; set; }

        public long DummyDisplayId { get; set; }



        public DisplayDefinition GetDisplayDefinition()
        {
            // ?? reads the preferred size only when the override is null: Width 800 gives 800,
            // while a null Width with PreferredWidth 1920 gives 1920. Playlist therefore has to be
            // loaded for this step only when an override is missing.
            int width = Width ?? (Int32)Playlist.PreferredWidth;
            int height = Height ?? (Int32)Playlist.PreferredHeight;

            return new()
            {
                Active = true,
                Id = DummyDisplayId,
                PlayerId = -1,
                Name = PlaylistId + "_Preview",
                ResolutionWidth = width,
                ResolutionHeight = height,
                TemplateLinks =
                [
                    new()
                    {
                        Active = true,
                        DynamicFieldList = [],
                        ColorThemes = ColorThemes,
                        LanguageCode = LanguageCode,
                        ValidityDates =
                        [
                            new DisplayDates()
                            {
                                // Read on each call, from midnight today to the same day next
                                // month.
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
                            Width = width,
                            Height = height,
                            Definition = "<?xml version=\"1.0\"?><objects>\r\n <playlist>\r\n <id>" + $"{PlaylistId}_Zone" + "</id>\r\n <depth>0</depth>\r\n </playlist>\r\n</objects>",
                        },
                        Components =
                        [
                        ],

                        Playlists =
                        [
                            new DisplayTemplateLinkPlaylist()
                            {
                                // Name equals the playlist id in the template Definition above,
                                // both "{PlaylistId}_Zone", so the zone and the component match.
                                // Change them together.
                                TemplateComponent = new TemplateComponent()
                                {
                                    Name = PlaylistId + "_Zone",
                                    X = 0,
                                    Y = 0,
                                },
                                Playlist = Playlist
                            }
                        ],
                    }
                ],
            };
        }

        /// <summary>
        /// Previews of the same playlist share this identifier whatever their size, theme or
        /// language.
        /// </summary>
        public override object GetIdentifier()
        {
            return PlaylistId;
        }

        /// <summary>
        /// Set once at construction.
        /// </summary>
        public DateTimeOffset LastUpdate { get; } = DateTimeOffset.Now;
    }
}
