using System.Runtime.Serialization;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Template;

namespace Calvora.EvtaVel.Components
{
    /// <summary>
    /// A template component fed by an external data source. Its data comes from its data
    /// provider.
    /// </summary>
    [DataProviderInterface(typeof(IExternalDataComponentDataProvider))]
    [ComponentType(TemplateComponentTypes.ExternalData)]
    public class ExternalDataComponent : TemplateComponentConfiguration
    {
        public static bool ValidateType(string compType) => System.Enum.TryParse(compType, out TemplateComponentTypes type) && type == TemplateComponentTypes.ExternalData;

        public ExternalDataComponent()
        {
            ComponentType = TemplateComponentTypes.ExternalData;
        }

        public ExternalDataSettings ExternalDataSettings { get; set; }

        /// <summary>
        /// The template data source this component fills, matched on its name.
        /// </summary>
        [IgnoreDataMember]
        public TemplateDataSourceLink TemplateDataSourceLink { get; set; }

        public override bool UseData => true;

        public override string UniqueIdentifier => ExternalDataSettings?.GetUniqueIdentifier(TemplateDataSourceLink);
    }
}
