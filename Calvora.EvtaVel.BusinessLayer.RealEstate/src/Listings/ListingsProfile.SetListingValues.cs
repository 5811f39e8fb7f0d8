/*
 * Fills a listing's display fields in place. Each picture may get a photo URL built from the
 * configured base path, copied into its full picture path. The listing's French and English
 * category and type text is looked up by code in the given dictionaries. The work is synchronous
 * and returns an already completed task.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using AutoMapper;

namespace Calvora.EvtaVel.BusinessLayer.RealEstate.Listings
{
    public partial class ListingsProfile : Profile
    {
        public static Task SetListingValuesAsync(DAL.RealEstate.Entities.SyneRioDataContext context, Calvora.RealEstate.Listings.Listing listing, IDictionary<string, Calvora.RealEstate.Listings.ListingCategory> categories, IDictionary<string, Calvora.RealEstate.Listings.ListingType> types, RealEstateSettings realEstateSettings = null)
        {
            foreach (var p in listing.Pictures)
            {
                if (!string.IsNullOrEmpty(p.PicturePath))
                {
                    if (realEstateSettings != null &&
                        !string.IsNullOrEmpty(realEstateSettings.BaseFilesPath))
                    {
                         // The Url is rebuilt only when the picture has a path and the settings
                         // carry a base path. Otherwise the existing Url is kept.
                         p.Url = ListingsServices.GetListingPhotoUrl(realEstateSettings.BaseFilesPath,p.SubFolder, p.PicturePath);
                    }
                }


                if (realEstateSettings != null && realEstateSettings.UseUrlAsPicturePath)
                {
                    p.FullPicturePath = p.Url;
                    // Sequence number 1 also sets the listing's own FullPicturePath. If several
                    // pictures have sequence 1, the last one wins.
                    if (p.SequenceNumber == 1)
                    {
                        listing.FullPicturePath = p.Url;
                    }
                }
            }
            // An empty or unknown code leaves both language fields unchanged.
            if (!string.IsNullOrEmpty(listing.CategorieInscription) && categories.TryGetValue(listing.CategorieInscription, out var category))
            {
                listing.CategorieFr = category.DescriptionFr;
                listing.CategorieEn = category.DescriptionEn;
            }

            if (!string.IsNullOrEmpty(listing.BuildingType) && types.TryGetValue(listing.BuildingType, out var listingType))
            {
                listing.TypeFr = listingType.DescriptionFr;
                listing.TypeEn = listingType.DescriptionEn;
            }
            return Task.CompletedTask;
        }
    }
}
