// Stand-in for DotNetBrowser's engine (namespace DotNetBrowser.Engine): EngineFactory, EngineOptions,
// IEngine and its default profile. No Chromium process is started; browsers load pages themselves.
using System;
using System.Collections.Generic;
using DotNetBrowser.Browser;
using DotNetBrowser.Handlers;
using DotNetBrowser.Net.Handlers;
using DotNetBrowser.Net.Proxy;

namespace DotNetBrowser.Engine
{
    public enum RenderingMode
    {
        HardwareAccelerated,
        OffScreen
    }

    [Flags]
    public enum ProprietaryFeatures
    {
        None = 0,
        H264 = 1,
        AAC = 2,
        MP3 = 4
    }

    public class EngineOptions
    {
        public RenderingMode RenderingMode { get; private init; }

        public class Builder
        {
            public string ChromiumDirectory { get; set; }
            public string UserDataDirectory { get; set; }
            public RenderingMode RenderingMode { get; set; }
            public bool TouchMenuDisabled { get; set; }
            public bool WebSecurityDisabled { get; set; }
            public bool AutoplayEnabled { get; set; }
            public ProprietaryFeatures ProprietaryFeatures { get; set; }
            public uint RemoteDebuggingPort { get; set; }
            public List<string> ChromiumSwitches { get; } = new List<string>();

            /// <summary>
            /// Only RenderingMode reaches the built options. The Chromium and user data
            /// directories, switches, proprietary features, debugging port and flags are dropped,
            /// unlike the library, whose EngineOptions carries them to the Chromium process.
            /// </summary>
            public EngineOptions Build()
            {
                return new EngineOptions { RenderingMode = RenderingMode };
            }
        }
    }

    public interface IEngine : IDisposable
    {
        EngineOptions Options { get; }
        Profiles Profiles { get; }
        IBrowser CreateBrowser();
    }

    public static class EngineFactory
    {
        public static IEngine Create(EngineOptions options)
        {
            return new Engine(options);
        }
    }

    internal class Engine : IEngine
    {
        private readonly List<IBrowser> browsers = new List<IBrowser>();

        public EngineOptions Options { get; }
        public Profiles Profiles { get; } = new Profiles();

        public Engine(EngineOptions options)
        {
            Options = options;
        }

        public IBrowser CreateBrowser()
        {
            var browser = new Browser.Browser(this, Profiles.Default);
            lock (browsers)
            {
                browsers.Add(browser);
            }

            return browser;
        }

        /// <summary>Disposing the engine disposes every browser it created.</summary>
        public void Dispose()
        {
            lock (browsers)
            {
                browsers.ForEach(b => b.Dispose());
                browsers.Clear();
            }
        }
    }

    public class Profiles
    {
        public Profile Default { get; } = new Profile();
    }

    public class Profile
    {
        public ProxyConfiguration Proxy { get; } = new ProxyConfiguration();
        public NetworkConfiguration Network { get; } = new NetworkConfiguration();
        public SpellCheckerConfiguration SpellChecker { get; } = new SpellCheckerConfiguration();
    }

    public class ProxyConfiguration
    {
        /// <summary>Kept only; page requests go through HttpClient, which follows the system proxy.</summary>
        public ProxySettings Settings { get; set; }
    }

    public class NetworkConfiguration
    {
        /// <summary>Called with the response headers of every page load.</summary>
        public IHandler<ReceiveHeadersParameters, ReceiveHeadersResponse> ReceiveHeadersHandler { get; set; }
    }

    public class SpellCheckerConfiguration
    {
        public bool Enabled { get; set; } = true;
    }
}
