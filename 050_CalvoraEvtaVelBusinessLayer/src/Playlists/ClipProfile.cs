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
                .IncludeAllDerived();

            // PlayLength is stored as null only for a variable clip of length 0. For example, 0
            // and variable gives null, 0 and fixed gives 0, and 25 and variable gives 25.
            CreateMap<Clip, PlaylistElement>()
                .ForMember(d => d.Playlength, opts => opts.MapFrom(src => src.PlayLength != 0 || !src.PlayLengthIsVariable ? (int?)src.PlayLength : null))
                .ForMember(d => d.Type, opts => opts.MapFrom(src => (int)src.ClipType))
                .ForMember(d => d.SubType, opts => opts.MapFrom(src => (byte)src.ClipSubType))
                .ForMember(d => d.TransitionType, opts => opts.MapFrom(src => (byte)src.TransitionType))
                .ForMember(d => d.LanguageTransitionType, opts => opts.MapFrom(src => (byte)src.LanguageTransitionType));

            #region PlaylistElement to CLip Subclasses

            // ClipRepository.ParseClip asks for the map of the kind Type names.
            CreateMap<PlaylistElement, Clips.MediaClip>();
            CreateMap<PlaylistElement, Clips.MessageClip>();
            CreateMap<PlaylistElement, Clips.ExternalDataClip>();
            CreateMap<PlaylistElement, Clips.WeatherClip>();
            CreateMap<PlaylistElement, Clips.DirectoryClip>();
            CreateMap<PlaylistElement, Clips.ScheduleClip>();
            CreateMap<PlaylistElement, Clips.WebPageClip>();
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
            CreateMap<PlaylistElement, TransportClip>()
                .ForMember(d => d.StopsFilters, opts => opts.MapFrom(src => src.TransportClip.TransportClipStopFilters.Select(r => r.StopKey).ToList()))
                .ReverseMap();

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
    }
}
