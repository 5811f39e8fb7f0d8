/*
 * Defines the base type for the player's internal messages and several control messages. The base
 * type is serialized by Newtonsoft.Json through an NJsonSchema inheritance converter keyed on a
 * "discriminator" property. KnownType points data-contract serialization at GetAllMessageTypes,
 * which finds the subtypes by reflection. Ids come from one process-wide counter shared by all
 * subtypes, and they are assigned only when GenerateId is called.
 */
using Calvora.Common;
using Calvora.Common.Logging;
using Newtonsoft.Json;
using NJsonSchema.NewtonsoftJson.Converters;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;

namespace Calvora.EvtaVel.Products.Player
{
    [JsonConverter(typeof(NJsonSchema.NewtonsoftJson.Converters.JsonInheritanceConverter), "discriminator")]
    [KnownType(nameof(GetAllMessageTypes))]
    public abstract class PlayerInternalCommunicationMessage
    {
        public static string PIPE_NAME = "evtavel-picm";

        public long Id { get; set; }

        /// <summary>
        /// The counter starts at long.MinValue, so the first id in a process is long.MinValue + 1.
        /// Interlocked.Increment gives concurrent callers distinct ids.
        /// </summary>
        private static long counter = long.MinValue;

        public void GenerateId()
        {
            Id = Interlocked.Increment(ref counter);
        }

        private static List<Type>? types = null;

        /// <summary>
        /// The list is built once, from the assemblies loaded at the first call whose full name
        /// contains "Calvora". Assemblies loaded later are never scanned. The abstract base type
        /// itself is also included.
        /// </summary>
        public static IEnumerable<Type> GetAllMessageTypes()
        {
            // The check and the build are not locked, so concurrent first calls may each scan the
            // assemblies. Volatile.Write publishes only fully built lists, and the last write
            // wins.
            if (types == null)
            {
                var list = new List<Type>();
                foreach (var type in AppDomain.CurrentDomain.GetAssemblies().Where(a => a.FullName.IndexOf("Calvora") != -1).SelectMany(s => s.DefinedTypes))
                {
                    if (typeof(PlayerInternalCommunicationMessage).IsAssignableFrom(type))
                    {
                        list.Add(type);
                    }
                }
                Volatile.Write(ref types, list);
            }
            return types;
        }
    }

    public class UpdateEntityInternalCommunicationMessage : PlayerInternalCommunicationMessage
    {
        public string EntityName { get; set; }
        public object EntityIdentifier { get; set; }

        public string ParentEntityName { get; set; }
        public object ParentEntityIdentifier { get; set; }
    }

    public class IsInMaintenancePeriodInternalCommunicationMessage : PlayerInternalCommunicationMessage
    {
    }

    public class SendKeyPressInternalCommunicationMessage : PlayerInternalCommunicationMessage
    {
        public SendKeyPressInternalCommunicationMessage(char key)
        {
            Key = key;
        }
        public char Key { get; private set; }

#nullable disable
        public bool SendKeyDown { get; set; } = true;

        public bool SendKeyPress { get; set; } = true;

        public bool SendKeyUp { get; set; } = true;
#nullable enable
    }

    public class ClosingDisplayInternalCommunicationMessage : PlayerInternalCommunicationMessage
    {
        public DateTimeOffset RequestedAt { get; set; }

        public TimeSpan ValidityDuration { get; set; }
    }
}
