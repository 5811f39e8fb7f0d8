/*
 * Carries one group's attendance as its GroupId plus a list of entries. Each entry pairs a member
 * code and MEMBER_STATUS with the time of its last update, kept with its UTC offset, and the
 * member's names and photo URL.
 */
using Calvora.RealEstate.Members;

namespace Calvora.RealEstate.EvtaVel.Data.RealEstate
{
    /// <summary>
    /// Attendance of a group's members, as MembersServices.GetRealEstateAttendanceDataForGroup fills it.
    /// </summary>
    public class RealEstateAttendanceData
    {
        public long GroupId { get; set; }
        public List<RealEstateMemberAttendance> Members { get; set; }
    }

    public class RealEstateMemberAttendance
    {
        public string MemberCode { get; set; }
        public MEMBER_STATUS Status { get; set; }
        public DateTimeOffset LastUpdate { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string PhotoUrl { get; set; }
    }
}
