/*
 * Repository for template definitions that finds every object referencing a template and loads a
 * template together with its child collections. Parent lookup runs fifteen separate queries, ten
 * over clip tables and five over other owners, and appends all hits to one list in a fixed order.
 * Loading is split into two queries whose collections are copied onto the first result. Deletion
 * removes the input fields explicitly before the base delete.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Calvora.Common.DataHandler;
using Microsoft.Extensions.Logging;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Common;
using AutoMapper;
using System.Collections.Generic;
using Microsoft.EntityFrameworkCore;
using Calvora.EvtaVel.Template;
using Calvora.EvtaVel.Playlist.Clips;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.Data.Messages;
using Calvora.Common;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
    public class TemplateRepository : BaseJalbeNorRepository<TemplateDefinition, DAL.Entities.Template>
    {
        public TemplateRepository(IxraNix context, IAuthorizationService authorizationService, IRepositoryProvider repositoryProvider, IMapper mapper,  IUpdateNotifierService updateNotifierService = null, Microsoft.Extensions.Logging.ILogger logger = null) : base(context, authorizationService, repositoryProvider, mapper, updateNotifierService, logger)
        {

        }

        /// <summary>
        /// Every query compares against the identifier unboxed to long, so it must be a boxed long.
        /// One results list is shared by all calls, so entries appear grouped by source in the
        /// order of the calls below.
        /// </summary>
        public override async Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(Object identifier)
        {
            List<TypeWithIdentifier> results = new List<TypeWithIdentifier>();

            // Clip tables select PlaylistElementId, not their own Id, so each clip parent is
            // reported by its playlist element identifier under the Clip type. The nine other clip
            // queries below follow the same pattern.
            var messageClips = _context.MessageClips.Where(p => p.TemplateId == (long)identifier).Select(p => p.PlaylistElementId);
            await _GetParentsTypeWithIdentifierAsync<long, Clip>(messageClips, results, false).ConfigureAwait(false);

            // Message collections, urgent message configs, display template links and display
            // scenarios are reported by their own Id.
            var collections = _context.MessageCollection.Where(p => p.TemplateId == (long)identifier).Select(p => p.Id);
            await _GetParentsTypeWithIdentifierAsync<long, EvtaVel.Data.Messages.MessageCollection>(collections, results, false).ConfigureAwait(false);
            
            var playerUrgentMessageConfig = _context.PlayerUrgentMessageConfigs.Where(p => p.TemplateId == (long)identifier).Select(p => p.Id);
            await _GetParentsTypeWithIdentifierAsync<long, UrgentMessageConfig>(playerUrgentMessageConfig, results, false).ConfigureAwait(false);

            var externalDataClips = _context.ExternalDataClips.Where(p => p.TemplateId == (long)identifier).Select(p => p.PlaylistElementId);
            await _GetParentsTypeWithIdentifierAsync<long, Clip>(externalDataClips, results, false).ConfigureAwait(false);

            var immoClips = _context.ImmoClips.Where(p => p.TemplateId == (long)identifier).Select(p => p.PlaylistElementId);
            await _GetParentsTypeWithIdentifierAsync<long, Clip>(immoClips, results, false).ConfigureAwait(false);

            var templateClips = _context.TemplateClips.Where(p => p.TemplateId == (long)identifier).Select(p => p.PlaylistElementId);
            await _GetParentsTypeWithIdentifierAsync<long, Clip>(templateClips, results, false).ConfigureAwait(false);

            var weatherClips = _context.WeatherClips.Where(p => p.TemplateId == (long)identifier).Select(p => p.PlaylistElementId);
            await _GetParentsTypeWithIdentifierAsync<long, Clip>(weatherClips, results, false).ConfigureAwait(false);

            var directoryClips = _context.DirectoryClips.Where(p => p.TemplateId == (long)identifier).Select(p => p.PlaylistElementId);
            await _GetParentsTypeWithIdentifierAsync<long, Clip>(directoryClips, results, false).ConfigureAwait(false);

            var scheduleClips = _context.ScheduleClips.Where(p => p.TemplateId == (long)identifier).Select(p => p.PlaylistElementId);
            await _GetParentsTypeWithIdentifierAsync<long, Clip>(scheduleClips, results, false).ConfigureAwait(false);

            var transportClips = _context.TransportClips.Where(p => p.TemplateId == (long)identifier).Select(p => p.PlaylistElementId);
            await _GetParentsTypeWithIdentifierAsync<long, Clip>(transportClips, results, false).ConfigureAwait(false);

            var parkingClip = _context.ParkingClips.Where(p => p.TemplateId == (long)identifier).Select(p => p.PlaylistElementId);
            await _GetParentsTypeWithIdentifierAsync<long, Clip>(parkingClip, results, false).ConfigureAwait(false);

            var displayTemplateLink = _context.PlayerDisplayTemplates.Where(p => p.TemplateId == (long)identifier).Select(p => p.Id);
            await _GetParentsTypeWithIdentifierAsync<long, DisplayTemplateLink>(displayTemplateLink, results, false).ConfigureAwait(false);

            var displayScenario = _context.DisplayScenarios.Where(p => p.TemplateId == (long)identifier).Select(p => p.Id);
            await _GetParentsTypeWithIdentifierAsync<long, EvtaVel.Display.DisplayScenario>(displayScenario, results, false).ConfigureAwait(false);

            // The data group is the reverse case: the template row itself points to it, so the
            // query reads the template's DataGroupId. HasValue keeps a template without a group
            // from adding anything. This is the only call here that passes true.
            var dataGroup = _context.Templates.Where(p => p.Id == (long)identifier && p.DataGroupId.HasValue).Select(p => p.DataGroupId.Value);
            await _GetParentsTypeWithIdentifierAsync<long, Calvora.Common.DataGroup>(dataGroup, results, true).ConfigureAwait(false);

            var facebookClips = _context.FacebookClips.Where(p => p.TemplateId == (long)identifier).Select(p => p.PlaylistElementId);
            await _GetParentsTypeWithIdentifierAsync<long, Clip>(facebookClips, results, false).ConfigureAwait(false);

            return results;
        }
        protected override IQueryable<DAL.Entities.Template> GetQuery()
        {
            throw new NotImplementedException();
        }

        protected override async Task<DAL.Entities.Template> _GetDatabaseEntityAsync(Object identifier)
        {
            // The first query loads the bare template row. When no row has that id, the method
            // returns null without running the second query.
            DAL.Entities.Template dbEntity = await this._context.Templates.FirstOrDefaultAsync(t => t.Id == (long)identifier).ConfigureAwait(false);

            //Hemos de comprobar relaciones que por configuración de EF no pueden formar parte de la pimera query, pues provocarían unresultado en formato JSon válido (no asignaria bien las entre ellas). Si queremos traer todo en una query, hay que haceular este proceso manualmente
            if (dbEntity != null)
            {
                // The projection builds a throwaway Template that only carries the seven
                // collections. Its own scalar fields stay at their defaults and are never copied
                // back.
                var dbEntityLinkedResources = await this._context.Templates
                    .Include(t => t.TemplateLanguages)
                    .Include(t => t.TemplateInputFields)
                        .ThenInclude(f => f.TemplateInputFieldSelectValues) //Tememos que incluirlo de nuevo aqui pq de la anterior query no trae las asignaciones de la relación. Quizá mirando EF tracking...
                    .Where(t => t.Id == dbEntity.Id)
                    .Select(t => new DAL.Entities.Template()
                        {
                            TemplateInputFields = t.TemplateInputFields, 
                            TemplatesFontFamilies = t.TemplatesFontFamilies,
                            TemplateLanguages = t.TemplateLanguages,
                            TemplateComponents = t.TemplateComponents, 
                            TemplateFiles = t.TemplateFiles,
                            TemplateColorThemes = t.TemplateColorThemes,
                            TemplateDatasourceLinks = t.TemplateDatasourceLinks,
                        }
                    ).FirstOrDefaultAsync().ConfigureAwait(false);

                // Each assignment replaces the collection on the entity from the first query, so
                // only these seven navigations are filled. Any other navigation stays as the first
                // query left it.
                dbEntity.TemplateInputFields = dbEntityLinkedResources.TemplateInputFields;
                dbEntity.TemplatesFontFamilies = dbEntityLinkedResources.TemplatesFontFamilies;
                dbEntity.TemplateLanguages = dbEntityLinkedResources.TemplateLanguages;
                dbEntity.TemplateComponents = dbEntityLinkedResources.TemplateComponents;
                dbEntity.TemplateFiles = dbEntityLinkedResources.TemplateFiles;
                dbEntity.TemplateColorThemes = dbEntityLinkedResources.TemplateColorThemes;
                dbEntity.TemplateDatasourceLinks = dbEntityLinkedResources.TemplateDatasourceLinks;
            }

            return dbEntity;
        }

        /// <summary>
        /// Input fields are looked up by TemplateId and marked for removal in the same context
        /// before the base delete handles the template. A template with no input fields gives an
        /// empty range and changes nothing.
        /// </summary>
        protected override async Task _DeleteAsync(IBaseEntity resource, DAL.Entities.Template dbEntity)
        {
            //Delete manually the inputFIelds
            var templateInputFields = await this._context.TemplateInputFields.Where(f => f.TemplateId == dbEntity.Id).ToListAsync().ConfigureAwait(false);
            this._context.RemoveRange(templateInputFields);

            await base._DeleteAsync(resource, dbEntity).ConfigureAwait(false);
        }

    }
}
