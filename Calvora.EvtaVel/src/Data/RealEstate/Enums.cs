/*
 * Enumerations for the real-estate data: filter object kinds, filter conditions and ordering,
 * top-agent list and period kinds, group kinds and presence statuses. Every member has an explicit
 * value, so the stored numbers stay fixed even if members are reordered.
 */
namespace Calvora.EvtaVel.Data.RealEstate
{
    /// <summary>
    /// Values come in groups with gaps: property filters use 1 to 13, transaction filters 21 to 27
    /// and top-agent settings 30 to 33. The numbers 14 to 20 and 28 to 29 match no member.
    /// </summary>
    public enum ImmoFilterObjectType
    {
        AGENT = 1,
        PROPERTY_TYPE = 2,
        PROPERTY_FEATURE = 3,
        PROPERTY_REGION = 4,
        PROPERTY_CITY = 5,
        PROPERTY_ONSALE = 6,
        PROPERTY_FORRENT = 7,
        PROPERTY_SOLD = 8,
        PROPERTY_OPENHOUSE = 9,
        PROPERTY_REGISTEREDSINCE = 10,
        PROPERTY_SOLDSINCE = 11,
        PROPERTY_REVISEDPRICEONLY = 12,
        PROPERTY_COUNT = 13,
        TRANSACTIONS_STATUS_OPEN = 21,
        TRANSACTIONS_STATUS_CLOSED = 22,
        TRANSACTIONS_STATUS_PARTIALLYCLOSED = 23,
        TRANSACTIONS_STATUS_FIRMWRITTEN = 24,
        TRANSACTIONS_STATUS_CANCELED = 25,
        TRANSACTIONS_STATUS_CONDITIONAL = 26,
        TRANSACTIONS_NUMBER_DAYS = 27,

        TOP_AGENTS_TARGET_OFFICE = 30,
        TOP_AGENTS_PERIOD_TYPE = 31,
        TOP_AGENTS_LIST_TYPE = 32,
        TOP_AGENTS_NUMBER_ITEMS = 33
    }


    public enum TopAgentListType
    {
        ListingUnits = 1,
        ListingVolume = 2,
        SalesUnits = 3,
        SalesVolume = 4
    }
    public enum CalculationsPeriodType
    {
        CurrentMonth = 1,
        YTD = 2
    }

    public enum TopGroupType {  Agents =1, Office =2 }

     public enum ImmoFilterCondition
    {
        IN = 1,
        NOT_IN = 2,
        GREATER_THAN = 3
    }


    public enum ImmoOrderBy
    {
        /// <summary>
        /// NONE is 0, which is the value of an ImmoOrderBy that was never assigned.
        /// </summary>
        NONE = 0,
        PROPERTY_INSCRIPTIONDATE = 1,
        PROPERTY_SOLDDATE = 2
    }


    public enum RealEstateGroupType
    {
        ByMember = 1,
        ByOffice = 2,
        ByFirme = 3,
        BySuscription = 4
    }


    public enum PRESENCE_STATUS
    {
        OFFICE = 1 // resident
        ,
        ON_DUTY_KIOSK = 2 // jour
        ,
        ON_DUTY_OFFICE = 3 // soir
        ,
        VACATION = 4
        ,
        OUT_OF_OFFICE = 5 // à domicile
        ,
        BUSY = 6
        ,
        /// <summary>
        /// OTHER is set to 100, apart from the consecutive values 1 to 6.
        /// </summary>
        OTHER = 100
    }
}
