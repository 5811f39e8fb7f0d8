/*
 * Provides the shared filtering for real-estate clip datasources, driven by a list of
 * ImmoDataFilter rules. _ValidateMemberFilters applies an inscription-count threshold and then
 * calls ValidateMemberFilters for AGENT include and exclude rules. FilterListingList selects
 * listings by status, then applies each enabled date, type, feature, region, city and Agent1Code
 * check, and returns clones whose agents have DernieresInscriptions cleared. The unique identifier
 * is the first of the clip's DataUniqueIdentifiers, and no entities are reported in use.
 */
using System.Runtime.Serialization;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Data.RealEstate;
using Calvora.RealEstate.Listings;
using Calvora.RealEstate.Members;

namespace Calvora.EvtaVel.Playlist.Clips;

public abstract class RealEstateDatasourceData(RealEstateClip clip) : BaseDatasourceData
{
    [IgnoreDataMember]
    public RealEstateClip Clip { get; } = clip;

    /// <summary>
    /// First() throws InvalidOperationException when the clip has no identifiers.
    /// </summary>
    public override string UniqueIdentifier => Clip.DataUniqueIdentifiers.First().Value;

    public override IDictionary<string, ICollection<object>> GetEntitiesInUse()
    {
        return new Dictionary<string, ICollection<object>>();
    }

    /// <summary>
    /// When UseTemplateFilters is set and a component exists, the component's filters replace the
    /// argument, but only for the agent-code check; the inscription-count check reads the argument.
    /// A member fails when any PROPERTY_COUNT value exceeds its InscriptionReduite count, e.g.
    /// value "5" with 3 entries returns false.
    /// </summary>
    protected bool _ValidateMemberFilters(Member member, IEnumerable<ImmoDataFilter> filters)
    {
        var memberFilters = filters;

        if (Clip.UseTemplateFilters && Clip.Component != null)
        {
            memberFilters = Clip.Component.Filters;
        }

        // Validate Number Of Inscriptions filter
        if (filters.Any(f =>
                f.ObjectType == ImmoFilterObjectType.PROPERTY_COUNT &&
                member.DernieresInscriptions.InscriptionReduite.Count < Convert.ToInt32(f.FilterValue)))
        {
            return false;
        }

        // Validate member code filter
        return ValidateMemberFilters(member.Code, memberFilters);
    }

    /// <summary>
    /// Any IN rule makes the code required to equal at least one IN value, and any equal NOT_IN
    /// value rejects it; with no AGENT rules every code passes. Example: IN {"A1","B2"}, NOT_IN
    /// {"B2"} gives "A1" true, "B2" false, "C3" false.
    /// </summary>
    public static bool ValidateMemberFilters(string memberCode, IEnumerable<ImmoDataFilter> filters)
    {
        // These queries are deferred, so Count() and Any() each enumerate filters again.
        var memberIncludeFilter = filters.Where(f => f.ObjectType == ImmoFilterObjectType.AGENT && f.FilterCondition == ImmoFilterCondition.IN);

        if (memberIncludeFilter.Count() > 0 && !memberIncludeFilter.Any(f => f.FilterValue == memberCode))
        {
            return false;
        }

        var memberExcludeFilter = filters.Where(f => f.ObjectType == ImmoFilterObjectType.AGENT && f.FilterCondition == ImmoFilterCondition.NOT_IN);
        if (memberExcludeFilter.Count() > 0 && memberExcludeFilter.Any(f => f.FilterValue == memberCode))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// The three status flags are combined with OR: a listing enters the loop if it matches any
    /// enabled status, so with none enabled the result is empty. Every later enabled check must
    /// also pass.
    /// </summary>
    public static IEnumerable<Listing> FilterListingList(IEnumerable<Listing> listings, IEnumerable<ImmoDataFilter> filters)
    {
        var filteredListings = new List<Listing>();

        // Convert.ToBoolean and Convert.ToInt32 turn a null string into false or 0, and throw
        // FormatException on other unparsable text.
        var listingFilterSold = filters.Any(f => f.ObjectType == ImmoFilterObjectType.PROPERTY_SOLD && Convert.ToBoolean(f.FilterValue));
        var listingFilterForRent = filters.Any(f => f.ObjectType == ImmoFilterObjectType.PROPERTY_FORRENT && Convert.ToBoolean(f.FilterValue));
        var listingFilterOnSale = filters.Any(f => f.ObjectType == ImmoFilterObjectType.PROPERTY_ONSALE && Convert.ToBoolean(f.FilterValue));
        var listingFilterOpenHouse = filters.Any(f => f.ObjectType == ImmoFilterObjectType.PROPERTY_OPENHOUSE && Convert.ToBoolean(f.FilterValue));
        var listingFilterRevisedPriceOnly = filters.Any(f => f.ObjectType == ImmoFilterObjectType.PROPERTY_REVISEDPRICEONLY && Convert.ToBoolean(f.FilterValue));
        var listingFilterSoldSince = filters.FirstOrDefault(f => f.ObjectType == ImmoFilterObjectType.PROPERTY_SOLDSINCE);
        var listingFilterRegisteredSince = filters.FirstOrDefault(f => f.ObjectType == ImmoFilterObjectType.PROPERTY_REGISTEREDSINCE);
        // Only the first SOLDSINCE and REGISTEREDSINCE rules are read; a missing rule or value 0
        // turns the check off, since the tests below require a value above 0.
        var listingFilterMaxSoldSinceValue = listingFilterSoldSince == null ? 0 :  Convert.ToInt32(listingFilterSoldSince.FilterValue);
        var listingFilterMaxRegisteredSinceValue = listingFilterRegisteredSince == null ? 0 :   Convert.ToInt32(listingFilterRegisteredSince.FilterValue);
        // Repeated rules of one kind form an any-of set; an empty set applies no restriction.
        var listingFilterGenreIds = filters.Where(f => f.ObjectType == ImmoFilterObjectType.PROPERTY_TYPE).Select(f => f.FilterValue).ToList();
        var listingFilterPropertyFeatureIds = filters.Where(f => f.ObjectType == ImmoFilterObjectType.PROPERTY_FEATURE).Select(f => f.FilterValue).ToList();
        var listingFilterRegionIds = filters.Where(f => f.ObjectType == ImmoFilterObjectType.PROPERTY_REGION).Select(f => f.FilterValue).ToList();
        var listingFilterCityIds = filters.Where(f => f.ObjectType == ImmoFilterObjectType.PROPERTY_CITY).Select(f => f.FilterValue).ToList();

        foreach (var listing in listings.Where(l => (listingFilterSold && l.Status == StatusCode.VE)
            || (listingFilterForRent && l.Status == StatusCode.EV && l.RentalPrice != 0)
            || listingFilterOnSale && l.Status == StatusCode.EV && l.BuyingPrice != 0))
        {
            //Listing filters
            if (listingFilterOpenHouse && (!listing.OpenHouseDateStart.HasValue || !listing.OpenHouseDateEnd.HasValue || listing.OpenHouseDateEnd.Value < DateTime.Now))
            {
                continue;
            }

            // DateTime's default value marks a listing whose price was never changed.
            if (listingFilterRevisedPriceOnly && listing.PriceChangedDate == new DateTime())
            {
                continue;
            }

            // SoldSince is compared directly to the value, e.g. value 30 keeps SoldSince up to 30.
            if (listingFilterMaxSoldSinceValue > 0 && listing.SoldSince > listingFilterMaxSoldSinceValue)
            {
                continue;
            }

            if (listingFilterMaxRegisteredSinceValue > 0)
            {
                // Days counts whole days and drops the remainder, e.g. value 7 keeps a listing 7
                // days 23 hours old but drops one 8 days old.
                var inscriptionDaysAgeRange = DateTime.Now - listing.InscriptionDate;
                if (inscriptionDaysAgeRange.Days > listingFilterMaxRegisteredSinceValue)
                {
                    continue;
                }
            }

            if (listingFilterGenreIds.Count > 0)
            {
                // Null IDs are compared as an empty string.
                if (!listingFilterGenreIds.Contains(listing.GenreId ?? ""))
                {
                    continue;
                }
            }

            if (listingFilterPropertyFeatureIds.Count > 0)
            {
                // Passes when at least one characteristic Id, as a string, is in the set.
                if (!listing.Caracteristics.Any(c => listingFilterPropertyFeatureIds.Contains(c.Id.ToString())))
                {
                    continue;
                }
            }

            if (listingFilterRegionIds.Count > 0)
            {
                if (!listingFilterRegionIds.Contains(listing.RegionId ?? ""))
                {
                    continue;
                }
            }

            if (listingFilterCityIds.Count > 0)
            {
                if (!listingFilterCityIds.Contains(listing.CityId ?? ""))
                {
                    continue;
                }
            }

            // Validate member filters manually.

            if (ValidateMemberFilters(listing.Agent1Code, filters))
            {
                // Each non-null agent is replaced by its own Clone() before DernieresInscriptions
                // is cleared, so the clearing is done on that result and not on the agent
                // referenced by the input listing.
                var listingClone = listing.Clone();
                if (listingClone.Agent1 != null)
                {
                    listingClone.Agent1 = listingClone.Agent1.Clone();
                    listingClone.Agent1.DernieresInscriptions = null;
                }
                if (listingClone.Agent2 != null)
                {
                    listingClone.Agent2 = listingClone.Agent2.Clone();
                    listingClone.Agent2.DernieresInscriptions = null;
                }
                if (listingClone.Agent3 != null)
                {
                    listingClone.Agent3 = listingClone.Agent3.Clone();
                    listingClone.Agent3.DernieresInscriptions = null;
                }
                if (listingClone.Agent4 != null)
                {
                    listingClone.Agent4 = listingClone.Agent4.Clone();
                    listingClone.Agent4.DernieresInscriptions = null;
                }
                filteredListings.Add(listingClone);
            }
        }
        return filteredListings;
    }
}
