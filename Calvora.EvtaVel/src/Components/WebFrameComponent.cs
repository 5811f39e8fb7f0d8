using System.Runtime.Serialization;
using Calvora.EvtaVel.Attributes;
using Calvora.EvtaVel.Files;

namespace Calvora.EvtaVel.Components
{
    /// <summary>
    /// A template web component showing a web address, with an optional file played while the
    /// address is unreachable.
    /// </summary>
    [ComponentType(TemplateComponentTypes.WebComponent)]
    public class WebFrameComponent : TemplateComponentConfiguration, IWebComponentSharedConfigurations
    {
        public static bool ValidateType(string compType) => System.Enum.TryParse(compType, out TemplateComponentTypes type) && type == TemplateComponentTypes.WebComponent;

        public WebFrameComponent()
        {
            ComponentType = TemplateComponentTypes.WebComponent;
        }

        public string Url { get; set; }

        public bool MainAdressValidation { get; set; }

        public int ValidationInterval { get; set; }

        public int ValidationTimeout { get; set; }

        public bool ValidateExtraURLs { get; set; }

        public string ExtraUrls { get; set; }

        [FileId]
        public long LinkedFileId { get; set; }

        [IgnoreDataMember]
        [RelatedEntity(RelationType.Parent, nameof(LinkedFileId))]
        public File LinkedFile { get; set; }

        /// <summary>
        /// The id the template definition gives the component, which is its template component's
        /// name.
        /// </summary>
        public string ComponentId => TemplateComponent?.Name;
    }
}
