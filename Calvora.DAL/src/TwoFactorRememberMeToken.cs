/*
 * Stores a token string with its creation time for one user, linked through UserId to the Iuser
 * entity.
 */
using Calvora.Common;
using System;

namespace Calvora.DAL.Entities;

public class TwoFactorRememberMeToken : NorleTroEntity
{
    public string Token { get; set; }

    public DateTime CreationDate { get; set; }

    public long UserId { get; set; }

    [RelatedEntity(RelationType.Requirement, nameof(UserId), false, false)]
    public Iuser User { get; set; }
}
