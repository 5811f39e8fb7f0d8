/*
 * Data shape for one page as exchanged through Newtonsoft.Json. It holds a long run of scalar
 * fields marked with JsonProperty, some nested objects, and then unmarked members holding related
 * collections and a computed likes view. Under Newtonsoft's default contract, public properties
 * take part whether or not they carry the attribute. Marked reference fields have no initializers
 * and stay null when omitted. Value fields fall back to false, zero or DateTime.MinValue. The
 * trailing collections start as empty lists, and likes is rebuilt from fan_count on each read.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Calvora.EvtaVel.Data.Facebook
{
    public class FacebookPage
    {
        /// <summary>
        /// Strings in this run default to null, so a field missing from the input looks the same
        /// afterwards as one sent as null.
        /// </summary>
        [JsonProperty]
        public string id { get; set; }

        [JsonProperty]
        public string about
        {
            get;
            set;
        }

        /// <summary>
        /// This is a plain string with no masking or formatting. The page_token further down is a
        /// separate string, and neither is derived from the other here.
        /// </summary>
        [JsonProperty]
        public string access_token
        {
            get;
            set;
        }

        [JsonProperty]
        public string affiliation
        {
            get;
            set;
        }

        [JsonProperty]
        public string app_id
        {
            get;
            set;
        }

        [JsonProperty]
        public string artists_we_like
        {
            get;
            set;
        }

        [JsonProperty]
        public string attire
        {
            get;
            set;
        }

        [JsonProperty]
        public string awards
        {
            get;
            set;
        }

        [JsonProperty]
        public string band_interests
        {
            get;
            set;
        }

        [JsonProperty]
        public string band_members
        {
            get;
            set;
        }

        [JsonProperty]
        public string bio
        {
            get;
            set;
        }

        [JsonProperty]
        public string birthday
        {
            get;
            set;
        }

        [JsonProperty]
        public string booking_agent
        {
            get;
            set;
        }

        [JsonProperty]
        public string built
        {
            get;
            set;
        }

        /// <summary>
        /// Booleans default to false, so a flag the input omits reads the same as one sent as
        /// false.
        /// </summary>
        [JsonProperty]
        public bool can_checkin
        {
            get;
            set;
        }

        [JsonProperty]
        public bool can_post
        {
            get;
            set;
        }

        [JsonProperty]
        public string category
        {
            get;
            set;
        }

        /// <summary>
        /// Unlike the collections after DataIdentifier, this list has no initializer and is null
        /// when absent. Check it for null before iterating.
        /// </summary>
        [JsonProperty]
        public List<FacebookPageCategory> category_list
        {
            get;
            set;
        }

        /// <summary>
        /// Counts such as checkins use uint, so they cannot hold negative values, and a negative
        /// number in the input cannot be converted into them.
        /// </summary>
        [JsonProperty]
        public uint checkins
        {
            get;
            set;
        }

        [JsonProperty]
        public string company_overview
        {
            get;
            set;
        }

        /// <summary>
        /// Nested objects such as contact_address, cover, engagement, location, parking and
        /// payment_options have no initializer. They are null when absent, so reading their members
        /// needs a null check first.
        /// </summary>
        [JsonProperty]
        public MailingAddress contact_address
        {
            get;
            set;
        }

        [JsonProperty]
        public uint country_page_likes
        {
            get;
            set;
        }

        [JsonProperty]
        public CoverPhoto cover
        {
            get;
            set;
        }

        [JsonProperty]
        public string culinary_team
        {
            get;
            set;
        }

        [JsonProperty]
        public string current_location
        {
            get;
            set;
        }

        /// <summary>
        /// Like emails, food_styles and the messenger lists, this is a list of raw strings with no
        /// initializer, so it is null when absent.
        /// </summary>
        [JsonProperty]
        public List<string> delivery_and_pickup_option_info
        {
            get;
            set;
        }

        [JsonProperty]
        public string description
        {
            get;
            set;
        }

        [JsonProperty]
        public string description_html
        {
            get;
            set;
        }

        /// <summary>
        /// This is a single KeyValuePair rather than a dictionary, so only one entry fits. Being a
        /// struct, it holds the key type's default value and false when nothing is assigned.
        /// </summary>
        [JsonProperty]
        public KeyValuePair<differently_open_offerings, bool> differently_open_offerings { get; set; }

        [JsonProperty]
        public string directed_by
        {
            get;
            set;
        }

        [JsonProperty]
        public string display_subtext
        {
            get;
            set;
        }

        [JsonProperty]
        public string displayed_message_response_time { get; set; }

        [JsonProperty]
        public List<string> emails
        {
            get;
            set;
        }

        [JsonProperty]
        public Engagement engagement
        {
            get;
            set;
        }

        /// <summary>
        /// The computed likes member below reads fan_count, so changing fan_count changes what
        /// every later read of likes reports.
        /// </summary>
        [JsonProperty]
        public uint fan_count { get; set; }

        [JsonProperty]
        public string features
        {
            get;
            set;
        }

        [JsonProperty]
        public uint followers_count
        {
            get;
            set;
        }

        [JsonProperty]
        public List<string> food_styles
        {
            get;
            set;
        }

        [JsonProperty]
        public string founded
        {
            get;
            set;
        }

        [JsonProperty]
        public string general_info
        {
            get;
            set;
        }

        [JsonProperty]
        public string general_manager
        {
            get;
            set;
        }

        [JsonProperty]
        public string genre
        {
            get;
            set;
        }

        [JsonProperty]
        public string global_brand_page_name
        {
            get;
            set;
        }

        [JsonProperty]
        public string global_brand_root_id
        {
            get;
            set;
        }

        [JsonProperty]
        public bool has_added_app
        {
            get;
            set;
        }

        [JsonProperty]
        public bool has_transitioned_to_new_page_experience
        {
            get;
            set;
        }

        [JsonProperty]
        public bool has_whatsapp_business_number
        {
            get;
            set;
        }

        [JsonProperty]
        public bool has_whatsapp_number
        {
            get;
            set;
        }

        [JsonProperty]
        public string hometown
        {
            get;
            set;
        }

        /// <summary>
        /// Maps string keys to string values with no parsing of times. It is null when the input
        /// has no hours.
        /// </summary>
        [JsonProperty]
        public Dictionary<string, string> hours
        {
            get;
            set;
        }

        [JsonProperty]
        public string impressum { get; set; }

        [JsonProperty]
        public string influences
        {
            get;
            set;
        }

        [JsonProperty]
        public bool is_always_open { get; set; }

        [JsonProperty]
        public bool is_chain { get; set; }

        [JsonProperty]
        public bool is_community_page
        {
            get;
            set;
        }

        [JsonProperty]
        public bool is_eligible_for_branded_content { get; set; }

        [JsonProperty]
        public bool is_messenger_bot_get_started_enabled { get; set; }

        [JsonProperty]
        public bool is_messenger_platform_bot { get; set; }

        [JsonProperty]
        public bool is_owned
        {
            get;
            set;
        }

        [JsonProperty]
        public bool is_permanently_closed { get; set; }

        [JsonProperty]
        public bool is_published
        {
            get;
            set;
        }

        [JsonProperty]
        public bool is_unclaimed
        {
            get;
            set;
        }

        [JsonProperty]
        public bool is_webhooks_subscribed { get; set; }

        /// <summary>
        /// Being a DateTime, an absent value reads as DateTime.MinValue, and can be told apart from
        /// a real time only by comparing against that default.
        /// </summary>
        [JsonProperty]
        public DateTime leadgen_tos_acceptance_time { get; set; }

        [JsonProperty]
        public bool leadgen_tos_accepted { get; set; }

        [JsonProperty]
        public string link { get; set; }

        [JsonProperty]
        public FacebookLocation location
        {
            get;
            set;
        }

        [JsonProperty]
        public string members
        {
            get;
            set;
        }

        [JsonProperty]
        public List<string> messenger_ads_default_icebreakers { get; set; }

        [JsonProperty]
        public List<string> messenger_ads_default_quick_replies { get; set; }

        /// <summary>
        /// This property has the same name as its type. Inside the class the name can refer to
        /// either, and C# resolves it by context. The same holds for pickup_options, place_type and
        /// temporary_status.
        /// </summary>
        [JsonProperty]
        public messenger_ads_quick_replies_type messenger_ads_quick_replies_type { get; set; }

        [JsonProperty]
        public string mission
        {
            get;
            set;
        }

        [JsonProperty]
        public string mpg
        {
            get;
            set;
        }

        [JsonProperty]
        public string name
        {
            get;
            set;
        }

        [JsonProperty]
        public string name_with_location_descriptor
        {
            get;
            set;
        }

        [JsonProperty]
        public string network
        {
            get;
            set;
        }

        [JsonProperty]
        public uint new_like_count
        {
            get;
            set;
        }

        [JsonProperty]
        public bool offer_eligible { get; set; }

        /// <summary>
        /// Stored as a float, so a rating such as 4.7 is kept only approximately, not as an exact
        /// decimal.
        /// </summary>
        [JsonProperty]
        public float overall_star_rating
        {
            get;
            set;
        }

        [JsonProperty]
        public string page_token
        {
            get;
            set;
        }

        [JsonProperty]
        public PageParking parking
        {
            get;
            set;
        }

        [JsonProperty]
        public PagePaymentOptions payment_options
        {
            get;
            set;
        }

        [JsonProperty]
        public string personal_info
        {
            get;
            set;
        }

        [JsonProperty]
        public string personal_interests
        {
            get;
            set;
        }

        [JsonProperty]
        public string pharma_safety_info
        {
            get;
            set;
        }

        [JsonProperty]
        public string phone
        {
            get;
            set;
        }

        /// <summary>
        /// A list with no initializer, so it is null when absent, like the other lists in the
        /// marked run.
        /// </summary>
        [JsonProperty]
        public List<pickup_options> pickup_options { get; set; }

        [JsonProperty]
        public place_type place_type { get; set; }

        [JsonProperty]
        public string plot_outline { get; set; }

        [JsonProperty]
        public string press_contact
        {
            get;
            set;
        }

        [JsonProperty]
        public string price_range
        {
            get;
            set;
        }

        [JsonProperty]
        public string privacy_info_url { get; set; }

        [JsonProperty]
        public string produced_by
        {
            get;
            set;
        }

        [JsonProperty]
        public string products
        {
            get;
            set;
        }

        [JsonProperty]
        public bool promotion_eligible { get; set; }

        [JsonProperty]
        public string promotion_ineligible_reason { get; set; }

        [JsonProperty]
        public string public_transit
        {
            get;
            set;
        }

        [JsonProperty]
        public uint rating_count
        {
            get;
            set;
        }

        [JsonProperty]
        public string record_label
        {
            get;
            set;
        }

        [JsonProperty]
        public string release_date
        {
            get;
            set;
        }

        [JsonProperty]
        public PageRestaurantServices restaurant_services { get; set; }

        [JsonProperty]
        public PageRestaurantSpecialties restaurant_specialties { get; set; }

        [JsonProperty]
        public string schedule
        {
            get;
            set;
        }

        [JsonProperty]
        public string screenplay_by
        {
            get;
            set;
        }

        [JsonProperty]
        public string season
        {
            get;
            set;
        }

        [JsonProperty]
        public string single_line_address
        {
            get;
            set;
        }

        [JsonProperty]
        public string starring
        {
            get;
            set;
        }

        [JsonProperty]
        public PageStartinfo start_info { get; set; }

        [JsonProperty]
        public string store_code
        {
            get;
            set;
        }

        [JsonProperty]
        public string store_location_descriptor
        {
            get;
            set;
        }

        /// <summary>
        /// Defaults to zero, so a zero can mean either a missing value or an actual store number of
        /// zero.
        /// </summary>
        [JsonProperty]
        public uint store_number
        {
            get;
            set;
        }

        [JsonProperty]
        public string studio
        {
            get;
            set;
        }

        [JsonProperty]
        public bool supports_donate_button_in_live_video { get; set; }

        [JsonProperty]
        public uint talking_about_count
        {
            get;
            set;
        }

        [JsonProperty]
        public temporary_status temporary_status { get; set; }

        [JsonProperty]
        public uint unread_message_count { get; set; }

        [JsonProperty]
        public uint unread_notif_count { get; set; }

        [JsonProperty]
        public uint unseen_message_count { get; set; }

        [JsonProperty]
        public string username { get; set; }

        [JsonProperty]
        public string verification_status { get; set; }
        
        [JsonProperty]
        public string website
        {
            get;
            set;
        }
        
        [JsonProperty]
        public uint were_here_count
        {
            get;
            set;
        }
        
        [JsonProperty]
        public string whatsapp_number
        {
            get;
            set;
        }

        [JsonProperty]
        public string written_by
        {
            get;
            set;
        }
        /// <summary>
        /// This is public but not marked with JsonProperty, so default serialization still includes
        /// it. Nothing in this class fills it.
        /// </summary>
        public string DataIdentifier
        {
            get;
            set;
        }
        /// <summary>
        /// Computed on every read. It builds a new FacebookLikes whose total_count copies fan_count
        /// and whose data is the empty list from that class's initializer. For example, fan_count
        /// 1200 gives total_count 1200 with no entries. There is no setter and the result is not
        /// stored, so edits to the returned object are lost on the next read.
        /// </summary>
        public FacebookLikes likes
        {
            get
            {
                return new()
                {
                    total_count = fan_count
                };
            }
        }

        /// <summary>
        /// These related collections start as empty lists, so callers can add to them or loop over
        /// them without null checks. Assigning null to one still makes it null.
        /// </summary>
        public List<FacebookAlbum> albums
        {
            get;
            set;
        } = new();
        
        public List<FacebookPost> feed
        {
            get;
            set;
        } = new();
        
        public List<FacebookVideo> indexed_videos
        {
            get;
            set;
        } = new();
        
        public List<FacebookLiveVideo> live_videos
        {
            get;
            set;
        } = new();
        
        /// <summary>
        /// This list of FacebookLocation objects is separate from the single location field above;
        /// the two are not kept in step here.
        /// </summary>
        public List<FacebookLocation> locations
        {
            get;
            set;
        } = new();
        
        public List<FacebookPhoto> photos
        {
            get;
            set;
        } = new();
        
        /// <summary>
        /// Initialized to a new object rather than a list, so picture is non-null by default even
        /// when no picture data arrives.
        /// </summary>
        public ProfilePictureSource picture
        {
            get;
            set;
        } = new();
        
        public List<FacebookPost> posts
        {
            get;
            set;
        } = new();
        
        public List<FacebookPost> published_posts
        {
            get;
            set;
        } = new();
        
        public List<Rating> ratings
        {
            get;
            set;
        } = new();
        
        public List<FacebookPost> scheduled_posts
        {
            get;
            set;
        } = new();
        
        /// <summary>
        /// Holds FacebookTaggedPost items, which add tagged_time to FacebookPost. By contrast,
        /// feed, posts, published_posts and scheduled_posts hold plain FacebookPost objects.
        /// </summary>
        public List<FacebookTaggedPost> tagged
        {
            get;
            set;
        } = new();
        
        public List<FacebookVideo> videos
        {
            get;
            set;
        } = new();
    }
}
