/*
 * Polls a RoomAlert sensor box's status.json over HTTP and fills a DisplayMonitoringValues
 * snapshot with internal temperature, external temperature, humidity and dew point.
 * GetScreenCurrentStatus reads the device-wide temperature scale once. It then passes each
 * connected digital sensor to ProcessSensor, which routes by label and converts Fahrenheit
 * readings to Celsius. Readings that are missing leave the snapshot's fields untouched. Errors
 * raised while sending or parsing are reported through OperationStatus and ResponseDetails instead
 * of being thrown.
 */
using Calvora.Common.Hardware.Display;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.Iwatch.Plugins.HardwareMonitoring.RoomAlert;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.Iwatch.Plugins.HardwareMonitoring;

public class RoomAlertSensorWrapper
{
    public string ControllerIP { get; set; }

    #region Constructor

    public RoomAlertSensorWrapper(string controllerIp)
    {
        if (!controllerIp.StartsWith("http"))
        {
            controllerIp = "http://" + controllerIp;
        }

        this.ControllerIP = controllerIp;
    }

    #endregion


    #region Public Methods

    #region GetScreenCurrentStatus

    static HttpClient httpClient = new HttpClient();

    public async Task<Calvora.EvtaVel.Display.DisplayMonitoringValues> GetScreenCurrentStatus()
    {
        var vals = new Calvora.EvtaVel.Display.DisplayMonitoringValues();
        vals.CaptureDate = DateTimeOffset.Now;
        vals.OperationStatus = Calvora.EvtaVel.Display.DisplaySensorStatusResponse.OK;
        vals.Type = Calvora.Common.Hardware.Display.EDisplayModel.RoomAlert;

        string uri = $"{ControllerIP}/status.json";
        var request = new HttpRequestMessage(HttpMethod.Get, uri);
        try
        {
            request.Headers.Accept.Add(MediaTypeWithQualityHeaderValue.Parse("application/json"));

            try
            {
                using HttpResponseMessage response = await httpClient.SendAsync(request).ConfigureAwait(false);
                response.EnsureSuccessStatusCode();

                // ReadFromJsonAsync uses System.Text.Json web defaults, so JSON property names
                // match ApiResponse case-insensitively.
                var jsonDeserialized = await response.Content.ReadFromJsonAsync<ApiResponse>().ConfigureAwait(false);
                // A missing General block or scale counts as Celsius; "F" and "f" both select
                // conversion.
                bool isFahrenheit = jsonDeserialized.General?.TemperatureScale?.ToLower() == "f";

                // Connected null is treated as false, so only sensors that explicitly report a
                // connection are used; a null DigitalSensors list throws and is reported as
                // UNKNOWN_ERROR.
                foreach (var sensor in jsonDeserialized.DigitalSensors.Where(d => d.Connected ?? false))
                {
                   // Sensors are handled in array order, so if "Ext Sensor 1" and "Ext Sensor 2"
                   // both report a temperature, the later one overwrites the earlier.
                   ProcessSensor(sensor, ref vals, ref isFahrenheit);
                }
            }
            catch (HttpRequestException wex)
            {
                // A SocketException inside means the connection itself failed, so
                // CONNECTION_FAILED is set without a message.
                if (wex.InnerException is System.Net.Sockets.SocketException)
                {
                    vals.OperationStatus = Calvora.EvtaVel.Display.DisplaySensorStatusResponse.CONNECTION_FAILED;
                }
                else
                {
                    vals.OperationStatus = Calvora.EvtaVel.Display.DisplaySensorStatusResponse.UNKNOWN_ERROR;
                    vals.ResponseDetails = wex.Message;
                }
                return vals;
            }
            catch (Exception ex)
            {
                // Covers JSON errors, timeouts and null data; the exception message is kept for
                // diagnosis.
                vals.OperationStatus = Calvora.EvtaVel.Display.DisplaySensorStatusResponse.UNKNOWN_ERROR;
                vals.ResponseDetails = ex.Message;
                return vals;
            }

            return vals;
        }
        finally
        {
            request?.Dispose();
        }
    }

    private decimal FahrenheitToCelsius(decimal temperature)
    {
        // Decimal arithmetic: 212 gives (212 − 32) / 1.8 = 100, and 32 gives 0.
        return (temperature - 32) / 1.8m;
    }

    private void ProcessSensor(Sensor sensor, ref DisplayMonitoringValues vals, ref bool isFahrenheit)
    {
        // Labels are matched exactly and case-sensitively; any other label is ignored.
        switch (sensor.Label)
        {
            case "Internal Sensor":
                if (sensor.Temperature.HasValue)
                {
                    // Set only when a reading exists, so an absent value leaves the snapshot's
                    // earlier or default value in place.
                    vals.InternalTemperature = isFahrenheit ? FahrenheitToCelsius(sensor.Temperature.Value) : sensor.Temperature;
                }
                break;
            case "External Sensor":
            case "Ext Sensor 1":
            case "Ext Sensor 2":
                if (sensor.Temperature.HasValue)
                {
                    vals.ExternalTemperature = isFahrenheit ? FahrenheitToCelsius(sensor.Temperature.Value) : sensor.Temperature;
                }
                if (sensor.Humidity.HasValue)
                {
                    // Humidity is copied unchanged because the temperature scale does not affect
                    // it.
                    vals.Humidity = sensor.Humidity;
                }
                if (sensor.DewPoint.HasValue)
                {
                    vals.Dewpoint = isFahrenheit ? FahrenheitToCelsius(sensor.DewPoint.Value) : sensor.DewPoint;
                }
                break;


        }
    }

    #endregion

    #endregion
}
