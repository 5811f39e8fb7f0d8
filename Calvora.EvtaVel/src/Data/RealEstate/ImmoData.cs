/*
 * Serializable snapshot of one group's real-estate data: group id, name and phone, notification
 * flags, presence statuses, extra offices, transactions and the firm hierarchy. Firms is marked
 * XmlIgnore and has no setter, so callers fill that list in place and it is not written by
 * XmlSerializer. GetLatestUpdateTime scans the firm hierarchy for its newest change time.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Calvora.RealEstate.Firms;

namespace Calvora.EvtaVel.Data.RealEstate
{
    [Serializable]
    public sealed class ImmoData
    {
        #region Attributes
        private List<StatutPresence> m_statutPresence = new List<StatutPresence>();
        /// <summary>
        /// The firm tree read by GetLatestUpdateTime. It is reachable only through the get-only
        /// Firms property, so it is always the list created here.
        /// </summary>
        [XmlIgnore] private List<Firm> m_firms = new List<Firm>();
        private List<ExtraOffice> m_extraOfficeDescription = new List<ExtraOffice>();
        private DateTime m_dateGenerated;
        /// <summary>
        /// Starts at -1 rather than 0, so an instance whose GroupId was never assigned can be told
        /// apart from group id 0.
        /// </summary>
        private int m_groupId = -1;
        private string m_groupeName;
        private string m_groupePhone;
        private List<ImmoTransaction> m_transactions = new List<ImmoTransaction>();
        private bool m_sendEmailToAgent = false;
        private bool m_sendEmailToOffice = false;
        private bool m_sendEmailToOthers = false;
        private string m_otherEmailAddress;
        #endregion

        #region Properties

        public string DataProviderCode { get; set; }
        public List<ImmoTransaction> Transactions { get { return m_transactions; } set { m_transactions = value; } }
        public int GroupId { get { return m_groupId; } set { m_groupId = value; } }
        public string GroupName { get { return m_groupeName; } set { m_groupeName = value; } }
        public string GroupPhone { get { return m_groupePhone; } set { m_groupePhone = value; } }
        public DateTime DateGenerated { get { return m_dateGenerated; } set { m_dateGenerated = value; } }
        public bool SendEmailToAgent { get { return m_sendEmailToAgent; } set { m_sendEmailToAgent = value; } }
        public bool SendEmailToOffice { get { return m_sendEmailToOffice; } set { m_sendEmailToOffice = value; } }
        public bool SendEmailToOthers { get { return m_sendEmailToOthers; } set { m_sendEmailToOthers = value; } }
        public string OtherEmailAddress { get { return m_otherEmailAddress; } set { m_otherEmailAddress = value; } }
        /// <summary>
        /// Get-only and XmlIgnore: fill it with Firms.Add, and expect it to be empty after an XML
        /// round trip.
        /// </summary>
        [XmlIgnore]
        public List<Firm> Firms { get { return m_firms; } }
        public List<StatutPresence> StatutPresence { get { return m_statutPresence; } set { m_statutPresence = value; } }
        public DateTime CurrentPackageDate { get; set; }
        #endregion

        #region Methods

        /// <summary>
        /// Returns the newest timestamp in the firm tree: each firm's LastUpdated and each
        /// office's, member's and inscription's LastModified, walked depth first. The start value,
        /// new DateTime(), is DateTime.MinValue, so with no firms the result is MinValue. Example:
        /// a firm updated on day 1, one of its offices on day 4 and a member inscription on day 9
        /// yield day 9. Every Offices, Members and Inscriptions list in the tree must be non-null,
        /// because each is read for its Count.
        /// </summary>
        public DateTime GetLatestUpdateTime()
        {
            var latestUpdateTime = new DateTime();

            for (int i = 0; i < m_firms.Count; i++)
            {
                var firm = m_firms[i];
                if (firm.LastUpdated > latestUpdateTime)
                {
                    latestUpdateTime = firm.LastUpdated;
                }

                for (int j = 0; j < firm.Offices.Count; j++)
                {
                    var office = firm.Offices[j];

                    if (office.LastModified > latestUpdateTime)
                    {
                        latestUpdateTime = office.LastModified;
                    }

                    for (int k = 0; k < office.Members.Count; k++)
                    {
                        var member = office.Members[k];

                        if (member.LastModified > latestUpdateTime)
                        {
                            latestUpdateTime = member.LastModified;
                        }

                        for (int l = 0; l < member.Inscriptions.Count; l++)
                        {
                            var inscription = member.Inscriptions[l];

                            if (inscription.LastModified > latestUpdateTime)
                            {
                                latestUpdateTime = inscription.LastModified;
                            }
                        }
                    }
                }
            }

            return latestUpdateTime;
        }

        #endregion

        public List<ExtraOffice> ExtraOfficeDescription { get { return m_extraOfficeDescription; } set { m_extraOfficeDescription = value; } }
    }
}
