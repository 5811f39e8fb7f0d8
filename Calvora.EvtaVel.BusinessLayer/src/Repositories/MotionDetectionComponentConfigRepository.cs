/*
 * Reports the display template that a motion detection component config belongs to, so the base
 * repository can treat that template as the config's parent.
 */
using Calvora.DAL.Entities;
using System;
using System.Linq;
using System.Threading.Tasks;

using Calvora.Common.DataHandler;
using Calvora.EvtaVel.Display;

using Calvora.EvtaVel.MotionDetection;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using Calvora.EvtaVel.BusinessLayer.Common;
using AutoMapper;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using Calvora.EvtaVel.Utils;
using Calvora.Common.Enums;
using Calvora.EvtaVel.Alerts;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
	public class MotionDetectionComponentConfigRepository : BaseJalbeNorRepository<MotionDetectionComponent, DAL.Entities.MotionDetectionComponentConfig>
	{
		public MotionDetectionComponentConfigRepository(IxraNix context, IAuthorizationService authorizationService, IRepositoryProvider repositoryProvider, IMapper mapper, IUpdateNotifierService updateNotifierService = null, ILogger logger = null) : base(context, authorizationService, repositoryProvider, mapper, updateNotifierService, logger)
		{
		}

        public override async Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
        {
			// The type is captured before the query so the projection uses a fixed Type value,
			// labelling every result as a display template link.
			var type = typeof(DisplayTemplateLink);

			// Projects the DisplayTemplateId of each config whose Id matches, which gives an empty
			// list when none does. The identifier must be a boxed long.
			return await _context.MotionDetectionComponentConfigs.Where(c => c.Id == (long)identifier).Select(p => new TypeWithIdentifier { EntityType = type, Identifier = p.DisplayTemplateId })
				.ToListAsync().ConfigureAwait(false);
		}
	}
}
