/*
 * An Avalonia window hosts a DotNetBrowser view that shows the local player page for one display
 * definition. The constructor creates the browser, declines or cancels its popups, dialogs,
 * context menus and downloads, and wires the closing and resize handling. OpenAsync sizes and
 * shows the window and loads the page on the UI thread, then connects to Chromium's DevTools
 * socket to log media decoding problems. Updates reach the page as jQuery events carrying a rising
 * counter, and a refresh update reloads the page instead. DisposeAsync sets the exiting flag
 * before teardown, so the closing that follows does not request application exit.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Input.Raw;
using Avalonia.Markup.Xaml;
using Avalonia.Threading;
using ChromeProtocol.Domains;
using DotNetBrowser;
using DotNetBrowser.Browser;
using DotNetBrowser.Browser.Dialogs.Handlers;
using DotNetBrowser.Browser.Events;
using DotNetBrowser.Browser.Handlers;
using DotNetBrowser.Downloads.Handlers;
using DotNetBrowser.Handlers;
using DotNetBrowser.Input;
using DotNetBrowser.Input.Keyboard.Events;
using DotNetBrowser.UserData.Handlers;
using Calvora.Common.Logging;
using Calvora.EvtaVel.BusinessLayer.Display;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.Iclient.Common;
using Calvora.EvtaVel.Iclient.Common.Configuration;
using Calvora.EvtaVel.Iclient.Common.Logging;
using Calvora.EvtaVel.Iclient.Core;
using Calvora.EvtaVel.Iplayer.Update;
using Calvora.EvtaVel.Iplayer;
using Calvora.EvtaVel.Products;
using Calvora.EvtaVel.Transport;
using Calvora.ServerFileStore;
using ChromeProtocol.Runtime.Messaging.WebSockets;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Text.Json;
using System.Linq;
using System.Net.WebSockets;
using System.Threading.Tasks;
using Avalonia.Platform;
using Avalonia.Platform.Storage;
using ChromeProtocol.Core;
using ChromeProtocol.Runtime.Messaging;
using System.Threading;
using Microsoft.Extensions.Logging;
using static ChromeProtocol.Domains.Media;
using PlayerMessagesLogged = ChromeProtocol.Domains.Media.PlayerMessagesLogged;

namespace Calvora.EvtaVel.Iclient;

public partial class BrowserWindow : Window, IScreenInstance
{
    private readonly IplayerLogTranslator iplayerLogTranslator;
    internal readonly IBrowser browser;

    /// <summary>
    /// Current definition, replaced by UpdateDefinitionAsync and read by the page URL, sizing and
    /// focus code.
    /// </summary>
    public DisplayDefinition Display { get; private set; }
    /// <summary>
    /// Incremented atomically for each non-empty update and passed to the page as that update's
    /// number, so the first update sent carries 1.
    /// </summary>
    private long updateCounter;
    /// <summary>
    /// Set by DisposeAsync so the Closing handler does not ask the application to exit.
    /// </summary>
    private bool exiting;
    /// <summary>
    /// Set when Closing fires; from then on FocusWindowAsync does nothing.
    /// </summary>
    private bool closing;
    /// <summary>
    /// Set at the end of each focus pass that gets that far; with FocusMode.AfterFirst, later
    /// passes stop early.
    /// </summary>
    private bool firstFocusDone;
    /// <summary>
    /// Read by FocusWindowAsync; while it is false, each focus pass also focuses the browser.
    /// </summary>
    private bool browserHasFocus;

    /// <summary>
    /// Browser-level DevTools connection made in ConnectAsync; it stays null if the connect fails
    /// before it is assigned.
    /// </summary>
    private DefaultProtocolClient browserClient;
    /// <summary>
    /// Session scoped to the attached page target; the media event subscriptions go through it.
    /// </summary>
    private IScopedProtocolClient pageClient;
    private readonly ILogger logger;

    /// <summary>
    /// Changed only by transport updates whose component asks to close the display when there are
    /// no trips.
    /// </summary>
    public bool ShouldDisplay { get; set; } = true;

    public long DisplayId => Display.Id;

    public IFileStoreManager FileStoreManager { get; private set; }

    /// <summary>
    /// Lets one UpdateDefinitionAsync call at a time replace Display.
    /// </summary>
    private SemaphoreSlim _DefinitionSemaphore = new SemaphoreSlim(1, 1);

    /// <summary>
    /// In this class it is only tested for null in SendPackageUpdateAsync; while it is null,
    /// updates are counted but not delivered.
    /// </summary>
    internal ConcurrentDictionary<long, IplayerUpdate> Updates = new();
    /// <summary>
    /// DevTools event subscriptions, disposed and cleared in DisposeAsync.
    /// </summary>
    private List<IDisposable> subscriptions = new();


    /// <summary>
    /// Player page for this display on the local server; display 7 gives the base URL followed by
    /// /index/7.
    /// </summary>
    public string IplayerUrl => $"{IclientGlobalConfiguration.LocalServerBaseUrl}/index/{DisplayId}";

    public long PlayerId => Display.PlayerId;
    public bool SendProofOfPlay { get; }

    /// <summary>
    /// Leaves browser, logger and Display unset, so the members that use them cannot work on an
    /// instance built this way.
    /// </summary>
    public BrowserWindow()
    {
    }

    /// <summary>
    /// The browser and its handlers are set up before InitializeComponent runs, and the view is
    /// bound to the browser only afterwards, because BrowserView is null until the markup has been
    /// loaded.
    /// </summary>
    public BrowserWindow(DotNetBrowser.Engine.IEngine engine, DisplayDefinition display, ICalvoraLogger calvoraLogger, ILogger logger, ILogger analyticsLogger)
    {
        this.logger = logger;
        Display = display;
        iplayerLogTranslator = new IplayerLogTranslator();

        browser = engine.CreateBrowser();
        // Terminations other than AppCrashed close the window; see
        // Browser_RenderProcessTerminated.
        browser.RenderProcessTerminated += Browser_RenderProcessTerminated;
        browser.Zoom.Enabled = false;

        // Declining the profile update and save prompts and closing any context menu keep browser
        // UI off the display.
        browser.UserDataProfiles.UpdateUserDataProfileHandler = new Handler<UpdateUserDataProfileParameters, UpdateUserDataProfileResponse>(p => UpdateUserDataProfileResponse.Decline);
        browser.UserDataProfiles.SaveUserDataProfileHandler = new Handler<SaveUserDataProfileParameters, SaveUserDataProfileResponse>(p => SaveUserDataProfileResponse.Decline);
        browser.ShowContextMenuHandler = new Handler<ShowContextMenuParameters, ShowContextMenuResponse>(p => ShowContextMenuResponse.Close());

        HandleBrowserPopupAndDialog();

        Closing += (sender, e) =>
        {
            // Recorded first, so a focus request during shutdown is skipped.
            closing = true;
            // Closing a display ends the application, unless the window goes because the
            // application is already exiting.
            if (!exiting)
            {
                AppLifeTimeManager.ExitRequested(this);
            }
        };
        // Only modes other than Standard react to resizes, by reapplying the configured geometry.
        Resized += BrowserWindow_Resized;

        InitializeComponent();

        // Must follow InitializeComponent, which assigns BrowserView.
        BrowserView.InitializeFrom(browser);
    }

    /// <summary>
    /// Called off the UI thread: the window is sized, shown and given the player page on the UI
    /// thread, then the media logs are connected.
    /// </summary>
    public async Task OpenAsync()
    {
        // InvokeAsync waits until the window is shown and the load has been requested, so
        // ConnectAsync runs after that.
        await Dispatcher.UIThread.InvokeAsync(() =>
        {
            UpdateScreenSize();
            Show();
            LoadPage(IplayerUrl);
        });

        // Connect failures are logged inside ConnectAsync and do not fail OpenAsync.
        await ConnectAsync();
    }

    private async Task ConnectAsync()
    {
        try
        {
            var chromePortFile = File.ReadAllLines("Chromium/UserData/DevToolsActivePort");
            var debuggerUrl = new Uri($"ws://127.0.0.1:{chromePortFile[0]}{chromePortFile[1]}");
            browserClient = new DefaultProtocolClient(debuggerUrl, this.logger);
            await browserClient.ConnectAsync();

            // used for debugging purposes to ascertain the GPU
            var gpuInfo = await browserClient.SendCommandAsync(SystemInfo.GetInfo());
            this.logger.LogInformation("GPU info: {info}", gpuInfo.Gpu.FeatureStatus.ToJsonString());

            // Only page targets are kept. If there are none, browserInfo is null, reading its
            // TargetId throws, and the catch logs the failure.
            var targets = (await browserClient.SendCommandAsync(Target.GetTargets()))
                .TargetInfos.Where(target => target.Type == "page").ToList();

            var browserInfo = targets.FirstOrDefault(info => info.Type == "page");
            // flatten: true carries the session's messages over the same socket, and CreateScoped
            // addresses them by the returned session id.
            var attachResult =
                await browserClient.SendCommandAsync(Target.AttachToTarget(browserInfo.TargetId, flatten: true));
            pageClient = browserClient.CreateScoped(attachResult.SessionId.Value);
            // Player events arrive only after Media.enable on this session.
            await pageClient.SendCommandAsync(Media.Enable());

            subscriptions.Add(
                pageClient.SubscribeSync<PlayerMessagesLogged>(changed =>
                {
                    // Every level except info and debug, such as warning or error, is logged as a
                    // warning.
                    foreach (var message in changed.Messages.Where(m => m.Level != "info" && m.Level != "debug"))
                    {
                        this.logger.LogWarning("Media decoding warning: {Message}", message.Message);
                    }
                }));

            subscriptions.Add(
                pageClient.SubscribeSync<PlayerPropertiesChanged>(changed =>
                {
                    // Properties are matched by name; a missing one gives null, so only an
                    // explicit "false" decoder value produces the warning.
                    PlayerPropertyType? usePlatformVideoDecoder = changed.Properties.FirstOrDefault(p => p.Name == "kIsPlatformVideoDecoder");
                    PlayerPropertyType? iframePage = changed.Properties.FirstOrDefault(p => p.Name == "kFrameTitle");
                    if (usePlatformVideoDecoder?.Value == "false")
                    {
                        this.logger.LogWarning("A video on page {Page} is being decoded without hardware acceleration", iframePage);
                    }
                }));
        }
        catch (Exception e)
        {
            this.logger?.Log(LogLevel.Error, e, "Failed to initialize devtools");
        }
    }

    /// <summary>
    /// An AppCrashed status is ignored. Any other termination sets exit code 1 and closes the
    /// window on the UI thread, and unless the application is already exiting, Closing then
    /// requests exit.
    /// </summary>
    private void Browser_RenderProcessTerminated(object sender, RenderProcessTerminatedEventArgs e)
    {
        if (e.TerminationStatus == TerminationStatus.AppCrashed)
        {
            return;
        }
        
        this.logger?.Log(LogLevel.Error, "Chromium has crashed, exiting iClient");
        Program.ExitCode = 1;
        Dispatcher.UIThread.InvokeAsync(Close);
    }

    /// <summary>
    /// Standard windows can be resized by the user, so their size is left alone; other modes snap
    /// back to the configured geometry.
    /// </summary>
    private void BrowserWindow_Resized(object? sender, WindowResizedEventArgs e)
    {
        if (Display.DisplayMode == DisplayMode.Standard)
        {
            return;
        }
        
        this.logger?.LogInformation("Window resize detected: {reason}", e.Reason);
        UpdateScreenSize();
    }

    /// <summary>
    /// Works out the wanted decorations, resizability, topmost flag, position, client size,
    /// client-area extension and window state from the display mode. It then assigns only the
    /// properties that differ, so a call that already matches changes nothing. The defaults are
    /// borderless, fixed size and topmost at the configured resolution in device-independent units:
    /// a width of 1920 at RenderScaling 1.5 gives a client width of 1280.
    /// </summary>
    private void UpdateScreenSize()
    {
        var decorations = WindowDecorations.None;
        var resizable = false;
        var topmost = true;
        var position = new PixelPoint(Display.PositionX, Display.PositionY);
        var size = new Size(
            Display.ResolutionWidth / RenderScaling,
            Display.ResolutionHeight / RenderScaling);
        var extendClientIntoDecorations = false;
        var windowState = WindowState.Normal;

        // Any mode not listed keeps the defaults above.
        switch (Display.DisplayMode)
        {
            case DisplayMode.FullScreenBorderless:
            case DisplayMode.VideoWall:
                // use screen resolution for fullscreen modes
                var screen = Screens.Primary ?? Screens.All[0];
                size = new Size(screen.Bounds.Width / screen.Scaling, screen.Bounds.Height / screen.Scaling);
                windowState = WindowState.FullScreen;
                extendClientIntoDecorations = true;
                break;
            case DisplayMode.Standard:
                topmost = false;
                decorations = WindowDecorations.Full;
                resizable = true;
                break;
            // Borderless keeps decorations off and the size fixed, but the window is not topmost.
            case DisplayMode.Borderless:
                topmost = false;
                size = new Size(
                    Display.ResolutionWidth / RenderScaling,
                    Display.ResolutionHeight / RenderScaling);
                break;
        }

        if (this.WindowDecorations != decorations)
        {
            this.WindowDecorations = decorations;
        }

        if (CanResize != resizable)
        {
            CanResize = resizable;
        }

        if (Topmost != topmost)
        {
            Topmost = topmost;
        }

        // Before the window is shown, Position reads (0,0) wherever the window system put it
        // (X11 creates it at (10,10)), so the position is always given then.
        if (Position != position || !IsVisible)
        {
            Position = position;
        }

        if (ClientSize != size)
        {
            logger?.LogInformation(
                "Setting ClientSize, was: {clientSize} to: {newClientSize}",
                $"{ClientSize.Width}:{ClientSize.Height}",
                $"{size.Width}:{size.Height}");
            ClientSize = size;
        }

        if (ExtendClientAreaToDecorationsHint != extendClientIntoDecorations)
        {
            ExtendClientAreaToDecorationsHint = extendClientIntoDecorations;
        }

        if (WindowState != windowState)
        {
            WindowState = windowState;
        }
    }

    public void Restart()
    {
    }

    /// <summary>
    /// Must run on the UI thread; off it, Debugger.Break is called and the load still goes ahead.
    /// </summary>
    private void LoadPage(string address)
    {
        if (!Dispatcher.UIThread.CheckAccess())
        {
            Debugger.Break();
        }

        browser.Navigation.LoadUrl(address);
    }

    /// <summary>
    /// Null or empty updates are dropped without using a counter value. Otherwise the counter is
    /// bumped. A refresh reloads the whole page; any other update runs a 'playerUpdate' jQuery
    /// trigger on #iplayer with the update's JSON and its number, so the third update sends [json,
    /// 3]. Refreshes also use up a number, so the page can see gaps. All work is synchronous and a
    /// completed task is returned.
    /// </summary>
    public Task SendPackageUpdateAsync(IplayerUpdate update)
    {
        // The pattern fails for null and for updates whose IsEmpty is true.
        if (update is not { IsEmpty: false })
        {
            return Task.CompletedTask;
        }

        var count = Interlocked.Increment(ref updateCounter);

        if (Updates is not null)
        {
            if (update.Refresh)
            {
                LoadPage(IplayerUrl);
            }
            else
            {
                string script =
                    "$(\"#iplayer\").trigger(\"playerUpdate\", [" + update.SerializeToJsonString() + ", " +
                    count + "])";
                // In debug mode each script is also saved under data/, named by the current tick
                // count.
                if (IclientGlobalConfiguration.Debug)
                {
                    File.WriteAllText($"data/{DateTimeOffset.Now.Ticks}.txt", script);
                }

                browser.MainFrame.ExecuteJavaScript(
                    script);
            }

            // Only the first change whose identifier starts with the transport prefix is checked.
            // ShouldDisplay follows its active-trip flag only when the component asks to close
            // without trips; otherwise it stays as it was.
            var transportChange = update.DatasourceChanges.FirstOrDefault(d => d.UniqueIdentifier != null && d.UniqueIdentifier.StartsWith("ExternalService_TransportComponentData"));
            if (transportChange?.Data is TransportComponentData transportData && transportData.Component.CloseDisplayWhenNoTrips)
            {
                ShouldDisplay = transportData.HasActiveTrips;
            }
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// Definition updates are applied one at a time. The window is not resized or reloaded here, so
    /// new geometry takes effect at the next UpdateScreenSize call.
    /// </summary>
    public async Task UpdateDefinitionAsync(DisplayDefinition displayDefinition)
    {
        await _DefinitionSemaphore.WaitAsync();

        try
        {
            this.Display = displayDefinition;
        }
        finally
        {
            _DefinitionSemaphore.Release();
        }
    }

    public void UpdateLicence(LicenceStatus status)
    {
        // The status is sent as its integer enum value in a 'licenceUpdate' event.
        browser.MainFrame.ExecuteJavaScript($"$(\"#iplayer\").trigger(\"licenceUpdate\", [{(int)status}])");
    }

    public void UpdateNotificationText(string text)
    {
        // Serializing to JSON gives a quoted and escaped JavaScript string literal, so quotes or
        // newlines in the text cannot break the script.
        var quotedJson = JsonSerializer.Serialize(text);
        browser.MainFrame.ExecuteJavaScript($"document.getElementById('iplayerLoadingNotification').innerText = {quotedJson}");
    }

    /// <summary>
    /// Raises up to three synthetic events on the browser keyboard, in the order pressed, typed,
    /// released, and each can be switched off. The character is cast straight to the key code, and
    /// Shift is reported only for ASCII uppercase letters, so 'A' sends code 65 with Shift and 'a'
    /// sends 97 without it. The release event carries no key character.
    /// </summary>
    public Task SendKeyAsync(char key, bool sendKeyDown = true, bool sendKeyPress = true, bool sendKeyUp = true)
    {
        var keyboard = browser.Keyboard;
        var shiftDown = char.IsAsciiLetterUpper(key);
        IKeyModifiers keyModifiers = new DotNetBrowser.Input.KeyModifiers() { ShiftDown = shiftDown };
        if (sendKeyDown)
        {
            var keyEvent = new KeyPressedEventArgs()
            {
                KeyChar = key.ToString(),
                VirtualKey = (KeyCode)key,
                Modifiers = keyModifiers
            };

            keyboard.KeyPressed.Raise(keyEvent);
        }

        if (sendKeyPress)
        {
            var typedEvent = new KeyTypedEventArgs()
            {
                KeyChar = key.ToString(),
                VirtualKey = (KeyCode)key,
                Modifiers = keyModifiers
            };

            keyboard.KeyTyped.Raise(typedEvent);
        }

        if (sendKeyUp)
        {
            var releasedEvent = new KeyReleasedEventArgs()
            {
                VirtualKey = (KeyCode)key,
                Modifiers = keyModifiers
            };

            keyboard.KeyReleased.Raise(releasedEvent);
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// Closing through the interface goes through Window.Close, so the Closing handler runs.
    /// </summary>
    void IScreenInstance.Close()
    {
        Close();
    }

    private void HandleBrowserPopupAndDialog()
    {
        // suppress default behaviour of popping up a new window
        browser.CreatePopupHandler = new Handler<CreatePopupParameters, CreatePopupResponse>(p => CreatePopupResponse.Suppress());

        // tell chrome to ignore confirm, prompt and beforeUnload dialogs
        browser.JsDialogs.ConfirmHandler = new Handler<ConfirmParameters, ConfirmResponse>(p => ConfirmResponse.Cancel());
        // Prompts are cancelled, and leaving the page is always allowed, so navigation never waits
        // on a beforeunload dialog.
        browser.JsDialogs.PromptHandler = new Handler<PromptParameters, PromptResponse>(p => PromptResponse.Cancel());
        browser.JsDialogs.BeforeUnloadHandler = new Handler<BeforeUnloadParameters, BeforeUnloadResponse>(p => BeforeUnloadResponse.Leave());

        // suppress display of file dialogs
        browser.Dialogs.OpenDirectoryHandler =
            new Handler<OpenDirectoryParameters, OpenDirectoryResponse>(p => OpenDirectoryResponse.Cancel());

        browser.Dialogs.OpenFileHandler =
            new Handler<OpenFileParameters, OpenFileResponse>(p => OpenFileResponse.Cancel());

        browser.Dialogs.OpenMultipleFilesHandler =
            new Handler<OpenMultipleFilesParameters, OpenMultipleFilesResponse>(p => OpenMultipleFilesResponse.Cancel());

        // Client certificate selection, external app launches and downloads are cancelled too.
        browser.SelectCertificateHandler =
            new Handler<SelectCertificateParameters, SelectCertificateResponse>(p => SelectCertificateResponse.Cancel());

        browser.Dialogs.OpenExternalAppHandler = new Handler<OpenExternalAppParameters, OpenExternalAppResponse>(p => OpenExternalAppResponse.Cancel());

        browser.StartDownloadHandler = new Handler<StartDownloadParameters, StartDownloadResponse>(p => StartDownloadResponse.Cancel());
    }

    /// <summary>
    /// Each subscription is disposed separately, and a failure is logged without stopping the rest.
    /// The page client is disposed before the browser client, and the browser itself is disposed on
    /// the UI thread.
    /// </summary>
    public async Task DisposeAsync()
    {
        exiting = true;
        try
        {
            subscriptions.ForEach(s =>
            {
                try
                {
                    s.Dispose();
                }
                catch (Exception e)
                {
                    this.logger?.LogError(e, "Failed to dispose subscription");
                }
            });
            subscriptions.Clear();
            // Errors here are ignored, so the browser is still disposed. Clients left null by a
            // failed connect are skipped.
            pageClient?.Dispose();
            pageClient = null;
            browserClient?.Dispose();
            browserClient = null;
        }
        catch (Exception)
        {
        }

        await Dispatcher.UIThread.InvokeAsync(() =>
        {
            browser.Dispose();
        });
    }

    /// <summary>
    /// Squared distance of the configured position from (0,0), with each coordinate widened to long
    /// before squaring; the position (3, 4) gives 25.
    /// </summary>
    internal long DistanceFromOriginSquared
    {
        get
        {
            long xdist = Display.PositionX;
            long ydist = Display.PositionY;
            return (xdist * xdist) + (ydist * ydist);
        }
    }

    /// <summary>
    /// Runs on the UI thread. It does nothing while closing or minimized, or after the first
    /// completed pass when the mode is AfterFirst. Other modes act on every call. When it acts, it
    /// shows the window if hidden, activates it if inactive and focuses the browser, logging each
    /// step.
    /// </summary>
    public Task FocusWindowAsync()
    {
        return Dispatcher.UIThread.InvokeAsync(() =>
        {
            if (closing || this.WindowState == WindowState.Minimized)
            {
                return;
            }

            var mode = Display.FocusMode;
            if (firstFocusDone && mode == FocusMode.AfterFirst)
            {
                return;
            }

            if (!IsVisible)
            {
                this.logger?.LogInformation("Show main display {name} ({displayId})", Display.Name, DisplayId);
                Show();
            }

            if (!IsActive)
            {
                this.logger?.LogInformation("Activating main display {name} ({displayId})", Display.Name, DisplayId);
                Activate();
            }

            if (!browserHasFocus)
            {
                this.logger?.LogInformation("Focusing browser for main display {name} ({displayId})", Display.Name, DisplayId);
                browser?.Focus();
            }

            firstFocusDone = true;
        }).GetTask();
    }
}
