/*
 * Loads transport component configs along with their stop and route filters, and reports the
 * display template that owns a config as its parent. The entity load accepts several identifier
 * forms and returns null without querying when the identifier is unusable, while the parent lookup
 * needs a boxed long.
 */
using Calvora.DAL.Entities;
using Calvora.Common;
using Calvora.Common.Enums;
using Calvora.Common.DataHandler;
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Calvora.EvtaVel.Transport;
using Microsoft.AspNetCore.Authorization;
using AutoMapper;
using Microsoft.Extensions.Logging;
using Calvora.EvtaVel.BusinessLayer.Common;
using System.Collections.Generic;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.Utils;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
	public class TransportComponentConfigRepository : BaseJalbeNorRepository<TransportComponent, TransportComponentConfig>
	{
		public TransportComponentConfigRepository(IxraNix context, IAuthorizationService authorizationService, IRepositoryProvider repositoryProvider, IMapper mapper, IUpdateNotifierService updateNotifierService = null, ILogger logger = null) : base(context, authorizationService, repositoryProvider, mapper, updateNotifierService, logger)
		{
		}

		/// <summary>
		/// For example, 7, 7L and "7" all load config 7, while 0, "" or "abc" skip the query and
		/// give null.
		/// </summary>
		protected override async Task<TransportComponentConfig> _GetDatabaseEntityAsync(object identifier)
		{
			// This stays null for an identifier that fails the check below, or for an id with no
			// matching row.
			TransportComponentConfig entity = null;

			//check if identifier is valid type and that value is valid
			if ((identifier is Int32 && (Int32)identifier > 0) ||
				(identifier is Int64 && (Int64)identifier > 0) ||
				(identifier is String && !string.IsNullOrEmpty((String)identifier) && long.TryParse((String)identifier, out _)))
			{
				// A string passes the check only when it parses as a number, so the
				// conversion below does not throw for it.
				long id = Convert.ToInt64(identifier);

				//Get the object
				entity = await _context.TransportComponentConfigs
					.Where(c => c.Id == id)
					.Include(c => c.TransportComponentStopsFilters)
					.Include(c => c.TransportComponentRouteFilters)
					.FirstOrDefaultAsync();
			}

			return entity;
		}

		public override async Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
		{
			var type = typeof(DisplayTemplateLink);

			// Unlike the entity load, this unboxing accepts only a boxed long.
			return await _context.TransportComponentConfigs.Where(c => c.Id == (long)identifier).Select(p => new TypeWithIdentifier { EntityType = type, Identifier = p.DisplayTemplateId })
				.ToListAsync().ConfigureAwait(false);
		}
	}
}
