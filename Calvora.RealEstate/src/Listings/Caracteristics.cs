using System.Collections.Generic;
using System.Xml.Serialization;
using Calvora.Common;

namespace Calvora.RealEstate.Listings
{
    /// <summary>
    /// Cette classe représente les segments de texte anglais et français pour un code associé à un texte
    /// </summary>
    [CopyRestrictions(CopyRestriction.Never, MappingRestriction.NoRestriction)]
    public sealed class Caracteristics : BaseEntity
    {
        #region Membres

        /// <summary>
        /// Separate from Id. CaracteristicsComparer ignores it and matches on Id only.
        /// </summary>
        public int GlobalId
        {
            get; set;
        }

        /// <summary>
        /// Segement du texte en français
        /// </summary>
        public string InfoFrancais
        {
            get; set;
        } = "";
        /// <summary>
        /// Segment du texte en anglais
        /// </summary>
        public string InfoAnglais
        {
            get; set;
        } = "";
        /// <summary>
        /// Global Segement du texte en français
        /// </summary>
        public string GlobalInfoFrancais
        {
            get;set;
        } = "";
        /// <summary>
        /// Global Segment du texte en anglais
        /// </summary>
        public string GlobalInfoAnglais
        {
            get;set;
        } = "";
        #endregion
        #region Public Methods
        /// <summary>
        /// Returns the French text only, never the English.
        /// </summary>
        public override string ToString()
        {
	        return InfoFrancais;
        }
        #endregion
        public Caracteristics() { }
    }
    public class CaracteristicsComparer : IEqualityComparer<Caracteristics>
    {
        /// <summary>
        /// Two nulls count as equal, and one null as unequal. Otherwise only Id decides, so entries
        /// with different text but the same Id match.
        /// </summary>
        public bool Equals(Caracteristics x, Caracteristics y)
        {
            if (ReferenceEquals(x, y))
            {
                return true;
            }
            if (x == null || y == null)
            {
                return false;
            }
            return x.Id == y.Id;
        }

        /// <summary>
        /// A null hashes to 0, which agrees with Equals treating two nulls as equal.
        /// </summary>
        public int GetHashCode(Caracteristics obj)
        {
            if (obj is null)
            {
                return 0;
            }
            return obj.Id.GetHashCode();
        }
    }
}
