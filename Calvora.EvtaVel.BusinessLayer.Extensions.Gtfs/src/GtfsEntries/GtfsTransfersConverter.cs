/*
 * Reads and writes the transfers column of fare attributes. An empty cell maps to
 * Transfers.Unlimited and back, and other values go through the enum's numeric value.
 */
using CsvHelper;
using CsvHelper.Configuration;
using CsvHelper.TypeConversion;
using System;

namespace Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs.GtfsEntries
{
    internal class GtfsTransfersConverter : ITypeConverter
    {
        public object ConvertFromString(string text, IReaderRow row, MemberMapData memberMapData)
        {
            return ConvertFromString(text);
        }

        public string ConvertToString(object value, IWriterRow row, MemberMapData memberMapData)
        {
            Transfers transfers = (Transfers)value;
            // Unlimited writes an empty cell, matching how reading maps empty text to it.
            if (transfers == Transfers.Unlimited)
            {
                return "";
            }
            else
            {
                // Writes the numeric value rather than the enum name.
                return ((int)transfers).ToString();
            }
        }


        public static Transfers ConvertFromString(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return Transfers.Unlimited;
            }
            else
            {
                // Enum.Parse accepts a member name or a number and throws on unknown names.
                return (Transfers)Enum.Parse(typeof(Transfers), text);
            }
        }
    }
}
