/*
 * CsvHelper converter that turns a cell into a TranslationValue list tagged with the language code
 * given at construction. A blank or whitespace-only cell gives an empty list, and any other text
 * gives one entry holding the text unchanged.
 */
using CsvHelper;
using CsvHelper.Configuration;
using CsvHelper.TypeConversion;

namespace Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs.GtfsEntries;

public class TranslationListConverter(string languageCode) : DefaultTypeConverter
{
    private readonly string _languageCode = languageCode;

    public override object? ConvertFromString(string? text, IReaderRow row, MemberMapData memberMapData)
    {
        if (string.IsNullOrWhiteSpace(text))
        {
            return new List<TranslationValue>();
        }
        return new List<TranslationValue>()
            {
                new TranslationValue()
                {
                    LanguageCode = _languageCode,
                    Value = text
                }
            };
    }
}
