/*
 * Fallback alert whose code is default(AlertCode), which is 0 and matches no named member. It has
 * no resource and an empty key.
 */
namespace Calvora.EvtaVel.Alerts
{
    public sealed class UnknownAlert : BaseAlert
    {
		public UnknownAlert() : base(default)
		{
		}

		public override AlertResourceType AlertResourceType => AlertResourceType.None;
		public override string AlertResourceName => null;
		public override string GetKey()
		{
			return "";
		}
	}
}
