/*
 * Holds one threshold row of a configuration: an alert code, an optional sub code, and optional
 * normal and critical value ranges and durations.
 */
using System.Runtime.Serialization;
using Calvora.Common;

namespace Calvora.DAL.Entities
{
    public class ThresholdsConfigurationThreshold:NorleTroEntity
    {
        public ThresholdsConfigurationThreshold()
        {            
        }
        public long ThresholdsConfigurationId { get; set; }
        /// <summary>
        /// IgnoreDataMember leaves the parent reference out of data-contract serialization, so a
        /// serialized threshold does not carry its configuration back.
        /// </summary>
        [RelatedEntity(RelationType.Requirement, nameof(ThresholdsConfigurationId))]
        [IgnoreDataMember]
        public ThresholdsConfiguration ThresholdsConfiguration { get; set; }        
        public int AlertCode { get; set; }        
        public int? SubCode { get; set; }        
        public long? MinValue { get; set; }        
        public long? MaxValue { get; set; }        
        public int? Duration { get; set; }        
        public int? CriticalDuration { get; set; }        
        public long? CriticalMinValue { get; set; }        
        public long? CriticalMaxValue { get; set; }
    }
}
