/*
 * Reads member records from the data context by member code, office or firm, and maps them to
 * Member objects with AutoMapper. Each mapped member is then enriched through
 * MembersProfile.UpdateMemberInfoAsync with cached certificates. Firm lookups first resolve office
 * codes, then run the office query once per office, so the lastUpdate and activeOnly rules apply
 * the same way at both levels. It also upserts attendance rows (MembrePresence) keyed by member
 * code, stamping them with Eastern local time, and builds a group attendance report that converts
 * those stamps back to UTC. Each write method commits through one SaveChangesAsync call.
 */
using Calvora.DAL.RealEstate.Entities;
using Calvora.EvtaVel.Data;
using Calvora.RealEstate;
using Calvora.RealEstate.Members;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using System.Security.Claims;
using Calvora.RealEstate.EvtaVel.Data.RealEstate;

namespace Calvora.EvtaVel.BusinessLayer.RealEstate.Members
{
    public class MembersServices : BaseServices
    {
        protected readonly SyneRioDataContext _context;
        private IRealEstateCacheProvider _cacheProvider;
        protected ClaimsPrincipal _user;
        /// <summary>
        /// Optional and may be null; when null, listings are not loaded with members and the
        /// attendance report leaves PhotoUrl null.
        /// </summary>
        protected RealEstateSettings _realEstateSettings;
        private IMapper _mapper;

        public MembersServices(SyneRioDataContext context, IRealEstateCacheProvider cacheProvider, IMapper mapper, RealEstateSettings realEstateSettings = null)
        {
            _context = context;
            _cacheProvider = cacheProvider;
            _realEstateSettings = realEstateSettings;
            _mapper = mapper;
        }
        /// <summary>
        /// Delegates to _GetMemberAsync and returns null when no row passes the filters.
        /// </summary>
        public async Task<Member> GetMemberAsync(string memberCode, DateTime? lastUpdate = null, bool activeOnly = true)
        {
            return await _GetMemberAsync(memberCode, lastUpdate, activeOnly);
        }

        /// <summary>
        /// Works only on the change whose MainDataNode is "Members"; First throws if the list holds
        /// no such change. Elements with no "Members.Status" value, or a value that does not parse
        /// as MEMBER_STATUS, are skipped.
        /// </summary>
        public async Task SaveRealEstateAttendanceDataChanges(DatasourceChangeList changes)
        {
            TimeZoneInfo easternTimeZone = TimeZoneInfo.FindSystemTimeZoneById("Eastern Standard Time");
            // Computed once, so every row touched in this batch gets the same ChangedDate.
            DateTime eastern = TimeZoneInfo.ConvertTime(DateTime.UtcNow, easternTimeZone);

            DatasourceChange memberChanges = changes.Changes.First(c => c.MainDataNode == "Members");
            foreach (var memberChange in memberChanges.Elements)
            {
                string memberCode = memberChange.IdentifierValue;

                DatasourceElementValueChange? statusChange = memberChange.Values.FirstOrDefault(v => v.Node == "Members.Status");
                if (statusChange != null
                    && Enum.TryParse(statusChange.Value, out MEMBER_STATUS status))
                {
                    // One lookup per element; a member with no row gets a new one, so the loop
                    // inserts or updates.
                    MembrePresence? presence = await _context.MembrePresence.FirstOrDefaultAsync(m => m.MembreCode == memberCode);
                    if (presence == null)
                    {
                        presence = new MembrePresence()
                        {
                            MembreCode = memberCode
                        };
                        _context.MembrePresence.Add(presence);
                    }
                    else
                    {
                        _context.MembrePresence.Attach(presence);
                    }

                    // The enum is stored as its integer value, the same form that
                    // GetRealEstateAttendanceDataForGroup compares against statusFilter.
                    presence.Pstatus = (int)status;
                    presence.ChangedDate = eastern;

                }            
            }

            // A single save at the end commits every inserted and updated row together.
            await _context.SaveChangesAsync();
        }

        /// <summary>
        /// Same insert-or-update as the batch method, but for one member, and newStatus is stored
        /// as given without parsing it as MEMBER_STATUS.
        /// </summary>
        public async Task SaveRealEstateAttendance(string memberCode, int newStatus)
        {
            TimeZoneInfo easternTimeZone = TimeZoneInfo.FindSystemTimeZoneById("Eastern Standard Time");
            DateTime eastern = TimeZoneInfo.ConvertTime(DateTime.UtcNow, easternTimeZone);

            MembrePresence? presence = await _context.MembrePresence.FirstOrDefaultAsync(m => m.MembreCode == memberCode);
            if (presence == null)
            {
                presence = new MembrePresence()
                {
                    MembreCode = memberCode
                };
                _context.MembrePresence.Add(presence);
            }
            else
            {
                _context.MembrePresence.Attach(presence);
            }

            presence.Pstatus = newStatus;
            presence.ChangedDate = eastern;

            await _context.SaveChangesAsync();
        }

        public async Task<List<Member>> GetMemberByOfficeAsync(string officeId, DateTime? lastUpdate = null, bool activeOnly = true)
        {
            return await _GetMemberByOfficeAsync(officeId, lastUpdate, activeOnly);
        }

        public async Task<List<Member>> GetMemberByFirmAsync(string firmId, DateTime? lastUpdate = null, bool activeOnly = true)
        {
            return await _GetMemberByFirmAsync(firmId, lastUpdate, activeOnly);
        }

        /// <summary>
        /// Narrows the query by code, then by update date and the active flag, before mapping and
        /// enriching the first match.
        /// </summary>
        internal async Task<Member> _GetMemberAsync(string memberCode, DateTime? lastUpdate = null, bool activeOnly = true)
        {
            var query = _context.Membres.Where(m => m.Code == memberCode);

            if (lastUpdate.HasValue)
            {
                // Keeps rows updated on or after lastUpdate, plus any row with AlwaysShow == 1
                // whatever its date.
                query = query.Where(m => m.DateUpdate >= lastUpdate || m.AlwaysShow == 1);
            }

            if (activeOnly)
            {
                query = query.Where(m => m.Actif == 1);
            }

            // Listings and their photos are loaded only when settings are present and
            // IncludeLatestListingsWithAgents is set.
            if (_realEstateSettings != null && _realEstateSettings.IncludeLatestListingsWithAgents)
            {
                query = query.Include(m => m.Inscriptions).ThenInclude(i => i.Photos);
            }

            // If several rows share the code, only the first returned is used.
            var dbMember = await query.FirstOrDefaultAsync();

            if (dbMember == null)
            {
                return null;
            }

            var member = _mapper.Map<Membres, Member>(dbMember);

            // The certificate list is requested from the cache provider on every call.
            await MembersProfile.UpdateMemberInfoAsync(_context, member, await _cacheProvider.GetMemberCertificatesAsync(), _realEstateSettings);

            return member;
        }

        internal async Task<List<Member>> _GetMemberByOfficeAsync(string officeId, DateTime? lastUpdate = null, bool activeOnly = true)
        {
            var query = _context.Membres.Where(m => m.BurCode == officeId);

            if (lastUpdate.HasValue)
            {
                query = query.Where(m => m.DateUpdate >= lastUpdate || m.AlwaysShow == 1);
            }

            if (activeOnly)
            {
                query = query.Where(m => m.Actif == 1);
            }

            var dbMembers = await query.ToListAsync();

            // Listings are loaded in separate queries and attached by hand. First the listings
            // whose AgentInscripteur1 is one of this office's members are read with media and
            // remarks. Then their photos are read in one query and grouped per listing in memory.
            if (_realEstateSettings != null && _realEstateSettings.IncludeLatestListingsWithAgents)
            {
                // Indexed by code so each listing can be appended to its agent; ToDictionary
                // throws if two members share a code.
                var dictionnaryMembers = dbMembers.ToDictionary(m => m.Code, m => m);
                var membresCodes = dbMembers.Select(m => m.Code).ToList();

                // Add members inscriptions
                IQueryable<Inscriptions> dbListingsQuery = _context.Inscriptions
                                .Where(b => membresCodes.Contains(b.AgentInscripteur1))
                                .Include(i => i.ListingMedia)
                                .Include(i => i.Remarques);

                if (lastUpdate.HasValue)
                {
                    // Listings use only their own DateUpdate here; AlwaysShow does not apply to
                    // them.
                    dbListingsQuery = dbListingsQuery.Where(i => i.DateUpdate >= lastUpdate);
                }

                // Keyed by NoInscription, so two listings with the same number would make this
                // throw.
                var dbListings = await dbListingsQuery
                            .ToDictionaryAsync(l => l.NoInscription, l => l);

                // Members listings photos
                var listingsCodes = dbListings.Values.Select(l => l.NoInscription).ToList();

                // Query the Photos of the listings to process
                var memberListingsPhotos = await _context.Photos
                                .Where(p => listingsCodes.Contains(p.NoInscription))
                                .ToListAsync();

                foreach (var listing in dbListings.Values)
                {
                    listing.Photos = memberListingsPhotos.Where(p => p.NoInscription == listing.NoInscription).ToList();

                    // The lookup finds the member because the listing query was limited to these
                    // members' codes.
                    dictionnaryMembers[listing.AgentInscripteur1].Inscriptions.Add(listing);
                }
            }

            var members = _mapper.Map<List<Member>>(dbMembers);

            foreach (var member in members)
            {
                // Certificates are fetched again for each member in the loop.
                await MembersProfile.UpdateMemberInfoAsync(_context, member, await _cacheProvider.GetMemberCertificatesAsync(), _realEstateSettings);
            }

            return members;
        }

        /// <summary>
        /// Collects members office by office, so the result is grouped in the order of the office
        /// codes returned.
        /// </summary>
        internal async Task<List<Member>> _GetMemberByFirmAsync(string firmId, DateTime? lastUpdate = null, bool activeOnly = true)
        {
            var members = new List<Member>();

            var officesQuery = _context.Bureaux.Where(f => f.FirmeCode == firmId);

            if (lastUpdate.HasValue)
            {
                // Only offices whose own DateUpdate is on or after lastUpdate, or that hold a member
                // returned for lastUpdate, are visited.
                officesQuery = officesQuery.Where(b => b.DateUpdate >= lastUpdate
                    || _context.Membres.Any(m => m.BurCode == b.Code && (m.DateUpdate >= lastUpdate || m.AlwaysShow == 1)));
            }

            var officeIds = await officesQuery
                .Select(b => b.Code)
                .ToListAsync();

            foreach (string officeId in officeIds)
            {
                // The member-level filters are applied again here. An office picked only for its
                // own DateUpdate can therefore add no members.
                members.AddRange(await _GetMemberByOfficeAsync(officeId, lastUpdate, activeOnly));
            }

            return members;
        }

        /// <summary>
        /// Passes a query of listings where the member is the first listing agent to the shared
        /// listing loader, along with this service's context, cache, settings and mapper.
        /// </summary>
        public async Task<List<Calvora.RealEstate.Listings.Listing>> GetListingsByMemberAsync(string memberId, DateTime? lastUpdate = null, bool getExpire = false)
        {
            return await BusinessLayer.RealEstate.Listings.ListingsServices.GetListingsAsync(
                _context.Inscriptions.Where(i => i.AgentInscripteur1 == memberId),
                _context,
                _cacheProvider,
                _realEstateSettings,
                _mapper,
                lastUpdate,
                getExpire,
                true);
        }

        public async Task<RealEstateAttendanceData> GetRealEstateAttendanceDataForGroup(long groupId, int statusFilter = -1, string nameFilter = null, DateTimeOffset? since = null, bool activeOnly = true)
        {
            TimeZoneInfo easternTimeZone = TimeZoneInfo.FindSystemTimeZoneById("Eastern Standard Time");

            var members = await RealEstateServices.GetGroupMembersAsync(groupId, _context, _cacheProvider, activeOnly);

            // In-memory, case-insensitive substring match on first or last name; for example "ann"
            // matches Prenom "Joanne".
            if (!String.IsNullOrEmpty(nameFilter))
            {
                members = members.Where(m => m.Prenom.IndexOf(nameFilter, StringComparison.OrdinalIgnoreCase) != -1
                    || m.Nom.IndexOf(nameFilter, StringComparison.OrdinalIgnoreCase) != -1
                ).ToList();
            }

            // Left as a lazy sequence; Contains turns it into a list of codes inside the presence
            // query.
            var memberCodes = members.Select(m => m.Code);

            var q = _context.MembrePresence
                .Where(m => memberCodes.Contains(m.MembreCode));

            if (since != null)
            {
                // ChangedDate is stored as Eastern wall-clock time, so "since" is converted to
                // that zone before the comparison.
                var eastern = TimeZoneInfo.ConvertTime(since.Value.UtcDateTime, easternTimeZone);

                q = q.Where(m => m.ChangedDate > eastern);
            }


            // The default of -1, or any negative value, means no status filter.
            if (statusFilter >= 0)
            {
                q = q.Where(m => m.Pstatus == statusFilter);
            }

            var statuses = await q.ToListAsync();

            var output = new List<RealEstateMemberAttendance>();
            foreach (var member in members)
            {
                // At most one row is expected per member; if there are more, the first one is
                // used.
                var status = statuses.FirstOrDefault(m => m.MembreCode == member.Code);
                // Without a status filter or "since", every member is returned; members who have
                // no row at all are reported as OUT_OF_OFFICE with the current time. With "since",
                // only members whose row changed after it are returned.
                if ((statusFilter < 0 && since == null) || status != null)
                {
                    // The Eastern stamp is turned back into UTC. For example, 09:00 under standard
                    // time becomes 14:00 UTC.
                    output.Add(new RealEstateMemberAttendance()
                    {
                        MemberCode = member.Code,
                        Status = (MEMBER_STATUS)(status?.Pstatus ?? (int)MEMBER_STATUS.OUT_OF_OFFICE), // If no row in the status table, we consider the member out of office
                        LastUpdate = status != null ? TimeZoneInfo.ConvertTimeToUtc(status.ChangedDate, easternTimeZone) : DateTimeOffset.UtcNow,
                        FirstName = member.Prenom,
                        LastName = member.Nom,
                        PhotoUrl = _realEstateSettings != null ? GetPhotoUrl(_realEstateSettings.BaseFilesPath, member.SubFolder, member.NomFichierPhoto) : null
                    });
                }
            }

            var attendanceData = new RealEstateAttendanceData()
            {
                GroupId = groupId,
                Members = output
            };

            return attendanceData;
        }

        /// <summary>
        /// Joins the parts with no separator between base and subfolder: "files/" + "A12" +
        /// "/members/" + "p.jpg" gives "files/A12/members/p.jpg". If any part is null or empty, an
        /// empty string is returned.
        /// </summary>
        public static string GetPhotoUrl(string baseFilePath, string pictureSubFolder, string picturePath)
        {
            if (string.IsNullOrEmpty(baseFilePath) || string.IsNullOrEmpty(pictureSubFolder) || string.IsNullOrEmpty(picturePath))
            {
                return "";
            }

            return baseFilePath + pictureSubFolder + "/members/" + picturePath;
        }

        /// <summary>
        /// Unlike the other lookups, this applies no active or date filter and skips profile
        /// enrichment; codes with no matching row are simply left out.
        /// </summary>
        public async Task<List<Member>> GetMembersFromCodesAsync(List<string> agentCodesToSearch)
        {
            var dbMembers = await _context.Membres
                                    .Where(m => agentCodesToSearch.Contains(m.Code))
                                    .ToListAsync();

            return _mapper.Map<List<Member>>(dbMembers);
        }
    }
}
