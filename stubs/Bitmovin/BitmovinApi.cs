// Stand-in for the Bitmovin.Api.Sdk client (namespace Bitmovin.Api.Sdk): the API tree that BitmovinVideoConverter calls.
// Created resources get an id and are kept in memory; starting an encoding throws, since the cloud encoder cannot be reached.
using Bitmovin.Api.Sdk.Models;
using Encoding = Bitmovin.Api.Sdk.Models.Encoding;
using Stream = Bitmovin.Api.Sdk.Models.Stream;

namespace Bitmovin.Api.Sdk
{
    public class BitmovinApi
    {
        private readonly Dictionary<string, object> resources = new Dictionary<string, object>();

        public BitmovinApi()
        {
            Encoding = new EncodingApi(this);
            Notifications = new NotificationsApi(this);
        }

        public EncodingApi Encoding { get; }
        public NotificationsApi Notifications { get; }

        /// <summary>
        /// Ids are random GUIDs made here, and resources live only in this dictionary. The real
        /// client sends each create request to the Bitmovin REST API and takes the id from its
        /// response.
        /// </summary>
        internal Task<T> CreateAsync<T>(T resource) where T : BitmovinResource
        {
            lock (resources)
            {
                resource.Id = Guid.NewGuid().ToString();
                resources.Add(resource.Id, resource);
            }
            return Task.FromResult(resource);
        }

        internal void CheckExists(string id)
        {
            lock (resources)
            {
                // Ids are checked against this in-memory store, so an id made by another
                // BitmovinApi instance or by the real service counts as unknown here and throws.
                if (id == null || !resources.ContainsKey(id)) throw new KeyNotFoundException("Unknown resource: " + id);
            }
        }
    }

    public class ResourceApi<T> where T : BitmovinResource
    {
        protected readonly BitmovinApi api;
        internal ResourceApi(BitmovinApi api) { this.api = api; }
        public Task<T> CreateAsync(T resource) => api.CreateAsync(resource);
    }

    public class EncodingResourceApi<T> where T : BitmovinResource
    {
        protected readonly BitmovinApi api;
        internal EncodingResourceApi(BitmovinApi api) { this.api = api; }

        public Task<T> CreateAsync(string encodingId, T resource)
        {
            api.CheckExists(encodingId);
            return api.CreateAsync(resource);
        }
    }

    public class EncodingApi
    {
        internal EncodingApi(BitmovinApi api)
        {
            Inputs = new InputsApi(api);
            Encodings = new EncodingsApi(api);
            Configurations = new ConfigurationsApi(api);
        }

        public InputsApi Inputs { get; }
        public EncodingsApi Encodings { get; }
        public ConfigurationsApi Configurations { get; }
    }

    public class InputsApi
    {
        internal InputsApi(BitmovinApi api) { Https = new ResourceApi<HttpsInput>(api); }
        public ResourceApi<HttpsInput> Https { get; }
    }

    public class EncodingsApi : ResourceApi<Encoding>
    {
        internal EncodingsApi(BitmovinApi api) : base(api)
        {
            Streams = new StreamsApi(api);
            Muxings = new MuxingsApi(api);
        }

        public StreamsApi Streams { get; }
        public MuxingsApi Muxings { get; }

        public Task<Encoding> StartAsync(string encodingId, StartEncodingRequest request)
        {
            api.CheckExists(encodingId);
            throw new NotSupportedException("Encoding " + encodingId + " cannot start: the Bitmovin cloud encoder is not available in this build.");
        }
    }

    public class StreamsApi : EncodingResourceApi<Stream>
    {
        internal StreamsApi(BitmovinApi api) : base(api) { Thumbnails = new ThumbnailsApi(api); }
        public ThumbnailsApi Thumbnails { get; }
    }

    public class ThumbnailsApi
    {
        private readonly BitmovinApi api;
        internal ThumbnailsApi(BitmovinApi api) { this.api = api; }

        public Task<Thumbnail> CreateAsync(string encodingId, string streamId, Thumbnail thumbnail)
        {
            api.CheckExists(encodingId);
            api.CheckExists(streamId);
            return api.CreateAsync(thumbnail);
        }
    }

    public class MuxingsApi
    {
        internal MuxingsApi(BitmovinApi api) { Mp4 = new EncodingResourceApi<Mp4Muxing>(api); }
        public EncodingResourceApi<Mp4Muxing> Mp4 { get; }
    }

    public class ConfigurationsApi
    {
        internal ConfigurationsApi(BitmovinApi api)
        {
            Audio = new AudioConfigurationsApi(api);
            Video = new VideoConfigurationsApi(api);
        }

        public AudioConfigurationsApi Audio { get; }
        public VideoConfigurationsApi Video { get; }
    }

    public class AudioConfigurationsApi
    {
        internal AudioConfigurationsApi(BitmovinApi api) { Aac = new ResourceApi<AacAudioConfiguration>(api); }
        public ResourceApi<AacAudioConfiguration> Aac { get; }
    }

    public class VideoConfigurationsApi
    {
        internal VideoConfigurationsApi(BitmovinApi api)
        {
            H264 = new ResourceApi<H264VideoConfiguration>(api);
            H265 = new ResourceApi<H265VideoConfiguration>(api);
        }

        public ResourceApi<H264VideoConfiguration> H264 { get; }
        public ResourceApi<H265VideoConfiguration> H265 { get; }
    }

    public class NotificationsApi
    {
        internal NotificationsApi(BitmovinApi api) { Webhooks = new WebhooksApi(api); }
        public WebhooksApi Webhooks { get; }
    }

    public class WebhooksApi
    {
        internal WebhooksApi(BitmovinApi api) { Encoding = new WebhooksEncodingApi(api); }
        public WebhooksEncodingApi Encoding { get; }
    }

    public class WebhooksEncodingApi
    {
        internal WebhooksEncodingApi(BitmovinApi api) { Encodings = new WebhooksEncodingsApi(api); }
        public WebhooksEncodingsApi Encodings { get; }
    }

    public class WebhooksEncodingsApi
    {
        internal WebhooksEncodingsApi(BitmovinApi api) { EncodingStatusChanged = new EncodingStatusChangedApi(api); }
        public EncodingStatusChangedApi EncodingStatusChanged { get; }
    }

    public class EncodingStatusChangedApi
    {
        private readonly BitmovinApi api;
        internal EncodingStatusChangedApi(BitmovinApi api) { this.api = api; }

        public Task<WebhookNotificationWithStreamConditionsRequest> CreateByEncodingIdAsync(string encodingId, WebhookNotificationWithStreamConditionsRequest webhook)
        {
            api.CheckExists(encodingId);
            return api.CreateAsync(webhook);
        }
    }
}
