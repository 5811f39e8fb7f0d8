/*
 * Holds one property listing as a flat set of bilingual fields, related agents, pictures, remarks
 * and characteristics, keyed by NoInscription. Most price, age and remark properties are computed
 * on read from stored fields, and their setters discard anything assigned. FormatPrice is the
 * single formatting path: GetPriceLocalized, GetPriceReductionFormatted and the per-language price
 * properties all pass a number and a culture name through it. ShowMLS and ShowAddress are runtime
 * switches, kept out of serialization, that blank MLSId and Street in their getters, so the stored
 * values survive while every reader, ToString included, sees an empty string.
 */
using Calvora.Common;
using Calvora.RealEstate.Members;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

#pragma warning disable CS1591
namespace Calvora.RealEstate.Listings
{
    [CopyRestrictions(CopyRestriction.Never)]
    public class Listing : BaseEntity
    {
        /// <summary>
        /// Backing field for MLSId; it keeps the assigned value while ShowMLS hides it, so setting
        /// ShowMLS back to true returns it again.
        /// </summary>
        private string _MLSId;
        public string MLSName { get; set; }
        public string MLSId
        {
            get
            {
                if (!ShowMLS)
                {
                    return string.Empty;
                }
                return _MLSId;
            }
            set
            {
                _MLSId = value;
            }
        }

        public string NoInscription { get; set; }
        public string Agent1Code { get; set; }
        public string Agent2Code { get; set; }
        public string Agent3Code { get; set; }
        public string Agent4Code { get; set; }

        /// <summary>
        /// Each AgentN property is tied by its attribute to the matching AgentNCode key; the code
        /// and the Member are separate auto-properties, so setting one does not change the other.
        /// </summary>
        [RelatedEntity(RelationType.Requirement, "Agent1Code")]
        public Member Agent1 { get; set; }

        [RelatedEntity(RelationType.Requirement, "Agent2Code")]
        public Member Agent2 { get; set; }

        [RelatedEntity(RelationType.Requirement, "Agent3Code")]
        public Member Agent3 { get; set; }

        [RelatedEntity(RelationType.Requirement, "Agent4Code")]
        public Member Agent4 { get; set; }

        public string BureauInscripteur1Code { get; set; }

        /// <summary>
        /// Backing field for Street, masked only in the getter. Only Street is hidden: CivicNumber,
        /// Appartment, PostalCode, City and the coordinates are returned as stored whatever
        /// ShowAddress says.
        /// </summary>
        private string _Street;
        public string Street
        {
            get
            {
                if (!ShowAddress)
                {
                    return string.Empty;
                }
                return _Street;
            }
            set
            {
                _Street = value;
            }
        }

        public string Appartment { get; set; }
        public string PostalCode { get; set; }

        public string City { get; set;}

        public string CityId { get; set; }

        /// <summary>
        /// Integral unique identification number
        /// </summary>
        public long CityNumericId { get; set; }

        public string RegionId { get; set; }
        public long RegionNumericId { get; set; }
        public string RegionFr { get; set; }
        public string RegionEn { get; set; }

        public string StateFR { get; set; }
        public string StateEN { get; set; }
        [System.Xml.Serialization.XmlIgnore]
        public string StateId { get; set; }



        [System.Xml.Serialization.XmlIgnore]
        public string SousRegionId { get; set; }
        public long SousRegionNumericId { get; set; }
        public string SousRegionFr { get; set; }
        public string SousRegionEn { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        public string QuartierId { get; set; }
        public string SecteurFr { get; set; }
        public string SecteurEn { get; set; }
        [System.Xml.Serialization.XmlIgnore]
        public string SecteurId { get; set; }

        public StatusCode Status { get; set; }
        /// <summary>
        /// Read-only name of Status, e.g. a Status of VE reads as "VE".
        /// </summary>
        public string StatusCode
        {
            get
            {
                return this.Status.ToString();
            }
        }

        public string GenreEn { get; set; }
        public string GenreFr { get; set; }
        [System.Xml.Serialization.XmlIgnore]
        public string GenreId { get; set; }

        public string CategorieProprieteId { get; set; }
        public string TypeProprieteId { get; set; }

        public int Bedrooms { get; set; }
        public int BedroomsAboveGround { get; set; }
        public int BedroomsBelowGround { get; set; }

        /// <summary>
        /// Never stored; e.g. 2 bathrooms and 1 washroom give 3.
        /// </summary>
        public int TotalBathrooms
        {
            get
            {
                return Bathrooms + Washrooms;
            }
        }
        public int Bathrooms { get; set; }
        public int Washrooms { get; set; }

        public int Rooms { get; set; }

        public string ConstructionYear { get; set; }
        public string EvaluationYear { get; set; }

        public string PicturePath { get; set; }
        public string FullPicturePath { get; set; }

        public double BuyingPrice { get; set; }
        public double OldBuyingPrice { get; set; }
        public string BuyingUnit { get; set; }
        public string BuyingPriceCurrency { get; set; }
        public double RentalPrice { get; set; }
        public double OldRentalPrice { get; set; }
        public string RentalFrequency { get; set; }
        public string RentalUnit { get; set; }
        public string RentingPriceCurrency { get; set; }
        public DateTime? PriceChangedDate { get; set; }

        public string TypeEn { get; set; }
        public string TypeFr { get; set; }

        public string PriceUnitOfMeasureEN { get; set; }

        public string PriceUnitOfMeasureFR { get; set; }

        public string RentalPriceFrequencyEN { get; set; }

        public string RentalPriceFrequencyFR { get; set; }

        public int Garage { get; set; }

        public string HeatingType { get; set; }
        public int WaterHeater { get; set; }

        public string CategorieInscription { get; set; }
        public double MunicipalEvaluation { get; set; }
        public double TaxesMunicipale { get; set; }
        public double TaxesScolaire { get; set; }

        public double SuperficieTerrain { get; set; }
        public string SuperficieTerrainUnit { get; set; }

        public string DimensionTerrain { get; set; }
        public string DimensionTerrainUnit { get; set; }
        public double FacadeTerrain { get; set; }
        public double ProfondeurTerrain { get; set; }

        public string DimensionBatiment { get; set; }

        public double SuperficieHabitable { get; set; }
        public string SuperficieHabitableUnit { get; set; }

        public double SuperficieTotal { get; set; }
        public string SuperficieTotalUnit { get; set; }

        public int NonMLS { get; set; }
        public int Vedette { get; set; }

        public string Longitude { get; set; }
        public string Latitude { get; set; }

        public bool DisplayAddress { get; set; }
        public string Directions { get; set; }
        public string Url { get; set; }

        public string SubFolder { get; set; }

        public string CivicNumber { get; set; }
        public string BuildingType { get; set; }

        public string OutdoorParking { get; set; }

        public string QrCodePicturePath { get; set; }

        public DateTime? OpenHouseDateStart { get; set; }
        public DateTime? OpenHouseDateEnd { get; set; }

        public string OpenHouseDebut { get; set; }
        public string OpenHouseFin { get; set; }

        /// <summary>
        /// Uses the rental pair when RentalPrice is nonzero, otherwise the sale pair, the same rule
        /// as GetPriceLocalized. Example: OldBuyingPrice 400000 and BuyingPrice 375000 give 25000,
        /// shown in en-CA as "$25,000". An unchanged price gives zero and still formats as "$0"; an
        /// increase, or an Old price of 0 with a positive current price, goes negative and returns
        /// null.
        /// </summary>
        private string GetPriceReductionFormatted(string lang)
        {
            double reductionAmount = 0;
            if(RentalPrice != 0)
            {
                reductionAmount = OldRentalPrice - RentalPrice;
            }
            else
            {
                reductionAmount = OldBuyingPrice - BuyingPrice;
            }

            if(reductionAmount < 0)
            {
                return null;
            }

            return this.FormatPrice(reductionAmount, lang);
        }

        /// <summary>
        /// Like the other computed text and day-count properties below, the setter ignores the
        /// value and each read recomputes from the stored fields.
        /// </summary>
        public string PriceReductionEn
        {
            get
            {
                return GetPriceReductionFormatted("en-CA");
            }
            set
            {

            }
        }

        public string PriceReductionFr
        {
            get
            {
                return GetPriceReductionFormatted("fr-CA");
            }
            set
            {

            }
        }


        public string PriceFr
        {
            get
            {
                return GetPriceLocalized("fr-CA");
            }
            set
            {

            }
        }

        public string PriceEn
        {
            get
            {
                return GetPriceLocalized("en-CA");
            }
            set { }

        }

        /// <summary>
        /// A nonzero rent wins, so a listing with both prices set shows only the rent; the
        /// BuyingPrice and RentalPrice text properties each format one price regardless.
        /// </summary>
        private string GetPriceLocalized(string lang)
        {
            if (RentalPrice != 0)
            {
                return FormatPrice(RentalPrice, lang);
            }
            return FormatPrice(BuyingPrice, lang);
        }

        public string BuyingPriceFr
        {
            get
            {
                return FormatPrice(BuyingPrice, "fr-CA");
            }
            set
            {

            }
        }

        public string BuyingPriceEn {
            get
            {
                return FormatPrice(BuyingPrice, "en-CA");
            }
            set { }
        }

        public string RentalPriceFr
        {
            get
            {
                return FormatPrice(RentalPrice, "fr-CA");
            }
            set {

            }
        }

        public string RentalPriceEn
        {
            get
            {
                return FormatPrice(RentalPrice, "en-CA");
            }
            set { }

        }
        /// <summary>
        /// Whole days since InscriptionDate on the local clock, rounded by Convert.ToInt32 to the
        /// nearest integer, ties to even. A listing dated today at midnight and read at 18:00 gives
        /// 0.75 days, reported as 1; a future date gives a negative count.
        /// </summary>
        public int NewSince
        {
            get
            {
                return Convert.ToInt32((DateTime.Now - this.InscriptionDate).TotalDays);
            }
            set { }
        }

        /// <summary>
        /// DateVente holds DateTime.MinValue until assigned, which counts as not sold and returns
        /// -1; any other date gives rounded days as in NewSince.
        /// </summary>
        public int SoldSince
        {
            get
            {
                if(this.DateVente != DateTime.MinValue)
                {
                    return Convert.ToInt32((DateTime.Now - this.DateVente).TotalDays);
                }
                return -1;
            }
            set { }
        }

        /// <summary>
        /// A null PriceChangedDate returns -1; otherwise days since the change, rounded as in
        /// NewSince.
        /// </summary>
        public int ChangedSince
        {
            get
            {
                if(this.PriceChangedDate.HasValue)
                {
                    return Convert.ToInt32((DateTime.Now - PriceChangedDate.Value).TotalDays);
                }
                return -1;
            }
            set
            {
                
            }
        }

        /// <summary>
        /// Chooses two decimals or none by whether the value has fractional digits. After
        /// conversion to decimal, byte 2 of the flags word from decimal.GetBits (bits 16 to 23 on a
        /// little-endian host) is the scale, the count of digits after the point. In en-CA, 1250.5
        /// has scale 1 and "C2" gives "$1,250.50"; 350000 has scale 0 and "C0" gives "$350,000".
        /// The decimal cast throws OverflowException for NaN, infinities or values beyond decimal's
        /// range.
        /// </summary>
        private string FormatPrice(double priceToFormat, string cultureName)
        {
            byte[] flagsBytes = BitConverter.GetBytes(decimal.GetBits((decimal)priceToFormat)[3]);
            if (flagsBytes[2] > 0)
            {
                return priceToFormat.ToString("C2", System.Globalization.CultureInfo.CreateSpecificCulture(cultureName));
            }

            return priceToFormat.ToString("C0", System.Globalization.CultureInfo.CreateSpecificCulture(cultureName));
        }

        public string NomFr { get; set; }

        public string NomEn { get; set; }

        /// <summary>
        /// Pictures, Remarks and Caracteristics are declared as linked lists keyed on
        /// NoInscription, the value GetIdentifier returns.
        /// </summary>
        [RelatedEntityList(RelationType.Link, "NoInscription")]
        public List<Picture> Pictures { get; set; } = new List<Picture>();

        public string RestaurantsFr { get; set; }
        public string RestaurantsEn { get; set; }

        public string DepanneursFr { get; set; }
        public string DepanneursEn { get; set; }

        public string MarcheAlimentationFr { get; set; }
        public string MarcheAlimentationEn { get; set; }

        public string ParcFr { get; set; }
        public string ParcEn { get; set; }

        public string TransportCommunFr { get; set; }
        public string TransportCommunEn { get; set; }

        public string VueFr { get; set; }
        public string VueEn { get; set; }

        public string TerrasseFr { get; set; }

        public string TerrasseEn { get; set; }

        public string CommentairesFr { get; set; }

        public string CommentairesEn { get; set; }

        public string IntroFr { get; set; }

        public string IntroEn { get; set; }

        public string BlocAgentFr { get; set; }

        public string BlocAgentEn { get; set; }

        public string DetailsTechniquesFr { get; set; }
        public string DetailsTechniquesEn { get; set; }

        public string GalerieFr { get; set; }
        public string GalerieEn { get; set; }

        public List<Picture> Plans { get; set; } = new List<Picture>();

        public int NbEtage { get; set; }
        public int NbAppart { get; set; }

        public string ParticularitesFr { get; set; }
        public string ParticularitesEn { get; set; }

        public string PlansFr { get; set; }
        public string PlansEn { get; set; }

        public string ExtrasFr { get; set; }
        public string ExtrasEn { get; set; }
        public string EditorialFr { get; set; }

        public string EditorialEn { get; set; }

        public string ActivitesFr { get; set; }
        public string ActivitesEn { get; set; }

        /// <summary>
        /// Kept out of XML; RemarquesFr and RemarquesEn carry its text there, flattened per
        /// language.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        [RelatedEntityList(RelationType.Link, "NoInscription")]
        public List<Remarks> Remarks { get; set; } = new List<Remarks>();

        public string RemarquesFr {
            get
            {
                return GetRemarkFr();
            }

            set
            {

            }
        }

        /// <summary>
        /// Appends the Text of each remark whose Language is exactly "F", in list order, with no
        /// separator and no sorting by DisplayOrder; an empty list or no match gives "".
        /// </summary>
        private string GetRemarkFr()
        {
            var allRemarksAppended = "";
            foreach(var remark in this.Remarks)
            {
                if(remark.Language == "F")
                {
                    allRemarksAppended += remark.Text;
                }
            }
            return allRemarksAppended;
        }

        /// <summary>
        /// Same as GetRemarkFr for code "A"; == compares exactly, so "a" does not match.
        /// </summary>
        private string GetRemarkEn()
        {
            var allRemarksAppended = "";
            foreach (var remark in this.Remarks)
            {
                if (remark.Language == "A")
                {
                    allRemarksAppended += remark.Text;
                }
            }
            return allRemarksAppended;
        }

        public string RemarquesEn
        {
            get
            {
                return GetRemarkEn();
            }
            set { }
        }

        [RelatedEntityList(RelationType.Link, "NoInscription")]
        public List<Caracteristics> Caracteristics { get; set; } = new List<Caracteristics>();

        public string PlanEau { get; set; }

        public List<ListingMedia> MediaList { get; set; } = new List<ListingMedia>();

        public List<Depense> Depenses { get; set; } = new List<Depense>();

        /// <summary>
        /// Evaluated per instance from the local clock: a listing built during year Y expires on
        /// January 1 of Y + 10.
        /// </summary>
        public DateTime ExpirationDate { get; set; } = new DateTime(DateTime.Now.Year + 10, 1, 1);
        /// <summary>
        /// Today's date at midnight, the point NewSince counts from; LastModified defaults the same
        /// way.
        /// </summary>
        public DateTime InscriptionDate { get; set; } = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);

        public int Floors { get; set; } = 1;

        public DateTime LastModified { get; set; } = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);

        public bool Active { get; set; } = true;

        public string CategorieFr { get; set; }

        public string CategorieEn { get; set; }

        public bool Filtered { get; set; } = false;

        /// <summary>
        /// Kept out of XML and data-contract output; it defaults to true and affects only MLSId's
        /// getter.
        /// </summary>
        [System.Runtime.Serialization.IgnoreDataMember]
        [System.Xml.Serialization.XmlIgnore]
        public bool ShowMLS { get; set; } = true;

        /// <summary>
        /// Same treatment as ShowMLS, masking only Street.
        /// </summary>
        [System.Runtime.Serialization.IgnoreDataMember]
        [System.Xml.Serialization.XmlIgnore]
        public bool ShowAddress { get; set; } = true;

        public Listing()
        {
        }

        public Listing(string noInscription)
        {
            this.NoInscription = noInscription;
        }

        /// <summary>
        /// Goes through the MLSId getter, so it is empty when ShowMLS is false and null when no MLS
        /// number was set.
        /// </summary>
        public override string ToString()
        {
            return this.MLSId;
        }

        public string TypeRue { get; set; }
        public string RevetementExt1 { get; set; }
        public string RevetementExt2 { get; set; }
        public string RevetementExt3 { get; set; }
        public string RevetementInt1 { get; set; }
        public string RevetementInt2 { get; set; }
        public string RevetementInt3 { get; set; }
        public string DescriptionEau { get;  set; }
        public string Egout { get; set; }
        public string Fondation { get; set; }
        public string Zonage { get; set; }
        public string DescriptionTerrain { get; set; }

        public string Services { get; set; }
        public bool RepriseDeFinance { get; set; }
        public string PresDe { get; set; }

        public string Cadastre { get; set; }

        public string DelaisOccupationEn { get; set; }
        public string DelaisOccupationFr { get; set; }

        public string Niveau { get; set; }
        public string InclusFr { get; set; }
        public string InclusEn { get; set; }
        public string ExclusFr { get; set; }
        public string ExclusEn { get; set; }
        public string UrlVisiteVituelleFr { get;  set; }
        public string UrlVisiteVituelleEn { get; set; }
        public string NoStationnement { get; set; }
        public string DimensionBatimentUnit { get; set; }
        public DateTime DateVente { get; set; }

        /// <summary>
        /// MemberwiseClone copies shallowly: the lists and Agent Member objects are shared, so
        /// adding to the clone's Remarks also changes the original's RemarquesFr and RemarquesEn.
        /// </summary>
        public Listing Clone()
        {
            return (Listing)this.MemberwiseClone();
        }

        /// <summary>
        /// The same key ListingComparer compares; it stays null for a listing built with the
        /// parameterless constructor until NoInscription is set.
        /// </summary>
        public override object GetIdentifier()
        {
            return this.NoInscription;
        }
    }
}
#pragma warning restore CS1591
