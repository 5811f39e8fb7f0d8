using Calvora.Common;
using Calvora.Common.Serialization;
using System;
using System.Runtime.Serialization;

namespace Calvora.EvtaVel.Alerts
{
    public class ThresholdsConfigurationThreshold : BaseEntity
	{
		/// <summary>
		/// Parent id; the ThresholdsConfiguration navigation is ignored by serialization.
		/// </summary>
		public long ThresholdsConfigurationId { get; set; }
		[RelatedEntity(RelationType.Parent, nameof(ThresholdsConfigurationId)), IgnoreDataMember]
		public ThresholdsConfiguration ThresholdsConfiguration { get; set; }
		/// <summary>
		/// Código do threshold no qual este valor de configuração se relaciona
		/// </summary>
		[Newtonsoft.Json.JsonConverter(typeof(DefaultUnknownEnumConverter), -1)]
		public AlertCode AlertCode { get; set; }
		/// <summary>
		/// Código do threshold (apenas relevante quando hasSubCodes true)
		/// </summary>
		public int? SubCode { get; set; }
		/// <summary>
		/// Limits are stored as long even for codes marked IsDecimal, such as InputVoltage.
		/// </summary>
		public long? MinValue { get; set; }
		public long? MaxValue { get; set; }
		/// <summary>
		/// Tempo necessário para o alarme despoletar
		/// </summary>
		public TimeSpan? Duration { get; set; }
		/// <summary>
		/// Tempo necessário para o alarme despoletar
		/// </summary>
		public TimeSpan? CriticalDuration { get; set; }

		/// <summary>
		/// Read together with SupportsThresholds, which states whether a code has a critical
		/// minimum and maximum.
		/// </summary>
		public long? CriticalMinValue { get; set; }

		public long? CriticalMaxValue { get; set; }
	}
}
