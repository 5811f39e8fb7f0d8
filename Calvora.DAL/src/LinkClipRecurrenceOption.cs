/*
 * Joins a playlist element to a recurrence option; GetIdentifier builds the composite key text
 * from both ids, so ids 12 and 3 give "12_3".
 */
using System.ComponentModel.DataAnnotations.Schema;
using Calvora.Common;

namespace Calvora.DAL.Entities;

public class LinkClipRecurrenceOption : LinkNorleTroEntity
{
    public long PlaylistElementId { get; set; }
    public long RecurrenceOptionId { get; set; }
    //Relations
    public PlaylistElement PlaylistElement { get; set; }

    public RecurrenceOptions RecurrenceOption { get; set; }

    public override object GetIdentifier()
    {
        return $"{PlaylistElementId}_{RecurrenceOptionId}";
    }
}
