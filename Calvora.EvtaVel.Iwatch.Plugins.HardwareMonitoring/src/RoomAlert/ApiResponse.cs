using System.Collections.Generic;

namespace Calvora.EvtaVel.Iwatch.Plugins.HardwareMonitoring.RoomAlert;

/// <summary>
/// The sensor unit's status.json, read with the web JSON defaults.
/// </summary>
public class ApiResponse
{
    public General General { get; set; }
    public List<Sensor> DigitalSensors { get; set; }
}

public class General
{
    /// <summary>
    /// "F" for Fahrenheit, otherwise Celsius.
    /// </summary>
    public string TemperatureScale { get; set; }
}

public class Sensor
{
    public string Label { get; set; }
    public bool? Connected { get; set; }
    public decimal? Temperature { get; set; }
    public decimal? Humidity { get; set; }
    public decimal? DewPoint { get; set; }
}
