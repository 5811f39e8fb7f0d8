/*
 * A named set of threshold limits owned by an account group. It can be narrowed by player types
 * and power sources, and its Tresholds entries are component records linked by Id.
 */
using Calvora.Common;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;

namespace Calvora.EvtaVel.Alerts
{
    [CopyRestrictions(CopyRestriction.Never, MappingRestriction.Always)]
    public class ThresholdsConfiguration : BaseEntity, IBaseEntityWithDates
	{
		/// <summary>
		/// Required, up to 255 characters, with the validation message taken from the common
		/// resources.
		/// </summary>
		[Required(ErrorMessageResourceName = nameof(Calvora.Common.Resources.Validation_RequiredField), ErrorMessageResourceType = typeof(Calvora.Common.Resources))]
		[StringLength(255)]
		public string Name { get; set; }

		#region Propriedades da interface ICreatedModifiedEntity
		[CreationDate]
		public DateTimeOffset CreationDate { get; set; }

		[ModificationDate]
		public DateTimeOffset LastUpdate { get; set; }
		#endregion

		public bool IsDefault { get; set; }

		[RelatedEntity(RelationType.Requirement, nameof(AccountGroupId)), IgnoreDataMember]
		public AccountGroup AccountGroup { get; set; }
		public long AccountGroupId { get; set; }
		/// <summary>
		/// Both filter lists start empty rather than null, so callers can add to them without a
		/// null check.
		/// </summary>
		public List<int> PlayerTypes { get; set; } = new List<int>();
		public List<PowerSource> PlayerPowerSources { get; set; } = new List<PowerSource>();

		/// <summary>
		/// The spelling Tresholds is the member name that gets serialized.
		/// </summary>
		[RelatedEntityList(RelationType.Component, "Id")]
		public List<ThresholdsConfigurationThreshold> Tresholds { get; set; } = new List<ThresholdsConfigurationThreshold>();
	}
}
