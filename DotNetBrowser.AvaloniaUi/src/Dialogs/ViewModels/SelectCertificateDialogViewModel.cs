using DotNetBrowser.Net.Certificates;

namespace DotNetBrowser.AvaloniaUi.Dialogs.ViewModels;

public class SelectCertificateDialogViewModel
{
    public string? DialogTitle { get; set; }

    public string? Message { get; set; }

    /// <summary>
    /// Follows the selection in the dialog's list.
    /// </summary>
    public Certificate? SelectedCertificate { get; set; }
}
