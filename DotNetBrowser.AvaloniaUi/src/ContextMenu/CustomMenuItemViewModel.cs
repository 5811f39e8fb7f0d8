/*
 * Turns a browser-supplied context menu item, with its sub-items built recursively, into view
 * models that all share one completion source. Choosing any item in the tree completes that source
 * with that item.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using DotNetBrowser.ContextMenu;

namespace DotNetBrowser.AvaloniaUi.ContextMenu;

internal class CustomMenuItemViewModel : MenuItemViewModel
{
    private readonly ContextMenuItem item;
    private readonly TaskCompletionSource<ContextMenuItem> tcs;

    public CustomMenuItemViewModel(ContextMenuItem item, TaskCompletionSource<ContextMenuItem> tcs)
    {
        this.item = item;
        this.tcs = tcs;
        Header = item.Text;
        IsCheckable = item.Type == ContextMenuItemType.CheckBox;
        IsChecked = item.IsChecked;
        IsEnabled = item.IsEnabled;

        var subItems = item.SubItems.Select(i => new CustomMenuItemViewModel(i, tcs));
        MenuItems = new ObservableCollection<MenuItemViewModel>(subItems);
    }

    protected override void Execute()
    {
        // TrySetResult keeps only the first choice, so later invocations leave the completed task
        // unchanged.
        tcs.TrySetResult(item);
    }
}
