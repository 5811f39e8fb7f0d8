namespace Calvora.EvtaVel.Data.Facebook
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using System;
    using System.Collections.Generic;
    /// <summary>
    /// Album de facebook
    /// </summary>
    public class FacebookAlbum
    {
        /// <summary>
        /// Gets or sets the comments.
        /// </summary>
        /// <value>
        /// The comments.
        /// </value>
        public List<Comment> comments { get; set; }

        /// <summary>
        /// Gets or sets the likes.
        /// </summary>
        /// <value>
        /// The likes.
        /// </value>
        public FacebookLikes likes { get; set; }

        /// <summary>
        /// Gets or sets the photos.
        /// </summary>
        /// <value>
        /// The photos.
        /// </value>
        public List<FacebookPhoto> photos { get; set; }

        /// <summary>
        /// A JsonProperty with no name keeps the property name as the JSON key.
        /// </summary>
        [JsonProperty]
        public string id { get; set; }

        /// <summary>
        /// These dates are non-nullable, so a missing key leaves DateTime.MinValue rather than
        /// null.
        /// </summary>
        [JsonProperty()]
        public DateTime backdated_time { get; set; }

        [JsonProperty()]
        public bool can_upload { get; set; }

        [JsonProperty()]
        public uint count { get; set; }

        [JsonProperty()]
        public FacebookPhoto cover_photo { get; set; }

        [JsonProperty()]
        public DateTime created_time { get; set; }

        [JsonProperty()]
        public string description { get; set; }

        [JsonProperty()]
        public string link { get; set; }

        [JsonProperty()]
        public string location { get; set; }

        [JsonProperty()]
        public string name { get; set; }

        [JsonProperty()]
        public Place place { get; set; }

        [JsonProperty()]
        public string privacy { get; set; }

        [JsonProperty()]
        public string type { get; set; }

        [JsonProperty()]
        public DateTime updated_time { get; set; }

        /// <summary>
        /// The collections and likes start non-null, so they exist even when the JSON omits them.
        /// Newtonsoft fills these existing instances in place by default.
        /// </summary>
        public FacebookAlbum()
        {
            comments = new List<Comment>();

            likes = new FacebookLikes();

            photos = new List<FacebookPhoto>();
        }
    }
}
