namespace Calvora.Common
{
    /// <summary>
    /// Types of power supply for player
    /// </summary>
    public enum PowerSource
    {
        /// <summary>
        /// Implicitly 0 to 2; the default value is UtilityPower.
        /// </summary>
        UtilityPower,
        Solar,
        Battery
    }
}
