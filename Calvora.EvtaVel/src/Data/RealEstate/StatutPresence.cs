/*
 * A presence status with an id and French and English descriptions. Id is read-only and stays -1
 * unless the three-argument constructor sets it. ToString returns the French description.
 */
using System;

namespace Calvora.EvtaVel.Data.RealEstate
{
    [Serializable]
    public sealed class StatutPresence
    {
        private int m_id = -1;
        public string DescriptionFr { get { return m_descriptionFr; } set { m_descriptionFr = value; } }
        public string DescriptionEn { get { return m_descriptionEn; } set { m_descriptionEn = value; } }


        /// <summary>
        /// These descriptions are empty, not null, when the parameterless constructor is used.
        /// </summary>
        private string m_descriptionFr = "";
        private string m_descriptionEn = "";

        public StatutPresence() { }

        public StatutPresence(int p_id, string p_descFr, string p_descEn)
        {
            m_id = p_id;
            m_descriptionFr = p_descFr;
            m_descriptionEn = p_descEn;
        }

        public int Id { get { return m_id; } }

        public override string ToString()
        {
            return DescriptionFr;
        }
    }
}
