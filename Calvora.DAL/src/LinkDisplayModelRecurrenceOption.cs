/*
 * Joins a player display template to a recurrence option; GetIdentifier joins both ids with an
 * underscore, so template 5 and option 2 give "5_2".
 */
using System.ComponentModel.DataAnnotations.Schema;
using Calvora.Common;

namespace Calvora.DAL.Entities;

public class LinkDisplayModelRecurrenceOption : LinkNorleTroEntity
{
    public long PlayerDisplayTemplateId { get; set; }
    public long RecurrenceOptionId { get; set; }
    //Relations
    public PlayerDisplayTemplate PlayerDisplayModel { get; set; }

    public RecurrenceOptions RecurrenceOption { get; set; }

    public override object GetIdentifier()
    {
        return $"{PlayerDisplayTemplateId}_{RecurrenceOptionId}";
    }
}
