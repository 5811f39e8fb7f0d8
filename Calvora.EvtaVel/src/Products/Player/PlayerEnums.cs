namespace Calvora.EvtaVel.Products.Player
{
    /// <summary>
    /// How the player software was installed on its computer.
    /// </summary>
    public enum InstallationMode
    {
        Standard,
        CustomShell,
        ShellLauncherV1,
        ShellLauncherV2
    }

    public interface ISignalConnection
    {
        long Id { get; set; }
    }
}
