using System;

namespace Calvora.EvtaVel.Iwatch.Plugins.HardwareMonitoring.Teleste;

/// <summary>
/// Replies of the display controller's REST API, read with the web JSON defaults (names match
/// case-insensitively).
/// </summary>
public class TelesteUnitWithLevelResponse
{
    public int Level { get; set; }
}

public class TelesteUnitWithValueResponse
{
    public int Value { get; set; }
}

public class TelesteLuxResponse
{
    public int Level { get; set; }
}

public class TelesteDigitalInputResponse
{
    public string Description { get; set; }
    public string State { get; set; }
}

public class TelesteHalResponse
{
    public string Reply { get; set; }
}

/// <summary>
/// Reply of a backlight mode change; nothing in it is read.
/// </summary>
public class TelesteStateResponse
{
}

public class DigitalInputChangedEventArgs : EventArgs
{
    public int InputNumber { get; set; }

    /// <summary>
    /// "LOW" while the input is pressed, "HIGH" once released.
    /// </summary>
    public string State { get; set; }
}
