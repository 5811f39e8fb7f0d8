/*
 * Finds a plugin by name or by type; the result may be null.
 */
using Calvora.EvtaVel.Iwatch.Plugins;
using System;

namespace Calvora.EvtaVel.Iwatch.Plugins
{
    public interface IIwatchPluginsManager
    {
        IWatchPlugin? GetPlugin(string name);
        IWatchPlugin? GetPlugin(Type type);
    }
}
