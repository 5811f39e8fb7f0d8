/*
 * Configures AutoMapper maps between the data-layer entities and the alert domain types, in both
 * directions. Alert rows become the BaseAlert subclass chosen by their stored code, and enum
 * fields are cast to and from the byte or int columns. Threshold configurations and their
 * thresholds also map both ways, with durations converted between TimeSpan and whole seconds. The
 * constructor only declares these maps; AutoMapper applies them once the profile is registered.
 */
using Calvora.EvtaVel.Alerts;
using AutoMapper;
using Calvora.DAL;
using Calvora.DAL.Entities;

using System.Linq;


namespace Calvora.EvtaVel.BusinessLayer.Alerts
{
	public class AlertsProfile : Profile
	{

		public AlertsProfile()
		{
			// AutoMapper does not use its default constructor here, so each row becomes the
			// subclass that matches its code. When GetTypeForCode returns null, an UnknownAlert is
			// created instead of failing.
			CreateMap<Alert, BaseAlert>()
				.PreserveReferences()
				.ConstructUsing((src, context) =>
				{
					var t = BaseAlert.GetTypeForCode((Calvora.EvtaVel.Alerts.AlertCode)src.AlertCode);
					if (t == null)
						return new UnknownAlert();

					return System.Activator.CreateInstance(t) as BaseAlert;
				})
				.ForMember(dest => dest.AcknowledgedByUser, opts => opts.Ignore())
				.ForMember(dest => dest.AlertResourceNameWithPath, opts => opts.Ignore())
				.ForMember(dest => dest.ResourceId, opts => opts.MapFrom(src => src.ResourceId ?? src.PlayerId ?? src.GroupAccountId))
				.ForMember(dest => dest.AlertStatus, opts => opts.MapFrom(src => (AlertStatus)src.AlertStatus))
				.AfterMap((src, dest, context) =>
				{
					dest.ReadSerializedDetails(src.Details);
				})
				.ReverseMap()
				.PreserveReferences()
				.IncludeBase<Calvora.Common.IBaseEntity, IDataBaseEntity<IxraNix>>()
				.ForMember(dest => dest.AlertStatus, opts => opts.MapFrom(src => (byte)src.AlertStatus))
				.ForMember(dest => dest.ResourceType, opts => opts.MapFrom(src => (byte)src.AlertResourceType));


			CreateMap<Calvora.DAL.Entities.ThresholdsConfiguration, Calvora.EvtaVel.Alerts.ThresholdsConfiguration>()
				.PreserveReferences()
				.ForMember(dest => dest.AccountGroupId, opts => opts.MapFrom(src => src.GroupAccountId))
				.ForMember(dest => dest.AccountGroup, opts => opts.Ignore())
				.ForMember(dest => dest.Tresholds, opts => opts.MapFrom(src => src.ThresholdsConfigurationThresholds))
				.ForMember(dest => dest.PlayerTypes, opts => opts.MapFrom(src => src.PlayerTypes))
				.ForMember(dest => dest.PlayerPowerSources, opts => opts.MapFrom(src => src.PlayerPowerSources.Select(ps => (Calvora.Common.PowerSource)ps)))
				.ReverseMap()
				.PreserveReferences()
				.ForMember(dest => dest.GroupAccountId, opts => opts.MapFrom(src => src.AccountGroupId))
				.ForMember(dest => dest.ThresholdsConfigurationThresholds, opts => opts.MapFrom(src => src.Tresholds))
				.ForMember(dest => dest.PlayerTypes, opts => opts.MapFrom(src => src.PlayerTypes))
				.ForMember(dest => dest.PlayerPowerSources, opts => opts.MapFrom(src => src.PlayerPowerSources.Select(ps => (byte)ps)));


			CreateMap<Calvora.EvtaVel.Alerts.ThresholdsConfigurationThreshold, Calvora.DAL.Entities.ThresholdsConfigurationThreshold>()
				.PreserveReferences()
				.IncludeBase<Calvora.Common.IBaseEntity, IDataBaseEntity<IxraNix>>()
				.ForMember(dest => dest.AlertCode, opts => opts.MapFrom(src => (int)src.AlertCode))
				.ForMember(dest => dest.Duration, opts => opts.MapFrom(src => src.Duration.HasValue ? (int?)((int)src.Duration.Value.TotalSeconds) : null))
				.ForMember(dest => dest.CriticalDuration, opts => opts.MapFrom(src => src.CriticalDuration.HasValue ? (int?)((int)src.CriticalDuration.Value.TotalSeconds) : null))
				.ForMember(dest => dest.ThresholdsConfiguration, opts => opts.Ignore());

			CreateMap<Calvora.DAL.Entities.ThresholdsConfigurationThreshold, Calvora.EvtaVel.Alerts.ThresholdsConfigurationThreshold>()
				.PreserveReferences()
				.ForMember(dest => dest.ThresholdsConfiguration, opts => opts.Ignore())
				.ForMember(dest => dest.Duration, opts => opts.MapFrom(src => src.Duration.HasValue ? (System.TimeSpan?)System.TimeSpan.FromSeconds((int)src.Duration) : null))
				.ForMember(dest => dest.CriticalDuration, opts => opts.MapFrom(src => src.CriticalDuration.HasValue ? (System.TimeSpan?)System.TimeSpan.FromSeconds((int)src.CriticalDuration) : null))
				.ForMember(dest => dest.AlertCode, opts => opts.MapFrom(src => (Calvora.EvtaVel.Alerts.AlertCode)src.AlertCode));


		}


	}
}
