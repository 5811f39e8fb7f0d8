/*
 * Declares part of an AutoMapper mapping profile, exposing two public string constants for other
 * code.
 */
using AutoMapper;
using Calvora.DAL.RealEstate;

namespace Calvora.EvtaVel.BusinessLayer.RealEstate.Listings;

public partial class ListingsProfile : Profile
{
    public const string CertificateCategorie = "CATEGORIE_PROPRIETE";
    public const string CertificateType = "TYPE_BATIMENT";
}
