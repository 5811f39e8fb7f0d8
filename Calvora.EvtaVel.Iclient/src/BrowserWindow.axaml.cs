/*
 * Loads the window's markup, then fetches the "BrowserView" control from its name scope, or null
 * when absent.
 */
using System.Diagnostics.CodeAnalysis;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Calvora.EvtaVel.Iclient
{
    public partial class BrowserWindow
    {
        internal DotNetBrowser.AvaloniaUi.BrowserView BrowserView;

        [ExcludeFromCodeCoverage]
        public void InitializeComponent(bool loadXaml = true)
        {
            if (loadXaml)
            {
                AvaloniaXamlLoader.Load(this);
            }
            var nameScope = this.FindNameScope();
            this.BrowserView = nameScope?.Find<DotNetBrowser.AvaloniaUi.BrowserView>("BrowserView");
        }
    }
}
