/*
 * Describes a motion-detection template component that produces its data locally, without any
 * lookup. GetDataAsync ignores the filename provider and wraps the configured device type,
 * address, instance id and sensitivity in a MotionDetectionData. The unique identifier is built
 * from the same device fields except sensitivity, so two components that differ only in
 * sensitivity get the same identifier.
 */
using Calvora.EvtaVel.Components;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Files;
using Calvora.EvtaVel.Playlist.Clips;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Threading.Tasks;


namespace Calvora.EvtaVel.MotionDetection
{
    [DataProviderInterface(typeof(IMotionDetectionComponentDataProvider))]
    [ComponentType(TemplateComponentTypes.MotionDetection)]
    public class MotionDetectionComponent : TemplateComponentConfiguration
    {
        /// <summary>
        /// Any string that does not parse to the enum returns false. Enum.TryParse also accepts
        /// numeric strings, so a number equal to the MotionDetection member's value passes too.
        /// </summary>
        public static bool ValidateType(string compType) => Enum.TryParse(compType, out TemplateComponentTypes type) && type == TemplateComponentTypes.MotionDetection;
        public MotionDetectionComponent()
        {
            this.ComponentType = TemplateComponentTypes.MotionDetection;
        }
        public override bool UseData => true;
        public MotionDetectionDeviceType DeviceType { get; set; }
        public MotionDetectionSensitivity Sensitivity { get; set; }
        public string Address { get; set; }
        public string InstanceId { get; set; }
        public override Task<IDatasourceData?> GetDataAsync(IFilenameProvider filenameProvider) => Task.FromResult<IDatasourceData?>(new MotionDetectionData(this.DeviceType, this.Address, this.InstanceId, this.Sensitivity));

        public override string UniqueIdentifier => $"ExternalDevice_{nameof(MotionDetectionData)}_{this.DeviceType}_{this.Address}_{this.InstanceId}";
    }
}
