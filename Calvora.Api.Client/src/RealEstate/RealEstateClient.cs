/*
 * Splits the real estate routes across several small clients, each built from a base URL and an
 * HttpClient passed to ApiClientBase. RealEstateClient reads a group, either directly or through a
 * player, along with the firms, members and offices under it and one component configuration.
 * MembersClient reads a member by code, and TransactionsClient posts a request and reads back a
 * transaction list. Firms, offices and members are addressed by string code, while groups and
 * components use numeric ids.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Calvora.EvtaVel.Components;
using Calvora.EvtaVel.Data.RealEstate;
using Calvora.RealEstate.Firms;
using Calvora.RealEstate.Members;
using Calvora.RealEstate.Offices;

namespace Calvora.Api.Client.RealEstate
{
    public interface IRealEstateClient
    {
        Task<Group> GetGroupForPlayerAsync(long playerId, CancellationToken cancellationToken = default);
        Task<Group> GetGroupAsync(long id, CancellationToken cancellationToken = default);
        Task<RealEstateGroupData> GetGroupDataByGroupesIdAsync(long id, CancellationToken cancellationToken = default);
        Task<List<Firm>> GetGroupFirmsAsync(long id, CancellationToken cancellationToken = default);
        Task<List<Member>> GetGroupMembersAsync(long id, CancellationToken cancellationToken = default);
        Task<List<Office>> GetGroupOfficesAsync(long id, CancellationToken cancellationToken = default);
        Task<Firm> GetFirmAsync(string code, CancellationToken cancellationToken = default);
        Task<Office> GetOfficeAsync(string code, CancellationToken cancellationToken = default);
        Task<RealEstateComponent> GetRealEstateComponentConfigurationAsync(long id, CancellationToken cancellationToken = default);
    }

    public class RealEstateClient : ApiClientBase, IRealEstateClient
    {
        public RealEstateClient(string baseUrl, HttpClient httpClient) : base(baseUrl, httpClient) { }

        /// <summary>
        /// Starts from a player id, while the other group calls take a group id.
        /// </summary>
        public Task<Group> GetGroupForPlayerAsync(long playerId, CancellationToken cancellationToken = default) => Get<Group>($"api/realestate/players/{playerId}/group", cancellationToken);
        public Task<Group> GetGroupAsync(long id, CancellationToken cancellationToken = default) => Get<Group>($"api/realestate/groups/{id}", cancellationToken);
        /// <summary>
        /// Returns a RealEstateGroupData for a group id, under the data segment of the group route.
        /// </summary>
        public Task<RealEstateGroupData> GetGroupDataByGroupesIdAsync(long id, CancellationToken cancellationToken = default) => Get<RealEstateGroupData>($"api/realestate/groups/{id}/data", cancellationToken);
        public Task<List<Firm>> GetGroupFirmsAsync(long id, CancellationToken cancellationToken = default) => Get<List<Firm>>($"api/realestate/groups/{id}/firms", cancellationToken);
        public Task<List<Member>> GetGroupMembersAsync(long id, CancellationToken cancellationToken = default) => Get<List<Member>>($"api/realestate/groups/{id}/members", cancellationToken);
        public Task<List<Office>> GetGroupOfficesAsync(long id, CancellationToken cancellationToken = default) => Get<List<Office>>($"api/realestate/groups/{id}/offices", cancellationToken);
        /// <summary>
        /// The code is placed in the path unchanged, so it must form a valid path segment.
        /// GetOfficeAsync follows the same rule.
        /// </summary>
        public Task<Firm> GetFirmAsync(string code, CancellationToken cancellationToken = default) => Get<Firm>($"api/realestate/firms/{code}", cancellationToken);
        public Task<Office> GetOfficeAsync(string code, CancellationToken cancellationToken = default) => Get<Office>($"api/realestate/offices/{code}", cancellationToken);
        /// <summary>
        /// Unlike the other calls here, this one uses the shared api/components route, the same
        /// pattern that DisplaysClient uses for other component kinds.
        /// </summary>
        public Task<RealEstateComponent> GetRealEstateComponentConfigurationAsync(long id, CancellationToken cancellationToken = default) => Get<RealEstateComponent>($"api/components/realestate/{id}", cancellationToken);
    }

    public interface IMembersClient
    {
        Task<Member> GetMemberAsync(string code, CancellationToken cancellationToken = default);
    }

    public class MembersClient : ApiClientBase, IMembersClient
    {
        public MembersClient(string baseUrl, HttpClient httpClient) : base(baseUrl, httpClient) { }

        /// <summary>
        /// Reads one member by code, apart from the member list of a group.
        /// </summary>
        public Task<Member> GetMemberAsync(string code, CancellationToken cancellationToken = default) => Get<Member>($"api/realestate/members/{code}", cancellationToken);
    }

    /// <summary>Taken by the real estate repositories; none of them calls it yet.</summary>
    public interface IListingsClient
    {
    }

    public class ListingsClient : ApiClientBase, IListingsClient
    {
        public ListingsClient(string baseUrl, HttpClient httpClient) : base(baseUrl, httpClient) { }
    }

    public interface ITransactionsClient
    {
        Task<TransactionsList> GetTransactionsForOfficeAsync(long groupId, string officeCode, TransactionsProviderRequest request, CancellationToken cancellationToken = default);
    }

    public class TransactionsClient : ApiClientBase, ITransactionsClient
    {
        public TransactionsClient(string baseUrl, HttpClient httpClient) : base(baseUrl, httpClient) { }

        /// <summary>
        /// Uses Post so the request object can travel as the body, and reads back a
        /// TransactionsList. Both the group id and the office code go into the path, so the office
        /// is addressed within its group.
        /// </summary>
        public Task<TransactionsList> GetTransactionsForOfficeAsync(long groupId, string officeCode, TransactionsProviderRequest request, CancellationToken cancellationToken = default) => Post<TransactionsList>($"api/realestate/groups/{groupId}/offices/{officeCode}/transactions", request, cancellationToken);
    }
}
