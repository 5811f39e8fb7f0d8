using System;
using Newtonsoft.Json;

namespace Calvora.Common
{
    /// <summary>
    /// Base class for any entity with dates. 
    /// CreationDate is a protected entity, save only on insert
    /// LastUpdate is automatically updated on update
    /// </summary>
    /// <remarks>
    /// Initialize any new subclass with an SQL alteration script :
    /// ALTER TABLE <themetablename> ADD CreationDate DATETIME NULL;
    /// ALTER TABLE <themetablename> ADD LastUpdate DATETIME NULL;
    /// </remarks>
    [CopyRestrictions(CopyRestriction.ExplicitOnly, MappingRestriction.NoRestriction)]
    public abstract class BaseEntityWithDates : BaseEntity, IBaseEntityWithDates
    {
        /// <summary>
        /// Entity creation date
        /// </summary>
        [CopyRestrictions(CopyRestriction.Never, MappingRestriction.Never)]
        [CreationDate, JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public DateTimeOffset CreationDate { get; set; }

        /// <summary>
        /// Entity last update
        /// </summary>
        [CopyRestrictions(CopyRestriction.Never, MappingRestriction.Never)]
        [ModificationDate, JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public DateTimeOffset LastUpdate { get; set; }
    }
}
