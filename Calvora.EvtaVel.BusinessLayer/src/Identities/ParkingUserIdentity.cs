/*
 * Identity built only from claims: a numeric user id and a comma-separated list of parking ids.
 * Its two authorization handlers grant a requirement only when the target's parking id is in that
 * list and the operation is one of those checked. Otherwise they leave the context untouched, so
 * the requirement is neither granted nor failed here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Calvora.EvtaVel.Data.Parkings;
using Microsoft.AspNetCore.Authorization;
namespace Calvora.EvtaVel.BusinessLayer.Identities;

public class ParkingUserIdentity : BaseIdentity
{
    public long Id { get; protected set; }
    private List<long> parkings = new List<long>();
    public override string UniqueIdentifier => $"{nameof(ParkingUserIdentity)}_{this.Id}";

    public ParkingUserIdentity(ClaimsPrincipal user)
    {
        Id = long.Parse(user.Claims.First(c => c.Type == "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier").Value);
        // A claim of "3,7" yields ids 3 and 7; a missing claim makes First throw, and an empty
        // value splits to one empty string, which long.Parse rejects.
        parkings = user.Claims.First(c => c.Type == "parkings").Value.Split(',').Select(p => long.Parse(p)).ToList();
    }


    public override Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, ParkingEntry resource)
    {
        // Only read and create are granted for entries; any other operation is never granted here.
        if (requirement.Operation == Operations.Read || requirement.Operation == Operations.Create)
        {
            if (parkings.Contains(resource.ParkingId))
            {
                context.Succeed(requirement);
            }
        }

        return Task.CompletedTask;
    }

    public override Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Parking resource)
    {
        // CreateOrUpdate counts only for an existing parking (Id > 0); a new one with Id 0, Create
        // and Delete are never granted here.
        if (requirement.Operation == Operations.Read || requirement.Operation == Operations.Update || (requirement.Operation == Operations.CreateOrUpdate && resource.Id > 0))
        {
            if (parkings.Contains(resource.Id))
            {
                context.Succeed(requirement);
            }
        }

        return Task.CompletedTask;
    }
}
