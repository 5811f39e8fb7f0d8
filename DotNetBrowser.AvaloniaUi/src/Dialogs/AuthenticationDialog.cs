/*
 * Adds nothing to DialogWindow: an empty body above OK and Cancel.
 */
namespace DotNetBrowser.AvaloniaUi.Dialogs;

internal class AuthenticationDialog : DialogWindow
{
}
