using System;

namespace Calvora.Common
{
    /// <summary>
    /// Subclasses of this interface require table modifications :
    /// ALTER TABLE <themetablename> ADD CreationDate DATETIME NULL;
    /// ALTER TABLE <themetablename> ADD LastUpdate DATETIME NULL;
    /// </summary>
    public interface IBaseEntityWithDates
    {
        /// <summary>
        /// Entity creation date
        /// </summary>
        [CreationDate]
        DateTimeOffset CreationDate { get; set; }

        /// <summary>
        /// Entity last update
        /// </summary>
        [ModificationDate]
        DateTimeOffset LastUpdate { get; set; }
    }
}
