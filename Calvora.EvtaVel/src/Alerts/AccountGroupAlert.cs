/*
 * Base for alerts about an account group. The group id is ResourceId, and the resource name comes
 * from the loaded AccountGroup, which is null when the group is not loaded.
 */
using Calvora.Common;
using System.Runtime.Serialization;

namespace Calvora.EvtaVel.Alerts
{
    public abstract class AccountGroupAlert : BaseAlert
    {
		protected AccountGroupAlert(AlertCode alertCode) : base(alertCode) { }

		/// <summary>
		/// Obter GroupAccount associado ao alerta
		/// </summary>
		[IgnoreDataMember]
		[RelatedEntity(RelationType.Requirement, nameof(AccountGroupId))]
		public AccountGroup AccountGroup { get; set; }

		/// <summary>
		/// Account group
		/// </summary>
		public long AccountGroupId => ResourceId;
		public override AlertResourceType AlertResourceType => AlertResourceType.AccountGroup;
		public override string AlertResourceName => AccountGroup?.Name;
		public override string GetKey()
		{
			if (UniqueIdentifier != null)
			{
				return $"{this.AlertCode}_{UniqueIdentifier}";
			}
			// With no UniqueIdentifier the key is the code plus the group id. For example,
			// ExpiredAccount with ResourceId 42 gives ExpiredAccount_42.
			return $"{this.AlertCode}_{AccountGroupId}";
		}
	}
}
