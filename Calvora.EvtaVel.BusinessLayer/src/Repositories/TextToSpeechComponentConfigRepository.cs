/*
 * Reports the display template that owns a text-to-speech component config, as the parent entity
 * the base repository works with.
 */
using Calvora.DAL.Entities;
using System;
using System.Linq;
using System.Threading.Tasks;

using Calvora.Common.DataHandler;
using Calvora.EvtaVel.Display;

using Calvora.EvtaVel.TextToSpeech;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using Calvora.EvtaVel.BusinessLayer.Common;
using AutoMapper;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using Calvora.EvtaVel.Utils;
using Calvora.Common.Enums;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
	public class TextToSpeechComponentConfigRepository : BaseJalbeNorRepository<TextToSpeechComponent, DAL.Entities.TextToSpeechComponentConfig>
	{
		public TextToSpeechComponentConfigRepository(IxraNix context, IAuthorizationService authorizationService, IRepositoryProvider repositoryProvider, IMapper mapper, IUpdateNotifierService updateNotifierService = null, ILogger logger = null) : base(context, authorizationService, repositoryProvider, mapper, updateNotifierService, logger)
		{
		}

        public override async Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
        {
			// Every result is labelled with this Type, since the parent is always a display
			// template link.
			var type = typeof(DisplayTemplateLink);

			// Reads only the DisplayTemplateId of configs matching the id, so no match gives an
			// empty list. The identifier must be unboxable as long.
			return await _context.TextToSpeechComponentConfigs.Where(c => c.Id == (long)identifier).Select(p => new TypeWithIdentifier { EntityType = type, Identifier = p.DisplayTemplateId })
				.ToListAsync().ConfigureAwait(false);
		}
	}
}
