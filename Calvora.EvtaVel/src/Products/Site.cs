/*
 * Persisted site record that belongs to an account group, with a required name, address fields,
 * optional coordinates and an attached list of players. AccountGroup and Players are excluded from
 * data-contract serialization and are resolved through AccountGroupId and Id. The entity
 * implements IEntitySoftDelete, and its two dates carry the creation and modification markers.
 */
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using Calvora.EvtaVel.Products.Player;

namespace Calvora.EvtaVel.Products
{
	[CopyRestrictions(restrictions: CopyRestriction.NoRestriction)]
	public class Site : BaseEntity, IBaseEntityWithDates, IEntitySoftDelete
	{
		[Required(ErrorMessageResourceType = typeof(Calvora.Common.Resources), ErrorMessageResourceName = "Validation_RequiredField")]
		public long AccountGroupId { get; set; }

		[IgnoreDataMember]
		[RelatedEntity(RelationType.Requirement, "AccountGroupId", false, false)]
		public AccountGroup AccountGroup { get; set; }

		[IgnoreDataMember]
		[RelatedEntityList(RelationType.Component, "Id", false)]
		public List<PlayerDefinition> Players { get; set; }

		[Required(ErrorMessageResourceType = typeof(Calvora.Common.Resources), ErrorMessageResourceName = "Validation_RequiredField")]
		[StringLength(255)]
		public string Name { get; set; }

		[StringLength(3)]
		public string CountryCode { get; set; }

		[StringLength(3)]
		public string StateOrProvinceCode { get; set; }

		[StringLength(255)]
		public string CityName { get; set; }

		[StringLength(255)]
		public string Address { get; set; }

		[StringLength(255)]
		[Display(ResourceType = typeof(Calvora.Common.Resources), Name = "ZipCode")]
		public string ZipOrPostalCode { get; set; }

		/// <summary>
		/// Latitude and longitude are nullable decimals, so a site without coordinates holds null
		/// rather than 0.
		/// </summary>
		[Display(ResourceType = typeof(Calvora.Common.Resources), Name = "Latitude")]
		public decimal? GPSLatitude { get; set; }

		[Display(ResourceType = typeof(Calvora.Common.Resources), Name = "Longitude")]
		public decimal? GPSLongitude { get; set; }

		public decimal? OrientationAngle { get; set; }

		/// <summary>
		/// Has no length limit and is stored separately from the numeric coordinates; no code here
		/// derives one from the other.
		/// </summary>
		[Display(ResourceType = typeof(Resources), Name = "GeographicLocation")]
		public string RawGeographicLocation { get; set; }

		[CreationDate]
		public DateTimeOffset CreationDate { get; set; }

		[ModificationDate]
		public DateTimeOffset LastUpdate { get; set; }
	}
}
