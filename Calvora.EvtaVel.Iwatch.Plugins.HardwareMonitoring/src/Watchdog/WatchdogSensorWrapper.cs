/*
 * Builds monitoring values for a watchdog-attached display by fetching values.json from the unit
 * over HTTP. It starts with an OK status and then fills in the readings. A failed request leaves
 * the readings unset and changes the status and details, so callers receive the error inside the
 * result and not as an exception.
 */
using Calvora.EvtaVel.Display;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.Iwatch.Plugins.HardwareMonitoring.Watchdog;

/// <summary>
/// Polls a watchdog unit attached to a display for its readings (external temperature, humidity,
/// dew point, wet and door sensors), the values the server keeps for watchdog displays.
/// </summary>
public class WatchdogSensorWrapper
{
    public string ControllerIP { get; set; }

    public WatchdogSensorWrapper(string controllerIp)
    {
        if (!controllerIp.StartsWith("http"))
        {
            controllerIp = "http://" + controllerIp;
        }

        this.ControllerIP = controllerIp;
    }

    /// <summary>
    /// A single static client is shared by every instance.
    /// </summary>
    static HttpClient httpClient = new HttpClient();

    public async Task<DisplayMonitoringValues> GetScreenCurrentStatus()
    {
        var vals = new DisplayMonitoringValues
        {
            CaptureDate = DateTimeOffset.Now,
            OperationStatus = DisplaySensorStatusResponse.OK,
            Type = Calvora.Common.Hardware.Display.EDisplayModel.WatchdogAttached
        };

        using var request = new HttpRequestMessage(HttpMethod.Get, $"{ControllerIP.TrimEnd('/')}/values.json");
        request.Headers.Accept.Add(MediaTypeWithQualityHeaderValue.Parse("application/json"));
        try
        {
            using HttpResponseMessage response = await httpClient.SendAsync(request).ConfigureAwait(false);
            // A non-success status throws an HttpRequestException that carries the status code, so
            // it ends in the general catch as UNKNOWN_ERROR.
            response.EnsureSuccessStatusCode();

            // A body of "null" leaves readings null, and the next line then throws into the
            // general catch.
            var readings = await response.Content.ReadFromJsonAsync<WatchdogValues>().ConfigureAwait(false);
            vals.ExternalTemperature = readings.ExternalTemperature;
            vals.Humidity = readings.Humidity;
            vals.Dewpoint = readings.Dewpoint;
            vals.IsWet = readings.IsWet;
            vals.IsDoorOpened = readings.IsDoorOpened;
        }
        catch (HttpRequestException ex) when (ex.StatusCode is null)
        {
            // Reached only when no HTTP status came back, for example when the host is unreachable
            // or the connection is refused.
            vals.OperationStatus = DisplaySensorStatusResponse.CONNECTION_FAILED;
            vals.ResponseDetails = ex.Message;
        }
        catch (Exception ex)
        {
            vals.OperationStatus = DisplaySensorStatusResponse.UNKNOWN_ERROR;
            vals.ResponseDetails = ex.Message;
        }
        return vals;
    }

    /// <summary>
    /// Read with the web JSON defaults, so names match case-insensitively, and any field missing
    /// from the reply stays null.
    /// </summary>
    private class WatchdogValues
    {
        public decimal? ExternalTemperature { get; set; }
        public decimal? Humidity { get; set; }
        public decimal? Dewpoint { get; set; }
        public bool? IsWet { get; set; }
        public bool? IsDoorOpened { get; set; }
    }
}
