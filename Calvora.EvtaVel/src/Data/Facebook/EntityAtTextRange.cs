/*
 * Marks a named entity inside a text by its offset and length.
 */
using Newtonsoft.Json;
namespace Calvora.EvtaVel.Data.Facebook
{
    public class EntityAtTextRange
    {
        public EntityAtTextRange()
        {
        }
        public string id { get; set; }
        public uint length { get; set; }
        public string name { get; set; }
        public Profile @object { get; set; }
        /// <summary>
        /// JsonProperty makes Newtonsoft.Json read and write offset even though the property is
        /// private.
        /// </summary>
        [JsonProperty]
        uint offset { get; set; }
        public ObjectType type { get; set; }
    }
}
