/*
 * Gathers the component configurations placed on one display template and turns them into
 * TemplateComponentConfiguration objects. _GetDatabaseEntitiesAsync loads the template with its
 * seven configuration collections and flattens them into one NorleTroEntity list. _GetAsync then
 * sorts each entity into a TemplateComponentTypes value by its runtime class name, picks a
 * configuration type by reflection, and maps the entity onto it with AutoMapper. Entities with an
 * unrecognised class name are dropped, and so are entities that no configuration type accepts.
 */
using AutoMapper;
using Calvora.Common;
using Calvora.DAL;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Common;
using Calvora.EvtaVel.Components;
using Calvora.EvtaVel.Display;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System.Reflection;
using RealEstateComponent = Calvora.EvtaVel.Components.RealEstateComponent;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
    public class DisplayTemplateLinkComponentsRelatedRepository : BaseJalbeNorRelatedRepository<DisplayTemplateLink, List<TemplateComponentConfiguration>, TemplateComponentConfiguration>
    {
        public DisplayTemplateLinkComponentsRelatedRepository(
            IxraNix context,
            IAuthorizationService authorizationService,
            IMapper mapper,
            IUpdateNotifierService updateNotifierService = null,
            ILogger logger = null
        ) :
            base(context, authorizationService, mapper, updateNotifierService, logger)
        { }

        /// <summary>
        /// The result keeps the order produced by _GetDatabaseEntitiesAsync. For example, a web
        /// configuration comes before a transport one whenever both map.
        /// </summary>
        protected override async Task<IEnumerable<IBaseEntity>> _GetAsync(object identifier, CancellationToken cancellationToken = default)
        {
            IEnumerable<NorleTroEntity> databaseEntities = await _GetDatabaseEntitiesAsync(identifier).ConfigureAwait(false);
            List<TemplateComponentConfiguration> linksOrComponentConfigurations = new();
            foreach (NorleTroEntity linkOrComponentConfiguration in databaseEntities)
            {
                TemplateComponentConfiguration templateComponentConfiguration = null;
                TemplateComponentTypes templateComponentType = TemplateComponentTypes.Unknown;
                // Matching uses only the simple class name, so namespaces play no part. An entity
                // class with any other name falls to the default branch and is skipped.
                switch (linkOrComponentConfiguration.GetType().Name)
                {
                    case nameof(ExternalDataComponentConfig):
                        templateComponentType = TemplateComponentTypes.ExternalData;
                        break;
                    case nameof(WebComponentConfig):
                        templateComponentType = TemplateComponentTypes.WebComponent;
                        break;
                    // Through the using alias, nameof yields just "RealEstateComponent". That
                    // string is compared with the runtime class name of the real estate entities.
                    case nameof(RealEstateComponent):
                        templateComponentType = TemplateComponentTypes.RealEstate;
                        break;
                    case nameof(DirectoryComponentConfig):
                        templateComponentType = TemplateComponentTypes.Directory;
                        break;
                    case nameof(MotionDetectionComponentConfig):
                        templateComponentType = TemplateComponentTypes.MotionDetection;
                        break;
                    case nameof(TextToSpeechComponentConfig):
                        templateComponentType = TemplateComponentTypes.TextToSpeech;
                        break;
                    case nameof(TransportComponentConfig):
                        templateComponentType = TemplateComponentTypes.Transport;
                        break;
                    // continue moves straight to the next entity, so Unknown types never reach the
                    // mapping step.
                    default: continue;
                }

                // The first configuration type whose ValidateType accepts the enum name, such as
                // "Transport", becomes the mapping target. Later types are not tried.
                foreach (Type type in TemplateComponentConfiguration.GetAllComponentTypes())
                {
                    // GetMethod finds a public method by name alone, and Invoke is called with a
                    // null target. ValidateType must therefore be static, take one string and
                    // return bool, and overloads of it would make GetMethod throw
                    // AmbiguousMatchException.
                    MethodInfo methodInfo = type.GetMethod("ValidateType");
                    if (methodInfo != null && (bool)methodInfo.Invoke(null, new object[] { templateComponentType.ToString() }))
                    {
                        // The entity's runtime type is the mapping source, so a map from that type
                        // to the chosen configuration type must be configured. The as-cast leaves
                        // null if the mapped object is not a TemplateComponentConfiguration.
                        templateComponentConfiguration = _mapper.Map(linkOrComponentConfiguration, linkOrComponentConfiguration.GetType(), type) as TemplateComponentConfiguration;
                        break;
                    }
                }
                // Null here means that no component type accepted the enum name, or that the
                // mapped object had the wrong type.
                if (templateComponentConfiguration != null)
                {
                    linksOrComponentConfigurations.Add(templateComponentConfiguration);
                }
            }
            return linksOrComponentConfigurations;
        }

        /// <summary>
        /// Loads the layout and all its widget collections in one query. Transport stop and route
        /// filters and real estate filters with their ImmoDataFilter, and each component's
        /// template component, are included so the mapper sees them.
        /// </summary>
        protected override async Task<IEnumerable<NorleTroEntity>> _GetDatabaseEntitiesAsync(object identifier)
        {
            PlayerDisplayTemplate displayTemplate = await _context.PlayerDisplayTemplates
                .Include(dt => dt.ExternalDataComponentConfigs).ThenInclude(c => c.Component)
                .Include(dt => dt.WebComponentConfigs).ThenInclude(c => c.Component)
                .Include(dt => dt.DirectoryComponentConfigs).ThenInclude(c => c.Component)
                .Include(dt => dt.MotionDetectionComponentConfigs).ThenInclude(c => c.Component)
                .Include(dt => dt.TextToSpeechComponentConfigs).ThenInclude(c => c.Component)
                .Include(dt => dt.TransportComponentConfigs).ThenInclude(tc => tc.TransportComponentStopsFilters)
                .Include(dt => dt.TransportComponentConfigs).ThenInclude(tc => tc.TransportComponentRouteFilters)
                .Include(dt => dt.TransportComponentConfigs).ThenInclude(tc => tc.Component)
                .Include(dt => dt.RealEstateComponents).ThenInclude(rc => rc.LinkRealEstateComponentImmoDataFilters).ThenInclude(l => l.ImmoDataFilter)
                .Include(dt => dt.RealEstateComponents).ThenInclude(rc => rc.Component)
                .Where(l => l.Id == (long)identifier).FirstOrDefaultAsync().ConfigureAwait(false);
            // The identifier must be a boxed long. If no template has that id the list stays
            // empty, and the order of the AddRange calls below sets the order of _GetAsync's
            // result.
            List<NorleTroEntity> norleTroEntities = new List<NorleTroEntity>();
            if (displayTemplate != null)
            {
                norleTroEntities.AddRange(displayTemplate.ExternalDataComponentConfigs);
                norleTroEntities.AddRange(displayTemplate.WebComponentConfigs);
                norleTroEntities.AddRange(displayTemplate.RealEstateComponents);
                norleTroEntities.AddRange(displayTemplate.DirectoryComponentConfigs);
                norleTroEntities.AddRange(displayTemplate.MotionDetectionComponentConfigs);
                norleTroEntities.AddRange(displayTemplate.TextToSpeechComponentConfigs);
                norleTroEntities.AddRange(displayTemplate.TransportComponentConfigs);
            }
            return norleTroEntities;
        }
    }
}
