/*
 * Hosts the display screens in one shared off-screen Chromium engine and answers media-capability
 * questions for them. The constructor configures the engine's switches, response-header rewriting
 * and proxy, and sets up a UI-thread focus timer. Start adds one BrowserWindow per display id, and
 * later calls fan out to every window. DecodingInfo rejects blacklisted codecs and oversized video
 * itself; otherwise it asks the first window's browser through navigator.mediaCapabilities, and it
 * caches every answer in a static dictionary. DisposeAsync sets a flag that turns Start and the
 * focus check into no-ops, then disposes the windows before the engine.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Avalonia.Threading;
using DotNetBrowser.Engine;
using DotNetBrowser.Handlers;
using DotNetBrowser.Js;
using DotNetBrowser.Logging;
using DotNetBrowser.Net;
using DotNetBrowser.Net.Handlers;
using DotNetBrowser.Net.Proxy;
using Calvora.Common;
using Calvora.Common.Logging;
using Calvora.Identity;
using Calvora.EvtaVel.BusinessLayer.Display;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.Files;
using File = System.IO.File;
using Calvora.EvtaVel.Iclient.Common;
using Calvora.EvtaVel.Iclient.Common.Configuration;
using Calvora.EvtaVel.Iplayer;
using Calvora.ServerFileStore;
using Microsoft.Extensions.Logging;

namespace Calvora.EvtaVel.Iclient.DisplayForm
{
	public class ScreenStarter : IScreenStarter, IMediaCapabilities
	{
		private string _workingDirectory;
		private ILogger _logger;
		private ITokenProvider _tokenProvider;
		private readonly ILogger analyticsLogger;
		public IDefinitionProvider DefinitionProvider { get; private set; }
		public IFileStoreManager FileStoreManager { get; private set; }
		private readonly IEngine engine;
		private readonly DispatcherTimer focusTimer;
		private bool disposed = false;
		/// <summary>
		/// Shared by all instances and keyed by the JSON form of a MediaDecodingConfiguration, so a
		/// repeated request is answered from memory.
		/// </summary>
		private static readonly ConcurrentDictionary<string, MediaCapabilitiesDecodingInfo> decodingInfoCache = new ConcurrentDictionary<string, MediaCapabilitiesDecodingInfo>();
		/// <summary>
		/// Group 1 is the MIME type and group 2 the codecs list; for video/mp4;
		/// codecs="hvc1.1.6.L93" group 2 is hvc1.1.6.L93.
		/// </summary>
		private static readonly Regex contentTypeRegex = new Regex(@"([^;]+)(?:\s*;\s*codecs\s*=\s*['""]?([^'""\n]+)['""]?)");
		private List<BrowserWindow> _screens = new List<BrowserWindow>();

		private const string chromiumLogFilePath = "logs/chromium_log.txt";

		public bool HasHighResolutionDisplay { get => false; }
		/// <summary>
		/// With HasHighResolutionDisplay fixed at false this is always 1920, the pixel limit for
		/// media width and height.
		/// </summary>
		public int MediaMaxSize { get => HasHighResolutionDisplay ? 4096 : 1920; }
		public ScreenStarter(string workingDirectory, ITokenProvider tokenProvider, ILogger? logger = null, ILogger analyticsLogger = null)
		{
			this._workingDirectory = workingDirectory;
			this._logger = logger;
			this._tokenProvider = tokenProvider;
			this.analyticsLogger = analyticsLogger;

			// Calls OnFocusTimerTick at one-second intervals on the UI thread at background
			// priority.
			focusTimer = new DispatcherTimer(TimeSpan.FromSeconds(1d), DispatcherPriority.Background, Avalonia.Threading.Dispatcher.UIThread, OnFocusTimerTick);

			// Chromium logs at warning level to logs/chromium_log.txt, which CleanUpLogs rotates
			// each time a screen starts.
			LoggerProvider.Instance.Level = System.Diagnostics.SourceLevels.Warning;
			LoggerProvider.Instance.FileLoggingEnabled = true;
			LoggerProvider.Instance.OutputFile = Path.Combine(Directory.GetCurrentDirectory(), chromiumLogFilePath);
			var options = new EngineOptions.Builder()
			{
				AutoplayEnabled = true,
				ChromiumDirectory = Path.Combine(Directory.GetCurrentDirectory(), "Chromium/bin"),
				UserDataDirectory = Path.Combine(Directory.GetCurrentDirectory(), "Chromium/UserData"),
				RenderingMode = RenderingMode.OffScreen,
				TouchMenuDisabled = true,
				WebSecurityDisabled = true,
				ChromiumSwitches =
				{
					"--remote-allow-origins=http://localhost:9998",
					"--remote-debugging-port=0"
				},
				ProprietaryFeatures = ProprietaryFeatures.H264 | ProprietaryFeatures.AAC | ProprietaryFeatures.MP3,
				RemoteDebuggingPort = IclientGlobalConfiguration.Debug ? 9998U : 0U
			};

			// Set only when a command-line file was read without error. If reading fails partway,
			// switches already added stay in the options, and the Linux defaults below are applied
			// as well.
			bool isCommandLineAdded = false;
			try
			{
				if (File.Exists("chromium-commandline.txt"))
				{
					isCommandLineAdded = true;
					// Each non-empty line becomes one switch exactly as written.
					var commandLineArgs = File.ReadAllText("chromium-commandline.txt").Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
					foreach (var commandLineArg in commandLineArgs)
					{
						options.ChromiumSwitches.Add(commandLineArg);
					}
				}
				// Used for bakwards compatibility
				else if (File.Exists("cef-commandline.txt"))
				{
					isCommandLineAdded = true;
					// Lines in this file carry no leading dashes, so each gets --; a line
					// disable-gpu becomes --disable-gpu. The file is read only when
					// chromium-commandline.txt is absent.
					var commandLineArgs = File.ReadAllText("cef-commandline.txt").Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
					foreach (var commandLineArg in commandLineArgs)
					{
						options.ChromiumSwitches.Add("--" + commandLineArg);
					}
				}
			}
			catch (Exception ex)
			{
				isCommandLineAdded = false;
				_logger?.LogWarning(ex, "Failed to read chromium command line file");
			}

			// The Linux defaults for VA-API video decoding and a basic password store apply only
			// when no command-line file supplied switches.
			if (!isCommandLineAdded && RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
			{
				options.ChromiumSwitches.Add("--enable-features=VaapiVideoDecodeLinuxGL,VaapiIgnoreDriverChecks,AcceleratedVideoDecodeLinuxGL,AcceleratedVideoDecodeLinuxZeroCopyGL");
				options.ChromiumSwitches.Add("-password-store=basic");
				options.ChromiumSwitches.Add("--disable-features=DbusSecretPortal,UseFreedesktopSecretKeyProvider,SecretPortalKeyProviderUseForEncryption,UseFreedesktopSecretKeyProviderForEncryption");
			}

			engine = EngineFactory.Create(options.Build());
			// Runs for every response and strips framing restrictions so pages can be embedded.
			// For example, Content-Security-Policy: default-src 'self'; frame-ancestors 'none'
			// comes back as default-src 'self'.
			engine.Profiles.Default.Network.ReceiveHeadersHandler = new Handler<ReceiveHeadersParameters, ReceiveHeadersResponse>(p =>
			{
				// Remove iframe blocking headers to be able to embed the iplayer in a div
				var headers = p.Headers.Cast<HttpHeader>().ToList();
				var csp = headers.FirstOrDefault(h => h.Name.Equals("Content-Security-Policy", StringComparison.OrdinalIgnoreCase));
				if (csp != null)
				{
					headers.Remove(csp);
					var cspValues = csp.Values.Select(v =>
					{
						// Directives are trimmed and matched case-sensitively, and the ones that
						// remain are rejoined with no spaces.
						return string.Join(";", v.Split(';').Select(d => d.Trim()).Where(d => !d.StartsWith("frame-ancestors")));
					}).ToList();

					if (cspValues.Any())
					{
						headers.Add(new HttpHeader("Content-Security-Policy", string.Join(";", cspValues)));
					}
				}

				headers.RemoveAll(h => h.Name.Equals("X-Frame-Options", StringComparison.OrdinalIgnoreCase));
				// Any existing value is dropped, so exactly one wildcard header goes out.
				headers.RemoveAll(h => h.Name.Equals("Access-Control-Allow-Origin", StringComparison.OrdinalIgnoreCase));
				headers.Add(new HttpHeader("Access-Control-Allow-Origin", "*"));
				return ReceiveHeadersResponse.OverrideHeaders(headers);
			});

			engine.Profiles.Default.SpellChecker.Enabled = false;
			var proxyEnv = System.Environment.GetEnvironmentVariable("https_proxy");
			if (!string.IsNullOrEmpty(proxyEnv))
			{
				engine.Profiles.Default.Proxy.Settings = new CustomProxySettings("https=" + proxyEnv.Replace("https://", "", StringComparison.OrdinalIgnoreCase), "");
			}
			else
			{
				engine.Profiles.Default.Proxy.Settings = new SystemProxySettings();
			}
		}

		public IEnumerable<IScreenInstance> Displays
		{
			get => _screens.AsReadOnly();
		}

		public IScreenInstance Get(long displayId)
		{
			return _screens.FirstOrDefault(s => s.DisplayId == displayId);
		}

		/// <summary>
		/// Returns null once disposed and throws InvalidOperationException for a display id that
		/// has already started. The window is built synchronously on the UI thread. The definition
		/// provider and file store from the latest call replace the earlier ones.
		/// </summary>
		public IScreenInstance Start(DisplayDefinition display, IDefinitionProvider definitionProvider, IFileStoreManager fileStoreManager, ICalvoraLogger calvoraLogger, HttpClient httpClient, bool sendProofOfPlay)
		{

			if (disposed)
			{
				return null;
			}

			try
			{
				// Log rotation failures are only logged, so they never block a screen from
				// starting.
				CleanUpLogs();
			}
			catch (Exception ex)
			{
				_logger?.LogWarning(ex, "Failed to cleanup chromium logs");
			}

			DefinitionProvider = definitionProvider;
			FileStoreManager = fileStoreManager;


			if (Get(display.Id) != null)
			{
				throw new InvalidOperationException();
			}
			BrowserWindow screen = null;

			Dispatcher.UIThread.Invoke(() =>
			{
				screen = new BrowserWindow(this.engine, display, calvoraLogger, _logger, analyticsLogger);
			});
			this._screens.Add(screen);

			return screen;
		}

		public void UpdateNotificationText(string text)
		{
			_screens.ForEach(s => s.UpdateNotificationText(text));
		}

		/// <summary>
		/// Marks the instance disposed first so Start and ValidateFocusAsync return early. Each
		/// window is disposed separately, so one failure does not stop the others, and the shared
		/// engine is disposed last.
		/// </summary>
		public async Task DisposeAsync()
		{
			disposed = true;
			try
			{
				focusTimer.Stop();
				focusTimer.Tick -= OnFocusTimerTick;
			}
			catch (Exception e)
			{
				_logger?.LogError(e, "Failed to dispose focusTimer");
			}


			foreach (var screen in _screens)
			{
				try
				{
					await screen.DisposeAsync();
				}
				catch (Exception)
				{
					_logger?.LogError("Failed to dispose of {0}", screen);
				}
			}

			this.engine.Dispose();
		}


		/// <summary>
		/// Builds one trimmed codec prefix per line of formats-blacklist.txt, plus hev1 and hvc1
		/// when AllowHEVC is false. DecodingInfo keeps the result for the life of the instance, so
		/// changing AllowHEVC after the first call has no effect.
		/// </summary>
		private List<string> ReadBlacklistedMediatypes()
		{
			var blacklistedFormats = new List<string>();
			if (File.Exists("formats-blacklist.txt"))
			{
				var fileText = File.ReadAllText("formats-blacklist.txt").Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
				foreach (var format in fileText)
				{
					blacklistedFormats.Add(format.Trim());
				}
			}

			if (!AllowHEVC)
			{
				blacklistedFormats.Add("hev1");
				blacklistedFormats.Add("hvc1");
			}

			return blacklistedFormats;
		}

		private List<string> blacklistedFormats = null;

		/// <summary>
		/// A blacklisted codec, or video wider or taller than MediaMaxSize, yields an unsupported
		/// result without asking the browser; otherwise the first screen's browser evaluates the
		/// request. The finally caches every result built, rejections included, while a thrown
		/// error leaves the cache untouched so a later call tries again.
		/// </summary>
		public async Task<MediaCapabilitiesDecodingInfo> DecodingInfo(MediaDecodingConfiguration configuration)
		{
			if (this.blacklistedFormats == null)
			{
				this.blacklistedFormats = ReadBlacklistedMediatypes();
			}

			// Nulls are omitted and enums written as camelCase strings so the JSON suits
			// navigator.mediaCapabilities.decodingInfo; the same text is the cache key.
			var serialized = System.Text.Json.JsonSerializer.Serialize(configuration, new JsonSerializerOptions()
			{
				DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull,
				Converters =
				{
					new JsonStringEnumConverter(JsonNamingPolicy.CamelCase, allowIntegerValues: true)
				}
			});


			if (decodingInfoCache.TryGetValue(serialized, out var existingValue))
			{
				return existingValue;
			}

			MediaCapabilitiesDecodingInfo decodingInfo = null;


			try
			{
				if (blacklistedFormats.Any() && configuration?.Video != null)
				{
					var match = contentTypeRegex.Match(configuration.Video.ContentType);
					string codecsInfo = match.Groups[2].Value;

					// Case-insensitive prefix match: a blacklist entry hvc1 matches the codec
					// hvc1.1.6.L93.
					if (blacklistedFormats.Any(f => codecsInfo.StartsWith(f, StringComparison.OrdinalIgnoreCase)))
					{
						decodingInfo = new MediaCapabilitiesDecodingInfo()
						{
							Configuration = configuration,
							Supported = false,
							Smooth = false,
							PowerEfficient = false
						};

						return decodingInfo;
					}
				}

				// For example, a 3840x2160 video exceeds the 1920 limit and is reported
				// unsupported.
				if (configuration?.Video?.Width > MediaMaxSize
					|| (configuration?.Video?.Height > MediaMaxSize))
				{
					decodingInfo = new MediaCapabilitiesDecodingInfo()
					{
						Configuration = configuration,
						Supported = false,
						Smooth = false,
						PowerEfficient = false
					};

					return decodingInfo;
				}

				// Waits up to 120 tries of 500 ms each, about a minute, for the first screen's
				// browser to exist, then throws.
				for (int i = 0; i < 120; i++)
				{
					if (this._screens.FirstOrDefault()?.browser != null)
					{
						// The serialized JSON is inserted directly as the argument's object
						// literal.
						var resutlt = await this._screens.First().browser.MainFrame.ExecuteJavaScript<IJsPromise>("navigator.mediaCapabilities.decodingInfo(" + serialized + ")");

						var completionSource = new TaskCompletionSource<IJsObject>();
						// Bridges the JavaScript promise to a task; a rejection surfaces as
						// InvalidOperationException and is not cached.
						resutlt.Then(o =>
						{
							completionSource.SetResult(o as IJsObject);
						}, e =>
						{
							completionSource.SetException(new InvalidOperationException("Failed to validate media capabilities"));
						});

						var jsResult = await completionSource.Task;
						// The three boolean properties are cast directly from the returned JS
						// object.
						decodingInfo = new MediaCapabilitiesDecodingInfo()
						{
							Configuration = configuration,
							PowerEfficient = (bool)jsResult.Properties["powerEfficient"],
							Smooth = (bool)jsResult.Properties["smooth"],
							Supported = (bool)jsResult.Properties["supported"]
						};

						_logger?.LogInformation("MediaCapabilities DecodingInfo request ({Request}): {Result}", serialized, System.Text.Json.JsonSerializer.Serialize(decodingInfo));
						return decodingInfo;
					}
					await Task.Delay(500).ConfigureAwait(false);
				}

				throw new InvalidOperationException("Failed to get mediaCapabilities");
			}
			finally
			{
				if (decodingInfo != null)
				{
					decodingInfoCache.TryAdd(serialized, decodingInfo);
				}
			}
		}

		public Task<MediaCapabilitiesEncodingInfo> EncodingInfo(MediaEncodingConfiguration configuration)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// SVG is accepted at any size. The listed raster image and audio types pass only when
		/// neither dimension exceeds MediaMaxSize, and every other MIME type, video included, is
		/// rejected.
		/// </summary>
		public bool ValidateFileVersion(FileGroupVersion version)
		{
			var mt = version.MimeType;
			switch (mt)
			{
				case "image/svg+xml":
					return true;
				case "image/jpeg":
				case "image/png":
				case "image/apng":
				case "image/gif":
				case "image/webp":
				case "audio/wav":
				case "audio/mp4":
				case "audio/mpeg":
				case "audio/ogg":
				case "audio/flac":
					if (version.Width > MediaMaxSize
						|| version.Height > MediaMaxSize)
					{
						return false;
					}
					return true;
			}

			return false;
		}

		/// <summary>
		/// Keys go to the screens one at a time in start order, each awaited before the next.
		/// </summary>
		public async Task SendKeyAsync(char key, bool sendKeyDown = true, bool sendKeyPress = true, bool sendKeyUp = true)
		{
			foreach (var display in _screens)
			{
				await display.SendKeyAsync(key, sendKeyDown, sendKeyPress, sendKeyUp);
			}
		}

		private static void CleanUpLogs()
		{
			var directory = Path.Combine(Directory.GetCurrentDirectory(), "logs" + Path.DirectorySeparatorChar);
			var filePath = Path.Combine(Directory.GetCurrentDirectory(), chromiumLogFilePath);
			if (File.Exists(filePath))
			{
				var fileInfo = new FileInfo(filePath);
				// 1024 * 1024 * 10 is 10,485,760 bytes. Past that, the log is gzipped to
				// logs/chromium.<UTC creation time>.log.gz and then deleted.
				if (fileInfo.Length > (1024 * 1024 * 10))
				{
					// CreateNew fails if an archive with the same timestamp already exists; the
					// finally deletes the live log even when compression throws.
					try
					{
						using FileStream originalFile = File.OpenRead(filePath);
						using FileStream compressedFile = File.Open($"{directory}chromium.{fileInfo.CreationTimeUtc.ToString("yyyyMMddHHmmssfff")}.log.gz", FileMode.CreateNew, FileAccess.ReadWrite, FileShare.Read);
						using GZipStream compressor = new(compressedFile, CompressionLevel.Optimal);
						originalFile.CopyTo(compressor);
					}
					finally
					{
						File.Delete(filePath);
					}
				}
			}

			// The yyyyMMddHHmmssfff stamp sorts chronologically as text, so a descending name sort
			// keeps the ten newest archives and deletes the rest.
			var backupFiles =
					Directory.GetFiles(directory, "chromium.*.log.gz")
							.OrderByDescending(f => f)
							.Skip(10)
							.ToList();

			foreach (var backupFile in backupFiles)
			{
				File.Delete(backupFile);
			}
		}

		public async Task ValidateFocusAsync()
		{
			if (disposed)
			{
				return;
			}

			// Picks the Main or PrimaryAudio screen nearest the origin, breaking ties by the lower
			// display id; screens in other focus modes are never focused.
			var screenForFocus = this._screens
				.Where(s => s != null)
				.OrderBy(s => s.DistanceFromOriginSquared)
				.ThenBy(s => s.DisplayId)
				.FirstOrDefault(s => s.Display.FocusMode == FocusMode.Main || s.Display.FocusMode == FocusMode.PrimaryAudio);

			if (screenForFocus == null || (screenForFocus.Display.FocusMode != FocusMode.Main && screenForFocus.Display.FocusMode != FocusMode.PrimaryAudio))
			{
				return;
			}

			try
			{
				// A focus failure is only logged as a warning, and the next tick tries again.
				await screenForFocus.FocusWindowAsync();
			}
			catch (Exception e)
			{
				_logger?.LogWarning(e, "Failed to focus main display");
			}
		}

		private void OnFocusTimerTick(object sender, EventArgs e)
		{
			// Starts the focus check each tick; focusing errors are handled inside
			// ValidateFocusAsync.
			ValidateFocusAsync();
		}

		/// <summary>
		/// Read only when the blacklist is first built; false adds hev1 and hvc1 to it.
		/// </summary>
		public bool AllowHEVC { get; set; } = false;
	}
}
