using AutoMapper;
using Calvora.Common.String;
using Calvora.DAL.Query;
using Calvora.DAL.RealEstate;
using Calvora.EvtaVel.RealEstate.Listings.QueryResults;
using Calvora.EvtaVel.RealEstate.Listings.Resources;
using Calvora.RealEstate.EvtaVel.Listings.Commands;
using Calvora.RealEstate.EvtaVel.Listings.QueryResults;
using Calvora.RealEstate.EvtaVel.Shared.BusinessProcessingQuery;
using Calvora.RealEstate.EvtaVel.Shared.Resources;
using LoneWolf.API.Client.Model;

namespace Calvora.EvtaVel.BusinessLayer.RealEstate.Listings;

public partial class ListingsProfile : Profile
{
    /// <summary>
    /// Lookup key for a property certificate's category. Being a public const, other assemblies
    /// keep the old value until rebuilt.
    /// </summary>
    public const string CertificateCategorie = "CATEGORIE_PROPRIETE";
    /// <summary>
    /// Lookup key for the certificate's building type.
    /// </summary>
    public const string CertificateType = "TYPE_BATIMENT";
}
