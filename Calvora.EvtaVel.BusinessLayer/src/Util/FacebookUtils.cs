/*
 * Loads a Facebook page, and whichever of its connections the caller asks for, from the Graph API
 * into the page model, keeping only items created inside a chosen date window. InitValues sets the
 * window and empties the response cache, and the static HttpClient must be assigned before any
 * request; GetUserPages assigns it. GetPageAsync fetches the page's own fields, then each
 * top-level connection whose path prefix appears in attributesToLoad. For each one it drops items
 * outside the window, appends their creation times to DataIdentifier, and walks nested connections
 * by extending the path, such as "/feed/comments/likes". Every request goes through
 * GetResponseAsync, which caches deserialized results by URL in a static dictionary shared by all
 * calls.
 */
using Calvora.Common.DataHandler;
using Calvora.EvtaVel.Data.Facebook;
using Calvora.EvtaVel.Playlist.Clips;
using Calvora.EvtaVel.Utils;
using Calvora.Common.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Util
{
    /// <summary>
    /// All state is static, so every caller shares one HttpClient, one cache and one date window.
    /// </summary>
    public static class FacebookUtils
    {

        /// <summary>
        /// Keyed by the full request URL, so the id, connection, field list, token and extra
        /// parameters all distinguish entries. Values are the deserialized response objects; only
        /// InitValues empties it.
        /// </summary>
        public static Dictionary<string, object> cache { get; set; } = new Dictionary<string, object>();
        /// <summary>
        /// Every request in this class goes through this client, so it must be set before
        /// GetLongLivedFacebookUserTokenAsync or GetPageAsync is called.
        /// </summary>
        public static HttpClient HttpClient { get; set; }

        /// <summary>
        /// These are the window bounds read by IsInPeriod: start is inclusive and end is exclusive.
        /// They hold the type-load date until InitValues runs, and until then start equals end.
        /// </summary>
        public static DateTime today = DateTime.Now.Date;
        public static DateTime start = DateTime.Now.Date;
        public static DateTime end = DateTime.Now.Date;
        /// <summary>
        /// Only InitValues sets this; IsInPeriod reads it to decide whether the window applies at
        /// all.
        /// </summary>
        public static PeriodToDisplay periodToDisplay { get; private set; }

        public static async Task<FacebookLongLiveToken> GetLongLivedFacebookUserTokenAsync(string accessToken, string clientId, string clientSecret)
        {
            // Uses the fb_exchange_token grant, so the result goes through the same URL cache:
            // repeating an exchange with identical arguments before InitValues returns the stored
            // object without a request.
            string url = $"https://graph.facebook.com/v12.0/oauth/access_token?grant_type=fb_exchange_token&client_id={clientId}&client_secret={clientSecret}&fb_exchange_token={accessToken}";
            return await GetResponseAsync<FacebookLongLiveToken>(url).ConfigureAwait(false);
        }

        public static async Task<List<FacebookPage>> GetUserPages(HttpClient httpClient, string userId, string accessToken)
        {
            // Assigning the shared client here is what lets later calls such as GetPageAsync send
            // requests.
            HttpClient = httpClient;
            // Only the data list of the first response page is returned; any further pages in the
            // response are not followed.
            return (await GetResponseAsync<FacebookResponse<FacebookPage>>($"https://graph.facebook.com/v12.0/{userId}/accounts?access_token={accessToken}").ConfigureAwait(false)).data;
        }

        private static async Task<ResponseType> GetResponseAsync<ResponseType>(string baseUrl)
        {
            // A cache hit returns before any network call, so data fetched earlier in the same
            // window is reused as is.
            if (cache.TryGetValue(baseUrl, out object cachedValue))
            {
                return (ResponseType)cachedValue;
            }

            using HttpResponseMessage response = await HttpClient.GetAsync(baseUrl).ConfigureAwait(false);

            // Only exactly 200 counts as success; every other status, including other 2xx codes,
            // ends in a FacebookPageException.
            if (response.StatusCode != System.Net.HttpStatusCode.OK)
            {
                // The first WWW-Authenticate header value becomes the message; the
                // null-conditional chain sends a missing header to the fixed text below.
                string errorMessage = response?.Headers?.WwwAuthenticate?.FirstOrDefault()?.ToString();
                if(string.IsNullOrEmpty(errorMessage))
                {
                    errorMessage = "Could not download facebook page data";
                }

                throw new FacebookPageException(errorMessage);
            }

            using System.IO.Stream stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false);
            var result =  StreamUtils.DeserializeJsonFromStream<ResponseType>(stream);
            // A null result removes any entry for this URL instead of storing null, so the next
            // call with that URL requests again.
            SetDataInCache(baseUrl, result);
            return result;
        }

        public static async Task<FacebookPage> GetPageAsync(int amountOfPostsToLoad, List<string> attributesToLoad, string accessToken, string pageId)
        {
            // The same limit is passed to every top-level and nested connection request, so it
            // caps each list separately rather than the total.
            int limit = amountOfPostsToLoad; // Amount of posts to load

            IEnumerable<PropertyInfo> properties = (typeof(FacebookPage)).GetProperties();
            // Only properties marked with JsonPropertyAttribute become requested fields, and the
            // C# property names are used. For example, marked properties id and name give the
            // field list "id,name".
            IEnumerable<PropertyInfo> propertiesWithAttribute = (properties.Where(p => p.GetCustomAttributes(typeof(JsonPropertyAttribute), false).Length > 0));
            string fields = string.Join(",", propertiesWithAttribute.Select(p => p.Name).ToList());

            var page = await GetResponseAsync<FacebookPage>($"https://graph.facebook.com/v12.0/{ pageId}?fields={fields}&access_token={ accessToken}").ConfigureAwait(false);
            // The token and identifier from the response are cleared, so DataIdentifier is built
            // only from the sections loaded below. Appending to a null string yields just the
            // appended text.
            page.access_token = null;
            page.DataIdentifier = null;

            // The prefix doubles as the root path for nested CanBeloaded checks, so
            // "/albums/photos" in attributesToLoad reaches album photos. isValid records whether
            // any top-level section matched.
            string prefixe = "/albums";
            bool isValid = false;

            if (CanBeloaded(attributesToLoad, prefixe))
            {
                isValid = true;
                page.albums = await GetObjectConnectionAsync<FacebookAlbum>(pageId, accessToken, prefixe, true, $"&limit={limit}").ConfigureAwait(false);

                // The period filter runs before nested loading, so no connections are requested
                // for items outside the window.
                page.albums.RemoveAll(a => !IsInPeriod(a.created_time));

                // Creation times are ordered by item id and joined with commas. Sections are
                // appended with no separator between them: albums at times A and B followed by one
                // feed post at time C give "A,BC".
                page.DataIdentifier += string.Join(",", page.albums.OrderBy(a => a.id).Select(a => a.created_time));

                // Each album's nested requests are awaited in turn, so requests run one after
                // another rather than in parallel.
                foreach(var album in page.albums)
                {
                    await GetAlbumConnections(album, accessToken, limit, attributesToLoad, prefixe);
                }
            }

            prefixe = "/feed";

            if (CanBeloaded(attributesToLoad, prefixe))
            {
                isValid = true;
                page.feed = await GetObjectConnectionAsync<FacebookPost>(pageId, accessToken, prefixe, true, $"&limit={limit}").ConfigureAwait(false);

                page.feed.RemoveAll(a => !IsInPeriod(a.created_time));

                page.DataIdentifier += string.Join(",", page.feed.OrderBy(a => a.id).Select(a => a.created_time));

                foreach (var feed in page.feed)
                {
                    await GetPostConnections(feed, accessToken, limit, false, attributesToLoad, prefixe);
                }
            }

            prefixe = "/indexed_videos";

            if (CanBeloaded(attributesToLoad, prefixe))
            {
                isValid = true;
                page.indexed_videos = await GetObjectConnectionAsync<FacebookVideo>(pageId, accessToken, prefixe, true, $"&limit={limit}").ConfigureAwait(false);

                page.indexed_videos.RemoveAll(a => !IsInPeriod(a.created_time));

                page.DataIdentifier += string.Join(",", page.indexed_videos.OrderBy(a => a.id).Select(a => a.created_time));

                foreach (var indexedVideo in page.indexed_videos)
                {
                    await GetVideoConnections(indexedVideo, accessToken, limit, attributesToLoad, prefixe);
                }
            }

            prefixe = "/live_videos";

            if (CanBeloaded(attributesToLoad, prefixe))
            {
                isValid = true;
                page.live_videos = await GetObjectConnectionAsync<FacebookLiveVideo>(pageId, accessToken, prefixe, true, $"&limit={limit}").ConfigureAwait(false);

                page.live_videos.RemoveAll(a => !IsInPeriod(a.creation_time));

                page.DataIdentifier += string.Join(",", page.live_videos.OrderBy(a => a.id).Select(a => a.creation_time));

                foreach (var liveVideo in page.live_videos)
                {
                    await GetLiveVideoConnections(liveVideo, accessToken, limit, attributesToLoad, prefixe);
                }
            }

            prefixe = "/locations";

            if (CanBeloaded(attributesToLoad, prefixe))
            {
                isValid = true;
                // Locations request every public property of FacebookLocation, pass no limit, skip
                // the period filter and add nothing to DataIdentifier.
                page.locations = await GetObjectConnectionAsync<FacebookLocation>(pageId, accessToken, prefixe, false, "").ConfigureAwait(false);
            }

            prefixe = "/photos";

            if (CanBeloaded(attributesToLoad, prefixe))
            {
                isValid = true;
                // The request goes to "/photos/uploaded", while the gate and the nested paths
                // still use "/photos".
                page.photos = await GetObjectConnectionAsync<FacebookPhoto>(pageId, accessToken, "/photos/uploaded", true, $"&limit={limit}").ConfigureAwait(false);

                page.photos.RemoveAll(a => !IsInPeriod(a.created_time));

                page.DataIdentifier += string.Join(",", page.photos.OrderBy(a => a.id).Select(a => a.created_time));

                foreach (var photo in page.photos)
                {
                    await GetPhotoConnections(photo, accessToken, limit, attributesToLoad, prefixe).ConfigureAwait(false);
                }
            }

            prefixe = "/picture";

            if (CanBeloaded(attributesToLoad, prefixe))
            {
                isValid = true;
                // The picture is loaded through its own endpoint and is neither filtered nor added
                // to DataIdentifier.
                page.picture = await GetPagePictureAsync(pageId, accessToken).ConfigureAwait(false);
            }

            prefixe = "/posts";

            if (CanBeloaded(attributesToLoad, prefixe))
            {
                isValid = true;
                page.posts = await GetObjectConnectionAsync<FacebookPost>(pageId, accessToken, prefixe, true, $"&limit={limit}").ConfigureAwait(false);

                page.posts.RemoveAll(a => !IsInPeriod(a.created_time));

                page.DataIdentifier += string.Join(",", page.posts.OrderBy(a => a.id).Select(a => a.created_time));

                foreach (var post in page.posts)
                {
                    await GetPostConnections(post, accessToken, limit, false, attributesToLoad, prefixe).ConfigureAwait(false);
                }
            }

            prefixe = "/published_posts";

            if (CanBeloaded(attributesToLoad, prefixe))
            {
                isValid = true;
                page.published_posts = await GetObjectConnectionAsync<FacebookPost>(pageId, accessToken, prefixe, true, $"&limit={limit}").ConfigureAwait(false);

                page.published_posts.RemoveAll(a => !IsInPeriod(a.created_time));

                page.DataIdentifier += string.Join(",", page.published_posts.OrderBy(a => a.id).Select(a => a.created_time));

                foreach (var publishedPost in page.published_posts)
                {
                    await GetPostConnections(publishedPost, accessToken, limit, false, attributesToLoad, prefixe).ConfigureAwait(false);
                }
            }

            prefixe = "/ratings";

            if (CanBeloaded(attributesToLoad, prefixe))
            {
                isValid = true;
                // Ratings use the limit but are neither period-filtered nor added to
                // DataIdentifier.
                page.ratings = await GetObjectConnectionAsync<Rating>(pageId, accessToken, prefixe, false, $"&limit={limit}").ConfigureAwait(false);
            }

            prefixe = "/scheduled_posts";

            if (CanBeloaded(attributesToLoad, prefixe))
            {
                isValid = true;
                page.scheduled_posts = await GetObjectConnectionAsync<FacebookPost>(pageId, accessToken, prefixe, true, $"&limit={limit}").ConfigureAwait(false);

                page.scheduled_posts.RemoveAll(a => !IsInPeriod(a.created_time));

                page.DataIdentifier += string.Join(",", page.scheduled_posts.OrderBy(a => a.id).Select(a => a.created_time));

                foreach (var scheduledPost in page.scheduled_posts)
                {
                    await GetPostConnections(scheduledPost, accessToken, limit, false, attributesToLoad, prefixe).ConfigureAwait(false);
                }
            }

            prefixe = "/tagged";

            if (CanBeloaded(attributesToLoad, prefixe))
            {
                isValid = true;
                page.tagged = await GetObjectConnectionAsync<FacebookTaggedPost>(pageId, accessToken, prefixe, true, $"&limit={limit}").ConfigureAwait(false);

                page.tagged.RemoveAll(a => !IsInPeriod(a.created_time));

                page.DataIdentifier += string.Join(",", page.tagged.OrderBy(a => a.id).Select(a => a.created_time));

                foreach (var taggedPost in page.tagged)
                {
                    // Passing true makes GetPostConnections skip likes for tagged posts; every
                    // other connection is still checked.
                    await GetPostConnections(taggedPost, accessToken, limit, true, attributesToLoad, prefixe).ConfigureAwait(false);
                }
            }

            prefixe = "/videos";
            if (CanBeloaded(attributesToLoad, prefixe))
            {
                isValid = true;
                page.videos = await GetObjectConnectionAsync<FacebookVideo>(pageId, accessToken, prefixe, true, $"&limit={limit}").ConfigureAwait(false);

                page.videos.RemoveAll(a => !IsInPeriod(a.created_time));

                page.DataIdentifier += string.Join(",", page.videos.OrderBy(a => a.id).Select(a => a.created_time));

                foreach (var video in page.videos)
                {
                    await GetVideoConnections(video, accessToken, limit, attributesToLoad, prefixe).ConfigureAwait(false);
                }
            }

            // This check runs only after the page itself has been fetched. When no top-level
            // prefix matches, that single request is the only one made before the exception.
            if (!isValid)
            {
                throw new InvalidOperationException("No valid attributes to load");
            }
            return page;
        }

        /// <summary>
        /// Loads the requested connections of one post onto the same object; each is gated by
        /// prefixe plus the connection name, such as "/posts/reactions".
        /// </summary>
        private static async Task GetPostConnections(FacebookPost post, string accessToken, int limit, bool tagged, List<string> attributesToLoad, string prefixe)
        {

            string connection = "/attachments";
            if (CanBeloaded(attributesToLoad, prefixe + connection))
            {
                post.attachments = await GetObjectConnectionAsync<FacebookAttachment>(post.id, accessToken, connection, false, $"&limit={limit}").ConfigureAwait(false);
            }

            connection = "/comments";
            if (CanBeloaded(attributesToLoad, prefixe + connection))
            {
                // The extended prefix lets comment-level likes and reactions be requested
                // separately, for example "/feed/comments/likes".
                post.comments = await GetItemComments(post.id, accessToken, limit, attributesToLoad, prefixe + connection).ConfigureAwait(false);
            }

            // When tagged is true, likes are never requested, whatever attributesToLoad contains.
            if (!tagged)
            {
                connection = "/likes";
                if (CanBeloaded(attributesToLoad, prefixe + connection))
                {
                    post.likes = await GetItemLikesAsync(post.id, accessToken).ConfigureAwait(false);
                }
            }

            connection = "/reactions";
            if (CanBeloaded(attributesToLoad, prefixe + connection))
            {
                post.reactions = await GetItemReactionsAsync(post.id, accessToken).ConfigureAwait(false);
            }

            connection = "/sponsor_tags";
            if (CanBeloaded(attributesToLoad, prefixe + connection))
            {
                // Sponsor tags are deserialized as page objects, restricted to their
                // JsonPropertyAttribute fields.
                post.sponsor_tags = await GetObjectConnectionAsync<FacebookPage>(post.id, accessToken, connection, true, $"&limit={limit}").ConfigureAwait(false);
            }
        }

        private static async Task GetAlbumConnections(FacebookAlbum album, string accessToken, int limit, List<string> attributesToLoad, string prefixe)
        {
            string connection = "/cover_photo";
            if (CanBeloaded(attributesToLoad, prefixe + connection))
            {
                // This relies on the album response having filled cover_photo with at least its
                // id. The partial object is then replaced by a full fetch of the photo's marked
                // fields.
                album.cover_photo = await GetItemFieldsAsync<FacebookPhoto>(album.cover_photo.id, accessToken, true).ConfigureAwait(false);
                // Photo-level connections of the cover are gated under the "/cover_photo" path,
                // for example "/albums/cover_photo/likes".
                await GetPhotoConnections(album.cover_photo, accessToken, limit, attributesToLoad, prefixe + connection).ConfigureAwait(false);
            }

            connection = "/comments";
            if (CanBeloaded(attributesToLoad, prefixe + connection))
            {
                album.comments = await GetItemComments(album.id, accessToken, limit, attributesToLoad, prefixe + connection).ConfigureAwait(false);
            }

            connection = "/likes";
            if (CanBeloaded(attributesToLoad, prefixe + connection))
            {
                album.likes = await GetItemLikesAsync(album.id, accessToken).ConfigureAwait(false);
            }

            connection = "/photos";
            if (CanBeloaded(attributesToLoad, prefixe + connection))
            {
                // Album photos are loaded in full for the album and are not period-filtered,
                // unlike the page's own photos.
                album.photos = await GetObjectConnectionAsync<FacebookPhoto>(album.id, accessToken, "/photos", true, $"&limit={limit}").ConfigureAwait(false);
                foreach (var photo in album.photos)
                {
                    await GetPhotoConnections(photo, accessToken, limit, attributesToLoad, prefixe + connection).ConfigureAwait(false);
                }
            }
        }

        private static async Task GetVideoConnections(FacebookVideo video, string accessToken, int limit, List<string> attributesToLoad, string prefixe)
        {
            string connection = "/captions";
            if (CanBeloaded(attributesToLoad, prefixe + connection))
            {
                // Captions, tags and thumbnails request every public property of their types,
                // because the attribute filter is off for them.
                video.captions = await GetObjectConnectionAsync<Caption>(video.id, accessToken, connection, false, $"&limit={limit}").ConfigureAwait(false);
            }

            connection = "/comments";
            if (CanBeloaded(attributesToLoad, prefixe + connection))
            {
                video.comments = await GetItemComments(video.id, accessToken, limit, attributesToLoad, prefixe + connection).ConfigureAwait(false);
            }

            connection = "/likes";
            if (CanBeloaded(attributesToLoad, prefixe + connection))
            {
                video.likes = await GetItemLikesAsync(video.id, accessToken).ConfigureAwait(false);
            }

            connection = "/tags";
            if (CanBeloaded(attributesToLoad, prefixe + connection))
            {
                video.tags = await GetObjectConnectionAsync<TaggableSubject>(video.id, accessToken, "/tags", false, $"&limit={limit}").ConfigureAwait(false);
            }

            connection = "/thumbnails";
            if (CanBeloaded(attributesToLoad, prefixe + connection))
            {
                video.thumbnails = await GetObjectConnectionAsync<FacebookThumbnail>(video.id, accessToken, connection, false, $"&limit={limit}").ConfigureAwait(false);
            }

            connection = "/sponsor_tags";
            if (CanBeloaded(attributesToLoad, prefixe + connection))
            {
                video.sponsor_tags = await GetObjectConnectionAsync<FacebookPage>(video.id, accessToken, connection, true, $"&limit={limit}").ConfigureAwait(false);
            }
        }

        private static async Task GetLiveVideoConnections(FacebookLiveVideo liveVideo, string accessToken, int limit, List<string> attributesToLoad, string prefixe)
        {
            string connection = "/video";
            if (CanBeloaded(attributesToLoad, prefixe + connection))
            {
                // As with album covers, this needs liveVideo.video to hold an id from the earlier
                // fetch. The fetched video then gets the full set of video connections under
                // "/live_videos/video".
                liveVideo.video = await GetItemFieldsAsync<FacebookVideo>(liveVideo.video.id, accessToken, true).ConfigureAwait(false);
                await GetVideoConnections(liveVideo.video, accessToken, limit, attributesToLoad, prefixe + connection).ConfigureAwait(false);
            }

            connection = "/comments";
            if (CanBeloaded(attributesToLoad, prefixe + connection))
            {
                liveVideo.comments = await GetItemComments(liveVideo.id, accessToken, limit, attributesToLoad, prefixe + connection).ConfigureAwait(false);
            }

            connection = "/likes";
            if (CanBeloaded(attributesToLoad, prefixe + connection))
            {
                liveVideo.likes = await GetItemLikesAsync(liveVideo.id, accessToken).ConfigureAwait(false);
            }

            connection = "/crossposted_broadcasts";
            if (CanBeloaded(attributesToLoad, prefixe + connection))
            {
                // Crossposted broadcasts are loaded as live videos but receive no nested
                // connections or period filtering.
                liveVideo.crossposted_broadcasts = await GetObjectConnectionAsync<FacebookLiveVideo>(liveVideo.id, accessToken, connection, true, $"&limit={limit}").ConfigureAwait(false);
            }

            connection = "/crosspost_shared_pages";
            if (CanBeloaded(attributesToLoad, prefixe + connection))
            {
                liveVideo.crosspost_shared_pages = await GetObjectConnectionAsync<FacebookPage>(liveVideo.id, accessToken, connection, true, $"&limit={limit}").ConfigureAwait(false);
            }
        }

        private static async Task GetPhotoConnections(FacebookPhoto photo, string accessToken, int limit, List<string> attributesToLoad, string prefixe)
        {
            string connection = "/comments";
            if (CanBeloaded(attributesToLoad, prefixe + connection))
            {
                photo.comments = await GetItemComments(photo.id, accessToken, limit, attributesToLoad, prefixe + connection).ConfigureAwait(false);
            }

            connection = "/likes";
            if (CanBeloaded(attributesToLoad, prefixe + connection))
            {
                photo.likes = await GetItemLikesAsync(photo.id, accessToken).ConfigureAwait(false);
            }

            connection = "/sponsor_tags";
            if (CanBeloaded(attributesToLoad, prefixe + connection))
            {
                photo.sponsor_tags = await GetObjectConnectionAsync<FacebookPage>(photo.id, accessToken, connection, true, $"&limit={limit}").ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Fetches the comments on one object, then per comment adds likes and reactions when
        /// prefixe plus "/likes" or "/reactions" is requested. Each extra request is made per
        /// comment, in sequence.
        /// </summary>
        private static async Task<List<Comment>> GetItemComments(string id, string accessToken, int limit, List<string> attributesToLoad, string prefixe)
        {
            var comments = await GetObjectConnectionAsync<Comment>(id, accessToken, "/comments", true, $"&limit={limit}").ConfigureAwait(false);
            foreach (var comment in comments)
            {
                string connection = "/likes";
                if (CanBeloaded(attributesToLoad, prefixe + connection))
                {
                    comment.likes = await GetItemLikesAsync(comment.id, accessToken).ConfigureAwait(false);
                }

                connection = "/reactions";
                if (CanBeloaded(attributesToLoad, prefixe + connection))
                {
                    comment.reactions = await GetItemReactionsAsync(comment.id, accessToken).ConfigureAwait(false);
                }
            }
            return comments;
        }

        /// <summary>
        /// Builds the URL as id, connection, field list, token, then the extra parameters. For
        /// example, id 42 with "/feed" and "&amp;limit=5" requests
        /// 42/feed?fields=...&amp;access_token=...&amp;limit=5. Only the data list of the first
        /// response page is returned.
        /// </summary>
        private static async Task<List<DataType>> GetObjectConnectionAsync<DataType>(string id, string accessToken, string connection = "", bool hasJsonPropertyAttribute = false, string additionalUrlParams = "")
        {
            IEnumerable<PropertyInfo> properties = typeof(DataType).GetProperties();
            // When false, every public property name of DataType is sent as a field.
            if (hasJsonPropertyAttribute)
            {
                properties = (properties.Where(p => p.GetCustomAttributes(typeof(JsonPropertyAttribute), false).Length > 0));
            }
            string fields = string.Join(",", properties.Select(p => p.Name).ToList());

            return (await GetResponseAsync<FacebookResponse<DataType>>($"https://graph.facebook.com/v12.0/{id}{connection}?fields={fields}&access_token={accessToken}{additionalUrlParams}").ConfigureAwait(false)).data;
        }

        /// <summary>
        /// Fetches the fields of a single object rather than a connection list; the field list is
        /// built the same way as in GetObjectConnectionAsync.
        /// </summary>
        private static async Task<FieldType> GetItemFieldsAsync<FieldType>(string id, string accessToken, bool hasJsonPropertyAttribute = false)
        {
            IEnumerable<PropertyInfo> properties = typeof(FieldType).GetProperties();
            if (hasJsonPropertyAttribute)
            {
                properties = (properties.Where(p => p.GetCustomAttributes(typeof(JsonPropertyAttribute), false).Length > 0));
            }
            string fields = string.Join(",", properties.Select(p => p.Name).ToList());

            return await GetResponseAsync<FieldType>($"https://graph.facebook.com/v12.0/{ id}?fields={fields}&access_token={ accessToken}").ConfigureAwait(false);
        }

        private class PagePictureResponse
        {
            public ProfilePictureResponse picture { get; set; }
        }

        private class ProfilePictureResponse
        {
            public ProfilePictureSource data { get; set; }
        }

        private static async Task<ProfilePictureSource> GetPagePictureAsync(string id, string accessToken)
        {
            // redirect=0 makes the picture endpoint answer with JSON describing the image rather
            // than redirecting to it. The large height asks for the biggest size on offer.
            return (await GetResponseAsync<ProfilePictureResponse>($"https://graph.facebook.com/v12.0/{ id}/picture?redirect=0&height=9999&access_token={ accessToken}").ConfigureAwait(false)).data;
        }

        private class ItemLikesResponse
        {
            /// <summary>
            /// Initialized so that a response without a likes member still deserializes to an empty
            /// wrapper instead of a null property.
            /// </summary>
            public FacebookResponse<FacebookLike> likes { get; set; } = new FacebookResponse<FacebookLike>();
        }

        private static async Task<FacebookLikes> GetItemLikesAsync(string id, string accessToken, string additionalUrlParams = "")
        {
            // likes.summary(true) asks for the likes edge together with its summary, which carries
            // the total count alongside the returned likes.
            var likes = (await GetResponseAsync<ItemLikesResponse>($"https://graph.facebook.com/v12.0/{ id}?fields=likes.summary(true)&access_token={ accessToken}{additionalUrlParams}").ConfigureAwait(false)).likes;
            // The total comes from the summary rather than the data list, so it can exceed the
            // number of likes actually returned.
            return new FacebookLikes() { data = likes.data, total_count = likes.summary.total_count };
        }

        private class ItemReactionsResponse
        {
            public FacebookResponse<FacebookReaction> reactions { get; set; } = new FacebookResponse<FacebookReaction>();
        }

        private static async Task<FacebookReactions> GetItemReactionsAsync(string id, string accessToken, string additionalUrlParams = "")
        {
            // reactions.summary(total_count) adds the total count to the reactions edge in the
            // same way as for likes.
            var reactions = (await GetResponseAsync<ItemReactionsResponse>($"https://graph.facebook.com/v12.0/{ id}?fields=reactions.summary(total_count)&access_token={ accessToken}{additionalUrlParams}").ConfigureAwait(false)).reactions;
            return new FacebookReactions() { data = reactions.data, total_count = reactions.summary.total_count };
        }

        private static T GetDataFromCache<T>( string key) where T : class
        {
            return cache[key] as T;
        }

        /// <summary>
        /// Storing null is treated as removal, so the cache never holds null values.
        /// </summary>
        private static void SetDataInCache( string key, object value)
        {
            if(value == null)
            {
                cache.Remove(key);
                return;
            }
            cache[key] = value;
        }

        /// <summary>
        /// Empties the cache first, so a new window never reuses responses fetched under an earlier
        /// one. For Month on the 15th of a month, start becomes the 1st of that month at midnight
        /// and end the 1st of the next month. For any period the switch does not handle, start and
        /// end both stay at today.
        /// </summary>
        public static void InitValues(PeriodToDisplay period, int numberOfDays)
        {
            cache.Clear();
            today = DateTime.Now.Date;
            start = DateTime.Now.Date;
            end = DateTime.Now.Date;
            periodToDisplay = period;
            switch (period)
            {
                case PeriodToDisplay.Today:
                    {
                        start = today;
                        // Today covers midnight up to, but not including, the next midnight.
                        end = today.AddDays(1);
                        break;
                    }
                case PeriodToDisplay.Month:
                    {
                        start = new DateTime(today.Year, today.Month, 1);
                        end = start.AddMonths(1);
                        break;
                    }
                case PeriodToDisplay.LastXDays:
                    {
                        // Here end is the current time, not a midnight. With numberOfDays 7, start
                        // is midnight seven days ago, so the window spans seven full days plus
                        // today up to now.
                        end = DateTime.Now;
                        start = today.AddDays(-numberOfDays);
                        break;
                    }
            }
        }

        private static bool CanBeloaded(List<string> attributesToLoad, string connection)
        {
            // This is a prefix match, so one deep path enables every level above it:
            // "/feed/comments/likes" makes "/feed", "/feed/comments" and "/feed/comments/likes"
            // all true, while "/feed/likes" stays false.
            return attributesToLoad.Any(a => a.StartsWith(connection));
        }
        private static bool IsInPeriod(DateTime created_time)
        {
            // Always bypasses the bounds entirely. Otherwise, with start at midnight on the 1st
            // and end at midnight on the next 1st, a time exactly at start passes and one exactly
            // at end fails.
            return periodToDisplay == PeriodToDisplay.Always || (created_time >= start && created_time < end);
        }
    }
}
