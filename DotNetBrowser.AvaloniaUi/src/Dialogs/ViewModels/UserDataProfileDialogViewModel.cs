namespace DotNetBrowser.AvaloniaUi.Dialogs.ViewModels;

/// <summary>
/// Info is shown above the Message.
/// </summary>
public class UserDataProfileDialogViewModel : ActionDialogViewModel
{
    public string? Info { get; set; }
}
