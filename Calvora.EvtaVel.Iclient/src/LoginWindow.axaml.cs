/*
 * Hosts a DotNetBrowser browser in a borderless, full-screen Avalonia window that loads a local
 * index.html and passes identity settings to the page. The constructor sizes the window and
 * creates the browser from the given engine. It installs handlers that decline profile saves,
 * context menus, popups and dialogs, intercepts Escape, F1 and F12, and exposes a
 * window.ReceiveTokens callback that completes tokenTcs. When the main frame finishes loading,
 * identity values and a refresh-token helper are written into window globals. Closing the window
 * asks the app lifetime to exit unless _isAppExitRequested was cleared first, and OpenAsync,
 * FocusWindowAsync and DisposeAsync run their work on the UI thread.
 */
using Avalonia.Controls;
using DotNetBrowser;
using DotNetBrowser.Browser;
using DotNetBrowser.Handlers;
using DotNetBrowser.Input;
using DotNetBrowser.Input.Keyboard.Events;
using DotNetBrowser.UserData.Handlers;
using System;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Threading;
using DotNetBrowser.Browser.Dialogs.Handlers;
using DotNetBrowser.Browser.Events;
using DotNetBrowser.Browser.Handlers;
using DotNetBrowser.Engine;
using DotNetBrowser.Js;
using DotNetBrowser.Navigation.Events;
using Calvora.EvtaVel.Iclient.Common.Configuration;
using Calvora.EvtaVel.Iclient.Core;

namespace Calvora.EvtaVel.Iclient
{
    public partial class LoginWindow : Window
    {
        /// <summary>
        /// Assigned only by the constructor that takes an engine; the parameterless constructor
        /// leaves it null, which is why FocusWindowAsync uses browser?.
        /// </summary>
        internal readonly IBrowser browser;
        /// <summary>
        /// Check if app should be closed on exit or not.
        /// </summary>
        public bool _isAppExitRequested = true;

        /// <summary>
        /// Replaced with a new instance each time the inject handler runs, so a task taken from an
        /// earlier instance is not completed by later ReceiveTokens calls.
        /// </summary>
        public TaskCompletionSource<IJsObject> tokenTcs;

        /// <summary>
        /// Default constructor
        /// </summary>
        public LoginWindow()
        {
        }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="engine"></param>
        /// <param name="iplayerDirectoryPath"></param>
        public LoginWindow(IEngine engine, string iplayerDirectoryPath)
        {
            MakeScreenFullSize();

            // This is a file path, not a URL with a scheme; it is passed unchanged to LoadUrl at
            // the end of the constructor.
            var iPlayerUrl = Path.Combine(iplayerDirectoryPath, "index.html");

            browser = engine.CreateBrowser();

            // A caller that closes this window without ending the app must set _isAppExitRequested
            // to false before Close, or the lifetime manager is told to exit.
            Closed += (sender, e) =>
            {
                if (_isAppExitRequested)
                {
                    AppLifeTimeManager.ExitRequested(this);
                }
            };

            browser.RenderProcessTerminated += Browser_RenderProcessTerminated;
            browser.Navigation.FrameLoadFinished += Navigation_FrameLoadFinished;

            browser.Zoom.Enabled = false;

            // Both handlers always decline, so no user data profile is updated or saved from this
            // browser.
            browser.UserDataProfiles.UpdateUserDataProfileHandler = new Handler<UpdateUserDataProfileParameters, UpdateUserDataProfileResponse>(p => UpdateUserDataProfileResponse.Decline);
            browser.UserDataProfiles.SaveUserDataProfileHandler = new Handler<SaveUserDataProfileParameters, SaveUserDataProfileResponse>(p => SaveUserDataProfileResponse.Decline);

            browser.ShowContextMenuHandler = new Handler<ShowContextMenuParameters, ShowContextMenuResponse>(p => ShowContextMenuResponse.Close());

            HandleBrowserPopupAndDialog();

            // Window members are only touched through Dispatcher.UIThread.InvokeAsync here.
            // Suppress keeps the handled keys from reaching the page, and every other key
            // proceeds.
            browser.Keyboard.KeyPressed.Handler = new Handler<IKeyPressedEventArgs, InputEventResponse>(e =>
            {
                switch (e.VirtualKey)
                {
                    case KeyCode.Escape:
                        Dispatcher.UIThread.InvokeAsync(Close);
                        return InputEventResponse.Suppress;

                    case KeyCode.F1:
                        // Minimizes the window, waits 1000 ms, then starts a poll that brings it
                        // back to full screen once it is no longer minimized.
                        Dispatcher.UIThread.InvokeAsync(async () =>
                        {
                            WindowState = WindowState.Minimized;
                            await Task.Delay(1000);
                            StartFocusMonitor();
                        });
                        return InputEventResponse.Suppress;

                    case KeyCode.F12:
                        // F12 is suppressed even when Debug is off; only the DevTools window
                        // depends on the flag.
                        if (IclientGlobalConfiguration.Debug)
                            Dispatcher.UIThread.InvokeAsync(() =>
                            {
                                browser.DevTools.Show();
                            });

                        return InputEventResponse.Suppress;
                }

                return InputEventResponse.Proceed;
            });

            browser.InjectJsHandler = new Handler<InjectJsParameters>(args =>
            {
                tokenTcs = new TaskCompletionSource<IJsObject>();

                // Result blocks until the window object is fetched, so ReceiveTokens exists before
                // page scripts run. Only the first call per instance completes the task, because
                // TrySetResult ignores later results.
                args.Frame.ExecuteJavaScript<IJsObject>("window").Result.Properties["ReceiveTokens"] = (Action<IJsObject>)(jsObject =>
                {
                    tokenTcs?.TrySetResult(jsObject);
                });
            });

            browser.Settings.LocalStorageEnabled = false;

            // InitializeComponent must run before BrowserView is used, and the URL is loaded last
            // so every handler above is in place for the first frame.
            InitializeComponent();

            BrowserView.InitializeFrom(browser);

            browser.Navigation.LoadUrl(iPlayerUrl);
        }

        /// <summary>
        /// Initialization done when the main frame is loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Navigation_FrameLoadFinished(object sender, FrameLoadFinishedEventArgs e)
        {
            // Sub-frames are ignored; the globals are set only on the top-level page.
            if (e.Frame.IsMain)
            {
                string clientId = "Calvora.EvtaVel.Web";
                string grantType = "evvavio_evtavel_web";
                // Gives "Iclient-Windows" or "Iclient-Linux"; on any other OS the value is
                // "Iclient-".
                string deviceType = "Iclient-" +
                       (RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? "Windows" :
                       RuntimeInformation.IsOSPlatform(OSPlatform.Linux) ? "Linux" : "");

                // JsonSerializer.Serialize turns each value into a quoted and escaped JS string
                // literal; a missing IdentityServerUrl setting becomes the literal null.
                var identityData = $@"window.IdentityRequestUrl ={JsonSerializer.Serialize(ConfigurationManager.AppSettings["IdentityServerUrl"])};
                            window.IdentityClientId ={JsonSerializer.Serialize(clientId)};
                            window.IdentityGrantType={JsonSerializer.Serialize(grantType)};
                            window.IplayerEnvironment={JsonSerializer.Serialize(deviceType)};
            ";
                browser.MainFrame.ExecuteJavaScript(identityData);

                // The helper ignores newLinkId and resolves at once with an object holding
                // result.Result.refresh_token.
                var refreshTokenChange = @"
            window.iPlayerChangeRefreshToken = function(newLinkId, result) {
                return new Promise(function(resolve, reject) {
                        resolve({
                            RefreshToken: result.Result.refresh_token
                        });
                });
            };
            ";
                browser.MainFrame.ExecuteJavaScript(refreshTokenChange);
            }
        }

        private void Browser_RenderProcessTerminated(object sender, RenderProcessTerminatedEventArgs e)
        {
            // Exit code 1 marks the crash of the render process. The close is dispatched because
            // this event handler is not shown to run on the UI thread.
            Program.ExitCode = 1;
            Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(Close);
        }

        /// <summary>
        /// Method to make width full size and removing decorations.
        /// </summary>
        private void MakeScreenFullSize()
        {
            WindowDecorations = WindowDecorations.None;
            CanResize = false;
            Topmost = true;
            Position = new PixelPoint(0, 0);
            // Sizes in device-independent units so the physical size is 1920x1080. For example, at
            // RenderScaling 1.5 this is 1280x720.
            ClientSize = new Avalonia.Size(1920 / RenderScaling, 1080 / RenderScaling);
            WindowState = WindowState.FullScreen;
            ExtendClientAreaToDecorationsHint = true;
        }

        /// <summary>
        /// To handle popup and dialog
        /// </summary>
        private void HandleBrowserPopupAndDialog()
        {
            // Every popup is suppressed and every file, directory, certificate, external-app,
            // confirm and prompt dialog is cancelled. BeforeUnload answers Leave, so navigation
            // never waits on the user.
            browser.CreatePopupHandler = new Handler<CreatePopupParameters, CreatePopupResponse>(p => CreatePopupResponse.Suppress());

            // Dialog handlers
            browser.JsDialogs.ConfirmHandler = new Handler<ConfirmParameters, ConfirmResponse>(p => ConfirmResponse.Cancel());

            browser.JsDialogs.PromptHandler = new Handler<PromptParameters, PromptResponse>(p => PromptResponse.Cancel());

            browser.JsDialogs.BeforeUnloadHandler = new Handler<BeforeUnloadParameters, BeforeUnloadResponse>(p => BeforeUnloadResponse.Leave());

            browser.Dialogs.OpenDirectoryHandler = new Handler<OpenDirectoryParameters, OpenDirectoryResponse>(p => OpenDirectoryResponse.Cancel());

            browser.Dialogs.OpenFileHandler = new Handler<OpenFileParameters, OpenFileResponse>(p => OpenFileResponse.Cancel());

            browser.Dialogs.OpenMultipleFilesHandler = new Handler<OpenMultipleFilesParameters, OpenMultipleFilesResponse>(p => OpenMultipleFilesResponse.Cancel());

            browser.SelectCertificateHandler = new Handler<SelectCertificateParameters, SelectCertificateResponse>(p => SelectCertificateResponse.Cancel());

            browser.Dialogs.OpenExternalAppHandler = new Handler<OpenExternalAppParameters, OpenExternalAppResponse>(p => OpenExternalAppResponse.Cancel());

        }

        /// <summary>
        /// Polls every 100 ms. Once the window is no longer minimized, it reactivates it, restores
        /// full screen and stops its own timer. Each F1 press starts a separate timer.
        /// </summary>
        private void StartFocusMonitor()
        {
            var timer = new Avalonia.Threading.DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(100)
            };

            timer.Tick += (_, _) =>
            {
                if (WindowState != WindowState.Minimized)
                {
                    Console.WriteLine("Restoring focus...");

                    Activate();
                    Focus();
                    WindowState = WindowState.FullScreen;
                    timer.Stop();
                }
            };

            timer.Start();
        }


        /// <summary>
        /// Shows the window on the UI thread.
        /// </summary>
        public Task OpenAsync()
        {
            // GetTask converts the dispatcher operation so callers can await the Show call
            // completing.
            return Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(Show).GetTask();
        }

        /// <summary>
        /// Made this TaskAsync because focus was not being gained on login screen in linux.
        /// </summary>
        public Task FocusWindowAsync()
        {
            return Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(() =>
            {
                if (!IsVisible)
                {
                    Show();
                }

                // Topmost is cleared around Activate and Focus, then set back to its earlier
                // value.
                bool wasTopmost = Topmost;

                Topmost = false;

                Activate();
                Focus();

                Topmost = wasTopmost;

                // Focus goes to the window, then the browser view, then the browser itself, so
                // keyboard input reaches the page.
                BrowserView?.Focus();

                browser?.Focus();

            }).GetTask();
        }

        public async Task DisposeAsync()
        {
             await Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(() => 
             {
                 // Disposal runs on the UI thread, where the view bound to this browser lives.
                 browser.Dispose();
             });
        }
    }
}
