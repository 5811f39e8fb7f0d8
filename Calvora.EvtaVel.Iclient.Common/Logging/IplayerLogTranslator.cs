namespace Calvora.EvtaVel.Iclient.Common.Logging;

/// <summary>
/// Translator of the player page's log entries. The display window holds one but calls none of
/// its members.
/// </summary>
public class IplayerLogTranslator
{
}
