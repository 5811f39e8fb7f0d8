/*
 * Holds the listings, members, offices and firms loaded for one group, identified by GroupId.
 * Cities and characteristics are not stored; they are derived from the listings each time they are
 * read. LastUpdate is derived from the newest modification time among listings, members and
 * offices.
 */
using Calvora.Common;
using Calvora.RealEstate;
using Calvora.RealEstate.Firms;
using Calvora.RealEstate.Listings;
using Calvora.RealEstate.Members;
using Calvora.RealEstate.Offices;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Calvora.EvtaVel.Data.RealEstate
{
    [CopyRestrictions(CopyRestriction.Never, MappingRestriction.Never)]
    public class RealEstateGroupData : BaseEntity
    {
        public long GroupId { get; set; }
        [RelatedEntity(RelationType.Parent, "GroupId")]
        public Group Group { get; set; }

        /// <summary>
        /// Firms are not counted. Each collection is sorted in descending order to take its newest
        /// item, and max keeps the latest of the three. For example, listings last modified at
        /// 10:00, members at 12:00 and no offices give 12:00. If all three collections are empty,
        /// the result is DateTimeOffset.MinValue.
        /// </summary>
        public DateTimeOffset LastUpdate
        {
            get
            {
                DateTime max = DateTime.MinValue;
                Listing MaxListing = Listings.OrderByDescending(l => l.LastModified).FirstOrDefault();
                Member MaxMember = Members.OrderByDescending(l => l.LastModified).FirstOrDefault();
                Office MaxOffice = Offices.OrderByDescending(l => l.LastModified).FirstOrDefault();
                if (MaxListing != null)
                {
                    if (MaxListing.LastModified > max)
                    {
                        max = MaxListing.LastModified;
                    }
                }
                if (MaxMember != null)
                {
                    if (MaxMember.LastModified > max)
                    {
                        max = MaxMember.LastModified;
                    }
                }
                if (MaxOffice != null)
                {
                    if (MaxOffice.LastModified > max)
                    {
                        max = MaxOffice.LastModified;
                    }
                }
                // The offset minimum is returned directly because an implicit conversion of
                // DateTime.MinValue applies the local offset and can fall outside the
                // DateTimeOffset range.
                if (max == DateTime.MinValue)
                    return DateTimeOffset.MinValue;
                // Implicit conversion: the offset comes from the DateTime's Kind, which means the
                // local offset unless the Kind is UTC.
                return max;

            }
        }

        [RelatedEntityList(RelationType.Component, "GroupId")]
        public List<Listing> Listings { get; set; } = [];

        [RelatedEntityList(RelationType.Component, "GroupId")]
        public List<Member> Members { get; set; } = [];

        [RelatedEntityList(RelationType.Component, "GroupId")]
        public List<Office> Offices { get; set; } = [];

        [RelatedEntityList(RelationType.Component, "GroupId")]
        public List<Firm> Firms { get; set; } = [];

        public List<City> Cities
        {
            get
            {
                if (Listings == null)
                    return null;
                
               // Each distinct non-null listing city, sorted with the default string comparer and
               // wrapped in a new City. The setter discards any assigned value.
               return Listings.Select(l => l.City).Where(c => c != null).Distinct().Select(c => c).OrderBy(c => c).Select(c => new City { Name = c }).ToList();
            }
            set { }
        }

        public List<Caracteristics> Characteristics
        {
            get
            {
                if (Listings == null)
                    return null;
                CaracteristicsComparer caracteristicsComparer = new CaracteristicsComparer();
                // Flattens the characteristics of every listing and removes duplicates as
                // CaracteristicsComparer defines equality. As with Cities, the setter discards any
                // assigned value.
                return Listings.SelectMany(l => l.Caracteristics).Distinct(caracteristicsComparer).ToList();
               
            }
            set { }
        }
        public override object GetIdentifier()
            => GroupId;
    }
}
