/*
 * Picks the client certificate to send when a server asks for one. When there are zero or one
 * candidates, the answer is immediate and no UI is shown. With two or more, a selection dialog
 * runs on the parent's UI thread, and the caller blocks on a TaskCompletionSource until the user
 * confirms or cancels. The chosen certificate is read back from the view model the dialog is bound
 * to.
 */
using Avalonia;
using DotNetBrowser.AvaloniaUi.Dialogs.ViewModels;
using DotNetBrowser.AvaloniaUi.Extensions;
using DotNetBrowser.Browser.Dialogs.Handlers;
using DotNetBrowser.Handlers;
using System.Linq;
using System.Threading.Tasks;
using BrowserTrace = DotNetBrowser.Logging.BrowserTrace;

namespace DotNetBrowser.AvaloniaUi.Dialogs;

internal class DefaultSelectCertificateHandler
    : DialogHandlerBase,
        IHandler<SelectCertificateParameters, SelectCertificateResponse>
{
    public DefaultSelectCertificateHandler(Visual parent) : base(parent)
    {
    }

    public SelectCertificateResponse Handle(SelectCertificateParameters parameters)
    {
        // The sequence is copied once into an array, so counting and the later ToList do not
        // enumerate the source again.
        var certificates = parameters.Certificates.ToArray();
        switch (certificates.Length)
        {
            case 0:
                return SelectCertificateResponse.Cancel();
            // A single candidate is selected without asking the user.
            case 1:
                return SelectCertificateResponse.Select(certificates[0]);
        }

        var tcs = new TaskCompletionSource<SelectCertificateResponse>();
        Parent.BeginInvoke(
            () =>
            {
                var model = new SelectCertificateDialogViewModel
                {
                    Message = parameters.Message, DialogTitle = parameters.Title
                };

                var dialog = CreateSelectCertificateDialog(model, certificates.ToList());
                dialog.ShowDialog<bool>(GetOwnerWindow())
                    .ContinueWith(t =>
                    {
                        // On confirmation the certificate comes from the model's
                        // SelectedCertificate, which the dialog updates through its DataContext.
                        tcs.TrySetResult(
                            t.Result ? SelectCertificateResponse.Select(model.SelectedCertificate) : SelectCertificateResponse.Cancel()
                        );

                        FocusParent();
                    });
            });

        return tcs.Task.Result;
    }
}
