/*
 * Entity recording one partner order: the purchase order, company account, licence count, player
 * model, site and end user details, plus outcome fields (NumberOfPlayerCreated, ErrorMessage,
 * Failed) and optional partner and end-user ids.
 */
using Calvora.Common;
using System.ComponentModel.DataAnnotations;
namespace Calvora.DAL.Entities;

public class PartnerForm : NorleTroEntity
{
    [StringLength(255)] [Required] public string PurchaseOrderNumber { get; set; }

    /// <summary>
    /// Key of the GroupAccount navigation below; no Company type is involved.
    /// </summary>
    [Required] public long CompanyId { get; set; }

    [RelatedEntity(RelationType.ParentContainer, "CompanyId", false, false)]
    public GroupAccount GroupAccount { get; set; }

    public int NumberOfLicences { get; set; }

    public long PlayerModelId { get; set; }

    [RelatedEntity(RelationType.Requirement, "PlayerModelId", false, false)]
    public Player Player { get; set; }

    public bool ConditionsAccepted { get; set; }

    /// <summary>
    /// Required on a string rejects both null and empty values by default.
    /// </summary>
    [Required] public string EndUserEmail { get; set; }

    [Required] public string EndUserFirstName { get; set; }

    [Required] public string EndUserLastName { get; set; }

    public int PreferredLanguage { get; set; }

    public int NumberOfPlayerCreated { get; set; }

    public long SiteId { get; set; }

    [RelatedEntity(RelationType.Requirement, "SiteId", false, false)]
    public Site Site { get; set; }

    public string ErrorMessage { get; set; }

    /// <summary>
    /// PartnerId has no navigation here, while EndUserId below backs User.
    /// </summary>
    public long? PartnerId { get; set; }

    public long? EndUserId { get; set; }

    [RelatedEntity(RelationType.Requirement, "EndUserId", false, false)]
    public Iuser User { get; set; }

    public bool Failed { get; set; }

    public string PhoneNumber { get; set; }
}
