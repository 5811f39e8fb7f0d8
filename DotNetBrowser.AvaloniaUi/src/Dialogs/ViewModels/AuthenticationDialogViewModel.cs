/*
 * Holds no data, and AuthenticationDialog reads nothing from its data context.
 */
namespace DotNetBrowser.AvaloniaUi.Dialogs.ViewModels;

public class AuthenticationDialogViewModel
{
}
