/*
 * Describes one provider setting: key, field type, allowed values, default, and whether negatives
 * are allowed, which is true unless changed.
 */
using System.Collections.Generic;
using Calvora.Common;
using Calvora.EvtaVel.Template;

namespace Calvora.EvtaVel.Data
{
    public class ConfigurationField
    {
        public string KeyName { get; set; }

        public DynamicFieldType FieldType { get; set; }

        public bool AllowNegativeValue { get; set; } = true;

        public List<string> ValuesList { get; set; } = new List<string>();

        public string DefaultValue { get; set; }

        public ConfigurationField()
        { }
    }
}
