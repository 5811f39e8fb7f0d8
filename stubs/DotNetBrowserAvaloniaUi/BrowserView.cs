// Stand-in for DotNetBrowser.AvaloniaUi.BrowserView (assembly DotNetBrowser.AvaloniaUi.v12), the
// Avalonia control that shows a browser: with no renderer it shows the address of the last page loaded
// in the main frame and its HTTP status. It gives the browser the part's default dialogs and context menu.
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Layout;
using DotNetBrowser.AvaloniaUi.ContextMenu;
using DotNetBrowser.AvaloniaUi.Dialogs;
using DotNetBrowser.Browser;
using DotNetBrowser.Navigation.Events;

namespace DotNetBrowser.AvaloniaUi
{
    public class BrowserView : UserControl
    {
        private readonly TextBlock status = new TextBlock
        {
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center
        };

        private IBrowser browser;

        public BrowserView()
        {
            Focusable = true;
            Content = status;
        }

        /// <summary>
        /// Handlers the application has already set are kept; the default dialogs fill the rest.
        /// </summary>
        public void InitializeFrom(IBrowser browser)
        {
            this.browser = browser;
            browser.SelectCertificateHandler ??= new DefaultSelectCertificateHandler(this);
            browser.StartDownloadHandler ??= new DefaultStartDownloadHandler(this);
            browser.Dialogs.SelectColorHandler ??= new DefaultSelectColorHandler();
            browser.UserDataProfiles.SaveUserDataProfileHandler ??= new DefaultSaveUserDataProfileHandler(this);
            browser.UserDataProfiles.UpdateUserDataProfileHandler ??= new DefaultUpdateUserDataProfileHandler(this);
            browser.Passwords.UpdatePasswordHandler ??= new DefaultUpdatePasswordHandler(this);
            ContextMenu = new DefaultContextMenu { Browser = browser };
            browser.Navigation.FrameLoadFinished += OnFrameLoadFinished;
        }

        private void OnFrameLoadFinished(object sender, FrameLoadFinishedEventArgs e)
        {
            if (e.Frame.IsMain)
            {
                Dispatcher.Post(() => status.Text = $"{e.ValidatedUrl}\nHTTP {e.StatusCode}");
            }
        }

        protected override void OnGotFocus(FocusChangedEventArgs e)
        {
            base.OnGotFocus(e);
            browser?.Focus();
        }

        protected override void OnLostFocus(FocusChangedEventArgs e)
        {
            base.OnLostFocus(e);
            browser?.Unfocus();
        }
    }
}
