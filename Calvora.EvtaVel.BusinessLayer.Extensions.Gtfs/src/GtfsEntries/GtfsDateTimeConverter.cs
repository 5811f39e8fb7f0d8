/*
 * Converts between DateTime and the eight-digit year-month-day text of calendar files, parsing and
 * formatting with the invariant culture so the result does not depend on the machine's locale.
 */
using CsvHelper;
using CsvHelper.Configuration;
using CsvHelper.TypeConversion;
using System;

namespace Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs.GtfsEntries
{
    internal class GtfsDateTimeConverter : ITypeConverter
    {
        private const string DATETIME_FORMAT = "yyyyMMdd";
        public object ConvertFromString(string text, IReaderRow row, MemberMapData memberMapData)
        {
            return ConvertFromString(text);
        }

        public string ConvertToString(object value, IWriterRow row, MemberMapData memberMapData)
        {
            // The value must be a DateTime; the time of day is dropped on output.
            return ((DateTime)value).ToString(DATETIME_FORMAT, System.Globalization.CultureInfo.InvariantCulture);
        }


        public static DateTime ConvertFromString(string text)
        {
            // ParseExact throws on empty text or any other layout.
            return DateTime.ParseExact(text, DATETIME_FORMAT, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
