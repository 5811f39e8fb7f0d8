// Stand-in for DotNetBrowser's browser (namespaces DotNetBrowser, DotNetBrowser.Browser,
// DotNetBrowser.Browser.Events): IBrowser keeps the handlers set on it and loads pages through its
// Navigation; it renders nothing and runs no JavaScript.
using System;
using DotNetBrowser.Browser.Dialogs.Handlers;
using DotNetBrowser.Browser.Events;
using DotNetBrowser.Browser.Handlers;
using DotNetBrowser.Downloads.Handlers;
using DotNetBrowser.Engine;
using DotNetBrowser.Frames;
using DotNetBrowser.Handlers;
using DotNetBrowser.Input.Keyboard;
using DotNetBrowser.Navigation;
using DotNetBrowser.Passwords.Handlers;
using DotNetBrowser.UserData.Handlers;

namespace DotNetBrowser
{
    public interface IAutoDisposable : IDisposable
    {
        bool IsDisposed { get; }
    }
}

namespace DotNetBrowser.Browser
{
    public interface IBrowser : IAutoDisposable
    {
        IEngine Engine { get; }
        BrowserNavigation Navigation { get; }
        Frame MainFrame { get; }
        Frame FocusedFrame { get; }
        BrowserKeyboard Keyboard { get; }
        ZoomSettings Zoom { get; }
        BrowserSettings Settings { get; }
        DevTools DevTools { get; }
        JsDialogs JsDialogs { get; }
        DialogHandlers Dialogs { get; }
        UserDataProfiles UserDataProfiles { get; }
        Passwords Passwords { get; }

        IHandler<CreatePopupParameters, CreatePopupResponse> CreatePopupHandler { get; set; }
        IHandler<SelectCertificateParameters, SelectCertificateResponse> SelectCertificateHandler { get; set; }
        IHandler<StartDownloadParameters, StartDownloadResponse> StartDownloadHandler { get; set; }
        IHandler<ShowContextMenuParameters, ShowContextMenuResponse> ShowContextMenuHandler { get; set; }
        /// <summary>Called for each loaded frame before FrameLoadFinished.</summary>
        IHandler<InjectJsParameters> InjectJsHandler { get; set; }

        /// <summary>
        /// Nothing in this stub raises this event, because there is no render process; in the
        /// library it is raised when the Chromium render process of the browser ends or crashes.
        /// </summary>
        event EventHandler<RenderProcessTerminatedEventArgs> RenderProcessTerminated;
        event EventHandler<FocusLostEventArgs> FocusLost;

        void Focus();
        void Unfocus();
    }

    internal class Browser : IBrowser
    {
        public IEngine Engine { get; }
        public BrowserNavigation Navigation { get; }
        public Frame MainFrame { get; }
        /// <summary>
        /// Only the main frame can hold focus here, and only after Focus; in the library the
        /// focused frame can also be a child frame of the page.
        /// </summary>
        public Frame FocusedFrame => HasFocus ? MainFrame : null;
        public BrowserKeyboard Keyboard { get; } = new BrowserKeyboard();
        public ZoomSettings Zoom { get; } = new ZoomSettings();
        public BrowserSettings Settings { get; } = new BrowserSettings();
        public DevTools DevTools { get; } = new DevTools();
        public JsDialogs JsDialogs { get; } = new JsDialogs();
        public DialogHandlers Dialogs { get; } = new DialogHandlers();
        public UserDataProfiles UserDataProfiles { get; } = new UserDataProfiles();
        public Passwords Passwords { get; } = new Passwords();
        public bool IsDisposed { get; private set; }
        internal bool HasFocus { get; private set; }

        public IHandler<CreatePopupParameters, CreatePopupResponse> CreatePopupHandler { get; set; }
        public IHandler<SelectCertificateParameters, SelectCertificateResponse> SelectCertificateHandler { get; set; }
        public IHandler<StartDownloadParameters, StartDownloadResponse> StartDownloadHandler { get; set; }
        public IHandler<ShowContextMenuParameters, ShowContextMenuResponse> ShowContextMenuHandler { get; set; }
        public IHandler<InjectJsParameters> InjectJsHandler { get; set; }

        public event EventHandler<RenderProcessTerminatedEventArgs> RenderProcessTerminated;
        public event EventHandler<FocusLostEventArgs> FocusLost;

        internal Browser(Engine.Engine engine, Profile profile)
        {
            Engine = engine;
            MainFrame = new Frame(true);
            Navigation = new BrowserNavigation(this, profile);
        }

        /// <summary>
        /// This only sets the flag. No native view takes keyboard focus, unlike the library, where
        /// Focus moves input focus to the browser.
        /// </summary>
        public void Focus()
        {
            HasFocus = true;
        }

        /// <summary>
        /// FocusLost is raised only when Focus was called before, and only once per Focus. A second
        /// Unfocus, or an Unfocus without a Focus, raises nothing.
        /// </summary>
        public void Unfocus()
        {
            if (!HasFocus)
            {
                return;
            }

            HasFocus = false;
            FocusLost?.Invoke(this, new FocusLostEventArgs());
        }

        /// <summary>
        /// This only sets IsDisposed. Handlers and frames stay usable, and the engine's list still
        /// holds the browser, unlike the library, which closes the page in Chromium.
        /// </summary>
        public void Dispose()
        {
            IsDisposed = true;
        }
    }

    public class ZoomSettings
    {
        public bool Enabled { get; set; } = true;
    }

    public class BrowserSettings
    {
        public bool LocalStorageEnabled { get; set; } = true;
    }

    public class DevTools
    {
        /// <summary>There are no developer tools without Chromium; nothing is shown.</summary>
        public void Show()
        {
        }
    }

    public class JsDialogs
    {
        public IHandler<ConfirmParameters, ConfirmResponse> ConfirmHandler { get; set; }
        public IHandler<PromptParameters, PromptResponse> PromptHandler { get; set; }
        public IHandler<BeforeUnloadParameters, BeforeUnloadResponse> BeforeUnloadHandler { get; set; }
    }

    public class DialogHandlers
    {
        public IHandler<OpenDirectoryParameters, OpenDirectoryResponse> OpenDirectoryHandler { get; set; }
        public IHandler<OpenFileParameters, OpenFileResponse> OpenFileHandler { get; set; }
        public IHandler<OpenMultipleFilesParameters, OpenMultipleFilesResponse> OpenMultipleFilesHandler { get; set; }
        public IHandler<OpenExternalAppParameters, OpenExternalAppResponse> OpenExternalAppHandler { get; set; }
        public IHandler<SelectColorParameters, SelectColorResponse> SelectColorHandler { get; set; }
    }

    public class UserDataProfiles
    {
        public IHandler<SaveUserDataProfileParameters, SaveUserDataProfileResponse> SaveUserDataProfileHandler { get; set; }
        public IHandler<UpdateUserDataProfileParameters, UpdateUserDataProfileResponse> UpdateUserDataProfileHandler { get; set; }
    }

    public class Passwords
    {
        public IHandler<UpdatePasswordParameters, UpdatePasswordResponse> UpdatePasswordHandler { get; set; }
    }
}

namespace DotNetBrowser.Browser.Events
{
    public enum TerminationStatus
    {
        ProcessCrashed,
        AppCrashed
    }

    public class RenderProcessTerminatedEventArgs : EventArgs
    {
        public TerminationStatus TerminationStatus { get; }

        public RenderProcessTerminatedEventArgs(TerminationStatus terminationStatus)
        {
            TerminationStatus = terminationStatus;
        }
    }

    public class FocusLostEventArgs : EventArgs
    {
    }
}
