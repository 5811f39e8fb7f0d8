/*
 * These texts raise no change notification, so a dialog reads them once, when the model becomes
 * its data context.
 */
namespace DotNetBrowser.AvaloniaUi.Dialogs.ViewModels;

public class ActionDialogViewModel
{
    public string? DialogTitle { get; set; }

    public string? Message { get; set; }

    public string? OkActionText { get; set; }

    public string? CancelActionText { get; set; }
}
