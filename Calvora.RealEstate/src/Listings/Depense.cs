using System;

namespace Calvora.RealEstate.Listings
{
    /// <summary>
    /// Cette classe représente une dépense avec son montant, ses années et sa fréquence de paiement
    /// </summary>
    [Serializable]
    public class Depense
    {
        #region Membres
        public string DepCode { get; set; }
        /// <summary>
        /// Whole units only, stored as int. The constructor sets zero, which is also the default.
        /// </summary>
        public int MontantDepense { get; set; }
        public int Annee { get; set; }
        public int AnneExpiration { get; set; }
        /// <summary>
        /// Stored as text, so nothing checks that a value is one of the listed codes.
        /// </summary>
        public string Frequense { get; set; } // MENSUEL = 1	HEBDOMADAIRE = 2	BI-MENSUEL = 3	ANNUEL = 4	TRIMESTRIEL= 5	SEMESTRIEL= 6
        public string PartDepense { get; set; }	// TOTALE = 1	PROPRIETAIRE = 2 LOCATAIRE = 3

        #endregion
        public Depense()
        {
            MontantDepense = 0;
        }
    }
}
