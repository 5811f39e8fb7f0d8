/*
 * Supplier details for a directory entry: a decimal grade with free-text comments. The entry is
 * tied through its own Id, with no separate foreign key property.
 */
using Calvora.Common;
using System.ComponentModel.DataAnnotations.Schema;
using Calvora.DAL.Entities;
namespace Calvora.DAL.Entities
{
    public class DirectorySupplier : NorleTroEntity
    {
        [RelatedEntity(RelationType.Requirement, nameof(DirectoryEntry.Id))]
        public DirectoryEntry DirectoryEntry { get; set; }

        public decimal Grade { get; set; }
        public string GradeComments { get; set; }
    }
}
