// Stand-in for DotNetBrowser's navigation (namespaces DotNetBrowser.Navigation and
// DotNetBrowser.Navigation.Events): LoadUrl fetches the page over HTTP (HttpClient) or reads the file,
// keeps its status and HTML in the main frame and raises FrameLoadFinished for it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using DotNetBrowser.Browser;
using DotNetBrowser.Browser.Handlers;
using DotNetBrowser.Engine;
using DotNetBrowser.Frames;
using DotNetBrowser.Logging;
using DotNetBrowser.Navigation.Events;
using DotNetBrowser.Net;
using DotNetBrowser.Net.Handlers;

namespace DotNetBrowser.Navigation
{
    public class BrowserNavigation
    {
        private static readonly HttpClient httpClient = new HttpClient();
        private readonly Browser.Browser browser;
        private readonly Profile profile;
        private readonly List<string> history = new List<string>();
        private int current = -1;

        public event EventHandler<FrameLoadFinishedEventArgs> FrameLoadFinished;

        internal BrowserNavigation(Browser.Browser browser, Profile profile)
        {
            this.browser = browser;
            this.profile = profile;
        }

        /// <summary>Drops any forward entries, like a click on a link does.</summary>
        public Task LoadUrl(string url)
        {
            lock (history)
            {
                history.RemoveRange(current + 1, history.Count - current - 1);
                history.Add(url);
                current = history.Count - 1;
            }

            return LoadAsync(url);
        }

        public bool CanGoBack() => current > 0;

        public bool CanGoForward() => current < history.Count - 1;

        public void GoBack()
        {
            if (CanGoBack())
            {
                _ = LoadAsync(history[--current]);
            }
        }

        public void GoForward()
        {
            if (CanGoForward())
            {
                _ = LoadAsync(history[++current]);
            }
        }

        public Task ReloadAndCheckForRepost()
        {
            return current >= 0 ? LoadAsync(history[current]) : Task.CompletedTask;
        }

        /// <summary>
        /// A load that cannot reach the server or file is logged and raises no FrameLoadFinished.
        /// </summary>
        private async Task LoadAsync(string url)
        {
            if (browser.IsDisposed)
            {
                return;
            }

            var frame = browser.MainFrame;
            try
            {
                // The page is fetched once with HttpClient and its HTML is kept as text, whereas
                // DotNetBrowser loads it in its Chromium engine, which also fetches the page's
                // resources and runs its scripts.
                var uri = Uri.TryCreate(url, UriKind.Absolute, out var parsed) ? parsed : new Uri(Path.GetFullPath(url));
                if (uri.IsFile)
                {
                    var exists = File.Exists(uri.LocalPath);
                    frame.Loaded(url, exists ? 200 : 404, exists ? await File.ReadAllTextAsync(uri.LocalPath).ConfigureAwait(false) : "");
                }
                else
                {
                    using var response = await httpClient.GetAsync(uri).ConfigureAwait(false);
                    var headers = response.Headers.Concat(response.Content.Headers)
                        .Select(h => new HttpHeader(h.Key, h.Value.ToArray())).ToList();
                    profile.Network.ReceiveHeadersHandler?.Handle(new ReceiveHeadersParameters(headers));
                    frame.Loaded(url, (int)response.StatusCode, await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                }
            }
            catch (Exception e)
            {
                // A failed load is only logged in this stub, whereas DotNetBrowser reports it to
                // the application through the FrameLoadFailed event.
                LoggerProvider.Instance.Write(System.Diagnostics.SourceLevels.Warning, $"Failed to load {url}: {e.Message}");
                return;
            }

            browser.InjectJsHandler?.Handle(new InjectJsParameters(frame));
            FrameLoadFinished?.Invoke(this, new FrameLoadFinishedEventArgs(frame, url, frame.StatusCode));
        }
    }
}

namespace DotNetBrowser.Navigation.Events
{
    public class FrameLoadFinishedEventArgs : EventArgs
    {
        public Frame Frame { get; }
        public string ValidatedUrl { get; }
        public int StatusCode { get; }

        public FrameLoadFinishedEventArgs(Frame frame, string validatedUrl, int statusCode)
        {
            Frame = frame;
            ValidatedUrl = validatedUrl;
            StatusCode = statusCode;
        }
    }
}
