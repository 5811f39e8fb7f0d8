/*
 * Asks whether to replace a stored address profile with new values, showing only the fields that
 * differ. Both profiles are flattened into value lists on the calling thread, the changed entries
 * are collected into a New block and an Old block, and the text is shown in a dialog on the UI
 * thread. The caller blocks on a TaskCompletionSource until the user chooses.
 */
using DotNetBrowser.AvaloniaUi.Dialogs.ViewModels;
using DotNetBrowser.AvaloniaUi.Extensions;
using DotNetBrowser.Handlers;
using DotNetBrowser.UserData;
using DotNetBrowser.UserData.Handlers;
using System.Text;
using System.Threading.Tasks;

namespace DotNetBrowser.AvaloniaUi.Dialogs;

internal class DefaultUpdateUserDataProfileHandler
    : DialogHandlerBase,
        IHandler<UpdateUserDataProfileParameters, UpdateUserDataProfileResponse>
{
    public DefaultUpdateUserDataProfileHandler(global::Avalonia.Visual parent) : base(parent)
    {
    }

    public UpdateUserDataProfileResponse Handle(UpdateUserDataProfileParameters parameters)
    {
        var userDataProfile = parameters.UserDataProfile;
        var originalUserDataProfile = parameters.OriginalUserDataProfile;

        var userDataProfileValues = UserDataProfile.ToUserDataProfileValues(userDataProfile);
        var originalUserDataProfileValues = UserDataProfile.ToUserDataProfileValues(originalUserDataProfile);

        const char newLine = '\n';
        var newValueResult = new StringBuilder("New:" + newLine);
        var originalValueResult = new StringBuilder("Old:" + newLine);
        // The loop walks the new list by index and reads the original list at the same index, so
        // both lists must have matching positions and the original must be at least as long.
        for (var i = 0; i < userDataProfileValues.Count; i++)
        {
            var originalValue = originalUserDataProfileValues[i];
            var currentValue = userDataProfileValues[i];

            // Unchanged fields are skipped, so only differing values appear in the message.
            if (originalValue == currentValue)
            {
                continue;   
            }

            newValueResult.AppendLine(currentValue);
            originalValueResult.AppendLine(originalValue);
        }

        // The Old block is placed after a blank line. If only the city changed from A to B, the
        // text is "New:", "B", a blank line, "Old:", "A".
        newValueResult.AppendLine(newLine + originalValueResult.ToString());

        var tcs = new TaskCompletionSource<UpdateUserDataProfileResponse>();
        Parent.BeginInvoke(
            () =>
            {
                var model = new UserDataProfileDialogViewModel
                {
                    DialogTitle = "Update address",
                    Info = "Update address?" + newLine + userDataProfile.FullName,
                    Message = newValueResult.ToString(),
                    OkActionText = "Update",
                    CancelActionText = "Never"
                };

                var dialog = CreateUserDataProfileDialog(model);
                dialog
                    .ShowDialog<bool>(GetOwnerWindow())
                    .ContinueWith(t =>
                    {
                        tcs.TrySetResult(
                            t.Result
                                ? UpdateUserDataProfileResponse.Update
                                : UpdateUserDataProfileResponse.Decline
                        );

                        FocusParent();
                    });
            });

        return tcs.Task.Result;
    }
}
