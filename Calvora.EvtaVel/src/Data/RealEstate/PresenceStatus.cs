/*
 * Serializable presence entry for one member: code, display names, picture path, an integer status
 * and the time it was recorded.
 */
using System;

namespace Calvora.EvtaVel.Data.RealEstate
{
    [Serializable]
    public sealed class PresenceStatus
    {
        #region Attributes
        private string m_MemberFullName;
        private string m_MemberCode;
        private DateTime m_TimeStamp;
        private int m_Status;
        #endregion

        #region Properties

        public string MemberFirstName { get; set; }
        public string MemberLastName { get; set; }
        public string FullPicturePath { get; set; }

        public string MemberFullName { get { return m_MemberFullName; } set { m_MemberFullName = value; } }
        public string MemberCode { get { return m_MemberCode; } set { m_MemberCode = value; } }
        public DateTime TimeStamp { get { return m_TimeStamp; } set { m_TimeStamp = value; } }
        public int Status { get { return m_Status; } set { m_Status = value; } }
        #endregion

        #region Constructor

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor, and declaring the three-argument
        /// one below would otherwise remove the implicit one.
        /// </summary>
        public PresenceStatus()
        { }

        /// <summary>
        /// Sets only code, status and timestamp. The name and picture properties stay null until
        /// assigned.
        /// </summary>
        public PresenceStatus(string p_memberCode, int p_status, DateTime p_timeStamp)
        {
            MemberCode = p_memberCode;
            Status = p_status;
            TimeStamp = p_timeStamp;
        }
        #endregion
    }
}
