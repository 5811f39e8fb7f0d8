using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.Files;
using Calvora.EvtaVel.Template;
using NJsonSchema.NewtonsoftJson.Converters;
using Newtonsoft.Json;

namespace Calvora.EvtaVel.Components
{
    /// <summary>
    /// The configuration of one template component on a display template link. Serialized
    /// configurations carry a "discriminator" property naming the concrete subtype. Each subtype
    /// has its own table and ids, so the entities crawler keys them by their runtime type.
    /// </summary>
    [Calvora.Common.Independent]
    [JsonConverter(typeof(JsonInheritanceConverter), "discriminator")]
    [KnownType(nameof(GetAllComponentTypes))]
    public class TemplateComponentConfiguration : BaseEntity, IBaseEntityWithDates
    {
        private static List<Type> _ComponentTypes;

        /// <summary>
        /// Built once per process from the loaded assemblies whose full name contains "Calvora".
        /// </summary>
        public static IEnumerable<Type> GetAllComponentTypes()
        {
            if (_ComponentTypes == null)
            {
                _ComponentTypes = AppDomain.CurrentDomain.GetAssemblies().Where(a => a.FullName.IndexOf("Calvora") != -1)
                    .SelectMany(a => a.DefinedTypes)
                    .Where(t => typeof(TemplateComponentConfiguration).IsAssignableFrom(t))
                    .Select(t => t.AsType())
                    .ToList();
            }
            return _ComponentTypes;
        }

        public static TemplateComponentTypes? GetComponentTypeFromType(Type type)
        {
            return (type.GetCustomAttributes(typeof(ComponentTypeAttribute), false).FirstOrDefault() as ComponentTypeAttribute)?.ComponentType;
        }

        public TemplateComponentTypes ComponentType { get; set; }

        public long TemplateLinkId { get; set; }

        [IgnoreDataMember]
        public DisplayTemplateLink TemplateLink { get; set; }

        public long TemplateComponentId { get; set; }

        public TemplateComponent TemplateComponent { get; set; }

        public long? DataProviderId { get; set; }

        [IgnoreDataMember]
        public DataProviderConfiguration DataProvider { get; set; }

        [CreationDate]
        public DateTimeOffset CreationDate { get; set; }

        [ModificationDate]
        public DateTimeOffset LastUpdate { get; set; }

        /// <summary>
        /// Indicates whether the component's data should be retrieved for display.
        /// </summary>
        public virtual bool UseData => false;

        public virtual string UniqueIdentifier => null;

        /// <summary>
        /// The base component has no data of its own.
        /// </summary>
        public virtual Task<IDatasourceData> GetDataAsync(IFilenameProvider filenameProvider)
        {
            return Task.FromResult<IDatasourceData>(null);
        }
    }
}
