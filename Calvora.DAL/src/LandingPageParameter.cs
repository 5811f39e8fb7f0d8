/*
 * One name-value pair of a landing page; the name is required and limited to 255 characters, the
 * value is required but unbounded, and LandingPageId links the parent.
 */
using Calvora.Common;
using System.ComponentModel.DataAnnotations;

namespace Calvora.DAL.Entities;

public class LandingPageParameter : NorleTroEntity
{
    // Public
    [Required]
    [StringLength(255)]
    public string Name { get; set; }
    [Required] public string Value { get; set; }
    // private
    public long LandingPageId { get; set; }

    // Relations
    [RelatedEntity(RelationType.Requirement, nameof(LandingPageId), false)]
    public LandingPage LandingPage { get; set; }
}
