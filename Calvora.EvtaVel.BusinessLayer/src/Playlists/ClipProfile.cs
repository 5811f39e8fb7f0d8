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
#if OTHER_VARIANT // imports of the other variant's maps below; no file in this tree defines these namespaces
using Calvora.EvtaVel.ExpectedOutput;
using Calvora.EvtaVel.Playlist.Layers;
using Calvora.EvtaVel.Playlists;
#endif

namespace Calvora.EvtaVel.BusinessLayer.Playlists
{
    public class ClipProfile : Profile
    {
        public ClipProfile()
        {
            // IncludeAllDerived makes the member rules here apply to every map whose destination
            // derives from Clip, including the subclass maps below.
            CreateMap<PlaylistElement, Clip>()
#if OTHER_VARIANT // another variant of these members of the map, built on members this tree lacks; not compiled
                .ForMember(d => d.Channel, opts => opts.MapFrom(src => src.ElementChannel))
                .ForMember(d => d.AutoFavoriteChannel, opts => opts.MapFrom(src => src.AutomaticFavouriteSrvId))
                .ForMember(d => d.CasparClipSettings, opts => opts.MapFrom(src => src.LinkCasparClipSettings))
                .ForMember(d => d.HTMLClipSettings, opts => opts.MapFrom(src => src.LinkHtmlclipSettings))
                .ForMember(d => d.LoopingClipSettings, opts => opts.MapFrom(src => src.LinkLoopingClip))
                .ForMember(d => d.DataNotAvailableHandlingSettings, opts => opts.MapFrom(src => src.DataNotAvailableSettings))
#endif
                .ForMember(d => d.ClipSchedules, opts => opts.MapFrom(src => src.LinkClipRecurrenceOptions.Select(r => r.RecurrenceOption)))
                .ForMember(d => d.ClipDynamicFieldList, opts => opts.MapFrom(src => src.ClipDynamicInputValues))
                .ForMember(d => d.Languages, opts => opts.MapFrom(src => src.PlaylistElementLanguages))
                .ForMember(d => d.ValidityDates, opts => opts.MapFrom(src => src.PlaylistElementDates))
                .ForMember(d => d.ClipSubType, opts => opts.MapFrom(src => (PlaylistClipSubType)(src.SubType ?? 0)))
#if OTHER_VARIANT // another variant of these members of the map, built on members this tree lacks; not compiled
                .ForMember(d => d.DurationChangePieces, opts => opts.MapFrom(src => src.DurationChangePieceDescriptor.DurationChangePieces))
                .ForMember(d => d.DataSourceTemplateDataTypes, opts => opts.MapFrom(src => src.LinkTemplateDatasourceLinks.Select(r => r.DataSource.DataType)))
#endif
                .ForMember(d => d.TransitionDuration, opts => opts.MapFrom(src =>
                                                src.LanguageTransitionLength.HasValue ?
                                                src.LanguageTransitionLength :
                                                0))
                .ForMember(d => d.TransitionType, opts => opts.MapFrom(src =>
                                                src.LanguageTransitionType.HasValue ?
                                                (TransitionType)src.LanguageTransitionType :
                                                default(TransitionType)))
#if OTHER_VARIANT // another variant of these members of the map, built on members this tree lacks; not compiled
                .ForMember(d => d.FrameNumberDeviation, opts => opts.AllowNull())
                .ForMember(d => d.FrameNumberAdjustmentTime, opts => opts.AllowNull())
                .ForMember(d => d.PauseAfterEnd, opts => opts.AllowNull())
#endif
                .ForMember(d => d.LanguageTransitionType, opts => opts.MapFrom(src => (TransitionType)(src.LanguageTransitionType ?? 0)))
                .ForMember(d => d.Order, opts => opts.MapFrom(src => src.Position))
#if OTHER_VARIANT // another variant of the end of this map, built on members this tree lacks; not compiled
                .IncludeAllDerived()
                .ForMember(d => d.ShowOutputChannel, opts => opts.Ignore());
#else
                .IncludeAllDerived();
#endif

            // PlayLength is stored as null only for a variable clip of length 0. For example, 0
            // and variable gives null, 0 and fixed gives 0, and 25 and variable gives 25.
            CreateMap<Clip, PlaylistElement>()
                .ForMember(d => d.Playlength, opts => opts.MapFrom(src => src.PlayLength != 0 || !src.PlayLengthIsVariable ? (int?)src.PlayLength : null))
                .ForMember(d => d.Type, opts => opts.MapFrom(src => (int)src.ClipType))
                .ForMember(d => d.SubType, opts => opts.MapFrom(src => (byte)src.ClipSubType))
                .ForMember(d => d.TransitionType, opts => opts.MapFrom(src => (byte)src.TransitionType))
                .ForMember(d => d.LanguageTransitionType, opts => opts.MapFrom(src => (byte)src.LanguageTransitionType))
                .ForMember(d => d.Position, opts => opts.MapFrom(src => src.Order))
                .ForMember(d => d.LinkClipRecurrenceOptions, opts => opts.MapFrom(src => src.ClipSchedules))
                .ForMember(d => d.ClipDynamicInputValues, opts => opts.MapFrom(src => src.ClipDynamicFieldList))
                .ForMember(d => d.PlaylistElementLanguages, opts => opts.MapFrom(src => src.Languages))
                .ForMember(d => d.PlaylistElementDates, opts => opts.MapFrom(src => src.ValidityDates))
                .AfterMap((src, d) =>
                {
                    foreach (var link in d.LinkClipRecurrenceOptions)
                        link.PlaylistElementId = src.Id;
                })
                .IncludeAllDerived();

            // A schedule's times of day are stored as ticks and its interval in seconds; the days are 0 or 1.
            CreateMap<RecurrenceOptions, RecurrenceSettings>()
                .ForMember(d => d.ScheduleType, opts => opts.MapFrom(src => (RecurrenceType)src.RecurrenceType))
                .ForMember(d => d.PlayEvery, opts => opts.MapFrom(src => TimeSpan.FromSeconds(src.PlayEveryXSeconds)))
                .ForMember(d => d.StartTime, opts => opts.MapFrom(src => TimeSpan.FromTicks(src.StartTime)))
                .ForMember(d => d.EndTime, opts => opts.MapFrom(src => TimeSpan.FromTicks(src.EndTime)))
                .ForMember(d => d.MonthlyOption, opts => opts.MapFrom(src => (MonthlyRecurrenceOption)src.MonthlyOption))
                .ForMember(d => d.MonthlyWeekDayDetail, opts => opts.MapFrom(src => (RecurrenceDetailsList)src.MonthlyWeekDayDetail))
                .ForMember(d => d.MonthlyWeekDayDay, opts => opts.MapFrom(src => (RecurrenceDaysList)src.MonthlyWeekDayDay))
                .ForMember(d => d.YearlyOption, opts => opts.MapFrom(src => (YearlyRecurrenceOption)src.YearlyOption))
                .ForMember(d => d.YearlyWeekDayDetail, opts => opts.MapFrom(src => (RecurrenceDetailsList)src.YearlyWeekDayDetail))
                .ForMember(d => d.YearlyMonth, opts => opts.MapFrom(src => (RecurrenceMonthsList)src.YearlyMonth))
                .ForMember(d => d.YearlyWeekDayDay, opts => opts.MapFrom(src => (RecurrenceDaysList)src.YearlyWeekDayDay))
                .ForMember(d => d.YearlyWeekDayMonth, opts => opts.MapFrom(src => (RecurrenceMonthsList)src.YearlyWeekDayMonth))
                .ForMember(d => d.ClipId, opts => opts.Ignore())
                .ForMember(d => d.Clip, opts => opts.Ignore())
                .ForMember(d => d.DisplayTemplateLinkId, opts => opts.Ignore())
                .ForMember(d => d.DisplayTemplateLink, opts => opts.Ignore())
                .ReverseMap()
                .IncludeBase<Calvora.Common.IBaseEntity, Calvora.DAL.IDataBaseEntity<IxraNix>>()
                .ForMember(d => d.RecurrenceType, opts => opts.MapFrom(src => (byte)src.ScheduleType))
                .ForMember(d => d.PlayEveryXSeconds, opts => opts.MapFrom(src => (int)src.PlayEvery.TotalSeconds))
                .ForMember(d => d.StartTime, opts => opts.MapFrom(src => src.StartTime.Ticks))
                .ForMember(d => d.EndTime, opts => opts.MapFrom(src => src.EndTime.Ticks))
                .ForMember(d => d.MonthlyOption, opts => opts.MapFrom(src => (byte)src.MonthlyOption))
                .ForMember(d => d.MonthlyWeekDayDetail, opts => opts.MapFrom(src => (byte)src.MonthlyWeekDayDetail))
                .ForMember(d => d.MonthlyWeekDayDay, opts => opts.MapFrom(src => (int)src.MonthlyWeekDayDay))
                .ForMember(d => d.YearlyOption, opts => opts.MapFrom(src => (byte)src.YearlyOption))
                .ForMember(d => d.YearlyWeekDayDetail, opts => opts.MapFrom(src => (byte)src.YearlyWeekDayDetail))
                .ForMember(d => d.YearlyMonth, opts => opts.MapFrom(src => (int)src.YearlyMonth))
                .ForMember(d => d.YearlyWeekDayDay, opts => opts.MapFrom(src => (byte)src.YearlyWeekDayDay))
                .ForMember(d => d.YearlyWeekDayMonth, opts => opts.MapFrom(src => (int)src.YearlyWeekDayMonth))
                .ForMember(d => d.LinkClipRecurrenceOptions, opts => opts.Ignore())
                .ForMember(d => d.LinkDisplayModelRecurrenceOptions, opts => opts.Ignore());
            // A clip's schedule is stored as its own row, linked to the clip. The link to a new schedule is new
            // too, though its identifier (clip and schedule) is never empty.
            CreateMap<RecurrenceSettings, LinkClipRecurrenceOption>(MemberList.None)
                .ForMember(d => d.RecurrenceOptionId, opts => opts.MapFrom(src => src.Id))
                .ForMember(d => d.RecurrenceOption, opts => opts.MapFrom(src => src))
                .ForMember(d => d.EntityState, opts => opts.MapFrom(src => src.Id > 0 ? src.EntityState : Calvora.Common.EntityState.Added));
            CreateMap<ClipDynamicInputValue, ClipDynamicField>()
                .ForMember(d => d.ClipId, opts => opts.MapFrom(src => src.PlaylistElementId))
                .ForMember(d => d.Value, opts => opts.MapFrom(src => src.InputValue))
                .ForMember(d => d.DefinitionId, opts => opts.MapFrom(src => src.InputFieldId))
                .ForMember(d => d.Definition, opts => opts.Ignore())
                .ForMember(d => d.Clip, opts => opts.Ignore())
                .ReverseMap()
                .IncludeBase<Calvora.Common.IBaseEntity, Calvora.DAL.IDataBaseEntity<IxraNix>>()
                // The row finds out itself whether it is new (its BeforeTrackAsync), as a link's value does.
                .ForMember(d => d.EntityState, opts => opts.MapFrom(src => src.EntityState == Calvora.Common.EntityState.Deleted ? src.EntityState : Calvora.Common.EntityState.Modified))
                .ForMember(d => d.File, opts => opts.Condition(src => src.File != null))
                .ForMember(d => d.InputField, opts => opts.Ignore())
                .ForMember(d => d.PlaylistElement, opts => opts.Ignore());
            CreateMap<PlaylistElementLanguage, ClipLanguage>()
                .ForMember(d => d.ClipId, opts => opts.MapFrom(src => src.PlaylistElementId))
                .ForMember(d => d.Clip, opts => opts.Ignore())
                .ReverseMap()
                .IncludeBase<Calvora.Common.IBaseEntity, Calvora.DAL.IDataBaseEntity<IxraNix>>()
                .ForMember(d => d.PlaylistElementId, opts => opts.MapFrom(src => src.ClipId))
                .ForMember(d => d.Order, opts => opts.MapFrom(src => (short)src.Order))
                .ForMember(d => d.PlaylistElement, opts => opts.Ignore());
            CreateMap<PlaylistElementDates, ClipDates>()
                .ForMember(d => d.ClipId, opts => opts.MapFrom(src => src.PlaylistElementId))
                .ForMember(d => d.Clip, opts => opts.Ignore())
                .ReverseMap()
                .IncludeBase<Calvora.Common.IBaseEntity, Calvora.DAL.IDataBaseEntity<IxraNix>>()
                .ForMember(d => d.PlaylistElementId, opts => opts.MapFrom(src => src.ClipId))
                .ForMember(d => d.PlaylistElement, opts => opts.Ignore());

#if OTHER_VARIANT // another variant of this map, built on types this tree lacks; not compiled
            CreateMap<TransportClipStopKey, TransportClipStopFilter>();
#endif

            #region PlaylistElement to CLip Subclasses

            // ClipRepository.ParseClip asks for the map of the kind Type names. A kind's own row
            // (FileClip, WebPageClip, ...) fills the members the element lacks; the template is the row's.
            CreateMap<PlaylistElement, Clips.MediaClip>().IncludeMembers(src => src.FileClip);
            CreateMap<PlaylistElement, Clips.MessageClip>().IncludeMembers(src => src.MessageClip)
                .ForMember(d => d.TemplateId, opts => opts.MapFrom(src => src.MessageClip.TemplateId));
            CreateMap<PlaylistElement, Clips.ExternalDataClip>()
                .ForMember(d => d.ExternalDataSettings, opts => opts.MapFrom(src => src.ExternalDataClips))
                .ForMember(d => d.TemplateId, opts => opts.MapFrom(src => src.ExternalDataClips.Select(e => (long?)e.TemplateId).FirstOrDefault()));
            CreateMap<PlaylistElement, Clips.WeatherClip>().IncludeMembers(src => src.WeatherClip)
                .ForMember(d => d.TemplateId, opts => opts.MapFrom(src => src.WeatherClip.TemplateId));
            CreateMap<PlaylistElement, Clips.DirectoryClip>().IncludeMembers(src => src.DirectoryClip)
                .ForMember(d => d.TemplateId, opts => opts.MapFrom(src => src.DirectoryClip.TemplateId))
                .AfterMap((src, d) => d.DirectoryCategoryFilters.ForEach(f => f.DirectoryClipId = d.Id));
            CreateMap<PlaylistElement, Clips.ScheduleClip>().IncludeMembers(src => src.ScheduleClip)
                .ForMember(d => d.TemplateId, opts => opts.MapFrom(src => src.ScheduleClip.TemplateId))
                .AfterMap((src, d) => d.ScheduleClipResourceFilters.ForEach(f => f.ScheduleClipId = d.Id));
            CreateMap<PlaylistElement, Clips.WebPageClip>().IncludeMembers(src => src.WebPageClip);
            CreateMap<PlaylistElement, Clips.PlaylistClip>().IncludeMembers(src => src.PlaylistSourceClip);
            CreateMap<PlaylistElement, Clips.StaticClip>();
            CreateMap<PlaylistElement, Clips.GoogleClip>().IncludeMembers(src => src.GoogleClip);
            CreateMap<PlaylistElement, Clips.InputSourceClip>().IncludeMembers(src => src.InputSourceClip);
            CreateMap<PlaylistElement, Clips.LiveStreamClip>().IncludeMembers(src => src.LiveStreamClip);
            CreateMap<PlaylistElement, Clips.FacebookClip>().IncludeMembers(src => src.FacebookClip)
                .ForMember(d => d.TemplateId, opts => opts.MapFrom(src => src.FacebookClip.TemplateId));
            CreateMap<PlaylistElement, Clips.ReferenceClip>().IncludeMembers(src => src.ReferenceClip);
            CreateMap<PlaylistElement, Clips.OutlookCalendarClip>().IncludeMembers(src => src.OutlookCalendarClip)
                .ForMember(d => d.TemplateId, opts => opts.MapFrom(src => src.OutlookCalendarClip.TemplateId))
                .AfterMap((src, d) => d.OutlookCalendarClipResourceFilters.ForEach(f => f.OutlookCalendarClipId = d.Id));
            CreateMap<PlaylistElement, Clips.Office365Clip>().IncludeMembers(src => src.Office365Clip);

            CreateMap<PlaylistElement, ParkingClip>().IncludeMembers(src => src.ParkingClip)
                .ForMember(d => d.TemplateId, opts => opts.MapFrom(src => src.ParkingClip.TemplateId))
                .AfterMap((src, d) => { d.ParkingClipParkings.ForEach(p => p.ParkingClipId = d.Id); d.ParkingStatusFilters.ForEach(f => f.ParkingClipId = d.Id); })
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
                .ForMember(d => d.Id, opts => opts.Ignore())
                .ForMember(d => d.EntityState, opts => opts.Ignore())
                .ForMember(d => d.PlaylistElementId, opts => opts.MapFrom(src => src.Id))
                .ForMember(d => d.ParkingClipStatusFilters, opts => opts.MapFrom(src => src.ParkingStatusFilters))
                .ForMember(d => d.DataNotAvailableOption, opts => opts.MapFrom(src => (byte)src.DataNotAvailableOption))
                .ForMember(d => d.ParkingId, opts => opts.MapFrom(src => src.ParkingClipParkings.Where(p => p.ParkingId > 0).Select(p => (long?)p.ParkingId).FirstOrDefault()))
                .ForMember(d => d.DataNotAvailableFile, opts => opts.Ignore())
                .ForMember(d => d.Parking, opts => opts.Ignore())
                .ForMember(d => d.Template, opts => opts.Ignore())
                .ForMember(d => d.PlaylistElement, opts => opts.Ignore())
                .ReverseMap()
                .ForMember(d => d.ParkingStatusFilters, opts => opts.MapFrom(src => src.ParkingClipStatusFilters))
                .ForMember(d => d.DataNotAvailableOption, opts => opts.MapFrom(src => (DataNotAvailableHandlingOption)src.DataNotAvailableOption))
                .ForMember(d => d.DataNotAvailableFile, opts => opts.Ignore());
            CreateMap<Clips.ParkingClipStatusFilter, Dal.ParkingClipStatusFilter>()
                .ForMember(d => d.Status, opts => opts.MapFrom(src => (byte)src.Status))
                .ForMember(d => d.ParkingClipId, opts => opts.Ignore())
                .ForMember(d => d.ParkingClip, opts => opts.Ignore())
                .ReverseMap()
                .ForMember(d => d.Status, opts => opts.MapFrom(src => (Calvora.EvtaVel.Data.Parkings.ParkingStatus)src.Status));
            CreateMap<Clips.ParkingClipParking, Dal.ParkingClipParking>()
                .ForMember(d => d.ParkingId, opts => opts.MapFrom(src => src.ParkingId > 0 ? src.ParkingId : (long?)null))
                .ForMember(d => d.ParkingClipId, opts => opts.Ignore())
                .ForMember(d => d.ParkingClip, opts => opts.Ignore())
                .ReverseMap()
                .ForMember(d => d.ParkingId, opts => opts.MapFrom(src => src.ParkingId ?? 0))
                .ForMember(d => d.Parking, opts => opts.Ignore());

#if OTHER_VARIANT // another variant of these maps, built on types this tree lacks; not compiled
            CreateMap<PlaylistElement, LinkClip>()
                .ForMember(d => d.BackupFileRef, opts => opts.MapFrom(src => src.BackUpUri))
                .IncludeAllDerived();
            CreateMap<PlaylistElement, LinkClip>()
                .ReverseMap();

            CreateMap<PlaylistElement, CGLayer>()
                .ReverseMap();

            CreateMap<PlaylistElement, ExpectedOutputClip>()
                .IncludeAllDerived();
            CreateMap<PlaylistElement, ExpectedOutputClip>()
                .ReverseMap();

            CreateMap<PlaylistElement, LiveClip>()
                .ForMember(d => d.LiveSource, opts => opts.MapFrom(src => src.Uri))
                .ReverseMap();
#endif

            // Stop keys are flattened from the nested TransportClip's filters.
            CreateMap<PlaylistElement, TransportClip>().IncludeMembers(src => src.TransportClip)
                .ForMember(d => d.TemplateId, opts => opts.MapFrom(src => src.TransportClip.TemplateId))
                .ForMember(d => d.StopsFilters, opts => opts.MapFrom(src => src.TransportClip.TransportClipStopFilters.Select(r => r.StopKey).ToList()))
                .ReverseMap()
                .ForMember(d => d.TransportClip, opts => opts.MapFrom(src => src));

#if OTHER_VARIANT // another variant of this map, built on types this tree lacks; not compiled
            CreateMap<PlaylistElement, DatasourceClip>()
                .ReverseMap();
#endif

            // Saving fills the kind's row from the clip, and reading takes the clip's settings from it.
            CreateMap<Clips.MediaClip, PlaylistElement>().ForMember(d => d.FileClip, opts => opts.MapFrom(src => src));
            CreateMap<Clips.MessageClip, PlaylistElement>().ForMember(d => d.MessageClip, opts => opts.MapFrom(src => src));
            CreateMap<Clips.ScheduleClip, PlaylistElement>().ForMember(d => d.ScheduleClip, opts => opts.MapFrom(src => src));
            CreateMap<Clips.WebPageClip, PlaylistElement>().ForMember(d => d.WebPageClip, opts => opts.MapFrom(src => src));
            CreateMap<Clips.WeatherClip, PlaylistElement>().ForMember(d => d.WeatherClip, opts => opts.MapFrom(src => src));
            CreateMap<Clips.DirectoryClip, PlaylistElement>().ForMember(d => d.DirectoryClip, opts => opts.MapFrom(src => src));
            CreateMap<ParkingClip, PlaylistElement>().ForMember(d => d.ParkingClip, opts => opts.MapFrom(src => src));
            CreateMap<Clips.PlaylistClip, PlaylistElement>().ForMember(d => d.PlaylistSourceClip, opts => opts.MapFrom(src => src));
            CreateMap<Clips.GoogleClip, PlaylistElement>().ForMember(d => d.GoogleClip, opts => opts.MapFrom(src => src));
            CreateMap<Clips.InputSourceClip, PlaylistElement>().ForMember(d => d.InputSourceClip, opts => opts.MapFrom(src => src));
            CreateMap<Clips.LiveStreamClip, PlaylistElement>().ForMember(d => d.LiveStreamClip, opts => opts.MapFrom(src => src));
            // A Facebook or Outlook calendar clip's row holds the clip's template too, as an external data clip's rows do.
            CreateMap<Clips.FacebookClip, PlaylistElement>().ForMember(d => d.FacebookClip, opts => opts.MapFrom(src => src))
                .AfterMap((src, d) => d.FacebookClip.Template = d.Template);
            CreateMap<Clips.ReferenceClip, PlaylistElement>().ForMember(d => d.ReferenceClip, opts => opts.MapFrom(src => src));
            CreateMap<Clips.OutlookCalendarClip, PlaylistElement>().ForMember(d => d.OutlookCalendarClip, opts => opts.MapFrom(src => src))
                .AfterMap((src, d) => d.OutlookCalendarClip.Template = d.Template);
            CreateMap<Clips.Office365Clip, PlaylistElement>().ForMember(d => d.Office365Clip, opts => opts.MapFrom(src => src));
            // An external data clip keeps one row per data source, each tied to the clip and its template
            // (the template itself too, when the clip holds it, so that a copy of the clip stores it).
            CreateMap<Clips.ExternalDataClip, PlaylistElement>().ForMember(d => d.ExternalDataClips, opts => opts.MapFrom(src => src.ExternalDataSettings))
                .AfterMap((src, d) =>
                {
                    foreach (var row in d.ExternalDataClips)
                        (row.PlaylistElementId, row.TemplateId, row.Template) = (src.Id, src.TemplateId ?? 0, d.Template);
                });
            Row<Clips.MediaClip, FileClip>()
                .ForMember(d => d.PlaylistElementId, opts => opts.MapFrom(src => src.Id))
                .ReverseMap()
                .ForMember(d => d.FileStatus, opts => opts.MapFrom(src => (Calvora.EvtaVel.Files.FileStatus)src.File.Status));
            Row<Clips.MessageClip, Dal.MessageClip>()
                .ForMember(d => d.PlaylistElementId, opts => opts.MapFrom(src => src.Id))
                .ForMember(d => d.MessageClipItems, opts => opts.MapFrom(src => src.MessagesToShow))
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
                .ForMember(d => d.ScheduleId, opts => opts.MapFrom(src => src.ScheduleId > 0 ? src.ScheduleId : (long?)null))
                .ForMember(d => d.ScheduleLengthType, opts => opts.MapFrom(src => (byte)src.ScheduleLengthType))
                .ForMember(d => d.ScheduleClipResourceFilters, opts => opts.MapFrom(src => src.ScheduleClipResourceFilters))
                .ForMember(d => d.DirectoryLocation, opts => opts.Ignore())
                .ForMember(d => d.Template, opts => opts.Ignore())
                .ReverseMap()
                .ForMember(d => d.ScheduleLengthType, opts => opts.MapFrom(src => (Calvora.EvtaVel.Data.Schedule.ScheduleLengthType)src.ScheduleLengthType));
            // Without its Id: a stored filter is matched by its pair in ScheduleClip.BeforeTrackAsync, not updated under the new row.
            CreateMap<Clips.ScheduleClipResourceFilter, Dal.ScheduleClipResourceFilter>()
                .ForMember(d => d.Id, opts => opts.Ignore())
                .ForMember(d => d.DirectoryEntryId, opts => opts.MapFrom(src => src.DirectoryEntryId > 0 ? src.DirectoryEntryId : (long?)null))
                .ForMember(d => d.ScheduleClipId, opts => opts.Ignore())
                .ForMember(d => d.DirectoryEntry, opts => opts.Ignore())
                .ForMember(d => d.ScheduleClip, opts => opts.Ignore())
                .ReverseMap()
                .ForMember(d => d.DirectoryEntry, opts => opts.Ignore())
                .ForMember(d => d.ScheduleClip, opts => opts.Ignore());
            Row<Clips.WeatherClip, Dal.WeatherClip>()
                .ForMember(d => d.PlaylistElementId, opts => opts.MapFrom(src => src.Id))
                .ForMember(d => d.Template, opts => opts.Ignore())
                .ReverseMap();
            Row<Clips.DirectoryClip, Dal.DirectoryClip>()
                .ForMember(d => d.PlaylistElementId, opts => opts.MapFrom(src => src.Id))
                .ForMember(d => d.DirectoryClipCategoryFilters, opts => opts.MapFrom(src => src.DirectoryCategoryFilters))
                .ForMember(d => d.Template, opts => opts.Ignore())
                .ReverseMap()
                .ForMember(d => d.DirectoryCategoryFilters, opts => opts.MapFrom(src => src.DirectoryClipCategoryFilters))
                .ForMember(d => d.Directory, opts => opts.Ignore());
            CreateMap<Clips.DirectoryCategoryFilter, Dal.DirectoryClipCategoryFilter>(MemberList.None)
                .ForMember(d => d.DirectoryEntryId, opts => opts.MapFrom(src => src.DirectoryCategoryId))
                .ForMember(d => d.DirectoryClipId, opts => opts.MapFrom(src => src.DirectoryClipId))
                // Tracked as new: their key names the clip's row, whose id its BeforeTrackAsync sets, and which
                // there keeps, adds or deletes each filter.
                .ForMember(d => d.EntityState, opts => opts.MapFrom(src => Calvora.Common.EntityState.Added))
                .ReverseMap()
                .ForMember(d => d.DirectoryCategoryId, opts => opts.MapFrom(src => src.DirectoryEntryId))
                .ForMember(d => d.DirectoryCategory, opts => opts.Ignore())
                .ForMember(d => d.DirectoryClip, opts => opts.Ignore());
            CreateMap<ExternalDataSettings, ExternalDataClip>(MemberList.None)
                .ForMember(d => d.Id, opts => opts.Ignore())
                .ForMember(d => d.EntityState, opts => opts.Ignore())
                .ForMember(d => d.Type, opts => opts.MapFrom(src => (byte)src.DataType))
                .ForMember(d => d.HasHeaders, opts => opts.MapFrom(src => (byte)(src.HasHeaders ? 1 : 0)))
                .ForMember(d => d.HandleDataNa, opts => opts.MapFrom(src => (byte)src.NAOption))
                .ForMember(d => d.EmptyListHandling, opts => opts.MapFrom(src => (byte)src.EmptyListHandling))
                .ForMember(d => d.LinkedFile, opts => opts.Ignore())
                .ForMember(d => d.DataNafile, opts => opts.Ignore())
                .ForMember(d => d.Template, opts => opts.Ignore())
                .ForMember(d => d.PlaylistElement, opts => opts.Ignore());
            CreateMap<Dal.ExternalDataClipParkingSettings, Calvora.EvtaVel.Data.ExternalDataClipParkingSettings>()
                .ForMember(d => d.ExternalDataSettings, opts => opts.Ignore())
                .ReverseMap()
                .ForMember(d => d.ExternalDataClip, opts => opts.Ignore());
            CreateMap<Dal.ExternalDataClipParkingSettingsStatusFilter, Calvora.EvtaVel.Data.ExternalDataClipParkingSettingsStatusFilter>()
                .ForMember(d => d.ExternalDataClipParkingSettings, opts => opts.Ignore())
                .ReverseMap()
                .ForMember(d => d.ExternalDataClipParkingSettings, opts => opts.Ignore());
            Row<Clips.WebPageClip, Dal.WebPageClip>()
                .ForMember(d => d.PlaylistElementId, opts => opts.MapFrom(src => src.Id))
                .ForMember(d => d.MainAddressValidation, opts => opts.MapFrom(src => src.MainAdressValidation))
                .ForMember(d => d.MainValidationInterval, opts => opts.MapFrom(src => src.ValidationInterval))
                .ForMember(d => d.MainValidationTimeout, opts => opts.MapFrom(src => src.ValidationTimeout))
                .ReverseMap();
            // A row's template and file are stored already: only their ids are mapped. The nested
            // playlist a player fetched with its clip is stored with it, as a zone's playlist is.
            Row<Clips.PlaylistClip, PlaylistSourceClip>()
                .ForMember(d => d.PlaylistElementId, opts => opts.MapFrom(src => src.Id))
                .ForMember(d => d.TargetPlaylist, opts => opts.MapFrom(src => src.PlaylistClipPlaylistId))
                .ForMember(d => d.TargetPlaylistNavigation, opts => opts.MapFrom(src => src.PlaylistClipPlaylist))
                .ReverseMap()
                .ForMember(d => d.PlaylistClipPlaylist, opts => opts.Ignore());
            Row<Clips.GoogleClip, Dal.GoogleClip>()
                .ForMember(d => d.PlaylistElementId, opts => opts.MapFrom(src => src.Id))
                .ReverseMap();
            Row<Clips.InputSourceClip, Dal.InputSourceClip>()
                .ForMember(d => d.PlaylistElementId, opts => opts.MapFrom(src => src.Id))
                .ForMember(d => d.InputType, opts => opts.MapFrom(src => (byte)src.InputType))
                .ReverseMap()
                .ForMember(d => d.InputType, opts => opts.MapFrom(src => (InputSourceType)src.InputType));
            Row<Clips.LiveStreamClip, Dal.LiveStreamClip>()
                .ForMember(d => d.PlaylistElementId, opts => opts.MapFrom(src => src.Id))
                .ForMember(d => d.LiveStreamType, opts => opts.MapFrom(src => (byte)src.LiveStreamType))
                .ReverseMap()
                .ForMember(d => d.LiveStreamType, opts => opts.MapFrom(src => (LiveStreamType)src.LiveStreamType));
            Row<Clips.FacebookClip, Dal.FacebookClip>()
                .ForMember(d => d.PlaylistElementId, opts => opts.MapFrom(src => src.Id))
                .ForMember(d => d.TemplateId, opts => opts.MapFrom(src => src.TemplateId ?? 0))
                .ForMember(d => d.PeriodToDisplay, opts => opts.MapFrom(src => (byte)src.PeriodToDisplay))
                .ForMember(d => d.ContentToDisplay, opts => opts.MapFrom(src => (byte)src.ContentToDisplay))
                .ForMember(d => d.Template, opts => opts.Ignore())
                .ReverseMap()
                .ForMember(d => d.PeriodToDisplay, opts => opts.MapFrom(src => (Calvora.EvtaVel.Data.Facebook.PeriodToDisplay)src.PeriodToDisplay))
                .ForMember(d => d.ContentToDisplay, opts => opts.MapFrom(src => (Calvora.EvtaVel.Data.Facebook.RecommendationFilter)src.ContentToDisplay));
            Row<Clips.ReferenceClip, Dal.ReferenceClip>()
                .ForMember(d => d.PlaylistElementId, opts => opts.MapFrom(src => src.Id))
                .ForMember(d => d.TargetPlaylistElementId, opts => opts.MapFrom(src => src.TargetClipId > 0 ? src.TargetClipId : (long?)null))
                .ForMember(d => d.TargetPlaylistElement, opts => opts.Ignore())
                .ReverseMap()
                .ForMember(d => d.TargetClipId, opts => opts.MapFrom(src => src.TargetPlaylistElementId ?? 0))
                .ForMember(d => d.TargetClip, opts => opts.Ignore());
            Row<Clips.OutlookCalendarClip, Dal.OutlookCalendarClip>()
                .ForMember(d => d.PlaylistElementId, opts => opts.MapFrom(src => src.Id))
                .ForMember(d => d.TemplateId, opts => opts.MapFrom(src => src.TemplateId ?? 0))
                .ForMember(d => d.ScheduleLengthType, opts => opts.MapFrom(src => (byte)src.ScheduleLengthType))
                .ForMember(d => d.Template, opts => opts.Ignore())
                .ReverseMap()
                .ForMember(d => d.ScheduleLengthType, opts => opts.MapFrom(src => (Calvora.EvtaVel.Data.Schedule.ScheduleLengthType)src.ScheduleLengthType));
            // A clip's filters are stored anew with each save of it.
            CreateMap<Clips.OutlookCalendarClipResourceFilter, Dal.OutlookCalendarClipResourceFilter>()
                .ForMember(d => d.Id, opts => opts.Ignore())
                .ForMember(d => d.OutlookCalendarClipId, opts => opts.Ignore())
                .ForMember(d => d.OutlookCalendarClip, opts => opts.Ignore())
                .ReverseMap()
                .ForMember(d => d.OutlookCalendarClip, opts => opts.Ignore());
            Row<Clips.Office365Clip, Dal.Office365Clip>()
                .ForMember(d => d.PlaylistElementId, opts => opts.MapFrom(src => src.Id))
                .ForMember(d => d.FileType, opts => opts.MapFrom(src => (int)src.FileType))
                .ForMember(d => d.File, opts => opts.Ignore())
                .ReverseMap()
                .ForMember(d => d.FileType, opts => opts.MapFrom(src => (Calvora.EvtaVel.Files.FileType)src.FileType))
                .ForMember(d => d.File, opts => opts.Ignore());
            Row<TransportClip, Dal.TransportClip>()
                .ForMember(d => d.PlaylistElementId, opts => opts.MapFrom(src => src.Id))
                .ForMember(d => d.RealtimeConfiguration, opts => opts.MapFrom(src => (byte)src.RealtimeConfiguration))
                .ForMember(d => d.TransportClipStopFilters, opts => opts.Ignore())
                .ForMember(d => d.Template, opts => opts.Ignore())
                .AfterMap((src, d) => d.TransportClipStopFilters = src.StopsFilters.Select(k => new Dal.TransportClipStopFilter { StopKey = k }).ToList())
                .ReverseMap()
                .ForMember(d => d.RealtimeConfiguration, opts => opts.MapFrom(src => (RealtimeConfiguration)src.RealtimeConfiguration));

            #endregion

            #region Link to CLip Subclasses

#if OTHER_VARIANT // another variant of these maps, built on types this tree lacks; not compiled
            // AfterMap runs after the member mappings. ReverseMap does not carry it over to the
            // reverse direction.
            CreateMap<LinkCasparClipSetting, CasparClipSettings>()
                .AfterMap((src, dest) => dest.CopySelectedPropertiesTo(src, r => r.CaspArdId))
                .ReverseMap();

            CreateMap<LinkHtmlclipSetting, NoUrlLoadedHtmlClipSettings>()
                .ForMember(d => d.DataNotAvailableHandlingSettings,
                    opts => opts.MapFrom(src => src.LinkBackupSetting))
                .AfterMap((src, dest) => dest.CopySelectedPropertiesTo(src, r => r.HtmlClipSettingsId))
                .ReverseMap();

            CreateMap<LinkHtmlclipSetting, HtmlClipSettings>()
                .ForMember(d => d.Uri, opts => opts.MapFrom(src => src.Url))
                .ForMember(d => d.DataNotAvailableHandlingSettings,
                    opts => opts.MapFrom(src => src.LinkBackupSetting))
                .AfterMap((src, dest) => dest.CopySelectedPropertiesTo(src, r => r.HtmlClipSettingsId))
                .ReverseMap();

            // There is no ReverseMap here, and the credentials id is left to be set elsewhere.
            CreateMap<LinkHtmlclipSetting, NGroup42HtmlClipSettings>()
                .ForMember(d => d.Ng42CredentialsId, opts => opts.Ignore())
                .AfterMap((src, dest) => dest.CopySelectedPropertiesTo(src, r => r.HtmlClipSettingsId))
                .ForMember(d => d.DataNotAvailableHandlingSettings,
                    opts => opts.MapFrom(src => src.LinkBackupSetting));

            CreateMap<LinkLoopingClipSetting, LoopingClipSettings>()
                .AfterMap((src, dest) => dest.CopySelectedPropertiesTo(src, r => r.LoopingClipSettingsId))
                .ReverseMap();

            CreateMap<NGroup42CredentialSetting, NGroup42CredentialSettings>()
                .AfterMap((src, dest) => dest.CopySelectedPropertiesTo(src, r => r.Ng42CredentialsId))
                .IncludeAllDerived();

            CreateMap<NGroup42CredentialSetting, NGroup42CredentialSettings>()
                .ReverseMap();

            // A missing HandleDataNa reads as ShowExpectedOutput. The
            // DataNotAvailableHandlingSettings map below copies it with no default.
            CreateMap<LinkBackupSetting, ExternalDataSettings>()
                .ForMember(d => d.HandleDataNotAvailableScenario, 
                    opts => opts.MapFrom(src => src.HandleDataNa.HasValue ? (DataNotAvailableHandlingOption)src.HandleDataNa : DataNotAvailableHandlingOption.ShowExpectedOutput))
                .ForMember(d => d.DataNotAvailableHandlingSettings, 
                    opts => opts.MapFrom(src => src.LinkBackupSettingValues))
                .AfterMap((src, dest) => dest.CopySelectedPropertiesTo(src, r => r.BackupSettingsId))
                .ReverseMap();

            CreateMap<LinkBackupSettingValue, DataNotAvailableHandlingSetting>()
                .IncludeAllDerived()
                .AfterMap((src, dest) => dest.CopySelectedPropertiesTo(src, r => r.BackupSettingsValueId))
                .ReverseMap();

            // Each stored value is a string whose meaning depends on its Setting key. Any key not
            // listed below throws ArgumentOutOfRangeException, so a new key has to be added here
            // before rows holding it can be loaded.
            CreateMap<LinkBackupSettingValue, ExpectedOutputHandlingSetting>()
                .AfterMap((src, dest) =>
                {
                    switch (src.Setting)
                    {
                        case ExpectedOutputHandlingSetting.PostponeExpectedOutputUntilDateTimeKey:
                            // DateTimeOffset.Parse uses the current culture and throws
                            // FormatException on an unreadable value, so one bad row fails the
                            // whole mapping.
                            dest.PostponeExpectedOutputUntilDateTime = DateTimeOffset.Parse(src.Value);
                            break;
                        case ExpectedOutputHandlingSetting.DontShowExpectedOutputRepeatKey:
                            // int.Parse throws on non-numeric text. The enum cast does not check
                            // that the number is a defined member.
                            dest.DontShowExpectedOutputRepeat = (DontShowExpectedOutputRepeatValues)int.Parse(src.Value);
                            break;
                        case ExpectedOutputHandlingSetting.UseIconKey:
                            dest.UseIcon = (DataNotAvailableHandlingIcon)int.Parse(src.Value);
                            break;
                        case ExpectedOutputHandlingSetting.ExpectedOutputSlideAsPreviousClipKey:
                            // Unlike the numeric keys, an unreadable boolean becomes null instead
                            // of throwing.
                            dest.ExpectedOutputSlideAsPreviousClip = bool.TryParse(src.Value, out bool parsed) ? parsed : null;
                            break;
                        default:
                            throw new ArgumentOutOfRangeException(nameof(src.Setting), src.Value);
                    }
                });

            // Only UsePlayingBackupClipKey and the until-date key throw on bad text. The other
            // keys fall back to null when TryParse fails.
            CreateMap<LinkBackupSettingValue, UseBackupHandlingSetting>()
                .AfterMap((src, dest) =>
                {
                    switch (src.Setting)
                    {
                        case UseBackupHandlingSetting.UseExternalDataExtendsUntilDateTimeKey:
                            dest.ExtendUntilDateTime = DateTimeOffset.Parse(src.Value);
                            break;
                        case UseBackupHandlingSetting.UseExternalDataExtendsDurationKeepHoldFrameOnWhenDurationExceededKey:
                            dest.KeepHoldFrameOnWhenDurationExceeded = bool.TryParse(src.Value, out bool bolVal) ? bolVal : null;
                            break;
                        case UseBackupHandlingSetting.UseExternalDataExtendsDurationKey:
                            dest.Duration = decimal.TryParse(src.Value, out decimal valDec) ? valDec : null;
                            break;
                        case UseBackupHandlingSetting.UseExternalDataExtends:
                            dest.ExtendExternalData = int.TryParse(src.Value, out int val) ? (ExtendExternalData)val : null;
                            break;
                        case UseBackupHandlingSetting.UsePlayingBackupClipKey:
                            int vala = int.Parse(src.Value);
                            // The stored flag uses 1 for true and 2 for false. Zero or any other
                            // number throws.
                            switch (vala)
                            {
                                case 1:
                                    dest.UsePlayingBackupClip = true;
                                    break;
                                case 2:
                                    dest.UsePlayingBackupClip = false;
                                    break;
                                default:
                                    throw new ArgumentOutOfRangeException(nameof(vala), UseBackupHandlingSetting.UsePlayingBackupClipKey);
                            }
                            break;
                        default:
                            throw new ArgumentOutOfRangeException(nameof(src.Setting), src.Value);
                    }
                });

            CreateMap<LinkBackupSetting, DataNotAvailableHandlingSettings>()
                .ForMember(d => d.HandleDataNotAvailableScenario, opts => opts.MapFrom(src => src.HandleDataNa))
                .ForMember(d => d.DataNotAvailableHandlingSettings, opts => opts.MapFrom(src => src.LinkBackupSettingValues))
                .AfterMap((src, dest) => dest.CopySelectedPropertiesTo(src, r => r.BackupSettingsId))
                .ReverseMap();

            CreateMap<ExternalDataClip, DataNotAvailableHandlingSettings>()
                .ForMember(d => d.HandleDataNotAvailableScenario, opts => opts.MapFrom(src => src.HandleDataNa))
                .AfterMap((src, dest) =>
                {
                    dest.HandleDataNotAvailableScenario = src.HandleDataNa;
                });
#endif

            // A missing HandleDataNa reads as ShowExpectedOutput.
            CreateMap<ExternalDataClip, ExternalDataSettings>()
                .IncludeAllDerived()
                .ForMember(d => d.ExternalDataClipId, opts => opts.MapFrom(src => src.PlaylistElementId))
                .ForMember(d => d.DataType, opts => opts.MapFrom(src => (ExternalDataTypes)src.Type))
                .ForMember(d => d.HasHeaders, opts => opts.MapFrom(src => src.HasHeaders == 1))
                .ForMember(d => d.EmptyListHandling, opts => opts.MapFrom(src => (DataEmptyListHandlingOption)src.EmptyListHandling))
                .ForMember(d => d.ExternalDataClip, opts => opts.Ignore())
                .ForMember(d => d.ExternalDataComponent, opts => opts.Ignore())
                .ForMember(d => d.LinkedFile, opts => opts.Ignore())
                .ForMember(d => d.DataNafile, opts => opts.Ignore())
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
