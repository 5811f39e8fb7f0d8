/*
 * Enums for the one motion device type and three sensitivity levels.
 */
namespace Calvora.EvtaVel.MotionDetection
{
    public enum MotionDetectionDeviceType
    {
        MotionSensorPhidget
    }

    public enum MotionDetectionSensitivity
    {
        Low,
        Medium,
        High
    }
}
