// Stand-in for the parameter and response types of DotNetBrowser's handlers (namespaces
// DotNetBrowser.Browser.Handlers, .Browser.Dialogs.Handlers, .Downloads(.Handlers), .UserData(.Handlers),
// .Passwords.Handlers, .ContextMenu, .Media, .Autofill): each response says what the engine is to do.
using System.Collections.Generic;
using DotNetBrowser.Browser;
using DotNetBrowser.Downloads;
using DotNetBrowser.Frames;
using DotNetBrowser.Media;
using DotNetBrowser.Net.Certificates;
using DotNetBrowser.UserData;

namespace DotNetBrowser.Browser.Handlers
{
    public class CreatePopupParameters
    {
    }

    public class CreatePopupResponse
    {
        public bool Suppressed { get; private init; }

        public static CreatePopupResponse Suppress() => new CreatePopupResponse { Suppressed = true };
    }

    public class InjectJsParameters
    {
        public Frame Frame { get; }

        internal InjectJsParameters(Frame frame)
        {
            Frame = frame;
        }
    }

    public class ShowContextMenuParameters
    {
        public IBrowser Browser { get; internal set; }
        public string LinkUrl { get; internal set; }
        public string SourceUrl { get; internal set; }
        public string SelectedText { get; internal set; }
        public MediaType MediaType { get; internal set; }
    }

    public class ShowContextMenuResponse
    {
        public static ShowContextMenuResponse Close() => new ShowContextMenuResponse();
    }
}

namespace DotNetBrowser.Browser.Dialogs.Handlers
{
    /// <summary>
    /// In this stub the parameters of this dialog, and of the other dialogs below, carry no data.
    /// In the library they carry the dialog's details, such as the message the page passed, so
    /// handlers here can decide only by the dialog's type.
    /// </summary>
    public class ConfirmParameters
    {
    }

    public class ConfirmResponse
    {
        public static ConfirmResponse Cancel() => new ConfirmResponse();
    }

    public class PromptParameters
    {
    }

    public class PromptResponse
    {
        public static PromptResponse Cancel() => new PromptResponse();
    }

    public class BeforeUnloadParameters
    {
    }

    public class BeforeUnloadResponse
    {
        public static BeforeUnloadResponse Leave() => new BeforeUnloadResponse();
    }

    public class OpenDirectoryParameters
    {
    }

    public class OpenDirectoryResponse
    {
        public static OpenDirectoryResponse Cancel() => new OpenDirectoryResponse();
    }

    public class OpenFileParameters
    {
    }

    public class OpenFileResponse
    {
        public static OpenFileResponse Cancel() => new OpenFileResponse();
    }

    public class OpenMultipleFilesParameters
    {
    }

    public class OpenMultipleFilesResponse
    {
        public static OpenMultipleFilesResponse Cancel() => new OpenMultipleFilesResponse();
    }

    public class OpenExternalAppParameters
    {
    }

    public class OpenExternalAppResponse
    {
        public static OpenExternalAppResponse Cancel() => new OpenExternalAppResponse();
    }

    public class SelectCertificateParameters
    {
        public string Title { get; internal set; }
        public string Message { get; internal set; }
        public IEnumerable<Certificate> Certificates { get; internal set; }
    }

    public class SelectCertificateResponse
    {
        /// <summary>Null when the request is cancelled.</summary>
        public Certificate Certificate { get; private init; }

        public static SelectCertificateResponse Cancel() => new SelectCertificateResponse();

        public static SelectCertificateResponse Select(Certificate certificate) => new SelectCertificateResponse { Certificate = certificate };
    }

    public class SelectColorParameters
    {
    }

    public class SelectColorResponse
    {
        /// <summary>Lets the engine show its own color dialog.</summary>
        public static SelectColorResponse ShowDialog() => new SelectColorResponse();
    }
}

namespace DotNetBrowser.Downloads
{
    public class Download
    {
        public DownloadInfo Info { get; internal set; }
    }

    public class DownloadInfo
    {
        public string SuggestedFileName { get; internal set; }
    }
}

namespace DotNetBrowser.Downloads.Handlers
{
    public class StartDownloadParameters
    {
        public IBrowser Browser { get; internal set; }
        public Download Download { get; internal set; }
    }

    public class StartDownloadResponse
    {
        /// <summary>Null when the download is cancelled.</summary>
        public string TargetPath { get; private init; }

        public static StartDownloadResponse Cancel() => new StartDownloadResponse();

        public static StartDownloadResponse DownloadTo(string targetPath) => new StartDownloadResponse { TargetPath = targetPath };
    }
}

namespace DotNetBrowser.UserData
{
    /// <summary>An address that a page's form offers to save.</summary>
    public class UserDataProfile
    {
        public string FullName { get; set; }
        public string StreetAddress { get; set; }
        public string City { get; set; }
        public string PostalCode { get; set; }
        public string Country { get; set; }
        public string PhoneNumber { get; set; }
        public string Email { get; set; }
    }
}

namespace DotNetBrowser.UserData.Handlers
{
    public class SaveUserDataProfileParameters
    {
        public UserDataProfile UserDataProfile { get; internal set; }
    }

    public enum SaveUserDataProfileResponse
    {
        Save,
        Decline
    }

    public class UpdateUserDataProfileParameters
    {
        public UserDataProfile UserDataProfile { get; internal set; }
        public UserDataProfile OriginalUserDataProfile { get; internal set; }
    }

    public enum UpdateUserDataProfileResponse
    {
        Update,
        Decline
    }
}

namespace DotNetBrowser.Passwords.Handlers
{
    public class UpdatePasswordParameters
    {
        public string Url { get; internal set; }
        public string Login { get; internal set; }
    }

    public enum UpdatePasswordResponse
    {
        Update,
        Ignore
    }
}

namespace DotNetBrowser.ContextMenu
{
    public enum ContextMenuItemType
    {
        Item,
        CheckBox
    }

    public class ContextMenuItem
    {
        public string Text { get; internal set; }
        public ContextMenuItemType Type { get; internal set; }
        public bool IsChecked { get; internal set; }
        public bool IsEnabled { get; internal set; }
        public IEnumerable<ContextMenuItem> SubItems { get; internal set; } = new List<ContextMenuItem>();
    }
}

namespace DotNetBrowser.Media
{
    public enum MediaType
    {
        None,
        Image,
        Video,
        Audio,
        File
    }
}

namespace DotNetBrowser.Autofill
{
    public class Suggestion
    {
    }
}
