/*
 * Resolves a preview-link identifier to a player and display, using one of two lookup modes chosen
 * by the link type. Both modes find an unexpired link that has a display, then load that display
 * and require it to have a player. Only the web mode also requires the player to be active, and it
 * records the player's first active time.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Calvora.DAL;
using Calvora.DAL.Entities;
using Microsoft.EntityFrameworkCore;
using Calvora.EvtaVel.BusinessLayer.Common;

namespace Calvora.EvtaVel.BusinessLayer.Players
{
    public partial class PlayersServices : EvvavioBaseServices
    {
        public async Task<PlayerActivationLinkResult> GetPlayerIdByLinkAsync(string identifier, string linkType)
        {
            // Any link type other than these two cases skips both and ends in the failure result.
            switch (linkType)
            {
                case "Display":
                    // A link with no expiration date never expires. Otherwise the date must be
                    // later than the local current time.
                    var dbDisplayGuid = await _context.PlayerDisplayPreviewLinks.FirstOrDefaultAsync(p => p.Guid.Equals(identifier) && p.DisplayId != null && (p.ExpirationDate == null || p.ExpirationDate > DateTime.Now)).ConfigureAwait(false);
                    if (dbDisplayGuid != null)
                    {
                        var dbDisplay = await _context.PlayerDisplay.FirstOrDefaultAsync(p => p.Id == dbDisplayGuid.DisplayId).ConfigureAwait(false);
                        if (dbDisplay != null && dbDisplay.PlayerId != null)
                            return new PlayerActivationLinkResult(true, dbDisplay.PlayerId.Value, dbDisplayGuid.DisplayId.Value);
                    }
                    break;
                case "EvtaVelWeb":
                    var dbDisplayPreview = await _context.PlayerDisplayPreviewLinks.FirstOrDefaultAsync(p => p.LinkId.Equals(identifier) && p.DisplayId != null && (p.ExpirationDate == null || p.ExpirationDate > DateTime.Now)).ConfigureAwait(false);
                    if (dbDisplayPreview != null)
                    {
                        // Tracking is requested so that SaveChangesAsync saves the change made to
                        // the loaded player below.
                        var dbDisplay = await _context.PlayerDisplay.AsTracking().Include(d => d.Player).FirstOrDefaultAsync(p => p.Id == dbDisplayPreview.DisplayId).ConfigureAwait(false);
                        if (dbDisplay != null && dbDisplay.PlayerId != null && dbDisplay.Player?.Active == 1)
                        {
                            // The time is stamped only once. Later calls find a value already
                            // there and leave it unchanged.
                            if (!dbDisplay.Player.FirstPlayerActiveDateTime.HasValue)
                            {
                                dbDisplay.Player.FirstPlayerActiveDateTime = DateTimeOffset.Now;
                                await _context.SaveChangesAsync().ConfigureAwait(false);
                            }
                            return new PlayerActivationLinkResult(true, dbDisplay.PlayerId.Value, dbDisplayPreview.DisplayId.Value);
                        }
                    }
                    break;
            }
            return new PlayerActivationLinkResult(false);
        }
    }
}
