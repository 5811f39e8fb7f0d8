/*
 * Records a member code's status and when that status was last updated.
 */
using System;

namespace Calvora.RealEstate.Members
{
    public class MemberStatus
    {
        public string MemberCode { get; set; }
        public MEMBER_STATUS Status { get; set; }
        public DateTimeOffset LastUpdate { get; set; }
    }
}
