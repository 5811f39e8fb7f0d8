/*
 * Reads environmental and backlight values from a display's local HTTP sensor service, sets its
 * backlight, and watches its digital inputs over a WebSocket. Every HTTP call goes through
 * SendRequest, which resolves a relative path against BaseUrl and deserializes the JSON reply. The
 * API flavor is fetched once from the versions endpoint and cached in currentApiVersion, and
 * GetScreenCurrentStatus and AdjustBrightness branch on it into the Q7HalRest endpoints or the
 * HalRest endpoints. RegisterDigitalInputsMonitoring starts a background loop that, for HalRest
 * only, keeps a WebSocket open and raises OnDigitalInputChanged for each OPTO input in incoming
 * messages. webSocketClientInfo is shared between that loop and Dispose, which cancels it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.Iwatch.Plugins.HardwareMonitoring.Teleste;
using Microsoft.Extensions.Logging;

namespace Calvora.EvtaVel.Iwatch.Plugins.HardwareMonitoring;

public class TelesteSensorWrapper : IDisposable
{
    /// <summary>
    /// Default root for every relative request path; the trailing slash lets new Uri(BaseUrl, path)
    /// append the path instead of replacing the last segment.
    /// </summary>
    internal const string DEFAULT_BASE_URL = "http://127.0.0.1:50010/";
    /// <summary>
    /// Minimum gap between two heartbeat count log lines in ReceiveMessagesAsync.
    /// </summary>
    private const int HeartbeatLogIntervalMinutes = 5;
    /// <summary>
    /// One static client shared by every wrapper built through the public constructor, so it is
    /// never disposed by an instance.
    /// </summary>
    private static readonly HttpClient defaultHttpClient = new HttpClient();
    private readonly HttpClient httpClient;
    private readonly ILogger logger;
    private readonly ITelesteWebSocketClientFactory webSocketClientFactory;
    /// <summary>
    /// Cached result of the versions query; it stays Unknown until that query succeeds, so a failed
    /// query is retried on the next call that needs it.
    /// </summary>
    private ApiVersion currentApiVersion = ApiVersion.Unknown;
    /// <summary>
    /// Keeps the full-diagnostics fallback warning to one log line per failure streak; a successful
    /// full-diagnostics read sets it back to false.
    /// </summary>
    private bool loggedFullDiagnosticsDataUnsupportedWarning;

    /// <summary>
    /// Raised from the background WebSocket receive loop, not from the caller's thread, once per
    /// OPTO input found in a message.
    /// </summary>
    public event EventHandler<DigitalInputChangedEventArgs> OnDigitalInputChanged;

    /// <summary>
    /// Uses the shared static HttpClient and the default WebSocket client factory.
    /// </summary>
    public TelesteSensorWrapper(string baseUrl = null, ILogger logger = null)
      : this(defaultHttpClient, new TelesteWebSocketClientFactory(), baseUrl, logger)
    {
    }

    /// <summary>
    /// Lets a caller supply its own HttpClient while keeping the default WebSocket factory.
    /// </summary>
    internal TelesteSensorWrapper(HttpClient httpClient, string baseUrl = null, ILogger logger = null)
      : this(httpClient, new TelesteWebSocketClientFactory(), baseUrl, logger)
    {
    }

    /// <summary>
    /// Starts at DEFAULT_BASE_URL and is replaced only when the constructor is given a base URL.
    /// </summary>
    public Uri BaseUrl { get; } = new Uri(DEFAULT_BASE_URL);

    /// <summary>
    /// The other constructors chain here. The HttpClient and factory are stored as given and not
    /// disposed by this class.
    /// </summary>
    internal TelesteSensorWrapper(HttpClient httpClient, ITelesteWebSocketClientFactory webSocketClientFactory, string baseUrl = null, ILogger logger = null)
    {
        this.httpClient = httpClient;
        this.webSocketClientFactory = webSocketClientFactory;
        // A null baseUrl keeps the default; anything else replaces it, so an empty string reaches
        // new Uri and throws.
        if (baseUrl != null)
        {
            if (!baseUrl.StartsWith("http"))
                baseUrl = "http://" + baseUrl;
            this.BaseUrl = new Uri(baseUrl);
        }
        this.logger = logger;
    }

    /// <summary>
    /// Shared HTTP helper. With throwOnError true a non-success status throws HttpRequestException;
    /// with false it returns null, so only callers passing false need a null check.
    /// </summary>
    private async Task<ResponseType> SendRequest<ResponseType>(string requestUrl, HttpMethod httpMethod, HttpContent content = null, bool throwOnError = true)
      where ResponseType : class
    {
        var requestUri = new Uri(this.BaseUrl, requestUrl);
        using (var request = new HttpRequestMessage(httpMethod, requestUri))
        {
            // Only the Q7 POST calls pass content; GET requests go out without a body.
            if (content != null)
                request.Content = content;
            {
                // The response is disposed when this block ends, after its body has been read.
                using var response = await httpClient.SendAsync(request).ConfigureAwait(continueOnCapturedContext: false);
                if (throwOnError)
                    response.EnsureSuccessStatusCode();
                else if (!throwOnError && !response.IsSuccessStatusCode)
                    return null;
                // Only body deserialization errors are wrapped here; HTTP and transport errors
                // propagate unchanged.
                try
                {
                    // A body of JSON null yields null even on success.
                    return await response.Content.ReadFromJsonAsync<ResponseType>().ConfigureAwait(continueOnCapturedContext: false);
                }
                catch (Exception ex)
                {
                    // The request URI is put in the message so logs show which endpoint returned
                    // unparsable JSON.
                    throw new Exception("Failed to parse response from " + (requestUri?.ToString()) + ": " + ex.Message, ex);
                }
            }
        }
    }

    /// <summary>
    /// Queries versions only while the cached value is Unknown. If GetVersions throws, the
    /// exception propagates and the cache stays Unknown for the next attempt.
    /// </summary>
    private async Task DetermineApiVersion()
    {
        if (currentApiVersion == ApiVersion.Unknown)
        {
            currentApiVersion = await GetVersions().ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Collects one snapshot of the display's sensors. Any exception inside is turned into an
    /// UNKNOWN_ERROR result carrying the exception and its message, so callers get a values object
    /// rather than a throw.
    /// </summary>
    public async Task<DisplayMonitoringValues> GetScreenCurrentStatus()
    {
        // Starts out as OK with the capture time; fields that no endpoint supplies keep their
        // defaults.
        var values = new DisplayMonitoringValues
        {
            CaptureDate = DateTimeOffset.Now,
            OperationStatus = DisplaySensorStatusResponse.OK,
            Type = Calvora.Common.Hardware.Display.EDisplayModel.Teleste
        };
        try
        {
            // May query versions; a failure here is reported through the catch below like any
            // sensor failure.
            await DetermineApiVersion();
            // Q7HalRest reads each value from its own endpoint, and any HTTP error ends the whole
            // snapshot as UNKNOWN_ERROR.
            if (currentApiVersion == ApiVersion.Q7HalRest)
            {
                // Q7 Rest API
                values.OperationStatus = DisplaySensorStatusResponse.OK;
                // Sensor index 0 feeds InternalTemperature and index 2 feeds ExternalTemperature;
                // either becomes null for readings at or below -127.
                values.InternalTemperature = await GetQ7TemperatureSensor(0)
                        .ConfigureAwait(false);

                values.ExternalTemperature = await GetQ7TemperatureSensor(2)
                    .ConfigureAwait(false);

                values.Humidity = await GetHumiditySensor()
                    .ConfigureAwait(false);

                values.Brightness = await GetQ7BacklightPercentage()
                    .ConfigureAwait(false);

                values.LightSensorValue = await GetQ7LightSensorValueInLux()
                    .ConfigureAwait(false);
                values.OperatingHours = await GetOperatingHours()
                    .ConfigureAwait(false);
                // The uptime endpoint value is treated as minutes, so 90 becomes a TimeSpan of 1.5
                // hours.
                values.Uptime = TimeSpan.FromMinutes(await GetUptimeInMinutes()
                    .ConfigureAwait(false));
                // Throws if an input index answers with an HTTP error before an "Undefined" one
                // ends the scan.
                var digitalInputs = await GetDigitalInputs()
                    .ConfigureAwait(false);

                // The input's state is true for "ON", so an ON door sensor gives IsDoorOpened
                // false; without a "Door sensor" entry the field keeps its default.
                if (digitalInputs.TryGetValue("Door sensor", out var state))
                    values.IsDoorOpened = !state;

            }
            else if (currentApiVersion == ApiVersion.HalRest)
            {
                // HalRestApiExif
                JsonNode diagnosticsData = null;
                // This inner try only guards the full-diagnostics attempt; any failure here falls
                // through to the per-endpoint calls below instead of failing the snapshot.
                try
                {
                    // throwOnError false makes a non-success status return null, which takes the
                    // warning branch instead of throwing.
                    diagnosticsData = await this.SendRequest<JsonNode>("full_diagnostics_data", HttpMethod.Get, throwOnError: false)
                        .ConfigureAwait(false);

                    if (diagnosticsData != null && diagnosticsData.AsObject().TryGetPropertyValue("Full diagnostics request", out var data))
                    {
                        // Reset so that a later fallback logs its warning again.
                        loggedFullDiagnosticsDataUnsupportedWarning = false;
                        // Full diagnostics data is not supported on older iVMS,
                        // we need to fall back to individual sensor calls to get the data.

                        if (decimal.TryParse(data["Sensors"]?["Temperature_sensor_1"]?["temperature"]?["Celcius"].ToString() ?? "", CultureInfo.InvariantCulture, out var internalTemperature))
                            values.InternalTemperature = internalTemperature;
                        // TryParse with the invariant culture reads "35.12" the same on any
                        // machine locale; a missing node gives "" and leaves the field unset.
                        if (decimal.TryParse(data["Sensors"]?["PCB_temperature"]?["temperature"]?["Celcius"].ToString() ?? "", CultureInfo.InvariantCulture, out var cpuTemperature))
                            values.CpuTemperature = cpuTemperature;
                        if (decimal.TryParse(data["Sensors"]?["Temperature_sensor_1"]?["Humidity"]?["percent"].ToString() ?? "", CultureInfo.InvariantCulture, out var humidity))
                            values.Humidity = humidity;
                        // Missing nodes give a null Brightness; GetValue<int> throws if Level is
                        // not an integer, which lands in the catch below and triggers the
                        // fallback.
                        values.Brightness = data["Brightness"]?["Side_A"]?["Side_A"]?["Brightness"]?["Level"]?.GetValue<int>();
                        // A missing lux node gives 0 rather than null.
                        values.LightSensorValue = data["Sensors"]?["Side_A_ambient_light"]?["brightness"]?["Lux"]?.GetValue<int>() ?? 0; // Assuming this is the correct path for light sensor value
                        // Each side holds a door state string; absent sides give null.
                        var sideA = data["Sensors"]?["Doors"]?["Side_A"]?.GetValue<string>();
                        var sideB = data["Sensors"]?["Doors"]?["Side_B"]?.GetValue<string>();
                        // "Open" on either side wins; "Closed" on either side is used only when
                        // neither is open; other values leave IsDoorOpened unchanged.
                        if (sideA == "Open" || sideB == "Open")
                            values.IsDoorOpened = true;
                        else if (sideA == "Closed" || sideB == "Closed")
                            values.IsDoorOpened = false;

                        // A successful full-diagnostics read skips the five per-endpoint requests
                        // below.
                        return values;
                    }
                    else
                    {
                        // Logs the raw reply once per failure streak, with null when the request
                        // returned no body or a non-success status.
                        if (!loggedFullDiagnosticsDataUnsupportedWarning)
                        {
                            loggedFullDiagnosticsDataUnsupportedWarning = true;
                            logger?.LogWarning("Failed to use full diagnostics data, falling back to individual sensor calls, received: {DiagnosticsData}", diagnosticsData?.ToJsonString());
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Same once-only warning for exceptions, including non-object replies where
                    // AsObject throws.
                    if (!loggedFullDiagnosticsDataUnsupportedWarning)
                    {
                        loggedFullDiagnosticsDataUnsupportedWarning = true;
                        logger?.LogWarning(ex, "Failed to use full diagnostics data, falling back to individual sensor calls, received: {DiagnosticsData}", diagnosticsData?.ToJsonString());
                    }
                }

                // Fallback path: each call issues its own request and throws on HTTP errors, so a
                // failure here stops the later calls and the outer catch marks the snapshot
                // UNKNOWN_ERROR.
                await GetTemperatureSensors(values)
                    .ConfigureAwait(false);
                await GetHumiditySensors(values)
                    .ConfigureAwait(false);
                await GetBrightness(values)
                    .ConfigureAwait(false);
                await GetLightSensors(values)
                    .ConfigureAwait(false);
                await GetDoorSensor(values)
                    .ConfigureAwait(false);
            }
        }
        catch (Exception ex)
        {
            values.OperationStatus = DisplaySensorStatusResponse.UNKNOWN_ERROR;
            values.Exception = ex;
            values.ResponseDetails = ex.Message;
            return values;
        }


        return values;
    }

    /// <summary>
    /// Walks each top-level sensor group's "sensors" object and takes temperature.Celcius.
    /// Temperature_sensor_1 goes to InternalTemperature and PCB_temperature to CpuTemperature;
    /// other sensor names are ignored, and a later group overwrites an earlier one.
    /// </summary>
    private async Task GetTemperatureSensors(DisplayMonitoringValues values)
    {
        var temperatures = await this.SendRequest<JsonNode>("sensors/temperature", HttpMethod.Get)
            .ConfigureAwait(false);

        // AsObject throws if the reply is not a JSON object, failing the snapshot.
        foreach (var topItem in temperatures.AsObject())
        {
            // {"sensors/temperature":"Not supported"}
            if (topItem.Value.GetValueKind() == System.Text.Json.JsonValueKind.String && topItem.Value.GetValue<string>() == "Not supported")
                continue;

            // {"sensors/temperature":{"Teleste1_sensor_1":{"Type":"std","ext ref":false,"failure":false,"sensors":{"Temperature_sensor_1":{"Temperature":"34.19","Unit":"Celcius","temperature":{"Celcius":"34.19","Fahrenheit":"93.54","Kelvin":"307.34"}},"PCB_temperature":{"Temperature":"35.12","Unit":"Celcius","temperature":{"Celcius":"35.12","Fahrenheit":"95.22","Kelvin":"308.27"}}}}}}
            if (topItem.Value.AsObject().TryGetPropertyValue("sensors", out var sensorsNode))
            {
                foreach (var sensor in sensorsNode.AsObject())
                {
                    // The Celcius value is a JSON string such as "34.19", so it is parsed with the
                    // invariant culture; a missing node or non-numeric text skips that sensor.
                    if (sensor.Value.AsObject().TryGetPropertyValue("temperature", out var temperatureNode) &&
                        temperatureNode.AsObject().TryGetPropertyValue("Celcius", out var celciusNode) &&
                        decimal.TryParse(celciusNode.ToString(), CultureInfo.InvariantCulture, out var celsius))
                    {
                        switch (sensor.Key)
                        {
                            case "Temperature_sensor_1":
                                values.InternalTemperature = celsius;
                                break;
                            case "PCB_temperature":
                                values.CpuTemperature = celsius;
                                continue;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same walk as the temperature reader, but takes the Humidity field. Only Temperature_sensor_1
    /// sets Humidity; Temperature_sensor_2 is ignored. HTTP errors throw, while parse errors are
    /// only logged and leave Humidity unchanged.
    /// </summary>
    private async Task GetHumiditySensors(DisplayMonitoringValues values)
    {
        var humidities = await this.SendRequest<JsonNode>("sensors/humidity", HttpMethod.Get)
            .ConfigureAwait(false);

        // The request above sits outside this try, so only parsing failures are caught here.
        try
        {
            foreach (var topItem in humidities.AsObject())
            {
                // {"sensors/humidity":"Not supported"}
                if (topItem.Value.GetValueKind() == System.Text.Json.JsonValueKind.String && topItem.Value.GetValue<string>() == "Not supported")
                    continue;

                // {"sensors/humidity":{"Teleste1_sensor_1":{"Type":"std","ext ref":false,"failure":false,"sensors":{"Temperature_sensor_1":{"Humidity":"84.31","Unit":"percent"},"Temperature_sensor_2":{"Humidity":"254.00","Unit":"percent"}}}}}
                if (topItem.Value.AsObject().TryGetPropertyValue("sensors", out var sensorsNode))
                {
                    foreach (var sensor in sensorsNode.AsObject())
                    {
                        if (sensor.Value.AsObject().TryGetPropertyValue("Humidity", out var humidityNode) &&
                            humidityNode != null &&
                            decimal.TryParse(humidityNode.ToString(), CultureInfo.InvariantCulture, out var percent))
                        {
                            switch (sensor.Key)
                            {
                                case "Temperature_sensor_1":
                                    values.Humidity = percent;
                                    break;
                                case "Temperature_sensor_2":
                                    continue;
                            }
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // The raw reply is logged to show which shape failed to parse.
            logger?.LogWarning(ex, "Failed to parse humidity sensors data, message received: {Response}", humidities?.ToJsonString());
        }
    }

    /// <summary>
    /// Picks a lux reading from the light sensor groups, visited in key order. Within a group the
    /// first sensor with a Lux field is used, and the scan stops at the first group whose value is
    /// above zero. For groups with Lux 0 then 206, the result is 206; if all are 0, it stays 0.
    /// </summary>
    private async Task GetLightSensors(DisplayMonitoringValues values)
    {
        var lights = await this.SendRequest<JsonNode>("sensors/light", HttpMethod.Get)
            .ConfigureAwait(false);
        // Most likely we have 7 light sensors, but they respond pretty randomly,
        // and in some rare cases they are empty, the most sane values I have seen so far are:
        // light0 (Ambient-light-sensor-0): {"Lux":0,"Units":"Lux"}
        // light1 (Ambient-light-sensor-1): {"Relative":0,"REL_Units":"Arbitrary Units","Lux":206,"Lux_Units":"Lux"}
        // light6 (Ambient-light-sensor-6): {"Lux":193,"Units":"Lux"}
        foreach (var topItem in lights.AsObject().OrderBy(p => p.Key))
        {
            // {"sensors/light":"Not supported"}
            if (topItem.Value.GetValueKind() == System.Text.Json.JsonValueKind.String && topItem.Value.GetValue<string>() == "Not supported")
                continue;

            // {"sensors/light":{"panel0led0":{"Type":"std","Location":"panel-led-0","ID":0,"failure":false,"sensors":{"Ambient-light-sensor-0":{"Lux":0,"Units":"Lux"}}}}}
            if (topItem.Value.AsObject().TryGetPropertyValue("sensors", out var sensorsNode))
            {
                // Sensors without Lux, like the relative-only fields, are passed over.
                foreach (var sensor in sensorsNode.AsObject())
                {
                    if (sensor.Value.AsObject().TryGetPropertyValue("Lux", out var luxNode))
                    {
                        // Expects a JSON number; a string or non-integer value throws and fails
                        // the snapshot.
                        values.LightSensorValue = luxNode.GetValue<int>();
                        break;
                    }
                }
                // A zero reading keeps the search going, so a later group can replace it.
                if (values.LightSensorValue > 0)
                {
                    // Use the first light sensor value that is not zero
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Reads door states from each group's "doors" object, visited in key order. Any "Open" sets
    /// true; "Closed" sets false only while the field is still null, so a closed door never
    /// overrides an open one. An empty reply or unknown strings leave the field unchanged.
    /// </summary>
    private async Task GetDoorSensor(DisplayMonitoringValues values)
    {
        var doors = await this.SendRequest<JsonNode>("sensors/door", HttpMethod.Get)
            .ConfigureAwait(false);
        // Most likely we have 7 door sensors, but they respond pretty randomly,
        // and at least Q7 has a response with empty object, or random subset of the sensors
        foreach (var topItem in doors.AsObject().OrderBy(p => p.Key))
        {
            // {"sensors/door":"Not supported"}
            if (topItem.Value.GetValueKind() == System.Text.Json.JsonValueKind.String && topItem.Value.GetValue<string>() == "Not supported")
                continue;

            // diagnostics_fail: sensors/door: {"door0":{"Type":"std","Name":"door0","ID":0,"failure":false,"doors":{"LCD door":"Open"}}}
            if (topItem.Value.AsObject().TryGetPropertyValue("doors", out var sensorsNode))
            {
                foreach (var sensor in sensorsNode.AsObject())
                {
                    // Non-string entries are skipped by the kind check before GetValue<string> is
                    // reached.
                    if (sensor.Value.GetValueKind() == System.Text.Json.JsonValueKind.String && sensor.Value.GetValue<string>() == "Open")
                        values.IsDoorOpened = true;
                    else if (values.IsDoorOpened == null && sensor.Value.GetValueKind() == System.Text.Json.JsonValueKind.String && sensor.Value.GetValue<string>() == "Closed")
                        values.IsDoorOpened = false;
                }
            }
        }
    }

    /// <summary>
    /// Reads the backlight level from brightness/{index}. It walks the reply's "0" entry, then side
    /// groups, sides and their sensors, and stores the first Brightness.Level that parses as an
    /// int, returning at once.
    /// </summary>
    private async Task GetBrightness(DisplayMonitoringValues values, int index = 0)
    {
        var brightnessUrl = $"brightness/{index}";
        var brightnesses = await this.SendRequest<JsonNode>(brightnessUrl, HttpMethod.Get)
            .ConfigureAwait(false);

        // {"0":{"Side_A":{"Side_A":{"Type":"std","Front":false,"Interior":false,"Rear":false,"Exterior":false,"failure":false,"sensors":{"Ext_LCD_screen_sensor_1":true,"Backlight_native_1":{"State":"ON","Automatic":true,"Brightness":{"Level":100,"Native":{"_requests":[{"Brightness":100},{"Brightness":100},{"Brightness":100},{"Brightness":100},{"Brightness":100}],"Maximum":1920,"Supported":true},"Type":"Constant current"}}}}}}}
        foreach (var item in brightnesses["0"].AsObject())
        {
            // {"brightness/0":{"Side_A":{"Side_A":"Not supported"}}}
            if (item.Value.GetValueKind() == System.Text.Json.JsonValueKind.String && item.Value.GetValue<string>() == "Not supported")
                continue;

            // Skips non-object entries so the nested AsObject below cannot throw.
            if (item.Value.GetValueKind() != System.Text.Json.JsonValueKind.Object)
                continue;

            foreach (var side in item.Value.AsObject())
            {
                // The sides need an object "sensors" node; anything else is skipped rather than
                // thrown on.
                if (side.Value?.GetValueKind() != System.Text.Json.JsonValueKind.Object ||
                    !side.Value.AsObject().TryGetPropertyValue("sensors", out var sensorsNode) ||
                    sensorsNode?.GetValueKind() != System.Text.Json.JsonValueKind.Object)
                    continue;

                foreach (var sensor in sensorsNode.AsObject())
                {
                    // In the sample reply Ext_LCD_screen_sensor_1 is a boolean and fails the
                    // object check, so Backlight_native_1 supplies Level 100.
                    if (sensor.Value?.GetValueKind() == System.Text.Json.JsonValueKind.Object &&
                        sensor.Value.AsObject().TryGetPropertyValue("Brightness", out var brightnessNode) &&
                        brightnessNode.AsObject().TryGetPropertyValue("Level", out var levelNode) &&
                        int.TryParse(levelNode.ToString(), CultureInfo.InvariantCulture, out var brightness))
                    {
                        values.Brightness = brightness;
                        return;
                    }
                }
            }
        }
    }
    #region Q7 Rest API
    /// <summary>
    /// Returns the Level of the first backlight; HTTP errors throw through SendRequest.
    /// </summary>
    private async Task<int> GetQ7BacklightPercentage()
    {
        var results = await this.SendRequest<TelesteUnitWithLevelResponse>("backlights/0", HttpMethod.Get)
            .ConfigureAwait(false);

        return results.Level;
    }

    /// <summary>
    /// Returns the lux reading of light sensor 0 from its Level field.
    /// </summary>
    private async Task<int> GetQ7LightSensorValueInLux()
    {
        var results = await this.SendRequest<TelesteLuxResponse>("sensors/light/0/lux", HttpMethod.Get)
            .ConfigureAwait(false);

        return results.Level;
    }

    /// <summary>
    /// Reads one temperature sensor by index and maps readings at or below -127 to null, so -127
    /// and -200 both give null while -126 is returned.
    /// </summary>
    private async Task<int?> GetQ7TemperatureSensor(int index)
    {
        var results = await this.SendRequest<TelesteUnitWithValueResponse>($"sensors/temperature/{index}", HttpMethod.Get)
            .ConfigureAwait(false);
        if (results.Value <= -127)
            return null; // Invalid or not populated value

        return results.Value;
    }

    /// <summary>
    /// Maps a Level of exactly 255 to null; every other value, including above 100, is returned as
    /// is.
    /// </summary>
    private async Task<int?> GetHumiditySensor()
    {
        var results = await this.SendRequest<TelesteUnitWithLevelResponse>("sensors/humidity/0", HttpMethod.Get)
            .ConfigureAwait(false);

        if (results.Level == 255)
            return null; // Invalid or not populated value

        return results.Level;
    }
    #endregion Q7 Rest API

    #region Shared Endpoints
    /// <summary>
    /// Classifies the service by its versions reply. HalRest is chosen only when Versions contains
    /// "HAL Rest"; every other reply, including one with neither key, yields Q7HalRest, so this
    /// never returns Unknown. The sample reply has both keys and gives HalRest because that check
    /// runs first.
    /// </summary>
    private async Task<ApiVersion> GetVersions()
    {
        var versions = await this.SendRequest<JsonNode>("versions", HttpMethod.Get)
            .ConfigureAwait(false);

        // {"Versions":{"HAL Rest":"2.3.0 r1809","q7halrest-api":"1.3.0 r1806"}}
        if (versions["Versions"] != null && versions["Versions"]["HAL Rest"] != null)
            return ApiVersion.HalRest;

        // Checks a top-level key as well as the nested one below; both lead to Q7HalRest.
        if (versions["q7halrest-api"] != null)
            return ApiVersion.Q7HalRest;

        if (versions["Versions"] != null && versions["Versions"]["q7halrest-api"] != null)
            return ApiVersion.Q7HalRest;

        return ApiVersion.Q7HalRest;
    }


    /// <summary>
    /// Returns the raw Value of the operatinghours endpoint.
    /// </summary>
    private async Task<int> GetOperatingHours()
    {
        var operatingHours = await this.SendRequest<TelesteUnitWithValueResponse>("operatinghours", HttpMethod.Get)
            .ConfigureAwait(false);

        return operatingHours.Value;
    }

    /// <summary>
    /// Returns the raw Value; the caller converts it with TimeSpan.FromMinutes.
    /// </summary>
    private async Task<int> GetUptimeInMinutes()
    {
        var uptime = await this.SendRequest<TelesteUnitWithValueResponse>("uptime", HttpMethod.Get)
            .ConfigureAwait(false);

        return uptime.Value;
    }

    /// <summary>
    /// Probes inputs 0 to 7 in order and stops at the first whose Description is "Undefined". Each
    /// entry maps Description to true only for State "ON". An HTTP error on a probe throws, and two
    /// inputs with the same Description make Dictionary.Add throw.
    /// </summary>
    private async Task<Dictionary<string, bool>> GetDigitalInputs()
    {
        var results = new Dictionary<string, bool>();
        for (var i = 0; i < 8; i++)
        {
            // Hmm, seems that each sensor has different amount of respond objects,
            // the endpoint responds with an error in case of missing sensor
            var result = await this.SendRequest<TelesteDigitalInputResponse>($"digitalinputs/{i}", HttpMethod.Get)
                .ConfigureAwait(false);

            if (result.Description == "Undefined")
                break; // No more digital inputs

            results.Add(result.Description, result.State == "ON");
        }
        return results;
    }
    #endregion Shared Endpoints

    /// <summary>
    /// Detects the API flavor if needed and dispatches; unlike GetScreenCurrentStatus, a version
    /// query failure propagates to the caller. Since GetVersions never returns Unknown, one of the
    /// two branches always runs after a successful detection.
    /// </summary>
    public async Task AdjustBrightness(int targetBrightnessLevel)
    {
        await DetermineApiVersion();
        if (currentApiVersion == ApiVersion.Q7HalRest)
            await AdjustBrightnessQ7(targetBrightnessLevel);
        else if (currentApiVersion == ApiVersion.HalRest)
            await AdjustBrightnessHalApi(targetBrightnessLevel);
    }

    /// <summary>
    /// Levels 1 to 100 switch to manual mode and then set that level; 0, negatives and values above
    /// 100 switch to automatic mode instead. For example, 50 sends control_mode=manual and then
    /// level=50, while 150 sends only control_mode=automatic.
    /// </summary>
    private async Task AdjustBrightnessHalApi(int targetBrightnessLevel)
    {
        //   Example:    http://127.0.0.1:50010/brightness/0?brightness:level=50
        //   Reference:  [{"i":"http://127.0.0.1:50010/brightness/0?brightness:level=50"}]
        //   Disable:    http://127.0.0.1:50010/brightness/0?brightness:control_mode=automatic
        //   Response:   [{"0":{"Side_A":{"Side_A":{"Type":"std","Front":false,"Interior":false,"Rear":false,"Exterior":false,"failure":false,"sensors":{"Ext_LCD_screen_sensor_1":true,"Backlight_native_1":{"State":"ON","Automatic":false,"Brightness":{"_requests":[{"Brightness":50},{"Brightness":50},{"Brightness":50},{"Brightness":50},{"Brightness":50}],"Level":50,"Native":{"Maximum":1920,"Supported":true},"Type":"Constant current"}}}}}}}]

        if (targetBrightnessLevel > 0 && targetBrightnessLevel <= 100)
        {
            // Enable manual mode
            await SetManualBrightnessHalApi(true);
            // The HalRest service takes settings as GET query strings rather than request bodies.
            var requestUrl = $"brightness/0?brightness:level={targetBrightnessLevel}";
            var response = await this.SendRequest<TelesteHalResponse>(requestUrl, HttpMethod.Get);
            // Any reply other than "ACK" is treated as a failure, even though the HTTP status was
            // a success.
            if (response.Reply != "ACK")
                throw new InvalidOperationException("Failed to set brightness level, device replied with: " + response.Reply);
        }
        else
            await SetManualBrightnessHalApi(false); // Disable manual mode to let the device control brightness automatically
    }

    /// <summary>
    /// Sets manual or automatic control and throws InvalidOperationException unless the reply is
    /// "ACK".
    /// </summary>
    private async Task SetManualBrightnessHalApi(bool enable)
    {
        var controlMode = enable ? "manual" : "automatic";
        var requestUrl = "brightness/0?brightness:control_mode=" + controlMode;
        var response = await this.SendRequest<TelesteHalResponse>(requestUrl, HttpMethod.Get);
        if (response.Reply != "ACK")
            throw new InvalidOperationException("Failed to set brightness mode, device replied with: " + response.Reply);
    }

    /// <summary>
    /// Same 1 to 100 rule as the HalRest variant, but through form-encoded POSTs: state=ON to
    /// backlights/0/cfg/manual, then level to backlights/0. The parsed replies are discarded; only
    /// HTTP errors or parse failures throw.
    /// </summary>
    private async Task AdjustBrightnessQ7(int targetBrightnessLevel)
    {
        // HAL API endpoints
        //   Example:   http://127.0.0.1:50010/brightness/0?brightness:level=50
        //   Reference: [{"i":"http://127.0.0.1:50010/brightness/0?brightness:level=50"}]
        //   Disable:   http://127.0.0.1:50010/brightness/0?brightness:control_mode=automatic

        // max level
        if (targetBrightnessLevel > 0 && targetBrightnessLevel <= 100)
        {
            // Enable manual mode
            await SetManualBrightnessQ7(true);
            // The level is sent as its invariant integer text, for example level=50.
            await this.SendRequest<TelesteUnitWithLevelResponse>("backlights/0",
                httpMethod: HttpMethod.Post,
                content: new FormUrlEncodedContent(new Dictionary<string, string>
                {
                    { "level", targetBrightnessLevel.ToString() }
                }));
        }
        else
            await SetManualBrightnessQ7(false); // Disable manual mode to let the device control brightness automatically
    }

    /// <summary>
    /// Sends state=ON or state=OFF as a form POST; the reply is parsed only so SendRequest can
    /// surface errors.
    /// </summary>
    private async Task SetManualBrightnessQ7(bool enable)
    {
        // Example:    http://localhost:50010/brightness/0?brightness:control_mode=manual
        //   Reference:  POST /backlights/0/cfg/manual with content "state":"ON/OFF", [{"i":"http://127.0.0.1:50010/brightness/0?brightness:control_mode=manual"}]
        //   Response:   {"0":{"state":"ON"}}
        await this.SendRequest<TelesteStateResponse>("backlights/0/cfg/manual",
            httpMethod: HttpMethod.Post,
            content: new FormUrlEncodedContent(new Dictionary<string, string>
            {
                { "state", enable ? "ON" : "OFF" }
            }));
    }

    /// <summary>
    /// Starts the input monitor in the background and returns at once. The loop retries version
    /// detection every 5 seconds, and only for HalRest keeps a WebSocket open, reconnecting 5
    /// seconds after each failure or close. A non-null CancellationToken marks a running loop; the
    /// finally block clears it, so a later call can start a new loop.
    /// </summary>
    public async Task RegisterDigitalInputsMonitoring()
    {
        if (disposedValue)
            return;

        // We only allow one monitoring task at a time
        if (webSocketClientInfo.CancellationToken != null)
            return;

        // Set before Task.Run so a second call made right after this one sees a running loop and
        // returns.
        webSocketClientInfo.CancellationToken = new();
        _ = Task.Run(async () =>
        {
            // Token captured once; Dispose cancels its source, which ends both loops below.
            var cancellationToken = webSocketClientInfo!.CancellationToken.Token;
            try
            {
                // Determine Teleste version, this can also fire the websocket connection,
                // but we cannot have that inside, because this method can be called before DeterineApiVersion is done,
                // so we need to wait for it to be done before checking the current API version.
                while (!cancellationToken.IsCancellationRequested && currentApiVersion == ApiVersion.Unknown)
                {
                    try
                    {
                        await DetermineApiVersion();
                    }
                    catch (Exception ex) when (!cancellationToken.IsCancellationRequested)
                    {
                        logger?.LogError(ex, "Failed to determine Teleste API version, retrying...");
                    }
                    if (currentApiVersion == ApiVersion.Unknown && !cancellationToken.IsCancellationRequested)
                    {
                        // Wait for a while before retrying to determine the API version
                        try
                        {
                            await Task.Delay(TimeSpan.FromSeconds(5), cancellationToken);
                        }
                        catch (OperationCanceledException) { }
                    }
                }
                // Returning here still runs the finally block, which frees the token so monitoring
                // can be registered again.
                if (cancellationToken.IsCancellationRequested)
                    return; // If we are cancelled, we just return, the finally block will handle cleanup
                // For Q7HalRest the task ends without a socket; a later call repeats detection
                // from the cache and ends the same way.
                if (currentApiVersion != ApiVersion.HalRest)
                    return;

                // Websocket for listening the state:
                //    curl.exe http://127.0.0.1:50011/ -i -N -H "Connection: Upgrade" -H "Upgrade: websocket" -H "Host: 127.0.0.1:50011/" -H "Origin: http://127.0.0.1:50011/" -H "Sec-WebSocket-Key: SGVsbG8sIHdvcmxkIQ==" -H "Sec-WebSocket-Version: 13"
                //    subscribe: {"action" : "add", "module" : "digitalinputs", "event type" :"change", "interval" : 0}
                //    cannot open database: [sqlite3] unable to open database file    cannot get data from cache
                // these integrations seems to be nice, e.g. light/jpeg if you need cameras as well: https://teleste.atlassian.net/wiki/spaces/TELESTEDEVPUB/pages/201195657/HAL+Rest+API+7.1+-+Websockets+Notifications
                var webSocketUri = new UriBuilder(BaseUrl) { Scheme = "ws", Port = BaseUrl.Port + 1 }.Uri;
                while (!cancellationToken.IsCancellationRequested)
                {
                    try
                    {
                        // Each attempt starts from a fresh client, and the previous attempt's
                        // client is disposed first.
                        webSocketClientInfo.Client?.Dispose();
                        webSocketClientInfo.Client = webSocketClientFactory.Create();
                        logger?.LogInformation("Connecting to WebSocket server at {WebSocketUri}...", webSocketUri);
                        // The linked source adds a 10-second limit for connecting only; the send
                        // and receive calls below use the outer token, so the open connection is
                        // not cut after 10 seconds.
                        using (var connectionTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
                        {
                            // This looks to be quite unresponsive, e.g. attempt to do so while using a HDMI/touchscreen as the only interface DOES fail, so make this short
                            connectionTokenSource.CancelAfter(TimeSpan.FromSeconds(10));
                            await webSocketClientInfo.Client.ConnectAsync(webSocketUri, connectionTokenSource.Token);
                            logger?.LogInformation("Connected to WebSocket server at {WebSocketUri}", webSocketUri);
                            // Subscribes to change events of the digitalinputs module with
                            // interval 0.
                            var payload = "{\"action\" : \"add\", \"module\" : \"digitalinputs\", \"event type\" :\"change\", \"interval\" : 0}";
                            logger?.LogInformation("Sending digital inputs registration payload to {WebSocketUri}", webSocketUri);
                            await webSocketClientInfo.Client.SendAsync(
                                new ArraySegment<byte>(Encoding.UTF8.GetBytes(payload)),
                                WebSocketMessageType.Text,
                                endOfMessage: true,
                                cancellationToken);
                            // Returns when the socket leaves the Open state; receive errors
                            // propagate to the catch below and lead to a reconnect.
                            await ReceiveMessagesAsync(webSocketClientInfo, cancellationToken);
                        }
                    }
                    catch (Exception ex) when (!cancellationToken.IsCancellationRequested)
                    {
                        logger?.LogError(ex, "An error occurred with the WebSocket connection to {WebSocketUri}", webSocketUri);
                    }

                    // Skipping the delay after cancellation lets the while condition end the loop
                    // at once.
                    if (!cancellationToken.IsCancellationRequested)
                    {
                        // Wait for a while before retrying to connect
                        try
                        {
                            await Task.Delay(TimeSpan.FromSeconds(5), cancellationToken);
                        }
                        catch (OperationCanceledException) { }
                    }
                }
            }
            catch (Exception ex)
            {
                logger?.LogError(ex, "Failed to register for digital inputs monitoring");
            }
            finally
            {
                // Cleanup shared with Dispose; nulling the token is what allows
                // RegisterDigitalInputsMonitoring to start again.
                webSocketClientInfo.Client?.Dispose();
                webSocketClientInfo.CancellationToken?.Dispose();
                webSocketClientInfo.CancellationToken = null;
            }
        });
    }

    /// <summary>
    /// Reads messages until the socket leaves the Open state. Heartbeats are only counted and
    /// logged; other text messages are scanned for OPTO inputs in two shapes and raise
    /// OnDigitalInputChanged per input. Errors inside one message are logged and the loop moves on,
    /// but receive errors propagate to the caller.
    /// </summary>
    private async Task ReceiveMessagesAsync(WebsocketClientInfo websocketClientInfo, CancellationToken cancellationToken)
    {
        // The buffer holds at most 1024 bytes per receive. Receives are joined until EndOfMessage
        // and the whole message is decoded and parsed as one JSON text.
        var buffer = new byte[1024];
        while (websocketClientInfo.Client!.State == WebSocketState.Open)
        {
            using var messageStream = new MemoryStream();
            // The first receive sits outside the try below, so a socket error or cancellation
            // leaves this method.
            var result = await websocketClientInfo.Client.ReceiveAsync(new ArraySegment<byte>(buffer), cancellationToken);
            messageStream.Write(buffer, 0, result.Count);
            // A Close frame also ends the fragment loop, since it is handled as its own message
            // below.
            while (!result.EndOfMessage && result.MessageType != WebSocketMessageType.Close)
            {
                result = await websocketClientInfo.Client.ReceiveAsync(new ArraySegment<byte>(buffer), cancellationToken);
                messageStream.Write(buffer, 0, result.Count);
            }
            string? receivedMessage = null;
            try
            {
                if (result.MessageType == WebSocketMessageType.Text)
                {
                    receivedMessage = Encoding.UTF8.GetString(messageStream.ToArray());
                    var message = System.Text.Json.Nodes.JsonNode.Parse(receivedMessage);
                    // A heartbeat message is a JSON object with a Heartbeat key; it is counted and
                    // skipped.
                    if (message is JsonObject root && root.TryGetPropertyValue("Heartbeat", out var heartBeat))
                    {
                        // LastHeartbeatLog starts at DateTime.MinValue, so the first heartbeat
                        // logs once, the second logs a count of 1 and starts the 5-minute window,
                        // and later ones are logged as a count once per window.
                        if (websocketClientInfo.HeartbeatReceivedCount == 0)
                            logger?.LogInformation("Heartbeat received from Teleste sensor");
                        else if ((DateTime.UtcNow - websocketClientInfo.LastHeartbeatLog) >= TimeSpan.FromMinutes(HeartbeatLogIntervalMinutes))
                        {
                            websocketClientInfo.LastHeartbeatLog = DateTime.UtcNow;
                            logger?.LogInformation("{Count} heartbeats received from Teleste sensor since last log", websocketClientInfo.HeartbeatReceivedCount);
                            // Reset before the increment below, so the heartbeat that triggered
                            // the log starts the next count at 1.
                            websocketClientInfo.HeartbeatReceivedCount = 0;
                        }
                        websocketClientInfo.HeartbeatReceivedCount++;
                        continue;
                    }
                    // Stays false unless at least one OPTO input raised the event, which decides
                    // the unknown-message log below.
                    var isHandledDigitalInputs = false;

                    // originally currentRoot can be found like:
                    // * [{"diagnostics_fail":"234 - Snapshot XSD validation error: [TSC-20005-011] line 1: [Version_4.9] element add unexpected element {http://www.teleste.com/snapshot/digitalinputs/}gpio","topic":"digitalinputs","type":"data/event/snapshot_incremental"},{"digitalinputs":{"gpio":{"Controller_potential_free_inputs":{"Type":"potential_free","Function":"computer_power_status","ID":100,"Description":"controller_digital_input","State":false},"OPTO_0":{"Type":"external_contact","ID":0,"State":true},"OPTO_1":{"Type":"external_contact","ID":1,"State":true},"OPTO_2":{"Type":"external_contact","ID":2,"State":true},"OPTO_3":{"Type":"external_contact","ID":3,"State":true},"OPTO_4":{"Type":"external_contact","ID":4,"State":true},"OPTO_5":{"Type":"external_contact","ID":5,"State":true},"OPTO_6":{"Type":"external_contact","ID":6,"State":true},"OPTO_7":{"Type":"external_contact","ID":7,"State":true}}}}]
                    // * [{"diagnostics_fail":"...mnp":...parts removed...(root element) extension element add unexpected element {http://www.teleste.com/snapshot/nodeinfo}Image_preview","topic":"digitalinputs","type":"data/event/snapshot_incremental"},{"digitalinputs":{"gpio":{"Controller_potential_free_inputs":{"Type":"potential_free","Function":"computer_power_status","ID":100,"Description":"controller_digital_input","State":true},"OPTO_0":{"Type":"external_contact","ID":0,"State":false},"OPTO_1":{"Type":"external_contact","ID":1,"State":false},"OPTO_2":{"Type":"external_contact","ID":2,"State":false},"OPTO_3":{"Type":"external_contact","ID":3,"State":false},"OPTO_4":{"Type":"external_contact","ID":4,"State":false},"OPTO_5":{"Type":"external_contact","ID":5,"State":false},"OPTO_6":{"Type":"external_contact","ID":6,"State":false},"OPTO_7":{"Type":"external_contact","ID":7,"State":false}}}}]
                    // * {"diagnostics_fail":"...mnp":...parts removed...diagnostics","topic":"digitalinputs","type_check":"add","type":"data/event/snapshot_incremental","diag_data":{"error_type":"data_structure_error","incremental_info":{"addition_type":"element_addition"}}}
                    // * {"diagnostics_fail":"...mnp":...parts removed...or parsing: Reached the maximum number of child elements for this element. Raised by: Reading request body for request '/snapshot_incremental'. Remote client IP: '127.0.0.1'.","topic":"digitalinputs","error_type":"parse_error","type":"data/event/snapshot_incremental"}
                    if (message is JsonArray extra &&
                        extra.Count >= 2 &&
                        extra[1] is JsonObject{ } extra1 &&
                        extra1.TryGetPropertyValue("gpio", out var extraPayload) &&
                        extraPayload is JsonObject extra2)
                    {
                        // Array shape: the second element must be an object holding a "gpio"
                        // object whose members are the inputs.
                        logger?.LogInformation("Received GPIO message: {Message}", receivedMessage);
                        foreach (var input in extra2)
                        {
                            // Key "OPTO_3" splits into "3" and gives InputNumber 3; keys without
                            // the OPTO_ prefix, such as Controller_potential_free_inputs, are
                            // skipped.
                            if (input.Key.StartsWith("OPTO_") &&
                                int.TryParse(input.Key.Split("_")[1], out var inputNumber) &&
                                input.Value is JsonObject inputObj &&
                                inputObj.TryGetPropertyValue("State", out var state))
                            {
                                isHandledDigitalInputs = true;
                                // Handlers run synchronously on the receive loop's thread-pool
                                // thread. An exception from a handler ends
                                // this message; later inputs in it are not raised and a warning is
                                // logged.
                                OnDigitalInputChanged?.Invoke(this, new DigitalInputChangedEventArgs { InputNumber = inputNumber, State = state?.ToString() });
                            }
                        }
                    }

                    // Original gpio values from HAL API:
                    // * {"digitalinputs": {
                    //   "gpio": {
                    //      "Controller_potential_free_inputs": {
                    //         "Type": "potential_free",
                    //         "Function": "computer_power_status",
                    //         "ID": 100,
                    //         "Description": "controller_digital_input",
                    //         "State": true
                    //      },
                    //      "OPTO_0": {
                    //         "Type": "external_contact",
                    //         "ID": 0,
                    //         "State": true
                    //      },
                    //      "OPTO_1": {
                    //         "Type": "external_contact",
                    //         "ID": 1,
                    //         "State": true
                    //      },
                    //      "OPTO_2": {
                    //         "Type": "external_contact",
                    //         "ID": 2,
                    //         "State": true
                    //      },
                    //      "OPTO_3": {
                    //         "Type": "external_contact",
                    //         "ID": 3,
                    //         "State": true
                    //      },
                    //      "OPTO_4": {
                    //         "Type": "external_contact",
                    //         "ID": 4,
                    //         "State": true
                    //      },
                    //      "OPTO_5": {
                    //         "Type": "external_contact",
                    //         "ID": 5,
                    //         "State": true
                    //      },
                    //      "OPTO_6": {
                    //         "Type": "external_contact",
                    //         "ID": 6,
                    //         "State": true
                    //      },
                    //      "OPTO_7": {
                    //         "Type": "external_contact",
                    //         "ID": 7,
                    //         "State": true
                    //      }
                    //   }
                    // }}
                    if (message is JsonObject root1 &&
                        root1.TryGetPropertyValue("gpio", out var payload) &&
                        payload is JsonObject gpioRoot)
                    {
                        // Object shape: the root itself holds the "gpio" object.
                        logger?.LogInformation("Received GPIO message: {Message}", receivedMessage);
                        foreach (var input in gpioRoot)
                        {
                            if (input.Key.StartsWith("OPTO_") &&
                                int.TryParse(input.Key.Split("_")[1], out var inputNumber) &&
                                input.Value is JsonObject inputObj &&
                                inputObj.TryGetPropertyValue("State", out var state))
                            {
                                isHandledDigitalInputs = true;
                                // State is the JSON text of the node, so true becomes "true" and a
                                // JSON null gives null; a handler exception here is handled as in
                                // the array shape.
                                OnDigitalInputChanged?.Invoke(this, new DigitalInputChangedEventArgs { InputNumber = inputNumber, State = state?.ToString() });
                            }
                        }
                    }
                    // Also logs messages that had a gpio object but no usable OPTO entries.
                    if (!isHandledDigitalInputs)
                        logger?.LogInformation("Unknown WebSocket message received: {Message}", receivedMessage);
                }
                else if (result.MessageType == WebSocketMessageType.Close)
                {
                    // Answers the server's close handshake; the socket then leaves Open, this
                    // method returns and the caller reconnects after its delay.
                    await websocketClientInfo.Client.CloseAsync(WebSocketCloseStatus.NormalClosure, "Closing", cancellationToken);
                    logger?.LogInformation("WebSocket connection closed by server.");
                }
                else if (result.MessageType == WebSocketMessageType.Binary)
                {
                    logger?.LogInformation("Received binary message from WebSocket, discarding.");
                }
                else
                {
                    logger?.LogInformation("Received unknown message type ({MessageType}) from WebSocket, discarding.", result.MessageType);
                }

            }
            catch (Exception ex)
            {
                // The loop carries on with the next message after a parse or handler failure.
                logger?.LogWarning(ex, "Failed to parse WebSocket connection message: {Message}", receivedMessage);
            }
            finally
            {
                receivedMessage = null!;
            }
        }
    }
    #region IDisposable Support

    /// <summary>
    /// State shared by the monitor loop and Dispose; it outlives individual connections, so
    /// heartbeat counts carry over across reconnects.
    /// </summary>
    private class WebsocketClientInfo
    {
        public ITelesteWebSocketClient? Client { get; set; }
        /// <summary>
        /// Non-null exactly while a monitor loop owns it: set before Task.Run and cleared in that
        /// task's finally block.
        /// </summary>
        public CancellationTokenSource? CancellationToken { get; set; }
        /// <summary>
        /// Default DateTime.MinValue until the first count log, which makes the second heartbeat
        /// log right away.
        /// </summary>
        public DateTime LastHeartbeatLog { get; set; }
        public int HeartbeatReceivedCount { get; set; }
    }

    /// <summary>
    /// Unknown is only the starting value; GetVersions never returns it.
    /// </summary>
    private enum ApiVersion
    {
        // We are initially at "Unknown" version, at some point maybe?
        Unknown,
        HalRest,
        Q7HalRest
    }



    /// <summary>
    /// Created once per wrapper and reused by every registration.
    /// </summary>
    private WebsocketClientInfo webSocketClientInfo = new();
    /// <summary>
    /// Once set, RegisterDigitalInputsMonitoring returns without starting a loop.
    /// </summary>
    private bool disposedValue = false;

    /// <summary>
    /// Runs once: cancels the running monitor loop, then disposes its client and token source. The
    /// HttpClient is not disposed, since it is either the shared static instance or one supplied by
    /// the caller.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!disposedValue)
        {
            if (disposing)
            {
                // Cancel comes first so the background loop sees cancellation and exits instead of
                // reconnecting.
                webSocketClientInfo.CancellationToken?.Cancel();
                webSocketClientInfo.Client?.Dispose();
                webSocketClientInfo.CancellationToken?.Dispose();
            }

            disposedValue = true;
        }
    }

    // This code added to correctly implement the disposable pattern.
    public void Dispose()
    {
        // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
        Dispose(true);
        GC.SuppressFinalize(this);
    }
    #endregion
}
