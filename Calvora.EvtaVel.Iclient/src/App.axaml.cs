using Avalonia;
using Avalonia.Markup.Xaml;

namespace Calvora.EvtaVel.Iclient
{
    /// <summary>
    /// The Avalonia application. Program runs it with its own loop (Start/Run), so no lifetime is
    /// set here; windows are opened by the login page and the screen starter.
    /// </summary>
    public partial class App : Application
    {
        public override void Initialize()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
