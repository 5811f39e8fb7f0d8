using System.ComponentModel;

namespace Calvora.EvtaVel.Localization
{
    /// <summary>
    /// A language of the studio web interface; the description is its lower-case language code.
    /// </summary>
    public enum StudioWebLanguage
    {
        [Description("en")]
        English,
        [Description("fr")]
        French
    }
}
