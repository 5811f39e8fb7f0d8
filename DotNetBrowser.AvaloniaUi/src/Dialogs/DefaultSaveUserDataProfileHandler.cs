/*
 * Asks the user whether to save an address profile and blocks the calling thread until they
 * answer. Handle converts the profile to its values and posts the dialog to the parent visual's UI
 * thread with BeginInvoke. A continuation on the dialog's bool result completes a
 * TaskCompletionSource, and Handle waits on that task.
 */
using DotNetBrowser.AvaloniaUi.Dialogs.ViewModels;
using DotNetBrowser.AvaloniaUi.Extensions;
using DotNetBrowser.Handlers;
using DotNetBrowser.UserData;
using DotNetBrowser.UserData.Handlers;
using System.Threading.Tasks;

namespace DotNetBrowser.AvaloniaUi.Dialogs;

internal class DefaultSaveUserDataProfileHandler
    : DialogHandlerBase,
        IHandler<SaveUserDataProfileParameters, SaveUserDataProfileResponse>
{
    public DefaultSaveUserDataProfileHandler(global::Avalonia.Visual parent) : base(parent)
    {
    }

    public SaveUserDataProfileResponse Handle(SaveUserDataProfileParameters parameters)
    {
        var userDataProfile = parameters.UserDataProfile;
        // The values are built on the calling thread before anything is posted, and the closure
        // captures them.
        var userDataProfileValues = UserDataProfile.ToUserDataProfileValues(userDataProfile);

        var tcs = new TaskCompletionSource<SaveUserDataProfileResponse>();
        Parent.BeginInvoke(
            () =>
            {
                var model = new UserDataProfileDialogViewModel
                {
                    DialogTitle = "Save address",
                    Info = "Save address?",
                    Message = UserDataProfile.ToNonEmptyUserDataProfileString(userDataProfileValues),
                    OkActionText = "Save",
                    CancelActionText = "No thanks"
                };

                var dialog = CreateUserDataProfileDialog(model);
                dialog
                    .ShowDialog<bool>(GetOwnerWindow())
                    .ContinueWith(t =>
                    {
                        // A true dialog result maps to Save, and any other result maps to Decline.
                        tcs.TrySetResult(
                            t.Result
                                ? SaveUserDataProfileResponse.Save
                                : SaveUserDataProfileResponse.Decline
                        );

                        FocusParent();
                    });
            });
            
        // Result blocks until the continuation above has set a response.
        return tcs.Task.Result;
    }
}
