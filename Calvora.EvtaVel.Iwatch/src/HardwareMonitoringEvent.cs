/*
 * A hardware monitoring event that carries a PlayerHealth object, tagged with its type name and
 * subtype name.
 */
namespace Calvora.EvtaVel.Iwatch
{
    using Calvora.EvtaVel.Products.Player;

    public class HardwareMonitoringEvent : IWatchEvent
    {
        /// <summary>
        /// Values start at 1, so default(SubTypesList) is 0 and its ToString() gives "0".
        /// </summary>
        public enum SubTypesList
        {
            Request = 1,
            Processing = 2,
            SendToServer = 3,
            DailySendToServer = 4
        }
        public static string TypeName = "HardwareMonitoringEvent";
        public PlayerHealth PlayerHealth { get; private set; }

        public HardwareMonitoringEvent(SubTypesList subType) : base(TypeName, subType.ToString())
        {
            // This constructor creates a fresh PlayerHealth, so the property is set even when no
            // health data is supplied.
            this.PlayerHealth = new PlayerHealth();
        }

        /// <summary>
        /// The caller's PlayerHealth is stored as given, and the event source is passed through to
        /// the base class.
        /// </summary>
        public HardwareMonitoringEvent(SubTypesList subType, PlayerHealth playerHealth, IWatchEventSource eventSource = IWatchEventSource.Undefined) : base(TypeName, subType.ToString(), eventSource)
        {
            this.PlayerHealth = playerHealth;
        }
    }
}
