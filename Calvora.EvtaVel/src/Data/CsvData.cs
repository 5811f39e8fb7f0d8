/*
 * Settings and result types for CSV external data: a field separator and a detail separator, plus
 * the parsed rows held as a DataTable.
 */
using System;
using System.Data;
using Calvora.Common;
using Calvora.Common.Serialization;
using Calvora.EvtaVel.Alerts;
using Ical.Net;
using Calvora.EvtaVel.Data.External;
using Newtonsoft.Json;

namespace Calvora.EvtaVel.Data
{
    public class CsvDataSettings : ExternalDataSettings
    {
        /// <summary>
        /// Type of comma separator character to split the data into the table
        /// </summary>
        public char Separator { get; set; }

        public char DetailSeparator { get; set; }

        [Obsolete()]
        public enum CSVSeparators
        {
            COMMA = 1,
            TAB = 2,
            SEMICOLON = 3,
            SPACE = 4,
            TILDE = 5
        }

        [Obsolete()]
        public static char GetSeparatorCharacter(CSVSeparators delimiterType)
        {
            switch (delimiterType)
            {
                case CSVSeparators.COMMA:
                    return ',';
                case CSVSeparators.TAB:
                    return '\t';
                case CSVSeparators.SEMICOLON:
                    return ';';
                case CSVSeparators.SPACE:
                    return ' ';
                case CSVSeparators.TILDE:
                    return '~';
                // Any value outside the five members, such as (CSVSeparators)0, falls back to a
                // space.
                default:
                    return ' ';
            }
        }
    }

    public class CsvDatasourceData : External.ExternalData
    {
        /// <summary>
        /// The table is serialized under the JSON name rows.
        /// </summary>
        [JsonProperty("rows")]
        public DataTable DataTable { get; set; }

        public CsvDatasourceData()
        {
        }
    }
}
