/*
 * Data shape for one photo. Marked scalar fields cover identity, size, placement and timestamps,
 * and these are followed by unmarked comment, like and sponsor members that start non-null.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Calvora.EvtaVel.Data.Facebook
{
    public class FacebookPhoto
    {
        [JsonProperty]
        public string id { get; set; }

        [JsonProperty]
        public FacebookAlbum album { get; set; }

        [JsonProperty]
        public string alt_text { get; set; }
        
        [JsonProperty]
        public string alt_text_custom { get; set; }
        
        [JsonProperty]
        public DateTime backdated_time { get; set; }
        
        [JsonProperty]
        public bool can_backdate { get; set; }
        
        [JsonProperty]
        public bool can_delete { get; set; }

        [JsonProperty]
        public bool can_tag { get; set; }

        /// <summary>
        /// This property lacks the JsonProperty attribute its neighbours have, but as a public
        /// property it still takes part under Newtonsoft's default contract.
        /// </summary>
        public DateTime created_time { get; set; }

        /// <summary>
        /// Photo dimensions are uint here, whereas FacebookImage uses int for its height and width.
        /// </summary>
        [JsonProperty]
        public uint height { get; set; }

        [JsonProperty]
        public string icon { get; set; }

        [JsonProperty]
        public string link { get; set; }

        [JsonProperty]
        public string name { get; set; }

        [JsonProperty]
        public List<EntityAtTextRange> name_tags { get; set; }

        [JsonProperty]
        public string page_story_id { get; set; }

        [JsonProperty]
        public Place place { get; set; }

        [JsonProperty]
        public DateTime updated_time { get; set; }

        [JsonProperty]
        public uint width { get; set; }

        public List<Comment> comments
        {
            get;
            set;
        } = new();

        /// <summary>
        /// Starts as an empty FacebookLikes with a zero total, unlike FacebookLiveVideo.likes,
        /// which starts null.
        /// </summary>
        public FacebookLikes likes
        {
            get;
            set;
        } = new();

        public List<FacebookPage> sponsor_tags
        {
            get;
            set;
        } = new();
    }
}
