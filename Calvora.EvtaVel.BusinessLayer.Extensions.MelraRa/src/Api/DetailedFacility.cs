/*
 * Holds one facility of a site, with French and English variants of its names, information,
 * directive and reservation texts. SubFacilities holds further DetailedFacility objects, so
 * facilities nest to any depth, while SuperiorFacilityId is a separate nullable integer. The class
 * has no JSON attributes.
 */
using System.Collections.Generic;

namespace Calvora.EvtaVel.BusinessLayer.Extensions.MelraRa.Api
{
    public class DetailedFacility
    {
        public string Code { get; set; }

        public int? SiteId { get; set; }

        public string NameFR { get; set; }

        public string NameEN { get; set; }

        public string ShortNameFR { get; set; }

        public string ShortNameEN { get; set; }

        public string FacilityTypeCode { get; set; }

        public string AdditionalInformationFR { get; set; }

        public string AdditionalInformationEN { get; set; }

        public string DirectiveFR { get; set; }

        public string DirectiveEN { get; set; }

        public bool PublishAllowed { get; set; }

        public string ReservationConditionsFR { get; set; }

        public string ReservationConditionsEN { get; set; }

        public string ReservationInformationFR { get; set; }

        public string ReservationInformationEN { get; set; }

        public int? ReservationMaxConsecutivePeriods { get; set; }

        public int? ReservationMaxMinutesDelay { get; set; }

        public bool IsActive { get; set; }

        public bool IsReservationAllowed { get; set; }

        /// <summary>
        /// A non-nullable DateTime, so it holds DateTime.MinValue when never assigned.
        /// </summary>
        public System.DateTime LastModificationDateTime { get; set; }

        public int? FacilityPricingId { get; set; }

        public int? FacilityPublishModeType { get; set; }

        public int? SuperiorFacilityId { get; set; }

        /// <summary>
        /// Starts as an empty list, so reading or adding works without a null check unless null is
        /// assigned.
        /// </summary>
        public System.Collections.Generic.List<DetailedFacility> SubFacilities { get; set; } = new System.Collections.Generic.List<DetailedFacility>();

        public string Id { get; set; }

        public int Version { get; set; }
    }
}
