using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;
using Calvora.Common.Logging;
using Calvora.EvtaVel.BusinessLayer.Display;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.Files;
using Calvora.EvtaVel.Iclient.Common;
using Calvora.EvtaVel.Iplayer;
using Calvora.EvtaVel.Iplayer.Update;
using Calvora.EvtaVel.Products;
using Calvora.Identity;
using Calvora.ServerFileStore;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace Program.Tests.Player
{
    /// <summary>
    /// The token the player last validated, with its claims.
    /// </summary>
    internal class TestTokenProvider : ITokenProvider
    {
        public string AccessToken => "test-token";
        public DateTimeOffset? LastValidTokenDate { get; set; }
        public TimeSpan? TimeDifference => null;
        public IEnumerable<Claim> LastValidTokenClaims { get; set; } = new List<Claim>();
        /// <summary>
        /// Validity follows only the date: a test makes the token valid by setting
        /// LastValidTokenDate and invalid by setting it back to null; the claims play no part.
        /// </summary>
        public bool Valid => LastValidTokenDate != null;
        /// <summary>
        /// Nothing in this class raises the event, so refresh handlers never run.
        /// </summary>
        public event EventHandler RefreshEvent;
        public void Dispose() { }
        public Task<string> GetAccessTokenAsync(CancellationToken cancellationToken = default) => Task.FromResult(AccessToken);
    }

    /// <summary>
    /// Screens that open nothing; they record what the player sends them.
    /// </summary>
    internal class TestScreenStarter : IScreenStarter, IMediaCapabilities
    {
        public List<TestScreen> Screens { get; } = new List<TestScreen>();
        public IEnumerable<IScreenInstance> Displays => Screens;
        public bool AllowHEVC { get; set; }

        /// <summary>
        /// Every call adds a new screen, even for a display id already started, so a test can count
        /// starts through Screens.
        /// </summary>
        public IScreenInstance Start(DisplayDefinition display, IDefinitionProvider definitionProvider, IFileStoreManager fileStoreManager, ICalvoraLogger calvoraLogger, HttpClient httpClient, bool sendProofOfPlay)
        {
            var screen = new TestScreen { DisplayId = display.Id };
            Screens.Add(screen);
            return screen;
        }

        /// <summary>
        /// Returns the first screen started for the id, or null if there is none; when one display
        /// is started more than once, the earliest screen wins.
        /// </summary>
        public IScreenInstance Get(long displayId) => Screens.FirstOrDefault(s => s.DisplayId == displayId);
        public Task DisposeAsync() => Task.CompletedTask;
        public void UpdateNotificationText(string text) { }
        public Task SendKeyAsync(char key, bool sendKeyDown = true, bool sendKeyPress = true, bool sendKeyUp = true) => Task.CompletedTask;
        /// <summary>
        /// Every decoding and encoding query reports support, so no media is rejected for its
        /// format in tests.
        /// </summary>
        public Task<MediaCapabilitiesDecodingInfo> DecodingInfo(MediaDecodingConfiguration configuration) => Task.FromResult(new MediaCapabilitiesDecodingInfo { Supported = true });
        public Task<MediaCapabilitiesEncodingInfo> EncodingInfo(MediaEncodingConfiguration configuration) => Task.FromResult(new MediaCapabilitiesEncodingInfo { Supported = true });
        public bool ValidateFileVersion(FileGroupVersion version) => true;
    }

    internal class TestScreen : IScreenInstance
    {
        public LicenceStatus? Licence { get; private set; }
        public long DisplayId { get; set; }
        public bool SendProofOfPlay => false;
        public long PlayerId => 0;
        public bool ShouldDisplay { get; set; } = true;
        public Task OpenAsync() => Task.CompletedTask;
        public Task UpdateDefinitionAsync(DisplayDefinition displayDefinition) => Task.CompletedTask;
        public void Close() { }
        public void Restart() { }
        public Task SendPackageUpdateAsync(IplayerUpdate update) => Task.CompletedTask;
        /// <summary>
        /// This is the only state the screen changes: the latest status replaces any earlier one,
        /// and Licence stays null until the first call.
        /// </summary>
        public void UpdateLicence(LicenceStatus status) => Licence = status;
        public void UpdateNotificationText(string text) { }
        public Task SendKeyAsync(char key, bool keyDown = true, bool keyPress = true, bool keyUp = true) => Task.CompletedTask;
    }

    /// <summary>
    /// Keeps the coded logs in memory.
    /// </summary>
    internal class PlayerTestLog : LoggerWithQueue
    {
        public PlayerTestLog() : base(NullLogger.Instance) { }
        /// <summary>
        /// Queued logs are dropped rather than sent, and no default session is given.
        /// </summary>
        protected override Task SendLogs(IEnumerable<Log> logs) => Task.CompletedTask;
        protected override ApplicationSession GetDefaultSession() => null;
    }
}
