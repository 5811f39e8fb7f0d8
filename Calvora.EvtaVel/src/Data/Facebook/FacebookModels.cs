/*
 * Defines the Facebook types the clip data uses, together with a wrapper that pairs a cached page
 * with the time it was fetched. Video members are mapped with JsonProperty and named exactly after
 * their lowercase Graph API keys. Several of the classes declare no members, so deserializing into
 * them produces empty instances and drops the content of the matching JSON.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Calvora.EvtaVel.Data.Facebook
{
    // Graph API objects the Facebook models refer to. Only the fields the code reads are
    // declared; other fields of the responses are ignored when deserializing.

    /// <summary>
    /// The Facebook data cached for a clip, with the time it was fetched.
    /// </summary>
    public class FacebookWithModificationDate
    {
        public FacebookPage Page { get; set; }

        /// <summary>
        /// Nullable, so a cached page can be stored without a recorded fetch time.
        /// </summary>
        public DateTimeOffset? LastModificationDate { get; set; }
    }

    public class FacebookVideo
    {
        /// <summary>
        /// The property name already equals the JSON key, so the attribute needs no explicit name.
        /// </summary>
        [JsonProperty]
        public string id { get; set; }

        [JsonProperty]
        public DateTime created_time { get; set; }

        [JsonProperty]
        public List<Caption> captions { get; set; }

        [JsonProperty]
        public List<Comment> comments { get; set; }

        [JsonProperty]
        public FacebookLikes likes { get; set; }

        [JsonProperty]
        public List<TaggableSubject> tags { get; set; }

        [JsonProperty]
        public List<FacebookThumbnail> thumbnails { get; set; }

        /// <summary>
        /// Sponsor tags are read into the same page type the wrapper caches.
        /// </summary>
        [JsonProperty]
        public List<FacebookPage> sponsor_tags { get; set; }
    }

    public class Summary
    {
        /// <summary>
        /// The count is unsigned, so the field can only hold non-negative values.
        /// </summary>
        public uint total_count { get; set; }
    }

    public class Paging
    {
    }

    public class FacebookLike
    {
    }

    public class LiveVideoInputStream
    {
    }

    public class MailingAddress
    {
    }

    public class PageParking
    {
    }

    public class PagePaymentOptions
    {
    }

    public class PageRestaurantServices
    {
    }

    public class PageRestaurantSpecialties
    {
    }

    public class PageStartinfo
    {
    }

    public class ProfilePictureSource
    {
    }

    public class Rating
    {
    }

    public class Place
    {
    }

    public class Privacy
    {
    }

    public class Property
    {
    }

    public class Profile
    {
    }

    public class TaggableSubject
    {
    }

    public class StoryAttachment
    {
    }

    public class Target
    {
    }

    public class targeting
    {
    }

    public enum ObjectType
    {
    }

    public enum ViewerReaction
    {
    }

    public enum status
    {
    }

    public enum differently_open_offerings
    {
    }

    public enum messenger_ads_quick_replies_type
    {
    }

    public enum pickup_options
    {
    }

    public enum place_type
    {
    }

    public enum temporary_status
    {
    }
}
