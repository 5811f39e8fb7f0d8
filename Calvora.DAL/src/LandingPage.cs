/*
 * Stores a landing page owned by a user through UserId, with a required name of at most 255
 * characters and its name-value parameters in a collection the constructor starts empty.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Calvora.Common;

namespace Calvora.DAL.Entities;

public class LandingPage : NorleTroEntity
{
    public LandingPage()
    {
        LandingPageParameters = new HashSet<LandingPageParameter>();
    }

    // Public
    [Required]
    [StringLength(255)]
    public string Name { get; set; }
    public long UserId { get; set; }

    // Relations 
    [RelatedEntityList(RelationType.Link, nameof(Id))]
    public ICollection<LandingPageParameter> LandingPageParameters { get; set; }

    [RelatedEntity(RelationType.Requirement, nameof(UserId), false)]
    public Iuser User { get; set; }
}
