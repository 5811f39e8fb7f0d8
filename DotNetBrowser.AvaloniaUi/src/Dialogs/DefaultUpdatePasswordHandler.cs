/*
 * Asks whether to update a saved password for a site, using a generic action dialog on the
 * parent's UI thread. The caller blocks on a TaskCompletionSource until the dialog closes.
 */
using DotNetBrowser.AvaloniaUi.Dialogs.ViewModels;
using DotNetBrowser.AvaloniaUi.Extensions;
using DotNetBrowser.Handlers;
using DotNetBrowser.Passwords.Handlers;
using System.Threading.Tasks;

namespace DotNetBrowser.AvaloniaUi.Dialogs;

internal class DefaultUpdatePasswordHandler
    : DialogHandlerBase,
        IHandler<UpdatePasswordParameters, UpdatePasswordResponse>
{
    public DefaultUpdatePasswordHandler(global::Avalonia.Visual parent) : base(parent)
    {
    }

    public UpdatePasswordResponse Handle(UpdatePasswordParameters parameters)
    {
        var tcs = new TaskCompletionSource<UpdatePasswordResponse>();
        Parent.BeginInvoke(
            () =>
            {
                // The title is built from the request URL and the message from the login.
                var model = new ActionDialogViewModel
                {
                    DialogTitle = "Update the password for " + parameters.Url + "?",
                    OkActionText = "Update password",
                    CancelActionText = "No thanks",
                    Message = "Update password for " + parameters.Login + "?"
                };

                var dialog = CreateActionDialog(model);
                dialog.ShowDialog<bool>(GetOwnerWindow())
                    .ContinueWith(t =>
                    {
                        // True maps to Update; any other result maps to Ignore, so closing the
                        // dialog is treated as Ignore.
                        tcs.TrySetResult(
                            t.Result ? UpdatePasswordResponse.Update : UpdatePasswordResponse.Ignore);

                        FocusParent();
                    });
            });

        return tcs.Task.Result;
    }
}
