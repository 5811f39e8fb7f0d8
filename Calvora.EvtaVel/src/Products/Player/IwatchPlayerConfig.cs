/*
 * Holds per-player settings for periodic client tasks, where each task pairs an on/off flag with
 * an interval, plus three switches for daily log sending. The entity is tied to a PlayerDefinition
 * through its own Id. CreationDate and LastUpdate carry the attributes that mark them as the
 * creation and modification timestamps.
 */
using System.Runtime.Serialization;
using Calvora.Common;

namespace Calvora.EvtaVel.Products.Player
{
	[CopyRestrictions(restrictions: CopyRestriction.NoRestriction)]
	public class IwatchPlayerConfig : BaseEntity, IBaseEntityWithDates
	{
		[CreationDate]
		public DateTimeOffset CreationDate { get; set; }

		[ModificationDate]
		public DateTimeOffset LastUpdate { get; set; }

		/// <summary>
		/// Excluded from data-contract serialization; the related player is resolved through this
		/// entity's own Id rather than through a separate foreign-key field.
		/// </summary>
		[IgnoreDataMember]
		[RelatedEntity(RelationType.Requirement, "Id", false, false)]
		public PlayerDefinition Player { get; set; }

		public override object GetIdentifier()
		{
			return Id;
		}

		/// <summary>
		/// Every timer flag here defaults to true and every interval to a fixed number, so a
		/// freshly constructed config has all periodic tasks and log sending switched on.
		/// </summary>
		public bool CommandsTimer { get; set; } = true;

		public int CommandsInterval { get; set; } = 120;

		public bool IclientStatusTimer { get; set; } = true;

		public int IclientStatusInterval { get; set; } = 20;

		public bool HealthTimer { get; set; } = true;

		public int HealthInterval { get; set; } = 1880;

		public bool ScreenshotsTimer { get; set; } = true;

		public int ScreenshotsInterval { get; set; } = 900;

		public int ScreenshotsScale { get; set; } = 20;

		public bool DisplayStatusTimer { get; set; } = true;

		public int DisplayStatusInterval { get; set; } = 60;

		public bool DailyLogSending { get; set; } = true;

		public bool DailyHttpLogSending { get; set; } = true;

		public bool DailyOtherLogSending { get; set; } = true;
	}
}
