/*
 * Describes a named scenario that ties a data group and a template to the set of player displays
 * using it, with creation and update timestamps.
 */
using System;
using System.Collections.Generic;
using Calvora.Common;

namespace Calvora.DAL.Entities
{
    public class DisplayScenario : NorleTroEntity, INorleTroEntityWithDates
	{
		/// <summary>
		/// Starts PlayerDisplay as an empty HashSet so callers can add displays without a null
		/// check.
		/// </summary>
		public DisplayScenario()
        {
			PlayerDisplay = new HashSet<PlayerDisplay>();
        }

		public string Name { get; set; }
		public long DataGroupId { get; set; }
		public long TemplateId { get; set; }

        [CreationDate]
		public DateTimeOffset CreationDate { get; set; }
        [ModificationDate]
		public DateTimeOffset LastUpdate { get; set; }

        [RelatedEntity(RelationType.ParentContainer, "DataGroupId")]
        public DataGroup DataGroup { get; set; }
        [RelatedEntity(RelationType.Parent, "TemplateId")]
        public Template Template { get; set; }
        [RelatedEntityList(RelationType.Child, "Id")]
        public ICollection<PlayerDisplay> PlayerDisplay { get; set; }
    }
}
