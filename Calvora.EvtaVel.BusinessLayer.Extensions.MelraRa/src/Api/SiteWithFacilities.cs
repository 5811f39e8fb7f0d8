/*
 * Holds a site with its bilingual names and information, owner ids, lists of info and geographic
 * localization codes, and its facilities. It has no JSON attributes, so Newtonsoft.Json matches
 * JSON members to properties by name. All three lists start empty rather than null.
 */
using System.Collections.Generic;

namespace Calvora.EvtaVel.BusinessLayer.Extensions.MelraRa.Api
{
    public class SiteWithFacilities
    {
        public string Code { get; set; }

        public string NameFR { get; set; }

        public string NameEN { get; set; }

        public string AdditionalNameFR { get; set; }

        public string AdditionalNameEN { get; set; }

        public int? AdministrativeUnitId { get; set; }

        public string ShortNameFR { get; set; }

        public string ShortNameEN { get; set; }

        public string SiteTypeCode { get; set; }

        public string AdditionalInformationFR { get; set; }

        public string AdditionalInformationEN { get; set; }

        public bool PublishAllowed { get; set; }

        public bool IsActive { get; set; }

        public System.DateTime LastModificationDateTime { get; set; }

        public int? OwnerPartnerId { get; set; }

        public int? OwnerMemberId { get; set; }

        public System.Collections.Generic.List<string> SiteInfoCodes { get; set; } = new System.Collections.Generic.List<string>();

        public System.Collections.Generic.List<string> SiteGeographicLocalizationCodes { get; set; } = new System.Collections.Generic.List<string>();

        /// <summary>
        /// Each facility can carry its own SubFacilities, so this list is only the top level of a
        /// tree.
        /// </summary>
        public System.Collections.Generic.List<DetailedFacility> Facilities { get; set; } = new System.Collections.Generic.List<DetailedFacility>();

        public string Id { get; set; }

        public int Version { get; set; }
    }
}
