/*
 * Supplies the shared base for player alerts. The base ResourceId serves as the player Id and the
 * resource type is always Player. The display name falls back from the player's description to its
 * reference number to its Id. Keys join the alert code with UniqueIdentifier when it is set,
 * otherwise with the player Id.
 */
using System.Runtime.Serialization;
using Calvora.Common;
using Calvora.EvtaVel.Alerts;
using Newtonsoft.Json;

namespace Calvora.EvtaVel.Products.Player.Alerts
{
    public abstract class PlayerAlert : BaseAlert
    {
        protected PlayerAlert(AlertCode alertCode) : base(alertCode)
        {
            
        }

        [IgnoreDataMember]
        [RelatedEntity(Common.RelationType.Requirement,"PlayerId")]
        public PlayerDefinition Player { get; set; }

        public long PlayerId {
            get {
                return this.ResourceId;
            }
        }

        public override AlertResourceType AlertResourceType => AlertResourceType.Player;

        public override string AlertResourceName => Player?.Description ?? Player?.ReferenceNumber ?? PlayerId.ToString();

        public virtual void AddSubAlert(PlayerAlert playerAlert)
        {
        }

        /// <summary>
        /// For example, with no UniqueIdentifier and PlayerId 42, the key is the code's text, an
        /// underscore and 42.
        /// </summary>
        public override string GetKey()
        {
            if (UniqueIdentifier != null)
                return $"{this.AlertCode}_{this.UniqueIdentifier}";
            return $"{this.AlertCode}_{this.PlayerId}";
        }
    }
}
