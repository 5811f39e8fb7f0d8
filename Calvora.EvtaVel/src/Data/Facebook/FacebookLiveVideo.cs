/*
 * Data shape for one live broadcast as read and written through Newtonsoft.Json. It holds scalar
 * fields, a nested video and status, and child collections, one of which holds further broadcasts
 * of this same type. The comments, crosspost_shared_pages and crossposted_broadcasts lists start
 * empty. The likes, video and status members start null until they are assigned.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Calvora.EvtaVel.Data.Facebook
{
    public class FacebookLiveVideo
    {
        [JsonProperty]
        public string id { get; set; }

        [JsonProperty]
        public DateTime broadcast_start_time { get; set; }

        [JsonProperty]
        public DateTime creation_time { get; set; }

        [JsonProperty]
        public string dash_ingest_url { get; set; }

        [JsonProperty]
        public string dash_preview_url { get; set; }

        [JsonProperty]
        public string description { get; set; }

        [JsonProperty]
        public string embed_html { get; set; }

        /// <summary>
        /// This property is not public, but the JsonProperty attribute makes Newtonsoft read and
        /// write it anyway. Code outside the class cannot reach it.
        /// </summary>
        [JsonProperty]
        List<LiveVideoInputStream> ingest_streams { get; set; }

        [JsonProperty]
        public bool is_manual_mode { get; set; }

        [JsonProperty]
        public uint live_views { get; set; }

        [JsonProperty]
        public string overlay_url { get; set; }

        [JsonProperty]
        public string permalink_url { get; set; }

        /// <summary>
        /// DateTime fields are value types, so when the input lacks them they hold
        /// DateTime.MinValue rather than null.
        /// </summary>
        [JsonProperty]
        public DateTime planned_start_time { get; set; }

        [JsonProperty]
        public int seconds_left { get; set; }

        [JsonProperty]
        public string secure_stream_url { get; set; }

        [JsonProperty]
        public status status
        {
            get;
            set;
        }

        [JsonProperty]
        public string stream_url { get; set; }

        [JsonProperty]
        public string title { get; set; }

        [JsonProperty]
        public FacebookVideo video
        {
            get;
            set;
        }

        /// <summary>
        /// Unlike the lists below, this has no initializer and stays null unless it is set.
        /// </summary>
        public FacebookLikes likes
        {
            get;
            set;
        }

        public List<Comment> comments
        {
            get;
            set;
        } = new();

        public List<FacebookPage> crosspost_shared_pages
        {
            get;
            set;
        } = new();

        /// <summary>
        /// This list holds the enclosing type itself, so broadcasts can nest. Each nested broadcast
        /// again starts with its own empty lists.
        /// </summary>
        public List<FacebookLiveVideo> crossposted_broadcasts
        {
            get;
            set;
        } = new();
    }
}
