/*
 * Engagement summary: an unsigned count plus prepared text variants with and without a like, kept
 * as plain strings.
 */
using Newtonsoft.Json;
namespace Calvora.EvtaVel.Data.Facebook
{
    public class Engagement
    {
        /// <summary>
        /// Being uint, this count cannot hold a negative value.
        /// </summary>
        public uint count { get; set; }
        public string count_string { get; set; }
        public string count_string_with_like { get; set; }
        public string count_string_without_like { get; set; }
        public string social_sentence { get; set; }
        public string social_sentence_with_like { get; set; }
        public string social_sentence_without_like { get; set; }
    }
}
