/*
 * Holds one block of listing remark text with a language code; the constructor sets DisplayOrder
 * to 1 and Language and Text to empty strings.
 */
using Calvora.Common;

namespace Calvora.RealEstate.Listings
{
    [CopyRestrictions(CopyRestriction.Never)]
    public sealed class Remarks : BaseEntity
    {

        public Remarks()
        {
            this.DisplayOrder = 1;
            this.Language = "";
            this.Text = "";
        }

        public string NoInscription { get; set; }

        public int DisplayOrder { get; set; }

        public int SequenceNumber { get; set; }
        public string Language { get; set; }
        public string Text { get; set; }

        /// <summary>
        /// Joins four fields, e.g. listing "123", sequence 2, "F" and order 1 give "123_2_F_1".
        /// </summary>
        public override object GetIdentifier()
        {
            return $"{this.NoInscription}_{this.SequenceNumber}_{this.Language}_{this.DisplayOrder}";
        }

        public override string ToString()
        {
            return this.Text;
        }
    }
}
