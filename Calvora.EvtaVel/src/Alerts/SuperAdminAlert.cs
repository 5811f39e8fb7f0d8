/*
 * Base for alerts tied to no resource: the resource type is None and the name is empty. The key is
 * just the code name, or Code_UniqueIdentifier when an identifier is set.
 */
using Calvora.Common;

namespace Calvora.EvtaVel.Alerts
{
	public abstract class SuperAdminAlert : BaseAlert
	{
		protected SuperAdminAlert(AlertCode alertCode) : base(alertCode) { }
		public override AlertResourceType AlertResourceType => AlertResourceType.None;
		public override string AlertResourceName => "";
		public override string GetKey()
		{
			if (UniqueIdentifier != null)
			{
				return $"{this.AlertCode}_{UniqueIdentifier}";
			}
			return $"{this.AlertCode}";
		}
	}
}
