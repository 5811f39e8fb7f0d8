/*
 * Models one listing keyed by NoInscription, with price, address, owner, building, land, income
 * and open-house fields. It links to its first listing agent and office, its provider, its
 * municipality and its sub-region. The constructor creates empty sets for media, photos,
 * characteristic links and remarks, so those collections start non-null. GetIdentifier hands
 * NoInscription to the base class. Every value-type field is nullable, so a missing price, count
 * or date reads as null rather than zero.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;

namespace Calvora.DAL.RealEstate.Entities
{
    public class Inscriptions: DataBaseEntity<SyneRioDataContext>, IRealEstateEntity
    {
        
        /// <summary>
        /// Starting these four collections as empty sets lets code add children to a new listing
        /// without a null check.
        /// </summary>
        public Inscriptions()
        {
            ListingMedia = new HashSet<ListingMedia>();
            Photos = new HashSet<Photos>();
            Caracteristique = new HashSet<CaracteristiquesInscription>();
            Remarques = new HashSet<Remarques>();
        }

        /// <summary>
        /// NoInscription is the identity returned by GetIdentifier, and CaracteristiquesInscription
        /// rows refer to a listing through a field of the same name.
        /// </summary>
        public string NoInscription { get; set; }
        public string MlsName { get; set; }
        public string MlsId { get; set; }
        public string CodeLangueInscription { get; set; }
        /// <summary>
        /// Up to four agent and office pairs are kept as plain strings; only the first pair also
        /// has navigation properties further down.
        /// </summary>
        public string AgentInscripteur1 { get; set; }
        public string BureauInscripteur1 { get; set; }
        public string AgentInscripteur2 { get; set; }
        public string BureauInscripteur2 { get; set; }
        /// <summary>
        /// Each sale and rental price is a nullable double paired with its own Um and Devise
        /// strings.
        /// </summary>
        public double? PrixDemande { get; set; }
        public string UmPrixDemande { get; set; }
        public string DevisePrixDemande { get; set; }
        public double? PrixLocationDemande { get; set; }
        public string UmPrixLocationDemande { get; set; }
        public string DevisePrixLocationDemande { get; set; }
        public string IndClauseRestrictive { get; set; }
        public string CodeDeclarationVendeur { get; set; }
        public string IndRepriseFinance { get; set; }
        public string IndInternet { get; set; }
        public string IndEchangePossible { get; set; }
        public string Clef { get; set; }
        public string RetributionVendeur { get; set; }
        public string GenreRetribution { get; set; }
        public DateTime? DateInscription { get; set; }
        public DateTime? DateExpiration { get; set; }
        public string MunCode { get; set; }
        public string QuartrCode { get; set; }
        public string PresDe { get; set; }
        /// <summary>
        /// The civic number is held as a start and an end, both as text rather than numbers.
        /// </summary>
        public string NoCiviqueDebut { get; set; }
        public string NoCiviqueFin { get; set; }
        public string NomRueComplet { get; set; }
        public string Appartement { get; set; }
        public string CodePostal { get; set; }
        public string Cadastre { get; set; }
        public string IndCertificatLocalisation { get; set; }
        /// <summary>
        /// AnneeCertificatLocalisation is an int?, while AnneeConstruction and AnneeEvaluation
        /// below are strings, so comparing those two as years needs parsing first.
        /// </summary>
        public int? AnneeCertificatLocalisation { get; set; }
        /// <summary>
        /// The two owner blocks repeat the same shape: a name, an address, two phones, and an
        /// extension for the second phone only.
        /// </summary>
        public string NomProprietaire1 { get; set; }
        public string AdresseProprietaire1 { get; set; }
        public string Tel1Proprietaire1 { get; set; }
        public string Tel2Proprietaire1 { get; set; }
        public int? PosteTel2Proprietaire1 { get; set; }
        public string NomProprietaire2 { get; set; }
        public string AdresseProprietaire2 { get; set; }
        public string Tel1Proprietaire2 { get; set; }
        public string Tel2Proprietaire2 { get; set; }
        public int? PosteTel2Proprietaire2 { get; set; }
        public DateTime? DateOccupation { get; set; }
        public string DelaiOccupationFrancais { get; set; }
        public string DelaiOccupationAnglais { get; set; }
        public DateTime? DateActeVente { get; set; }
        public string DelaiActeVenteFrancais { get; set; }
        public string DelaiActeVenteAnglais { get; set; }
        public DateTime? DateFinBail { get; set; }
        public string TelRendezVous { get; set; }
        public string InfoRendezVous { get; set; }
        public string CodeRendezVous { get; set; }
        public string CategoriePropriete { get; set; }
        public string GenrePropriete { get; set; }
        public string TypeBatiment { get; set; }
        public string TypeCopropriete { get; set; }
        public string Niveau { get; set; }
        /// <summary>
        /// NbEtages is an int?; the string NbEtage further down is a separate property with its own
        /// value.
        /// </summary>
        public int? NbEtages { get; set; }
        public string AnneeConstruction { get; set; }
        public string CodeAnneeConstruction { get; set; }
        /// <summary>
        /// Building size is given both as the DimensionBatiment text and as numeric frontage and
        /// depth with their own Um unit string; the land fields below follow the same pattern.
        /// </summary>
        public string DimensionBatiment { get; set; }
        public double? FacadeBatiment { get; set; }
        public double? ProfondeurBatiment { get; set; }
        public string IndIrregulierBatiment { get; set; }
        public string UmDimensionBatiment { get; set; }
        public double? AireAuSol { get; set; }
        public string UmAireAuSol { get; set; }
        public double? AireHabitable { get; set; }
        public string UmAireHabitable { get; set; }
        public string DimensionTerrain { get; set; }
        public double? FacadeTerrain { get; set; }
        public double? ProfondeurTerrain { get; set; }
        public string IndIrregulierTerrain { get; set; }
        public string UmDimensionTerrain { get; set; }
        public double? SuperficieTerrain { get; set; }
        public string UmSuperficieTerrain { get; set; }
        public string Matricule { get; set; }
        public string AnneeEvaluation { get; set; }
        /// <summary>
        /// The land and building evaluations are int? values, while EvaluationMunicipale further
        /// down is a double?.
        /// </summary>
        public int? EvaluationMunicipaleTerrain { get; set; }
        public int? EvaluationMunicipaleBatiment { get; set; }
        public int? NbPieces { get; set; }
        public int? NbChambres { get; set; }
        public int? NbChambresSousSol { get; set; }
        public int? NbChambresHorsSol { get; set; }
        /// <summary>
        /// NbSallesBains is a double?, so fractional counts such as 1.5 fit, while NbSallesEau
        /// stays an int?.
        /// </summary>
        public double? NbSallesBains { get; set; }
        public int? NbSallesEau { get; set; }
        public string NomFichierPhoto { get; set; }
        public string NoContratCourtage { get; set; }
        /// <summary>
        /// Income, expense and debt figures are whole-number int? values, so cents cannot be
        /// stored.
        /// </summary>
        public int? RevenusLocationAnPotentiels { get; set; }
        public int? AutresRevenusBrut { get; set; }
        public int? RevenusAnPotentiels { get; set; }
        public int? PerteVacancesMauvCreances { get; set; }
        public int? DepensesTotExploitation { get; set; }
        public int? RevenusAnNetAvantServDette { get; set; }
        public int? ServiceDette { get; set; }
        public string NomPlanEau { get; set; }
        public double? FacadePlanEau { get; set; }
        public int? NbChauffeEauTotal { get; set; }
        public int? NbChauffeEauLoue { get; set; }
        public string InclusFrancais { get; set; }
        public string InclusAnglais { get; set; }
        public string ExclusFrancais { get; set; }
        public string ExclusAnglais { get; set; }
        public int? NbUnitesTotal { get; set; }
        public string CodeNbUnitesTotal { get; set; }
        public string IndPlanArpentage { get; set; }
        public int? AnneePlanArpentage { get; set; }
        public string IndTitrePropriete { get; set; }
        public string NoteTaxe { get; set; }
        public string NoCasier { get; set; }
        public string NoStationnement { get; set; }
        public string IndAdresseSurInternet { get; set; }
        public DateTime? DateModif { get; set; }
        public string FrequencePrixLocation { get; set; }
        public string CodeStatut { get; set; }
        public int? PourcQuotePart { get; set; }
        public string ChampInutilise1 { get; set; }
        public string ChampInutilise2 { get; set; }
        public string NomDuParc { get; set; }
        public DateTime? DatePromesseAchatCond { get; set; }
        public string IndPromesseAchatCond { get; set; }
        public string RaisonSociale { get; set; }
        public string EnOperDepuis { get; set; }
        public string IndFranchise { get; set; }
        public string DescGenreEntr { get; set; }
        public string TypeBail { get; set; }
        public string GenreBail { get; set; }
        public string IndOptRenouvBail { get; set; }
        public string AnneeMoisEcheanceBail { get; set; }
        public string UrlVisiteVirtuelleFrancais { get; set; }
        public string UrlVisiteVirtuelleAnglais { get; set; }
        public string UrlDescDetaillee { get; set; }
        public string IndTaxesPrixDemande { get; set; }
        public string IndTaxesPrixLocationDemande { get; set; }
        public string AgentInscripteur3 { get; set; }
        public string BureauInscripteur3 { get; set; }
        public string AgentInscripteur4 { get; set; }
        public string BureauInscriteur4 { get; set; }
        public string AncienNoInscription { get; set; }
        /// <summary>
        /// Longitude and Latitude are strings, so any distance or map calculation must parse them
        /// and handle null or malformed text.
        /// </summary>
        public string Longitude { get; set; }
        public string Latitude { get; set; }
        public string Agent1TypeDivulInteret { get; set; }
        public string Agent2TypeDivulInteret { get; set; }
        public string Agent3TypeDivulInteret { get; set; }
        public string Agent4TypeDivulInteret { get; set; }
        public string IndVenteSansGarentieLegale { get; set; }
        /// <summary>
        /// DateUpdate, DateModifEnr and DateCreate repeat the nullable timestamp trio that Bureaux,
        /// Firmes and GenresProprietes also carry, alongside the separate DateModif above.
        /// </summary>
        public DateTime? DateUpdate { get; set; }
        public DateTime? DateModifEnr { get; set; }
        public DateTime? DateCreate { get; set; }
        /// <summary>
        /// Actif, NonMls and Vedette are nullable integers rather than bools, as on Bureaux.
        /// </summary>
        public int? Actif { get; set; }
        public string CrcPhoto { get; set; }
        public int? SecteurCode { get; set; }
        public int? NonMls { get; set; }
        public int? Vedette { get; set; }
        public string SubFolder { get; set; }
        public string StateId { get; set; }
        public string SousRegionCode { get; set; }
        public string TypeRue { get; set; }
        public string DirectionRue { get; set; }
        public int? Garage { get; set; }
        public string RevExt1 { get; set; }
        public string RevExt2 { get; set; }
        public string RevExt3 { get; set; }
        public string RevInt1 { get; set; }
        public string RevInt2 { get; set; }
        public string RevInt3 { get; set; }
        public string DescriptionTerrain { get; set; }
        public string Services { get; set; }
        public string DescriptionEau { get; set; }
        public string Egout { get; set; }
        public string Fondation { get; set; }
        public string Zonage { get; set; }
        public string NbEtage { get; set; }
        public string StationnementExt { get; set; }
        public string TypeChauffage { get; set; }
        public double? EvaluationMunicipale { get; set; }
        public bool? DisplayAddress { get; set; }
        public bool? QrCode { get; set; }
        /// <summary>
        /// OpenHouseDate is a date, while OpenHouseDebut and OpenHouseFin are strings; OpenHouseEnd
        /// below is a separate nullable DateTime.
        /// </summary>
        public DateTime? OpenHouseDate { get; set; }
        public string OpenHouseDebut { get; set; }
        public string OpenHouseFin { get; set; }
        public string Age { get; set; }
        public string FireplaceFuel { get; set; }
        public string FireplaceTotal { get; set; }
        public string FireplaceType { get; set; }
        public string PoolFeatures { get; set; }
        public string PoolType { get; set; }
        public string TypePlanEau { get; set; }
        public string BureauInscripteur4 { get; set; }
        public long? ProviderId { get; set; }
        /// <summary>
        /// AncienPrix, AncienPrixLocation and DateChangementPrix sit beside the current prices;
        /// nothing in this class updates them when PrixDemande or PrixLocationDemande changes.
        /// </summary>
        public double? AncienPrix { get; set; }
        public double? AncienPrixLocation { get; set; }
        public DateTime? DateChangementPrix { get; set; }
        public DateTime? DateVente { get; set; }
        public DateTime? OpenHouseEnd { get; set; }
        /// <summary>
        /// These two navigations are typed as Membres and Bureaux; AgentInscripteur2 through 4 and
        /// their offices have no such counterpart.
        /// </summary>
        public Membres AgentInscripteur1Navigation { get; set; }
        public Bureaux BureauInscripteur1Navigation { get; set; }
        public Dataproviders Provider { get; set; }

        /// <summary>
        /// Municipalite is declared nullable, while MunCode above keeps the municipality code as a
        /// plain string.
        /// </summary>
        public Municipalites? Municipalite { get; set; }
        /// <summary>
        /// NotMapped keeps this navigation out of the database mapping, so the data context neither
        /// loads nor saves it, and it stays null unless code assigns it.
        /// </summary>
        [NotMapped]
        public GenresProprietes GenreProprieteNavigation { get; set; }
        public SousRegions SousRegion { get; set; }
        /// <summary>
        /// These collections hold the media, photos, characteristic links and remarks that the
        /// constructor initialised as empty sets.
        /// </summary>
        public ICollection<ListingMedia> ListingMedia { get; set; }
        public ICollection<Photos> Photos { get; set; }
        public ICollection<CaracteristiquesInscription> Caracteristique { get; set; }
        public ICollection<Remarques> Remarques { get; set; }

        /// <summary>
        /// Returns NoInscription unchanged, so a listing with a null number has a null identifier.
        /// </summary>
        public override object GetIdentifier()
        {
            return NoInscription;
        }

    }

    
}
