using AutoMapper;
using Calvora.Common;
using Calvora.Common.Utils;
using Calvora.DAL;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Calvora.EvtaVel.Products.Player;
using Calvora.ServerFileStore;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using PlayerDisplayScreenshot = Calvora.EvtaVel.Products.Player.PlayerDisplayScreenshot;

namespace Calvora.EvtaVel.BusinessLayer.Players
{
	public partial class PlayersServices : EvvavioBaseServices
	{
		public async Task<IEnumerable<PlayerDisplayScreenshot>> GetLatestPlayerDisplayScreenshotsAsync(List<long> playerIds, int maximum, bool includePlayerNames = true)
		{

			var result = new List<PlayerDisplayScreenshot>();
			// An empty id list returns an empty result without touching the database or file
			// store.
			if (playerIds.Any())
			{
				// Returns up to `maximum` of the newest captures for each requested player. The
				// ids go in as one JSON array parameter, e.g. [4,7], which OpenJson expands into
				// rows, so the number of ids does not change the parameter count.
				var pgs = await _context.PlayerDisplayScreenshots.FromSql($@"
declare @list listOfIds

INSERT INTO @list
 select ds.* 
 from products as p
 cross apply 
     (select top({maximum}) Id
      from PlayerDisplayScreenshots 
      where PlayerId = p.Id
      order by DateTime desc) as ds
JOIN OpenJson({$"[{string.Join(",", playerIds.Select(d => d.ToString()))}]"}) WITH ([Value] integer '$') AS v ON v.Value = p.Id

SELECT v.* from @list l INNER JOIN PlayerDisplayScreenshots v ON v.Id = l.Id
").ToListAsync().ConfigureAwait(false);
				var storageInstances = await _fileStoreManager.GetBaseUrlForAllInstances(FileStoreBaseContainersName.Screenshots).ConfigureAwait(false);
				foreach (var pg in pgs)
				{

					var videoSegment = _mapper.Map<PlayerDisplayScreenshot>(pg);
					// The link is the base URL of the storage instance that holds this capture,
					// joined with its file name.
					videoSegment.ContentUrl = WebUtils.CombineUrl(storageInstances[videoSegment.StorageInstanceId], videoSegment.GetFileName());
					result.Add(videoSegment);
				}
				if (includePlayerNames)
				{
					// Names are loaded in one query for all players. Captures whose player is not
					// found keep their name fields unset.
					var pPlayerCache = await _context.Players.Where(p => playerIds.Contains(p.Id))
						.Select(p => new
						{
							Id = p.Id,
							Description = p.Description,
							SiteName = p.Site.Name
						})
						.ToDictionaryAsync(p => p.Id, p => p).ConfigureAwait(false);
					foreach (var r in result)
					{
						if (pPlayerCache.TryGetValue(r.PlayerId, out var ss))
						{
							r.PlayerDescription = ss.Description;
							r.SiteName = ss.SiteName;
						}
					}
				}
			}


			return result;

		}

		public async Task<IEnumerable<PlayerHealth>> GetPlayerStatusAsync(long playerId, DateTime from, DateTime to)
		{
			// Access is checked before any health record is queried.
			await CheckAccessToEntityAsync(new PlayerDefinition() { Id = playerId }, Operations.Read).ConfigureAwait(false);
			var result = new List<PlayerHealth>();
			// The range is half-open, so adjacent ranges never return the same record twice.
			var slots = await _context.Playerhealth.Where(h => h.PlayerId == playerId && h.CaptureDate >= from && h.CaptureDate < to).ToListAsync().ConfigureAwait(false);
			foreach (var slot in slots)
			{
				result.Add(_mapper.Map<PlayerHealth>(slot));
			}
			return result;
		}
		public async Task<IEnumerable<PlayerHealth>> GetLatestPlayerStatusAsync(List<long> playerIds, bool includePlayerNames = true)
		{

			var result = new List<PlayerHealth>();
			// A null or empty list returns an empty result without a query.
			if (playerIds != null && playerIds.Any())
			{
				var slots = await _context.Playerhealth.Where(h => h.PlayerId.HasValue && playerIds.Contains(h.PlayerId.Value)).ToListAsync().ConfigureAwait(false);
				foreach (var slot in slots)
				{
					result.Add(_mapper.Map<PlayerHealth>(slot));
				}
				if (includePlayerNames)
				{
					var pPlayerCache = await _context.Players.Where(p => playerIds.Contains(p.Id))
						.Select(p => new
						{
							Id = p.Id,
							Description = p.Description,
							SiteName = p.Site.Name,
#if OTHER_VARIANT // another variant of this line, built on a member (StatusTresholdInSeconds) this tree lacks; not compiled
							StatusTresholdInSeconds = p.StatusTresholdInSeconds
#endif
						})
						.ToDictionaryAsync(p => p.Id, p => p).ConfigureAwait(false);
					foreach (var r in result)
					{
						if (pPlayerCache.TryGetValue(r.PlayerId, out var ss))
						{
							r.PlayerDescription = ss.Description;
							r.SiteName = ss.SiteName;
#if OTHER_VARIANT // another variant of this line, built on a member (StatusTresholdInSeconds) this tree lacks; not compiled
							r.StatusTresholdInSeconds = ss.StatusTresholdInSeconds;
#endif
						}
					}
				}
			}


			return result;

		}
	}
}
