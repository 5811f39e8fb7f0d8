/*
 * Describes one component placed on a template: its names, numeric type, position and size, and
 * its creation and modification dates. It also holds the collections of per-type configuration
 * rows and playlist zones that hang off it. The constructor fills every collection with an empty
 * set, so callers can add to them on a fresh instance without null checks.
 */
using System;
using System.Collections.Generic;
using Calvora.Common;

namespace Calvora.DAL.Entities
{
    /// <summary>
    /// BO class implementation for 'TemplateComponent' table object
    /// </summary>	
    
    public class TemplateComponent : NorleTroEntity, INorleTroEntityWithDates
    {

       

        public string Name { get; set; }

        public string DisplayNameEn { get; set; }

        public string DisplayNameFr { get; set; }

        public long TemplateId { get; set; }

        /// <summary>
        /// Stored as a plain int with no enum applied here, so any int value is accepted.
        /// </summary>
        public int ComponentType { get; set; }

        public long Width { get; set; }

        public long Height { get; set; }

        public long X { get; set; }

        public long Y { get; set; }

        [CreationDate]
        public DateTimeOffset CreationDate { get; set; }

        [ModificationDate]
		
        public DateTimeOffset LastUpdate { get; set; }

        /// <summary>
        /// Nullable byte rather than a bool, so null is a third state distinct from 0.
        /// </summary>
        public byte? DiagramLock { get; set; }

        /// <summary>
        /// Navigation to the owning template, tagged as a Requirement relation on TemplateId.
        /// </summary>
        [RelatedEntity(RelationType.Requirement, "TemplateId")]
        public Template Template { get; set; }

        public ICollection<ExternalDataComponentConfig> ExternalDataComponentConfigs { get; set; }

       

        public ICollection<WebComponentConfig> WebComponentConfigs { get; set; }

        

        public ICollection<RealEstateComponent> RealEstateComponents { get; set; }

      
        public ICollection<DirectoryComponentConfig> DirectoryComponentConfigs { get; set; }

      

        public ICollection<MotionDetectionComponentConfig> MotionDetectionComponentConfigs { get; set; }

       

        public ICollection<TextToSpeechComponentConfig> TextToSpeechComponentConfigs { get; set; }

        

        public ICollection<TransportComponentConfig> TransportComponentConfigs { get; set; }
		public ICollection<DisplayPlaylistZone> DisplayPlaylistsZones { get; set; }
        /// <summary>
        /// All eight collections are initialized here; a collection a caller later sets to null is
        /// not re-created.
        /// </summary>
        public TemplateComponent()
        {

			
			this.ExternalDataComponentConfigs = new HashSet<ExternalDataComponentConfig>();
			this.DisplayPlaylistsZones = new HashSet<DisplayPlaylistZone>();
			this.WebComponentConfigs = new HashSet<WebComponentConfig>();
			this.RealEstateComponents = new HashSet<RealEstateComponent>();
			this.DirectoryComponentConfigs = new HashSet<DirectoryComponentConfig>();
			this.MotionDetectionComponentConfigs = new HashSet<MotionDetectionComponentConfig>();
			this.TextToSpeechComponentConfigs = new HashSet<TextToSpeechComponentConfig>();
			this.TransportComponentConfigs = new HashSet<TransportComponentConfig>();
		}
       
    }
}
