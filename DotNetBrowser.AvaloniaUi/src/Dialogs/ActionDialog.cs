/*
 * Fills the shared dialog window from an ActionDialogViewModel each time one becomes the data
 * context. Any other data context leaves the contents as they were.
 */
using System;
using DotNetBrowser.AvaloniaUi.Dialogs.ViewModels;

namespace DotNetBrowser.AvaloniaUi.Dialogs;

internal class ActionDialog : DialogWindow
{
    protected override void OnDataContextChanged(EventArgs e)
    {
        base.OnDataContextChanged(e);
        if (DataContext is ActionDialogViewModel model)
        {
            Fill(model.DialogTitle, model.OkActionText, model.CancelActionText, model.Message);
        }
    }
}
