using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Calvora.Common;
using Calvora.Common.Extensions;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Calvora.EvtaVel.BusinessLayer.Common;
using Calvora.EvtaVel.BusinessLayer.Display;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.Products;
using Calvora.EvtaVel.Products.Player;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Logging;
using Microsoft.EntityFrameworkCore;
using Microsoft.IdentityModel.Tokens;
using Microsoft.Extensions.Configuration;
using QRCoder;
using Calvora.Common.DataHandler;
using Calvora.DAL;
using System.Security.Cryptography;
using System.Text;

namespace Calvora.EvtaVel.BusinessLayer.Players
{
    using Player = Calvora.DAL.Entities.Player;
    public partial class PlayersServices : EvvavioBaseServices
    {
        public async Task<string> GenerateActivationPin()
        {
            var legibleChars = "abcdefghjkmnpqrstuvwxyzABCDEFGHJKMNPQRSTUVWXYZ23456789".ToCharArray();
            string pin;

            do
            {
                var data = new byte[32];
                using (var rng = RandomNumberGenerator.Create())
                {
                    rng.GetBytes(data);
                }

                var pinBuilder = new StringBuilder(8);
                for (int i = 0; i < 8; i++)
                {
                    // Usamos BitConverter para convertir 4 bytes en un entero sin signo (UInt32)
                    uint randomUint32 = BitConverter.ToUInt32(data, i * 4);

                    // El % (módulo) se mantiene, pero ahora opera sobre un valor mucho mayor
                    // y más uniforme, minimizando el sesgo.
                    long index = randomUint32 % legibleChars.Length;
                    pinBuilder.Append(legibleChars[index]);
                }
                pin = pinBuilder.ToString();

            } while (await _context.PlayerActivationPins.AnyAsync(l => l.Pin == pin && l.UsedDate == null).ConfigureAwait(false));

            return pin;
        }

        public async Task<PlayerDefinition> GetPlayerAsync(long playerId, bool includeMaintenances = false, bool includeSpecs = false
            , bool includeThresholdsConfiguration = false, bool includeSite = false, bool includeDisplays = false)
        {
            await CheckAccessToPlayer(playerId, Operations.Read).ConfigureAwait(false);

            IQueryable<Player> iqueryable = _context.Players.Include(p => p.PlayerUpgradeSchedule).Include(p => p.IwatchPlayerConfig);

            if (includeMaintenances)
                iqueryable = iqueryable.Include(p => p.PlayerStatusMaintenances);

            if (includeSpecs)
                iqueryable = iqueryable.Include(p => p.PlayerAdvanceDetails);

            if (includeThresholdsConfiguration)
                iqueryable = iqueryable.Include(p => p.ThresholdsConfiguration);

            if (includeSite)
                iqueryable = iqueryable.Include(p => p.Site);

            Player player = await iqueryable.FirstOrDefaultAsync(p => p.Id == playerId).ConfigureAwait(false);

            PlayerDefinition playerDefinition = _mapper.Map<Player, PlayerDefinition>(player);

            if (includeSite && player.Site != null)
                playerDefinition.Site = _mapper.Map<Products.Site>(player.Site);

            if (includeDisplays)
            {
                List<PlayerDisplay> displays = await _context.PlayerDisplay.Where(pd => pd.PlayerId == playerId && !pd.Deleted).ToListAsync().ConfigureAwait(false);
                foreach (PlayerDisplay display in displays)
                {
                    DisplayDefinition displayDefinition = await GetDisplayAsync(display.Id).ConfigureAwait(false);
                    playerDefinition.DisplayDevices.Add(displayDefinition);
                }
            }

            if (playerDefinition?.Type == ProductTypes.TemotionClosedPlayer)
                playerDefinition.PlayerAdvanceDetails = null;

            return playerDefinition!;
        }

#if OTHER_VARIANT // another variant of this method, built on members this tree lacks; not compiled
        public async Task<IEnumerable<Products.Player.PlayerDisplayScreenshot>> GetLatestPlayerDisplaysScreenShotsAsync(List<long> playerIds, int maximum, bool includePlayerNames = false)
        {
            List<Products.Player.PlayerDisplayScreenshot> playerDisplayScreenshots = [];

            List<Calvora.DAL.Entities.PlayerDisplayScreenshot> screenshots = await _context.PlayerDisplayScreenshot
                .Where(p => playerIds.Contains(p.PlayerId))
                .ToListAsync().ConfigureAwait(false);

            var displays = await base.GetAllDisplayGroupedByPlayer(playerIds).ConfigureAwait(false);
            var playerInformation = await base.GetMultiplePlayersTimeZoneByDate(playerIds, false, false).ConfigureAwait(false);
            var latestScreenShotsOrdered = screenshots.OrderByDescending(x => x.LastLogDateTime).ToList();
            foreach(var item in latestScreenShotsOrdered)
            {
                Products.Player.PlayerDisplayScreenshot playerDisplayScreenshot = new();
                playerDisplayScreenshot.Screenshot = item.ShotPath + item.ShotName;
                playerDisplayScreenshot.LastLogDateTime = item.LastLogDateTime;
                playerDisplayScreenshot.IwatchShotPath = item.IwatchShotPath;
                playerDisplayScreenshot.IwatchShotName = item.IwatchShotName;
                playerDisplayScreenshot.IwatchThumbnailShotName = item.IwatchThumbnailShotName;

                //include mapping display
                var dis = displays.Where(x => x.Key == item.PlayerId).FirstOrDefault().Value;
                playerDisplayScreenshot.Display = _mapper.Map<List<Products.Display.Display>>(dis);

                //include mapping time since updated
                TimeSpan timeSince = DateTime.Now.ToUniversalTime() - item.LastLogDateTime.ToUniversalTime();
                playerDisplayScreenshot.TimeSinceUpdated = string.Format("{0}:{1}:{2}", timeSince.Hours + (24 * timeSince.Days), timeSince.Minutes, timeSince.Seconds);

                //include mapping for the player name
                if(includePlayerNames)
                {
                    var playerNameList = new List<string>();
                    foreach(var d in dis)
                    {
                        string playerName = string.Empty;
                        playerName = await _context.Players.Where(p => p.Id == d.PlayerId).Select(p => p.Name).FirstOrDefaultAsync();

                        if (!string.IsNullOrWhiteSpace(playerName))
                            playerNameList.Add(playerName);
                    }
                    playerDisplayScreenshot.PlayerName = playerNameList;
                }

                var playerInfo = playerInformation.Where(x => x.Key == item.PlayerId).FirstOrDefault().Value;
                playerDisplayScreenshot.Status = playerInfo.status;
                playerDisplayScreenshot.Date = DateTime.Parse(playerInfo.card);
                playerDisplayScreenshot.PlayerDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now.ToUniversalTime(), playerInfo.timezone);
                if (!includePlayerNames)
                    playerDisplayScreenshot.PlayerName = [item.PlayerName];

                playerDisplayScreenshots.Add(playerDisplayScreenshot);
            }

            return playerDisplayScreenshots.OrderByDescending(x => x.LastLogDateTime).Take(maximum);
        }
#endif
        

    }
}
