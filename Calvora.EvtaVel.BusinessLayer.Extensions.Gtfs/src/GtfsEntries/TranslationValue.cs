/*
 * Pairs a text value with its language code.
 */
namespace Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs.GtfsEntries;

public struct TranslationValue
{
    public string? LanguageCode;
    public string? Value;
}
