/*
 * Context menu control whose members drive navigation, printing and page-source viewing on an
 * assigned browser. Setting Browser also makes the menu its own data context, so bindings resolve
 * against these members. Each action does nothing when the browser or its main frame is missing.
 */
using System;
using System.Threading.Tasks;
using Avalonia.Controls;
using DotNetBrowser.Browser;

namespace DotNetBrowser.AvaloniaUi.ContextMenu;

internal partial class DefaultContextMenu : Avalonia.Controls.ContextMenu
{
    private IBrowser? browser;

    public IBrowser? Browser
    {
        get => browser;
        set
        {
            browser = value;
            DataContext = this;
        }
    }

    /// <summary>
    /// Makes Avalonia apply the base ContextMenu styles to this subclass.
    /// </summary>
    protected override Type StyleKeyOverride => typeof(Avalonia.Controls.ContextMenu);

    public DefaultContextMenu()
    {
        InitializeComponent();
    }

    public bool CanGoBack(object parameter)
    {
        return Browser?.Navigation.CanGoBack() ?? false;
    }

    public bool CanGoForward(object parameter)
    {
        return Browser?.Navigation.CanGoForward() ?? false;
    }

    public void GoBack()
    {
        Browser?.Navigation.GoBack();
    }

    public void GoForward()
    {
        Browser?.Navigation.GoForward();
    }

    public void Print()
    {
        Browser?.MainFrame?.Print();
    }

    public void Reload()
    {
        // Runs the reload on a thread-pool task instead of the calling thread.
        Task.Run(() => Browser?.Navigation.ReloadAndCheckForRepost());
    }

    public void ViewPageSource()
    {
        Browser?.MainFrame?.ViewSource();
    }
}
