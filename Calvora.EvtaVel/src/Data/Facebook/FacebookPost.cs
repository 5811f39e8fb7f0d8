/*
 * Data shape for one post as handled by Newtonsoft.Json. Marked fields cover identity, author,
 * text, tags, timing, placement, promotion and visibility. These are followed by unmarked
 * attachment, comment, like, reaction and sponsor members. FacebookTaggedPost extends this class,
 * and FacebookPage keeps several lists of it. Marked reference fields start null, and value fields
 * start at false, zero or DateTime.MinValue. The unmarked members at the end start as empty
 * objects or lists.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Calvora.EvtaVel.Data.Facebook
{
    public class FacebookPost
    {
        [JsonProperty]
        public string id
        {
            get;
            set;
        }
        /// <summary>
        /// Marked lists such as actions, message_tags, story_tags and properties have no
        /// initializer and are null when the input omits them.
        /// </summary>
        [JsonProperty]
        public List<FacebookAction> actions
        {
            get;
            set;
        }
        /// <summary>
        /// backdated_time, created_time and updated_time are DateTime values, so each reads as
        /// DateTime.MinValue when missing.
        /// </summary>
        [JsonProperty]
        public DateTime backdated_time
        {
            get;
            set;
        }
        [JsonProperty]
        public CallToAction call_to_action
        {
            get;
            set;
        }
        [JsonProperty]
        public bool can_reply_privately
        {
            get;
            set;
        }
        [JsonProperty]
        public DateTime created_time
        {
            get;
            set;
        }
        /// <summary>
        /// Sizes are uint, so they cannot be negative, and an absent size reads as zero.
        /// </summary>
        [JsonProperty]
        public uint expanded_height
        {
            get;
            set;
        }
        [JsonProperty]
        public uint expanded_width
        {
            get;
            set;
        }
        /// <summary>
        /// The author is a FacebookUser, while target further down uses a different type, Profile.
        /// </summary>
        [JsonProperty]
        public FacebookUser from
        {
            get;
            set;
        }
        [JsonProperty]
        public string full_picture
        {
            get;
            set;
        }
        [JsonProperty]
        public uint height
        {
            get;
            set;
        }
        [JsonProperty]
        public string icon
        {
            get;
            set;
        }
        [JsonProperty]
        public string instagram_eligibility
        {
            get;
            set;
        }
        [JsonProperty]
        public bool is_eligible_for_promotion
        {
            get;
            set;
        }
        [JsonProperty]
        public bool is_expired
        {
            get;
            set;
        }
        [JsonProperty]
        public bool is_hidden
        {
            get;
            set;
        }
        [JsonProperty]
        public bool is_instagram_eligible
        {
            get;
            set;
        }
        [JsonProperty]
        public bool is_popular
        {
            get;
            set;
        }
        [JsonProperty]
        public bool is_published
        {
            get;
            set;
        }
        [JsonProperty]
        public bool is_spherical
        {
            get;
            set;
        }
        /// <summary>
        /// message holds the post text, and story is a separate string; neither is built from the
        /// other here.
        /// </summary>
        [JsonProperty]
        public string message
        {
            get;
            set;
        }
        [JsonProperty]
        public List<TaggableSubject> message_tags
        {
            get;
            set;
        }
        [JsonProperty]
        public bool multi_share_end_card
        {
            get;
            set;
        }
        [JsonProperty]
        public bool multi_share_optimized
        {
            get;
            set;
        }
        [JsonProperty]
        public string parent_id
        {
            get;
            set;
        }
        [JsonProperty]
        public string permalink_url
        {
            get;
            set;
        }
        [JsonProperty]
        public Place place
        {
            get;
            set;
        }
        [JsonProperty]
        public Privacy privacy
        {
            get;
            set;
        }
        [JsonProperty]
        public string promotable_id
        {
            get;
            set;
        }
        [JsonProperty]
        public string promotion_status
        {
            get;
            set;
        }
        [JsonProperty]
        public List<Property> properties
        {
            get;
            set;
        }
        /// <summary>
        /// Unlike the DateTime fields, this value is a double, so it is kept as a plain number and
        /// this class does no conversion to DateTime.
        /// </summary>
        [JsonProperty]
        public double scheduled_publish_time
        {
            get;
            set;
        }
        [JsonProperty]
        public Shares shares
        {
            get;
            set;
        }
        [JsonProperty]
        public string status_type
        {
            get;
            set;
        }
        [JsonProperty]
        public string story
        {
            get;
            set;
        }
        [JsonProperty]
        public List<TaggableSubject> story_tags
        {
            get;
            set;
        }
        [JsonProperty]
        public bool subscribed
        {
            get;
            set;
        }
        [JsonProperty]
        public Profile target
        {
            get;
            set;
        }
        /// <summary>
        /// This property has the same name as its type, and C# resolves the name to the type or the
        /// member by context.
        /// </summary>
        [JsonProperty]
        public targeting targeting
        {
            get;
            set;
        }
        [JsonProperty]
        public string timeline_visibility
        {
            get;
            set;
        }
        [JsonProperty]
        public DateTime updated_time
        {
            get;
            set;
        }
        [JsonProperty]
        public string via
        {
            get;
            set;
        }
        [JsonProperty]
        public List<string> video_buying_eligibility
        {
            get;
            set;
        }
        [JsonProperty]
        public uint width
        {
            get;
            set;
        }
        
        /// <summary>
        /// The members from here on carry no JsonProperty attribute and start as empty objects or
        /// lists, so a post read without them still has non-null collections.
        /// </summary>
        public List<FacebookAttachment> attachments
        {
            get;
            set;
        } = new();
        
        public List<Comment> comments
        {
            get;
            set;
        } = new();

        public FacebookLikes likes
        {
            get;
            set;
        } = new();

        /// <summary>
        /// Starts as a FacebookReactions with an empty list and a zero total_count. The total is
        /// stored separately and is not counted from the list.
        /// </summary>
        public FacebookReactions reactions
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
