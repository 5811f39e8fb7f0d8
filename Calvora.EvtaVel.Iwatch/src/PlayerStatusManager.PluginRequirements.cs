/*
 * Describes what a plugin needs: a minimum watch version, the supported operating systems and
 * versions of other plugins. The constructor assigns none of the readonly fields, so they keep
 * their defaults.
 */
using Calvora.Common.Hardware.Display;
using Calvora.Common.Logging;
using Calvora.EvtaVel.Alerts;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.Products.Player;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Calvora.EvtaVel.Iwatch;

public partial class PlayerStatusManager : IDisposable
{
}

public class PluginRequirements
{
	public readonly Version MinimumIWatchVersion;
	public readonly List<OperatingSystem> SupportedOperatingSystems;
	/// <summary>
	/// Each dictionary maps a name to a minimum version.
	/// </summary>
	public readonly List<Dictionary<string, Version>> PluginsRequirements;

	public PluginRequirements()
	{
	}
}
