/*
 * Adds nothing to DialogWindow, and no view model fills its texts.
 */
namespace DotNetBrowser.AvaloniaUi.Dialogs;

internal class CustomizableDialog : DialogWindow
{
}
