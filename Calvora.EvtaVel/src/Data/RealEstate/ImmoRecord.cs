/*
 * Serializable holder that links one listing to its office and firm. Only UnderlyingInscription is
 * written by XmlSerializer. The office and firm are XmlIgnore, so after an XML round trip they are
 * null until the caller sets them again.
 */
using System;
using Calvora.RealEstate.Listings;
using System.Xml.Serialization;
using Calvora.RealEstate.Firms;
using Calvora.RealEstate.Offices;
using Calvora.RealEstate.Members;

namespace Calvora.EvtaVel.Data.RealEstate
{
    [Serializable]
    public sealed class ImmoRecord
    {
        #region Attributes
        private Listing m_underlyingInscription;
        [XmlIgnore]
        private Office m_underlyingOffice;
        [XmlIgnore]
        private Firm m_underlyingFirm;
        #endregion

        #region Properties
        public Listing UnderlyingInscription { get { return m_underlyingInscription; } set { m_underlyingInscription = value; } }
        [XmlIgnore]
        public Office UnderlyingOffice { get { return m_underlyingOffice; } set { m_underlyingOffice = value; } }
        [XmlIgnore]
        public Firm UnderlyingFirm { get { return m_underlyingFirm; } set { m_underlyingFirm = value; } }
        #endregion
    }
}
