/*
 * Polls an LED display controller over HTTP and turns its JSON status report into one
 * DisplayMonitoringValues snapshot. The constructor normalises the controller address.
 * GetScreenCurrentStatus sends a GET to a cgi-bin query through one HttpClient shared by all
 * instances. It deserializes the body with Newtonsoft into the Rootobject → Data → Components
 * graph declared below, then copies battery, solar, charger, load and mainboard readings into the
 * snapshot. Errors raised while sending or parsing are not thrown to the caller; they are reported
 * through OperationStatus and ResponseDetails on the returned snapshot.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.Iwatch.Plugins.HardwareMonitoring;

public class LedNetSensorWrapper
{
    public string ControllerIP { get; set; }

    #region Constructor

    public LedNetSensorWrapper(string controllerIp)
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

    /// <summary>
    /// Static, so every instance of this class and every poll reuse the same client and its
    /// connection pool.
    /// </summary>
    static HttpClient httpClient = new HttpClient();

    public async Task<Calvora.EvtaVel.Display.DisplayMonitoringValues> GetScreenCurrentStatus()
    {
        // The snapshot starts as OK with capture time and model set, so even error returns carry a
        // timestamp and type.
        Calvora.EvtaVel.Display.DisplayMonitoringValues state = new Calvora.EvtaVel.Display.DisplayMonitoringValues();
        state.CaptureDate = DateTimeOffset.Now;
        state.OperationStatus = Calvora.EvtaVel.Display.DisplaySensorStatusResponse.OK;
        state.Type = Calvora.Common.Hardware.Display.EDisplayModel.LedNet;
        
        string uri = $"{ControllerIP.TrimEnd('/')}/cgi-bin/exe?MAINID=6&SUBID=20&Operate=1&ID=<CONTROLLER_PASSWORD_HASH>";

        // Created outside the inner try so the finally below disposes it on every return path,
        // including the catches.
        var request = new HttpRequestMessage(HttpMethod.Get, uri);
        try
        {
            request.Headers.Accept.Add(MediaTypeWithQualityHeaderValue.Parse("application/json"));

            try
            {
                using HttpResponseMessage response = await httpClient.SendAsync(request).ConfigureAwait(false);
                // A non-2xx status throws HttpRequestException without a SocketException inside,
                // which ends in the UNKNOWN_ERROR branch with the message kept.
                response.EnsureSuccessStatusCode();

                var jsonResponse = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                state.OperationStatus = Calvora.EvtaVel.Display.DisplaySensorStatusResponse.OK;

                var jsonDeserialized = Newtonsoft.Json.JsonConvert.DeserializeObject<Rootobject>(jsonResponse);

                // Compared after ToLower, so "True" and "true" both pass; any other value returns
                // UNKNOWN_ERROR with no readings filled. A missing success or data field throws
                // NullReferenceException, which the general catch turns into UNKNOWN_ERROR.
                if (jsonDeserialized.success.ToLower() != "true")
                {
                    state.OperationStatus = Calvora.EvtaVel.Display.DisplaySensorStatusResponse.UNKNOWN_ERROR;
                    return state;
                }
                // Only communicationStatus 1 counts as OK; any other value sets CONNECTION_FAILED,
                // yet the component readings below are still copied.
                state.OperationStatus = jsonDeserialized.data.communicationStatus == 1 ? Calvora.EvtaVel.Display.DisplaySensorStatusResponse.OK : Calvora.EvtaVel.Display.DisplaySensorStatusResponse.CONNECTION_FAILED;

                // Status 1 maps to true; every other code, including 0, maps to false.
                state.LightSensorStatus = jsonDeserialized.data.components.lightSensor.status == 1;
                state.CpuTemperature = jsonDeserialized.data.components.mainBoard.CPUTemperature;
                state.CommunicationMode = jsonDeserialized.data.components.mainBoard.communicationMode;
                state.BatteryTemperature = jsonDeserialized.data.components.battery.temperature;

                // The device sends an integer percentage; decimal division gives a fraction, e.g.
                // 85 becomes 0.85, with no integer truncation.
                state.BatteryChargeLevel = jsonDeserialized.data.components.battery.stateOfCharge / (decimal)100;
                state.BatteryCurrent = jsonDeserialized.data.components.battery.current;
                state.BatteryVoltage = jsonDeserialized.data.components.battery.voltageRealTime;
                state.BatteryMinVoltage = jsonDeserialized.data.components.battery.minVoltage;
                state.BatteryMaxVoltage = jsonDeserialized.data.components.battery.maxVoltage;

                state.SolarPanelPower = jsonDeserialized.data.components.solarPanel.power;

                state.ChargerTemperature = jsonDeserialized.data.components.chargerMPPT.temperature;
                state.LoadPower = jsonDeserialized.data.components.load.power;


                // Status codes are passed through as raw integers without interpretation.
                state.ChargerStatus = jsonDeserialized.data.components.chargerMPPT.status;
                state.LoadStatus = jsonDeserialized.data.components.load.status;
                state.BatteryStatus = jsonDeserialized.data.components.battery.status;
                state.SolarPanelStatus = jsonDeserialized.data.components.solarPanel.status;
                state.ChargingStatus = jsonDeserialized.data.components.battery.chargingStatus;
            }
            catch (HttpRequestException wex)
            {
                // A SocketException inside means the connection itself failed, for example refused
                // or unreachable, so only the status is set and no message is stored.
                if (wex.InnerException is System.Net.Sockets.SocketException)
                {
                    state.OperationStatus = Calvora.EvtaVel.Display.DisplaySensorStatusResponse.CONNECTION_FAILED;
                }
                else
                {
                    state.OperationStatus = Calvora.EvtaVel.Display.DisplaySensorStatusResponse.UNKNOWN_ERROR;
                    state.ResponseDetails = wex.Message;
                }
                return state;
            }
            catch (Exception ex)
            {
                // Catches everything else, such as malformed JSON, missing nested objects or a
                // request timeout, and keeps the exception message.
                state.OperationStatus = Calvora.EvtaVel.Display.DisplaySensorStatusResponse.UNKNOWN_ERROR;
                state.ResponseDetails = ex.Message;
                return state;
            }

            return state;
        }
        finally
        {
            request?.Dispose();
        }
    }
    #endregion

    #endregion

}

/// <summary>
/// Root of the JSON shape; Newtonsoft matches these lower-case property names to JSON keys
/// case-insensitively by default.
/// </summary>
public class Rootobject
{
    public string success { get; set; }
    public Data data { get; set; }
}

public class Data
{
    public int communicationStatus { get; set; }
    public int displayStatus { get; set; }
    public Components components { get; set; }
}

public class Components
{
    public Mainboard mainBoard { get; set; }
    public Lightsensor lightSensor { get; set; }
    /// <summary>
    /// "charger-MPPT" contains a hyphen and cannot be a C# identifier, so the attribute maps that
    /// key onto this property.
    /// </summary>
    [Newtonsoft.Json.JsonProperty("charger-MPPT")]
    public ChargerMPPT chargerMPPT { get; set; }
    public Load load { get; set; }
    public Battery battery { get; set; }
    public Solarpanel solarPanel { get; set; }
}

public class Mainboard
{
    public decimal CPUTemperature { get; set; }
    public int communicationMode { get; set; }
}

public class Lightsensor
{
    public int status { get; set; }
}

public class ChargerMPPT
{
    public int status { get; set; }
    public decimal temperature { get; set; }
}

public class Load
{
    public int status { get; set; }
    public decimal power { get; set; }
}

public class Battery
{
    public int status { get; set; }
    public decimal temperature { get; set; }
    /// <summary>
    /// Whole-number percentage; it is scaled to a fraction when copied into the snapshot.
    /// </summary>
    public int stateOfCharge { get; set; }
    public decimal current { get; set; }
    public decimal minVoltage { get; set; }
    public decimal maxVoltage { get; set; }
    public decimal voltageRealTime { get; set; }
    public int chargingStatus { get; set; }
}

public class Solarpanel
{
    public int status { get; set; }
    public decimal power { get; set; }
}
