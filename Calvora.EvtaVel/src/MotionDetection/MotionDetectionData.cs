/*
 * Datasource descriptor for a motion detection device, made from a device type, an optional
 * address and instance id, and a sensitivity that defaults to Low. UniqueIdentifier joins the
 * class name, device type, address and instance id with underscores. A null address therefore
 * leaves two adjacent underscores. Sensitivity is not part of the identifier, so two descriptors
 * that differ only in sensitivity share it. GetEntitiesInUse returns a new empty dictionary on
 * every call, so this source reports no referenced entities.
 */
using System.Collections.Generic;
using System.Data.Common;
using Calvora.EvtaVel.Data;

namespace Calvora.EvtaVel.MotionDetection;

public class MotionDetectionData : BaseDatasourceData
{
    public MotionDetectionData(MotionDetectionDeviceType deviceType, string address = null, string instanceId = null, MotionDetectionSensitivity sensitivity = MotionDetectionSensitivity.Low)
    {
        DeviceType = deviceType;
        Address = address;
        InstanceId = instanceId;
        Sensitivity = sensitivity;
    }
    
    public override string UniqueIdentifier => $"ExternalDevice_{nameof(MotionDetectionData)}_{DeviceType}_{Address}_{InstanceId}";

    public MotionDetectionDeviceType DeviceType { get; set; }
    public string Address { get; set; }
    public string InstanceId { get; set; }
    public MotionDetectionSensitivity Sensitivity { get; set; }
    
    public override IDictionary<string, ICollection<object>> GetEntitiesInUse()
    {
        return new Dictionary<string, ICollection<object>>();
    }
}
