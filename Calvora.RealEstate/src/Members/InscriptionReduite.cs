/*
 * Compact, serializable summary of one listing: address, regions in French and English, status,
 * dates, prices and picture locations. It has no logic beyond a read-only text form of the status
 * and ToString returning MLSId.
 */
using System;
using Calvora.RealEstate.Listings;

namespace Calvora.RealEstate.Members
{
	/// <summary>
	/// Cette classe représente une reduite d'inscription minimale (Elle peut servir par exemple pour l'affichage des dernières inscriptions au bas de la page)
	/// </summary>
	[Serializable]
	public sealed class InscriptionReduite
	{
		#region Membres
		public string MLSId { get; set; }

		public string NoInscription { get; set; }
		public string Street { get; set; }
		public string PostalCode { get; set; }
		public string City { get; set; }

		public string RegionFr { get; set; }
		public string RegionEn { get; set; }

		public string SousRegionFr { get; set; }
		public string SousRegionEn { get; set; }

		public StatusCode Status { get; set; }
        /// <summary>
        /// Read-only and derived from Status on each read, so the two can never disagree.
        /// </summary>
        public string StatusCode
        {
            get
            {
                return this.Status.ToString();
            }
        }
        public DateTime InscriptionDate { get; set; }

		public string PicturePath { get; set; }

		public string FullPicturePath { get; set; }

		public double BuyingPrice { get; set; }

		public double RentalPrice { get; set; }

		/// <summary>
		/// Nullable, unlike InscriptionDate, so it can be left empty.
		/// </summary>
		public DateTime? PriceChangedDate { get; set; }

		public string PictureUrl { get; set; }
		#endregion

		public InscriptionReduite(){}

		/// <summary>
		/// Sets only NoInscription; every other field keeps its default.
		/// </summary>
		public InscriptionReduite(string p_noInscription)
		{
			NoInscription = p_noInscription;
		}

		#region Public Methods

		public override string ToString()
		{
			return MLSId;
		}
		#endregion
	}
}
