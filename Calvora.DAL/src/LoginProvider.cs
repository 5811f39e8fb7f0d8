/*
 * Configures an external login provider owned by a group account: client credentials, authorize
 * and token endpoints, and flags for group and role handling and for inheritance. Linked users are
 * reached via LinkIUserLoginProviders, which the constructor starts empty; timestamps are
 * attribute-flagged and Guid is non-nullable.
 */
using System;
using System.Collections.Generic;
using Calvora.Common;

namespace Calvora.DAL.Entities;

public class LoginProvider : NorleTroEntity, INorleTroEntityWithDates
{
    public LoginProvider()
    {
        LinkIUserLoginProviders = new HashSet<LinkIUserLoginProvider>();
    }
    // PK
    public string Name { get; set; }
    public long GroupAccountId { get; set; }

    [RelatedEntity(RelationType.ParentContainer, nameof(GroupAccountId), false)]
    public GroupAccount GroupAccount { get; set; }
    public string ClientId { get; set; }
    public string ClientSecret { get; set; }
    public string AccessTokenEndpoint { get; set; }
    public string AuthorizeEndpoint { get; set; }
    public bool UseGroupsFromClaims { get; set; }
    public bool AssignGroupBasedOnRoles { get; set; }
    public bool Inheritable { get; set; }
    [CreationDate] public DateTimeOffset CreationDate { get; set; }
    [ModificationDate] public DateTimeOffset LastUpdate { get; set; }
    public Guid Guid { get; set; }
    public ICollection<LinkIUserLoginProvider> LinkIUserLoginProviders { get; set; }

}
