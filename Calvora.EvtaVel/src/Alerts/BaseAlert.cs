using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations.Schema;
using Calvora.Common;
using System.Reflection;
using System.Collections;
using Calvora.Common.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Text.Json;
using System.IO;

namespace Calvora.EvtaVel.Alerts
{
	/// <summary>
	/// Newtonsoft writes and reads the concrete subtype name in a "discriminator" property;
	/// KnownType points data contract serialization at GetAllTypes.
	/// </summary>
	[JsonConverter(typeof(NJsonSchema.NewtonsoftJson.Converters.JsonInheritanceConverter), "discriminator")]
	[KnownType(nameof(GetAllTypes))]
	[CopyRestrictions(CopyRestriction.Never, MappingRestriction.Always)]
	public abstract class BaseAlert : BaseEntity, IBaseEntityWithDates
	{
		#region Types

		/// <summary>
		/// Each code sits in exactly one category list; GetValidAlertCodesForUser only offers codes
		/// found here, so a code left out is always treated as info.
		/// </summary>
		public static readonly ICollection<AlertCode> HardwareAlertCodes = new List<AlertCode> { AlertCode.InputVoltage, AlertCode.CpuTemp, AlertCode.FreeMemory, AlertCode.FreeHardDisk, AlertCode.CpuLoad, AlertCode.DisplayCountMismatch };
		public static readonly ICollection<AlertCode> ExternalHardwareAlertCodes = new List<AlertCode> { AlertCode.DisplaySensors };
		public static readonly ICollection<AlertCode> ConnectionAlertCodes = new List<AlertCode> { AlertCode.OfflinePlayer };
		public static readonly ICollection<AlertCode> NetworkIssuesAlertCodes = new List<AlertCode> { AlertCode.UnstableSignalConnection };
		public static readonly ICollection<AlertCode> OperatingSystemMaintenanceAlertCodes = new List<AlertCode> { AlertCode.OutdatedOs };
		public static readonly ICollection<AlertCode> SoftwareAlertCodes = new List<AlertCode> { AlertCode.TimeDifference, AlertCode.OsUpdateRequired, AlertCode.SystemUpgradePending, AlertCode.RenderProcessCrash, AlertCode.AppNotVisible, AlertCode.FailedDisplayStart, AlertCode.FailedContentUpdates, AlertCode.IClientFailedToStart, AlertCode.HasSystemNotifications, AlertCode.VersionUpdateRequired };
		public static readonly ICollection<AlertCode> ContentAlertCodes = new List<AlertCode> { AlertCode.DisplayFrozen };
		public static readonly ICollection<AlertCode> ExternalContentAlertCodes = new List<AlertCode> { AlertCode.FacebookError, AlertCode.DataProviderFallback, AlertCode.ExternalDataDownloadFailed, AlertCode.WebClipFailedToOpen };
		public static readonly ICollection<AlertCode> BandwidthAlertCodes = new List<AlertCode> { AlertCode.BandwidthUsage };
		public static readonly ICollection<AlertCode> ManagementAlertCodes = new List<AlertCode> { AlertCode.ExpiredAccount };
		public static readonly ICollection<AlertCode> TransportDataAlertCodes = new List<AlertCode> { AlertCode.TransportDataProviderNoData, AlertCode.TransportDataProviderNearExpiration, AlertCode.TransportDataProviderExpired, AlertCode.TransportDataProviderDataImportError, AlertCode.TransportDataProviderDataRetrievalError };

		private static List<Type> types;
		private static Dictionary<AlertCode, Type> typesPerAlertCode;		

		/// <summary>
		/// Obter todos os subtipos próprios do tipo alerta e que podem ser instanciados
		/// </summary>
		/// <returns></returns>
		public static IEnumerable<Type> GetAllTypes()
		{
			// Built once on first call and cached; types whose names end in "VM" and abstract
			// bases are excluded, UnknownAlert is included.
			if (types == null)
			{
				var newTypes = new List<Type>();
				foreach (var type in ReflectionUtils.GetTypes().Where(t => !t.Name.EndsWith("VM")))
				{
					if (typeof(BaseAlert).IsAssignableFrom(type) && !type.IsAbstract)
					{
						newTypes.Add(type);
					}
				}
				types = newTypes;
			}

			return types;
		}		

		/// <summary>
		/// Obter um dicionário de AlertCode para tipo
		/// </summary>
		/// <returns></returns>
		public static Dictionary<AlertCode, Type> GetAllTypesPerAlertCode()
		{
			if (typesPerAlertCode == null)
			{
				var newTypesPerAlertCode = new Dictionary<AlertCode, Type>();
				foreach (var type in GetAllTypes())
				{
					// Every concrete subtype needs a public parameterless constructor. If two
					// types report the same code, the last one enumerated wins. UnknownAlert
					// registers under code 0, which has no named member.
					var instance = Activator.CreateInstance(type) as BaseAlert;
					var alertCode = instance.AlertCode;
					newTypesPerAlertCode[alertCode] = type;
				}
				typesPerAlertCode = newTypesPerAlertCode;
			}

			return typesPerAlertCode;
		}

		/// <summary>
		/// Obter o tipo correspondente a um alert code
		/// </summary>
		/// <param name="alertCode"></param>
		/// <returns></returns>
		public static Type GetTypeForCode(AlertCode alertCode)
		{
			if (GetAllTypesPerAlertCode().TryGetValue(alertCode, out var foundType))
			{
				return foundType;
			}
			// Codes with no mapped subtype return null.
			return null;
		}
		#endregion
		public BaseAlert(AlertCode alertCode)
		{
			this.AlertCode = alertCode;
		}

		public abstract string GetKey();
		public abstract AlertResourceType AlertResourceType { get; }
		public abstract string AlertResourceName { get; }

		/// <summary>
		/// Obter as propriedades do alerta e os seus valores serializados
		/// </summary>
		public virtual string SerializeDetails()
		{
			// Obter as propriedades incluindo as que são específicas para cada tipo, sem includir as da entidade BaseEntity
			var specificProperties = this.GetType()
				.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly)
				.Where(p => p.CanWrite); // Considerar apenas as properties que podemos escrever

			// DeclaredOnly on the runtime type keeps only writable properties declared on the
			// concrete class, not on BaseAlert or intermediate bases. Types with none, such as
			// ExpiredAccountAlert, store null.
			if (!specificProperties.Any())
			{
				// Nao ha propriedades especificas, nao devolver nada
				return null;
			}

			// Construir um JSON com as properties
			using var ms = new MemoryStream();
			using Utf8JsonWriter writer = new Utf8JsonWriter(ms);

			writer.WriteStartObject();
			foreach (var prop in specificProperties)
			{
				writer.WritePropertyName(prop.Name);
				// Each value is serialized on its own and inserted raw; names keep their C#
				// casing. Example: an expired-feed alert with Name "A" and no dates gives
				// {"Name":"A","DataFrom":null,"DataTo":null}.
				writer.WriteRawValue(System.Text.Json.JsonSerializer.Serialize(prop.GetValue(this)));
			}
			writer.WriteEndObject();
			writer.Flush();
			return Encoding.UTF8.GetString(ms.ToArray());
		}

		/// <summary>
		/// Ler as propriedades serializadas para este tipo
		/// </summary>
		/// <param name="details"></param>
		public virtual void ReadSerializedDetails(string details)
		{
			if (string.IsNullOrEmpty(details))
				return;

			// Obter as propriedades incluindo as que são específicas para cada tipo, sem incluir as da entidade BaseEntity
			var specificProperties = this.GetType()
				.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly)
				.Where(p => p.CanWrite); // Considerar apenas as properties que podemos escrever

			if (!specificProperties.Any())
			{
				return;
			}

			// Malformed JSON makes Parse throw before any property is set.
			using var jDoc = JsonDocument.Parse(details);

			foreach (var prop in specificProperties)
			{
				// Lookup is case-sensitive and must match the names SerializeDetails writes;
				// absent properties keep their current values and extra JSON properties are
				// ignored.
				if (jDoc.RootElement.TryGetProperty(prop.Name, out var element))
				{
					// A propriedade existe nos detalhes JSON
					prop.SetValue(this, System.Text.Json.JsonSerializer.Deserialize(element, prop.PropertyType));
				}
			}
		}

		/// <summary>
		/// userPreference must not be null. Categories are appended in a fixed order, and since no
		/// code is in two lists the result has no duplicates.
		/// </summary>
		public static List<AlertCode> GetValidAlertCodesForUser(PlayerAlertUserPreference userPreference)
		{
			List<AlertCode> alertCodes = new List<AlertCode>();
			if (userPreference.ReceiveConnectionAlerts)
			{
				alertCodes.AddRange(ConnectionAlertCodes);
			}
			if (userPreference.ReceiveHardwareAlerts)
			{
				alertCodes.AddRange(HardwareAlertCodes);
			}
			if (userPreference.ReceiveExternalHardwareAlerts)
			{
				alertCodes.AddRange(ExternalHardwareAlertCodes);
			}
			if (userPreference.ReceiveNetworkIssuesAlerts)
			{
				alertCodes.AddRange(NetworkIssuesAlertCodes);
			}
			if (userPreference.ReceiveOperatingSystemMaintenanceAlerts)
			{
				alertCodes.AddRange(OperatingSystemMaintenanceAlertCodes);
			}
			if (userPreference.ReceiveSoftwareAlerts)
			{
				alertCodes.AddRange(SoftwareAlertCodes);
			}
			if (userPreference.ReceiveContentAlerts)
			{
				alertCodes.AddRange(ContentAlertCodes);
			}
			if (userPreference.ReceiveExternalContentAlerts)
			{
				alertCodes.AddRange(ExternalContentAlertCodes);
			}
			if (userPreference.ReceiveBandwidthAlerts)
			{
				alertCodes.AddRange(BandwidthAlertCodes);
			}
			if (userPreference.ReceiveManagementAlerts)
			{
				alertCodes.AddRange(ManagementAlertCodes);
			}
			if (userPreference.ReceiveTransportDataAlerts)
			{
				alertCodes.AddRange(TransportDataAlertCodes);
			}
			return alertCodes;
		}

		/// <summary>
		/// An alert is info when its code is outside the categories the user subscribes to.
		/// </summary>
		public bool IsInfo(PlayerAlertUserPreference userPreference)
		{
			var validAlertCodes = GetValidAlertCodesForUser(userPreference);
			return !validAlertCodes.Contains(AlertCode);					

		}

		/// <summary>
		/// A null list marks every alert as info.
		/// </summary>
		public bool IsInfo(IEnumerable<AlertCode> validAlertCodes)
		{
			if (validAlertCodes == null)
				return true;
			return !validAlertCodes.Contains(AlertCode);
		}

		public DateTimeOffset LocalStartDate { get; set; }
		public DateTimeOffset LastRefresh { get; set; }
		public DateTimeOffset? CriticalStartDate { get; set; }

		#region Propriedades da interface ICreatedModifiedEntity
		[CreationDate]
		public DateTimeOffset CreationDate { get; set; }
		[ModificationDate]
		public DateTimeOffset LastUpdate { get; set; }
		#endregion

		/// <summary>
		/// Código do alerta
		/// </summary>
		[JsonConverter(typeof(DefaultUnknownEnumConverter), -1)]
		public AlertCode AlertCode { get; protected set; }		

		/// <summary>
		/// Código suplementar para definir alertas diferentes com o mesmo AlertCode
		/// Exemplo: DisplaySensor pode levar este código como o índice do LED que está com problemas de voltagem
		/// CpuTemp, código que indica a sonda que está a temperatura mais elevada, ex: 0,1,2 ou 3
		/// </summary>
		[Obsolete("Not used anywhere")]
		public int? SubCode { get; set; }

		/// <summary>
		/// Estado do alerta facilitando filtragem
		/// </summary>
		public AlertStatus AlertStatus { get; set; }
		/// <summary>
		/// Valor que despoletou o alerta
		/// </summary>
		public long? Value { get; set; }
		public long? Threshold { get; set; }
		public long? CriticalThreshold { get; set; }
		public DateTimeOffset? Expiration { get; set; }

		/// <summary>
		/// Para supportar múltiplos alertas do mesmo tipo. Ex: Hardware Alert para diferentes displayause
		/// </summary>
		public string UniqueIdentifier { get; set; }

		/// <summary>
		/// Utilizador que marcou o alerta como visualizado
		/// </summary>
		[RelatedEntity(RelationType.Requirement, "Id"), IgnoreDataMember]
		public EvvavioUser AcknowledgedByUser { get; set; }
		public long? AcknowledgedByUserId { get; set; }
		/// <summary>
		/// Null when the user is not loaded; UserName if FirstName is null or empty, otherwise
		/// first and last name joined by a space, leaving a trailing space when LastName is null.
		/// </summary>
		public string AcknowledgedByUserName => AcknowledgedByUser != null ? string.IsNullOrEmpty(AcknowledgedByUser.FirstName) ? AcknowledgedByUser.UserName : AcknowledgedByUser.FirstName + " " + AcknowledgedByUser.LastName : null;
		public DateTimeOffset? AcknowledgedDate { get; set; }
		/// <summary>
		/// Data em que o alerta foi reconhecido como resolvido
		/// </summary>
		public DateTimeOffset? ResolvedDate { get; set; }
		public string AlertResourceNameWithPath { get; set; }
		/// <summary>
		/// Id of the alerted resource; subclasses expose it as AccountGroupId or
		/// TransportDataProviderId and use it in GetKey.
		/// </summary>
		public long ResourceId { get; set; }
	}
}
