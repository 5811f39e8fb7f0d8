/*
 * Holds an id, an optional timestamp and an optional custom maximum web player session duration.
 */
using System;

namespace Calvora.DAL.Entities
{
    public class AccountGroupCache
    {
        public long Id { get; set; }
        public DateTimeOffset? Date { get; set; }
        public int? CustomMaximumWebPlayerSessionDuration { get; set; }
    }

}
