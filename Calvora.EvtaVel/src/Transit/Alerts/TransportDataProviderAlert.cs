/*
 * Base for transport data provider alerts. The provider id is ResourceId, and the resource name is
 * the protected Name, which each subclass exposes publicly.
 */
using Calvora.EvtaVel.Alerts;

namespace Calvora.EvtaVel.Transit.Alerts
{
    public abstract class TransportDataProviderAlert : BaseAlert
    {
        protected TransportDataProviderAlert(AlertCode alertCode) : base(alertCode) {}

        public long TransportDataProviderId => ResourceId;
        public override AlertResourceType AlertResourceType => AlertResourceType.TransportDataProvider;
        public override string AlertResourceName => Name;
        protected string Name { get; set; }
        public override string GetKey()
        {
            if (UniqueIdentifier != null)
            {
                return $"{AlertCode}_{UniqueIdentifier}";
            }
            // With no UniqueIdentifier, for example, TransportDataProviderExpired for provider 7
            // gives TransportDataProviderExpired_7.
            return $"{AlertCode}_{TransportDataProviderId}";
        }
    }
}
