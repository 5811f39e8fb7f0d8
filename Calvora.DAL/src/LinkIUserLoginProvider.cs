/*
 * Records an external login for a user: display name, email and subject, the platform used, and an
 * optional LoginProvider. It derives from NorleTroEntity with no composite identifier, and exposes
 * Deleted through a hiding property forwarding to base.Deleted; CreationDate carries no attribute.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Calvora.Common;

namespace Calvora.DAL.Entities;

public class LinkIUserLoginProvider : NorleTroEntity
{

    // PK
    public long IUserId { get; set; }
    [StringLength(320)] public string DisplayName { get; set; }
    public string Email { get; set; }
    public string Subject { get; set; }

    [RelatedEntity(RelationType.Requirement, nameof(IUserId), false)]
    public Iuser User { get; set; }
    public byte Platform { get; set; }// 0 : web; 1:mobile; 2:tv; 3:player
    public DateTimeOffset CreationDate { get; set; }
    public long? LoginProviderId { get; set; }

    [RelatedEntity(RelationType.Requirement, nameof(LoginProviderId), false)]
    public LoginProvider LoginProvider { get; set; }
    public new bool Deleted { get => base.Deleted; set => base.Deleted = value; }

}
