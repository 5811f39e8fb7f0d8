using System;
using System.Linq;
using AutoMapper;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Playlist;
using Calvora.EvtaVel.Playlist.Clips;
using Calvora.EvtaVel.Playlist.Clips.Datasources;
using Calvora.EvtaVel.Playlist.Transitions;
using Calvora.EvtaVel.Template;
using ParkingClip = Calvora.EvtaVel.Playlist.Clips.ParkingClip;
using TransportClip = Calvora.EvtaVel.Playlist.Clips.TransportClip;
using ExternalDataClip = Calvora.DAL.Entities.ExternalDataClip;
using Clips = Calvora.EvtaVel.Playlist.Clips;
using Dal = Calvora.DAL.Entities;

namespace Calvora.EvtaVel.BusinessLayer.Playlists
{
    public class ClipProfile : Profile
    {
        public ClipProfile()
        {
            // IncludeAllDerived makes the member rules here apply to every map whose destination
            // derives from Clip, including the subclass maps below.
            CreateMap<PlaylistElement, Clip>()
                .ForMember(d => d.ClipSchedules, opts => opts.MapFrom(src => src.LinkClipRecurrenceOptions.Select(r => r.RecurrenceOption)))
                .ForMember(d => d.ClipSubType, opts => opts.MapFrom(src => (PlaylistClipSubType)(src.SubType ?? 0)))
                .ForMember(d => d.TransitionDuration, opts => opts.MapFrom(src =>
                                                src.LanguageTransitionLength.HasValue ?
                                                src.LanguageTransitionLength :
                                                0))
                .ForMember(d => d.TransitionType, opts => opts.MapFrom(src =>
                                                src.LanguageTransitionType.HasValue ?
                                                (TransitionType)src.LanguageTransitionType :
                                                default(TransitionType)))
                .ForMember(d => d.LanguageTransitionType, opts => opts.MapFrom(src => (TransitionType)(src.LanguageTransitionType ?? 0)))
                .ForMember(d => d.Order, opts => opts.MapFrom(src => src.Position))
                .IncludeAllDerived();

            // PlayLength is stored as null only for a variable clip of length 0. For example, 0
            // and variable gives null, 0 and fixed gives 0, and 25 and variable gives 25.
            CreateMap<Clip, PlaylistElement>()
                .ForMember(d => d.Playlength, opts => opts.MapFrom(src => src.PlayLength != 0 || !src.PlayLengthIsVariable ? (int?)src.PlayLength : null))
                .ForMember(d => d.Type, opts => opts.MapFrom(src => (int)src.ClipType))
                .ForMember(d => d.SubType, opts => opts.MapFrom(src => (byte)src.ClipSubType))
                .ForMember(d => d.TransitionType, opts => opts.MapFrom(src => (byte)src.TransitionType))
                .ForMember(d => d.LanguageTransitionType, opts => opts.MapFrom(src => (byte)src.LanguageTransitionType))
                .ForMember(d => d.Position, opts => opts.MapFrom(src => src.Order))
                .IncludeAllDerived();

            #region PlaylistElement to CLip Subclasses

            // ClipRepository.ParseClip asks for the map of the kind Type names. A kind's own row
            // (FileClip, WebPageClip, ...) fills the members the element lacks; the template is the row's.
            CreateMap<PlaylistElement, Clips.MediaClip>().IncludeMembers(src => src.FileClip);
            CreateMap<PlaylistElement, Clips.MessageClip>().IncludeMembers(src => src.MessageClip)
                .ForMember(d => d.TemplateId, opts => opts.MapFrom(src => src.MessageClip.TemplateId));
            CreateMap<PlaylistElement, Clips.ExternalDataClip>();
            CreateMap<PlaylistElement, Clips.WeatherClip>();
            CreateMap<PlaylistElement, Clips.DirectoryClip>();
            CreateMap<PlaylistElement, Clips.ScheduleClip>().IncludeMembers(src => src.ScheduleClip)
                .ForMember(d => d.TemplateId, opts => opts.MapFrom(src => src.ScheduleClip.TemplateId));
            CreateMap<PlaylistElement, Clips.WebPageClip>().IncludeMembers(src => src.WebPageClip);
            CreateMap<PlaylistElement, Clips.PlaylistClip>();
            CreateMap<PlaylistElement, Clips.StaticClip>();
            CreateMap<PlaylistElement, Clips.GoogleClip>();
            CreateMap<PlaylistElement, Clips.InputSourceClip>();
            CreateMap<PlaylistElement, Clips.LiveStreamClip>();
            CreateMap<PlaylistElement, Clips.FacebookClip>();
            CreateMap<PlaylistElement, Clips.ReferenceClip>();
            CreateMap<PlaylistElement, Clips.OutlookCalendarClip>();
            CreateMap<PlaylistElement, Clips.Office365Clip>();

            CreateMap<PlaylistElement, ParkingClip>()
                .IncludeAllDerived();
            // Non-positive refresh rates are stored as null. A backup file id is kept only when
            // the option is UseBackup and the id is above 0, so a stale id under another option is
            // dropped. ReverseMap does not apply these conditions when reading back.
            CreateMap<ParkingClip, Calvora.DAL.Entities.ParkingClip>()
                .ForMember(d => d.ExpectedRefreshRate, opts => opts
                    .MapFrom(src => src.ExpectedRefreshRate > 0 ? src.ExpectedRefreshRate : null))
                .ForMember(d => d.DataNotAvailableFileId, opts => opts
                    .MapFrom(src => (src.DataNotAvailableOption == DataNotAvailableHandlingOption.UseBackup) && src.DataNotAvailableFileId > 0 ?
                                        src.DataNotAvailableFileId : null))
                .ReverseMap();

            // Stop keys are flattened from the nested TransportClip's filters.
            CreateMap<PlaylistElement, TransportClip>().IncludeMembers(src => src.TransportClip)
                .ForMember(d => d.TemplateId, opts => opts.MapFrom(src => src.TransportClip.TemplateId))
                .ForMember(d => d.StopsFilters, opts => opts.MapFrom(src => src.TransportClip.TransportClipStopFilters.Select(r => r.StopKey).ToList()))
                .ReverseMap()
                .ForMember(d => d.TransportClip, opts => opts.MapFrom(src => src));

            // Saving fills the kind's row from the clip, and reading takes the clip's settings from it.
            CreateMap<Clips.MediaClip, PlaylistElement>().ForMember(d => d.FileClip, opts => opts.MapFrom(src => src));
            CreateMap<Clips.MessageClip, PlaylistElement>().ForMember(d => d.MessageClip, opts => opts.MapFrom(src => src));
            CreateMap<Clips.ScheduleClip, PlaylistElement>().ForMember(d => d.ScheduleClip, opts => opts.MapFrom(src => src));
            CreateMap<Clips.WebPageClip, PlaylistElement>().ForMember(d => d.WebPageClip, opts => opts.MapFrom(src => src));
            Row<Clips.MediaClip, FileClip>()
                .ForMember(d => d.PlaylistElementId, opts => opts.MapFrom(src => src.Id))
                .ReverseMap()
                .ForMember(d => d.FileStatus, opts => opts.MapFrom(src => (Calvora.EvtaVel.Files.FileStatus)src.File.Status));
            Row<Clips.MessageClip, Dal.MessageClip>()
                .ForMember(d => d.PlaylistElementId, opts => opts.MapFrom(src => src.Id))
                .ForMember(d => d.MessageClipItems, opts => opts.MapFrom(src => src.MessagesToShow))
                .ForMember(d => d.MessageCollection, opts => opts.Ignore())
                .ForMember(d => d.Template, opts => opts.Ignore())
                .ReverseMap()
                .ForMember(d => d.MessageClipItems, opts => opts.Ignore());
            CreateMap<Clips.MessageClipItem, Dal.MessageClipItem>()
                .ForMember(d => d.MessageClip, opts => opts.Ignore())
                .ForMember(d => d.MessageItem, opts => opts.Ignore())
                .ReverseMap();
            Row<Clips.ScheduleClip, Dal.ScheduleClip>()
                .ForMember(d => d.PlaylistElementId, opts => opts.MapFrom(src => src.Id))
                .ForMember(d => d.LocationId, opts => opts.MapFrom(src => src.LocationId > 0 ? src.LocationId : (long?)null))
                .ForMember(d => d.ScheduleLengthType, opts => opts.MapFrom(src => (byte)src.ScheduleLengthType))
                .ForMember(d => d.ScheduleClipResourceFilters, opts => opts.Ignore())
                .ForMember(d => d.Schedule, opts => opts.Ignore())
                .ForMember(d => d.DirectoryLocation, opts => opts.Ignore())
                .ForMember(d => d.Template, opts => opts.Ignore())
                .ReverseMap()
                .ForMember(d => d.ScheduleLengthType, opts => opts.MapFrom(src => (Calvora.EvtaVel.Data.Schedule.ScheduleLengthType)src.ScheduleLengthType));
            Row<Clips.WebPageClip, Dal.WebPageClip>()
                .ForMember(d => d.PlaylistElementId, opts => opts.MapFrom(src => src.Id))
                .ForMember(d => d.MainAddressValidation, opts => opts.MapFrom(src => src.MainAdressValidation))
                .ForMember(d => d.MainValidationInterval, opts => opts.MapFrom(src => src.ValidationInterval))
                .ForMember(d => d.MainValidationTimeout, opts => opts.MapFrom(src => src.ValidationTimeout))
                .ReverseMap();
            Row<TransportClip, Dal.TransportClip>()
                .ForMember(d => d.PlaylistElementId, opts => opts.MapFrom(src => src.Id))
                .ForMember(d => d.RealtimeConfiguration, opts => opts.MapFrom(src => (byte)src.RealtimeConfiguration))
                .ForMember(d => d.Template, opts => opts.Ignore())
                .ReverseMap()
                .ForMember(d => d.RealtimeConfiguration, opts => opts.MapFrom(src => (RealtimeConfiguration)src.RealtimeConfiguration));

            #endregion

            #region Link to CLip Subclasses

            // A missing HandleDataNa reads as ShowExpectedOutput.
            CreateMap<ExternalDataClip, ExternalDataSettings>()
                .IncludeAllDerived()
                .ForMember(d => d.NAOption, opts => opts.MapFrom(src => src.HandleDataNa != null ?
                                                                                            (DataNotAvailableHandlingOption)src.HandleDataNa :
                                                                                            DataNotAvailableHandlingOption.ShowExpectedOutput));


            // A null DataType on the data source maps to enum value 0.
            CreateMap<TemplateDatasourceLink, ClipDatasource>()
                .ForMember(d => d.SourceName, opts => opts.MapFrom(src => src.DataSource.Name))
                .ForMember(d => d.DataType, opts => opts.MapFrom(src => (DataType)(src.DataSource.DataType ?? 0)));

            #endregion
        }

        // A kind's row mapped from its clip. The row's id and state are left to its BeforeTrackAsync,
        // which finds the stored row by PlaylistElementId.
        private IMappingExpression<TClip, TRow> Row<TClip, TRow>() where TClip : Clip where TRow : Calvora.DAL.NorleTroEntity =>
            CreateMap<TClip, TRow>(MemberList.None)
                .ForMember(d => d.Id, opts => opts.Ignore())
                .ForMember(d => d.EntityState, opts => opts.Ignore());
    }
}
