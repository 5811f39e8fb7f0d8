using AutoMapper;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.Data.Directory.Wayfinding;
using System.Linq;
using DirectoryLocation = Calvora.DAL.Entities.DirectoryLocation;
namespace Calvora.EvtaVel.BusinessLayer.Directory
{
    /// <summary>
    /// Maps without ForMember rely on AutoMapper's member-name matching.
    /// </summary>
    public class DirectoryProfile : Profile
    {
        public DirectoryProfile()
        {
            // Room ids are flattened from the join rows. A null join collection gives a null list,
            // not an empty one.
            CreateMap<DirectoryFloorPoint, PathPoint>()
                .ForMember(dest => dest.RoomsLink, opt => opt.MapFrom(src =>
                    src.DirectoryRoomFloorPoints != null
                        ? src.DirectoryRoomFloorPoints.Select(d => new PathPointRoomLink { DirectoryRoomId = d.DirectoryRoomId }).ToList()
                        : null))
                .ReverseMap();
            // A missing orientation angle on the linked location becomes 0.
            CreateMap<DirectoryEntry, Calvora.EvtaVel.Data.Directory.DirectoryLocation>()
                .ForMember(dest => dest.OrientationAngle,
                    opt => opt.MapFrom(src => src.DirectoryLocation.OrientationAngle ?? 0.0m));
        }
    }
}
