/*
 * Fills the shared dialog from a UserDataProfileDialogViewModel when it becomes the data context.
 * An empty Info or Message adds no line.
 */
using System;
using DotNetBrowser.AvaloniaUi.Dialogs.ViewModels;

namespace DotNetBrowser.AvaloniaUi.Dialogs;

internal class UserDataProfileDialog : DialogWindow
{
    protected override void OnDataContextChanged(EventArgs e)
    {
        base.OnDataContextChanged(e);
        if (DataContext is UserDataProfileDialogViewModel model)
        {
            Fill(model.DialogTitle, model.OkActionText, model.CancelActionText, model.Info, model.Message);
        }
    }
}
