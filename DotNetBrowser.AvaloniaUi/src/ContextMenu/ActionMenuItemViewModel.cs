/*
 * Menu item that runs an assignable delegate when invoked, and does nothing while the delegate is
 * null.
 */
using System;

namespace DotNetBrowser.AvaloniaUi.ContextMenu;

internal class ActionMenuItemViewModel : MenuItemViewModel
{
    public Action? Action { get; set; }

    protected override void Execute()
    {
        Action?.Invoke();
    }
}
