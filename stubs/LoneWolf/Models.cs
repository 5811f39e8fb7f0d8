// Stand-in for the LoneWolf.API.Client transaction models (namespace LoneWolf.API.Client.WOLFconnect.TransactionManagement.V1.Models):
// the members LonewolfTransactionsProvider reads, plus AgentCommission.OfficeId that the office filter matches.
namespace LoneWolf.API.Client.WOLFconnect.TransactionManagement.V1.Models
{
    public enum TransactionStatusEnum { }

    public class Transaction
    {
        public string Id { get; set; }
        public string Number { get; set; }
        public string StatusCode { get; set; }
        public string MLSNumber { get; set; }
        public decimal? SellPrice { get; set; }
        public DateTime? OfferDate { get; set; }
        public DateTime? EntryDate { get; set; }
        public DateTime? CloseDate { get; set; }
        public string PropertyTypeId { get; set; }
        public Classification Classification { get; set; }
        public DateTimeOffset? CreatedTimestamp { get; set; }
        public DateTimeOffset? ModifiedTimestamp { get; set; }
        public DateTimeOffset? TransactionChangedTimestamp { get; set; }
        public Address MLSAddress { get; set; }
        public List<Condition> Conditions { get; set; }
        public List<Tier> Tiers { get; set; }
    }

    public class Classification
    {
        public string Name { get; set; }
        public string Code { get; set; }
        public decimal? EndCount { get; set; }
    }

    public class Address
    {
        public string City { get; set; }
        public string Country { get; set; }
        public string CountryCode { get; set; }
        public string PostalCode { get; set; }
        public string Province { get; set; }
        public string ProvinceCode { get; set; }
        public string StreetName { get; set; }
        public string StreetNumber { get; set; }
        public string Unit { get; set; }
    }

    public class Condition
    {
        public DateTime? ApprovedDate { get; set; }
    }

    public class Tier
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string ClassificationId { get; set; }
        public DateTime? CloseDate { get; set; }
        public decimal? SellPrice { get; set; }
        public decimal? BuyingCommission { get; set; }
        public decimal? SellingCommission { get; set; }
        public decimal? TotalCommission { get; set; }
        public string StatusCode { get; set; }
        public List<AgentCommission> AgentCommissions { get; set; }
    }

    public class AgentCommission
    {
        public string Id { get; set; }
        public string OfficeId { get; set; }
        public Agent Agent { get; set; }
        public decimal? Commission { get; set; }
        public decimal? CommissionPercentage { get; set; }
        public string EndCode { get; set; }
        public decimal? EndCount { get; set; }
    }

    public class Agent
    {
        public string Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
    }
}
