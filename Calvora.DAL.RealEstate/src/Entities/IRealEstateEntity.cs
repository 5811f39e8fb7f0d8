/*
 * Contract for an entity that carries a data provider id and nullable update and creation
 * timestamps; Membres implements it.
 */
using System;

namespace Calvora.DAL.RealEstate.Entities
{
    public interface IRealEstateEntity
    {
        long? ProviderId { get; set; }
        DateTime? DateUpdate { get; set; }
        DateTime? DateCreate { get; set; }
    }
}
