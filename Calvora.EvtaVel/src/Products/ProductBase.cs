using System.ComponentModel.DataAnnotations;

namespace Calvora.EvtaVel.Products
{
	public abstract class ProductBase : BaseEntity
	{
		[StringLength(256)]
		[Display(ResourceType = typeof(Resources), Name = "PlayerName")]
		public string Description { get; set; }

		/// <summary>
		/// Flagged with CopyAction.Nothing for copying, unlike the other fields here.
		/// </summary>
		[StringLength(256)]
		[CopyAction(CopyAction.Nothing)]
		public string ReferenceNumber { get; set; }

		public ProductTypes Type { get; set; }
	}
}
