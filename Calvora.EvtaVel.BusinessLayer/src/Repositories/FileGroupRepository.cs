/*
 * Reads file groups together with their versions and reports the files that belong to a group as
 * its related entities. The parent lookup collects the ids of files whose FileGroupId equals the
 * identifier and hands them to the base helper, which fills the list that is returned.
 */
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.Common.Enums;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Common;
using Calvora.EvtaVel.Files;
using Calvora.EvtaVel.Utils;
using AutoMapper;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
	public class FileGroupRepository : BaseJalbeNorRepository<Calvora.EvtaVel.Files.FileGroup, DAL.Entities.FileGroup>
	{
		public FileGroupRepository(IxraNix context, IAuthorizationService authorizationService, IRepositoryProvider repositoryProvider, IMapper mapper, IUpdateNotifierService updateNotifierService = null, ILogger logger = null) : base(context, authorizationService, repositoryProvider, mapper, updateNotifierService, logger)
		{
		}

		public override async Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
		{
			var parents = new List<TypeWithIdentifier>();

			// The identifier is unboxed here, so it must be a boxed long.
			IQueryable<long> childrenFile = _context.Files.Where(p => p.FileGroupId == (long)identifier).Select(p => p.Id);
			await _GetParentsTypeWithIdentifierAsync<long, Calvora.EvtaVel.Files.File>(childrenFile, parents).ConfigureAwait(false);
			return parents;
		}

		protected override IQueryable<DAL.Entities.FileGroup> GetQuery()
		{
			return GetQuery(_context);
		}

		/// <summary>
		/// This is static so that the same query, with versions eagerly loaded, can be built from
		/// any context without a repository instance.
		/// </summary>
		public static IQueryable<DAL.Entities.FileGroup> GetQuery(IxraNix context)
		{
			return context.FileGroups
				.Include(s => s.FileGroupsVersions);
		}
	}
}
