// Stand-in for the ChromeProtocol DevTools domains used for logging (namespace ChromeProtocol.Domains):
// SystemInfo.getInfo, Target.getTargets / attachToTarget, Media.enable and two Media events.
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using ChromeProtocol.Core;

namespace ChromeProtocol.Domains
{
    public static class SystemInfo
    {
        public static Command<GetInfoResult> GetInfo() => new Command<GetInfoResult>("SystemInfo.getInfo");

        public class GetInfoResult
        {
            /// <summary>
            /// The DevTools SystemInfo.getInfo result also carries modelName, modelVersion and
            /// commandLine, which this stub does not read.
            /// </summary>
            public GPUInfo Gpu { get; set; }
        }

        public class GPUInfo
        {
            public JsonObject FeatureStatus { get; set; }
        }
    }

    public static class Target
    {
        public static Command<GetTargetsResult> GetTargets() => new Command<GetTargetsResult>("Target.getTargets");

        public static Command<AttachToTargetResult> AttachToTarget(string targetId, bool? flatten = null)
        {
            return new Command<AttachToTargetResult>("Target.attachToTarget", new { targetId, flatten });
        }

        public class TargetInfo
        {
            public string TargetId { get; set; }
            public string Type { get; set; }
        }

        public class GetTargetsResult
        {
            public List<TargetInfo> TargetInfos { get; set; }
        }

        public class AttachToTargetResult
        {
            public SessionID SessionId { get; set; }
        }

        [JsonConverter(typeof(SessionIdConverter))]
        public record SessionID(string Value);

        private class SessionIdConverter : JsonConverter<SessionID>
        {
            public override SessionID Read(ref Utf8JsonReader reader, System.Type typeToConvert, JsonSerializerOptions options) => new SessionID(reader.GetString());

            public override void Write(Utf8JsonWriter writer, SessionID value, JsonSerializerOptions options) => writer.WriteStringValue(value.Value);
        }
    }

    public static class Media
    {
        public static Command<JsonObject> Enable() => new Command<JsonObject>("Media.enable");

        public class PlayerMessage
        {
            public string Level { get; set; }
            public string Message { get; set; }
        }

        public class PlayerMessagesLogged
        {
            /// <summary>
            /// The DevTools event also carries playerId, which this stub does not read.
            /// </summary>
            public List<PlayerMessage> Messages { get; set; }
        }

        public class PlayerPropertyType
        {
            public string Name { get; set; }
            public string Value { get; set; }
        }

        public class PlayerPropertiesChanged
        {
            /// <summary>
            /// The DevTools event also carries playerId, which this stub does not read.
            /// </summary>
            public List<PlayerPropertyType> Properties { get; set; }
        }
    }
}
