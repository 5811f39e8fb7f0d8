/*
 * Repository for template data sources that turns each database row into the matching domain
 * subtype, chosen by the row's external data type. Reads go through the base loaders and then
 * through ParseEntry, which picks a Csv, Excel or plain data source mapping. The static GetQuery
 * and ParseEntry take the context or mapper as arguments, so they can be used without an instance.
 * Parent lookup reports the link rows that reference a data source, not the templates themselves.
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
using Calvora.EvtaVel;
using Calvora.EvtaVel.Data;
using Calvora.Common;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
    public class TemplateDataSourceRepository : BaseJalbeNorNumericalRepository<TemplateDataSource, DAL.Entities.TemplateDatasource>
    {
        protected override Calvora.Common.ObjectPermissionsObjectType ObjectShareType => Calvora.Common.ObjectPermissionsObjectType.DATASOURCE;
        public TemplateDataSourceRepository(IxraNix context, IAuthorizationService authorizationService, IRepositoryProvider repositoryProvider, IMapper mapper, IUpdateNotifierService updateNotifierService = null, Microsoft.Extensions.Logging.ILogger logger = null) : base(context, authorizationService, repositoryProvider, mapper, updateNotifierService, logger)
        {

        }

        /// <summary>
        /// Requiere Includes personalizados para traer la propiedad ExternarlParams que es diferente en cada entidad
        /// </summary>
        /// <param name="identifier"></param>
        /// <returns></returns>
        public override async Task<IBaseEntity> GetAsync(object identifier, System.Threading.CancellationToken cancellationToken = default)
        {
            // Unlike a plain mapping, the row is run through ParseEntry, so callers get the Csv or
            // Excel subtype. When no row matches, the result is null.
            var dbEntity = await this._GetDatabaseEntityAsync(identifier).ConfigureAwait(false);
            if (dbEntity != null)
            {
                return ParseEntry(dbEntity, this._mapper);
            }
            else
            {
                return null;
            }
        }

        public override async Task<IEnumerable<IBaseEntity>> GetByListAsync(IEnumerable<Object> identifiers, System.Threading.CancellationToken cancellationToken = default)
        {
            var templateDataSources = new List<TemplateDataSource>();
            // Rows that ParseEntry maps to null are dropped, so the list can hold fewer items than
            // the number of identifiers given.
            var dbDatasources = await this._GetDatabaseEntitiesAsync(identifiers).ConfigureAwait(false);
            foreach (var ds in dbDatasources)
            {
                var parsedEntity = ParseEntry(ds, _mapper);
                if (parsedEntity != null)
                {
                    templateDataSources.Add(parsedEntity);
                }
            }
            return templateDataSources;

        }

        protected override IQueryable<TemplateDatasource> GetQuery()
        {
            return GetQuery(this._context);
        }

        /// <summary>
        /// Both spec collections are included for every row, whatever its type, so the Excel or Csv
        /// specific settings are loaded when ParseEntry maps the row to its subtype.
        /// </summary>
        public static IQueryable<TemplateDatasource> GetQuery(IxraNix context)
        {
            return context.TemplateDatasources
                .Include(t => t.TemplateExcelDataSourceSpecs)
                .Include(t => t.TemplateCsvDataSourceSpecs);
        }

        public static TemplateDataSource ParseEntry(TemplateDatasource dbEntry, IMapper mapper)
        {
            if (dbEntry == null)
            {
                return null;
            }
            TemplateDataSource templateDataSource = null;
            // A stored value of Csv maps to TemplateCsvDataSource and Excel maps to
            // TemplateExcelDataSource. Any other value, or a null column, falls back to the plain
            // TemplateDataSource.
            ExternalDataTypes? externalDataType = dbEntry.ExternalDataType !=null ? (ExternalDataTypes?)dbEntry.ExternalDataType : null;
            if (externalDataType != null)
            {
                switch (externalDataType)
                {
                    case (ExternalDataTypes.Csv):
                        templateDataSource = mapper.Map<TemplateDatasource, TemplateCsvDataSource>(dbEntry);
                        break;
                    case (ExternalDataTypes.Excel):
                        templateDataSource = mapper.Map<TemplateDatasource, TemplateExcelDataSource>(dbEntry);
                        break;
                    default:
                        templateDataSource = mapper.Map<TemplateDatasource, TemplateDataSource>(dbEntry);
                        break;
                }
            }
            else
            {
                templateDataSource = mapper.Map<TemplateDatasource, TemplateDataSource>(dbEntry);
            }
            return templateDataSource;
        }

        public override async Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
        {
            return await GetParentsTypeWithIdentifierAsync(this._context, identifier).ConfigureAwait(false);
        }

        /// <summary>
        /// A data source's parents are its link rows. For each TemplateDatasourceLink with this
        /// DataSourceId, it returns the link's Id typed as TemplateDataSourceLink, and the link
        /// repository's own lookup maps that Id on to its template. With no links the list is
        /// empty.
        /// </summary>
        public async static Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(IxraNix context, object identifier)
        {
            Type templateDataSourcesType = typeof(TemplateDataSourceLink);

            var query = context.TemplateDatasourceLink.Where(c => c.DataSourceId == (long)identifier)
                .Select(p => new TypeWithIdentifier() { EntityType = templateDataSourcesType, Identifier = p.Id });

            return await query.ToListAsync().ConfigureAwait(false);
        }

    }
}
