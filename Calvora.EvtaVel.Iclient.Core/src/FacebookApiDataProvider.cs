/*
 * Supplies Facebook page data for clips by fetching it through an injected proxy client rather
 * than from Facebook directly. The FacebookDataProvider base receives the logger, tracker,
 * scheduler, cache and HTTP client. The proxy client is kept here for GetDataAsync, which turns a
 * clip's load options into one proxy request and reads the JSON body as the result.
 * GetConfigurationFields lists the configuration keys this provider exposes.
 */
using Calvora.Api.Client;
using Calvora.Common.Logging;
using Calvora.Common.Scheduler;
using Calvora.Common.Utils;
using Calvora.EvtaVel.BusinessLayer.Caching;
using Calvora.EvtaVel.BusinessLayer.Configuration;
using Calvora.EvtaVel.BusinessLayer.DataProviders;
using Calvora.EvtaVel.BusinessLayer.Scheduler;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Data.Facebook;
using Calvora.EvtaVel.Playlist.Clips;
using Calvora.EvtaVel.Template;
using Microsoft.Extensions.Options;

namespace Calvora.EvtaVel.Iclient.Core;

[DataProviderDefinition("FacebookApiDataProvider", "14e1d118-e104-4772-b09c-e6079a844967", false)]
public class FacebookApiDataProvider : FacebookDataProvider
{
    /// <summary>
    /// Used by every GetDataAsync call; it is null when the constructor gets none.
    /// </summary>
    private readonly IProxyClient proxyClient;

    public FacebookApiDataProvider(ICalvoraLogger logger, ExternalDataUpdateTracker updateTracker = null, IScheduler scheduler = null, ICachingStore cachingStore = null, HttpClient httpClient = null, IProxyClient proxyClient = null)
        : base(logger, updateTracker, scheduler, cachingStore, httpClient, null) // No options for iClient
    {
        this.proxyClient = proxyClient;
    }

    /// <summary>
    /// Builds a new list on each call with twelve keys. All are plain text except PageId, typed
    /// FacebookPage, and FacebookButton, typed FacebookButton.
    /// </summary>
    public static IEnumerable<ConfigurationField> GetConfigurationFields()
    {
        return new List<ConfigurationField>
        {
            new ConfigurationField{ FieldType = DynamicFieldType.Text, KeyName = "UserId" },
            new ConfigurationField{ FieldType = DynamicFieldType.Text, KeyName = "UserEmail" },
            new ConfigurationField{ FieldType = DynamicFieldType.Text, KeyName = "FacebookName" },
            new ConfigurationField{ FieldType = DynamicFieldType.Text, KeyName = "AccessToken" },
            new ConfigurationField{ FieldType = DynamicFieldType.Text, KeyName = "TokenType" },
            new ConfigurationField{ FieldType = DynamicFieldType.Text, KeyName = "ExpiresIn" },
            new ConfigurationField{ FieldType = DynamicFieldType.Text, KeyName = "EvvavioUserId" },
            new ConfigurationField{ FieldType = DynamicFieldType.Text, KeyName = "EvvavioUserName" },
            new ConfigurationField{ FieldType = DynamicFieldType.Text, KeyName = "PageToken" },
            new ConfigurationField{ FieldType = DynamicFieldType.Text, KeyName = "PageName" },
            new ConfigurationField{ FieldType = DynamicFieldType.FacebookPage, KeyName = "PageId" },
            new ConfigurationField{ FieldType = DynamicFieldType.FacebookButton, KeyName = "FacebookButton" },
        };
    }

    protected override async Task<FacebookWithModificationDate> GetDataAsync(FacebookClip clip)
    {
        try
        {
            // Joins the attribute names with commas, so message and picture become
            // "message,picture"; an empty set gives an empty string.
            var attributesToLoad = string.Join(",", clip.GetAttributesToLoad());

            // The proxy call needs the provider id as a value, so a clip without one fails here
            // before any request is sent.
            if (clip.DataProviderId == null) throw new InvalidOperationException("Missing dataprovider id");

            // Sends the post count, the display period as its integer value, the day count and the
            // attribute list. The response is disposed only after its body is read below.
            using var response = await proxyClient.GetFacebookPageAsync(clip.DataProviderId.Value, clip.AmountOfPostsToLoad, (int)clip.PeriodToDisplay,
                clip.NumberOfDays, attributesToLoad).ConfigureAwait(false);

            // A 206 status yields null, and the body is not read.
            if (response.StatusCode == 206) return null;

            return StreamUtils.DeserializeJsonFromStream<FacebookWithModificationDate>(response.Stream);
        }
        catch (Exception)
        {
            throw;
        }
    }
}
