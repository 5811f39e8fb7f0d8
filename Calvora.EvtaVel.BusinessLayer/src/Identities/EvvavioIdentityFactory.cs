/*
 * Turns an authenticated ClaimsPrincipal into an IEvvavioIdentity, picking the identity type from
 * the client_id claim first, then the amr claim, then the issuer of the subject claim. Player,
 * user, application and user-application identities have RefreshRightsAsync awaited only when
 * refreshRights is true and a context is passed; the parking identity never does. When no branch
 * matches, null is returned.
 */
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using AutoMapper;
using Calvora.DAL.Entities;
using Microsoft.Extensions.Logging;
namespace Calvora.EvtaVel.BusinessLayer.Identities;

public static class EvvavioIdentityFactory
{
    public static async Task<IEvvavioIdentity> GetIdentityAsync(ClaimsPrincipal user,  bool refreshRights = false, IxraNix context = null, IMapper mapper = null)
    {

        var subClaim = user.Claims.FirstOrDefault(c => c.Type == "sub");

        if (subClaim == null)
        {
            // Falls back to NameIdentifier; the branches that parse a user id need one of the two
            // claims with a numeric value, or the .Value access or long.Parse throws.
            subClaim =  user.Claims.FirstOrDefault(c => c.Type is ClaimTypes.NameIdentifier);
        }
        var clientIdClaim = user.Claims.FirstOrDefault(c => c.Type == "client_id");
        var amrClaim = user.Claims.FirstOrDefault(c => c.Type == "amr");
        IEvvavioIdentity identity = null;

        // The == true comparison lets a missing client_id fall through instead of throwing, and
        // because this branch comes first a "Calvora." client is handled here even when it also
        // carries amr.
        if (clientIdClaim?.Value.StartsWith("Calvora.") ==true)
        {
            switch (clientIdClaim.Value)
            {
                case "Calvora.Iclient":
                    identity =  new PlayerIdentity(long.Parse(subClaim.Value), user,mapper);
                    break;
                case "Calvora.EvtaVel.Web":
                    identity =  new PlayerIdentity(long.Parse(subClaim.Value), user,mapper);
                    break;
                case "Calvora.Reporting":
                    // Reporting clients carry the user id in a userId claim rather than in sub.
                    var userIdClaim = user.Claims.FirstOrDefault(c => c.Type == "userId");
                    identity = new UserIdentity(long.Parse(userIdClaim.Value), mapper,user);
                    break;              
                default:
                    // Any other client_id starting with "Calvora." becomes an ApplicationIdentity
                    // keyed by that id.
                    identity =   new ApplicationIdentity(clientIdClaim.Value,user);
                    break;
            }
            if (refreshRights && context != null)
            {
                 await identity.RefreshRightsAsync(context).ConfigureAwait(false);
            }
        }
        else if (clientIdClaim?.Value == "evvavio_parking_user")
        {
            identity = new ParkingUserIdentity(user);
        }
        else if (!string.IsNullOrEmpty(clientIdClaim?.Value))
        {
            identity = new UserApplicationIdentity(clientIdClaim.Value, mapper, user);
            if (refreshRights && context != null)
            {
                await identity.RefreshRightsAsync(context).ConfigureAwait(false);
            }
        }
        else if (!string.IsNullOrEmpty(amrClaim?.Value))
        {
            // Any amr value other than "pwd" leaves identity null, and the issuer check below is
            // skipped because this branch has already matched.
            if (amrClaim.Value == "pwd")
            {
                identity = new UserIdentity(long.Parse(subClaim.Value), mapper, user);
                if (refreshRights && context != null)
                {
                    await identity.RefreshRightsAsync(context).ConfigureAwait(false);
                }
            }
        }
        else if (subClaim?.Issuer == "LOCAL AUTHORITY")
        {
            identity = new UserIdentity(long.Parse(subClaim.Value), mapper, user);
            if (refreshRights && context != null)
            {
                await identity.RefreshRightsAsync(context).ConfigureAwait(false);
            }
        }
        return identity;
    }
}
