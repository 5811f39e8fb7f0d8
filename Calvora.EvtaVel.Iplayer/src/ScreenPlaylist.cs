using System;
using System.Collections.Generic;
using System.Linq;
using Calvora.EvtaVel.Iplayer.ModelDefinition;
using Calvora.EvtaVel.Iplayer.XmlToJsonConverterUtil;

namespace Calvora.EvtaVel.Iplayer
{
    /// <summary>
    /// What a display plays: one clip per template link in position order, and its urgent
    /// messages.
    /// </summary>
    public class ScreenPlaylist
    {
        public string Id { get; set; }

        public List<ScreenClip> Elements { get; set; } = new List<ScreenClip>();

        public List<IplayerUrgentMessageConfig> UrgentMessages { get; set; } = new List<IplayerUrgentMessageConfig>();

        public DateTimeOffset LastUpdate { get; set; }

        public ScreenPlaylist()
        {
        }

        public ScreenPlaylist(Display.DisplayDefinition display)
        {
            Id = display.Id.ToString();
            LastUpdate = display.LastUpdate;
            foreach (var link in display.TemplateLinks.OrderBy(l => l.Position))
            {
                // As in IplayerUpdate.AddDisplayLink: without a template definition, an empty dictionary is passed on.
                Dictionary<string, object> xmlDictionary = link.Template is not null && link.Template.Definition is not null ? XmlToJsonDefinitionConverter.InitialConvert(link.Template.Definition) : [];
                Elements.Add(new ScreenClip(link, xmlDictionary));
            }
            UrgentMessages = display.UrgentMessage.Where(m => !m.Deleted).Select(m => new IplayerUrgentMessageConfig(m)).ToList();
        }
    }
}
