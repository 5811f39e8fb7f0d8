// Stand-in for the display devices the hardware monitoring plug-in polls (display controller REST
// API on a port and its digital-input WebSocket on port + 1, LED controller cgi, room sensor
// status.json, watchdog values.json). Every answer comes from a JSON state file whose keys are the
// request paths; the brightness calls change that file, and digital input changes in it are pushed
// to WebSocket subscribers.
// Run: dotnet run --project stubs/Devices -- --port=50010 --state=stubs/Devices/devices.json
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;

var builder = WebApplication.CreateBuilder(args);
var port = builder.Configuration.GetValue("port", 50010);
var statePath = builder.Configuration["state"] ?? Path.Combine(AppContext.BaseDirectory, "devices.json");
builder.WebHost.UseUrls($"http://127.0.0.1:{port}", $"http://127.0.0.1:{port + 1}");
var app = builder.Build();
var gate = new object();

JsonObject Load() { lock (gate) return JsonNode.Parse(File.ReadAllText(statePath))!.AsObject(); }
void Save(JsonObject state) { lock (gate) File.WriteAllText(statePath, state.ToJsonString(new() { WriteIndented = true })); }

app.UseWebSockets();
app.Use(async (HttpContext context, Func<Task> next) =>
{
    if (context.Connection.LocalPort != port + 1)
    {
        await next();
        return;
    }
    if (!context.WebSockets.IsWebSocketRequest)
    {
        context.Response.StatusCode = 400;
        return;
    }
    using var socket = await context.WebSockets.AcceptWebSocketAsync();
    var buffer = new byte[1024];
    // The client first subscribes to the digitalinputs module; its inputs are then sent whenever
    // they differ from the last ones sent, with a heartbeat every ten seconds.
    await socket.ReceiveAsync(buffer, context.RequestAborted);
    string sent = null;
    var heartbeat = 0;
    for (var tick = 0; socket.State == WebSocketState.Open && !context.RequestAborted.IsCancellationRequested; tick++)
    {
        var gpio = Load()["gpio"]?.ToJsonString();
        string message = null;
        if (gpio != null && gpio != sent)
            message = "{\"gpio\":" + (sent = gpio) + "}";
        else if (tick % 10 == 0)
            message = "{\"Heartbeat\":" + heartbeat++ + "}";
        if (message != null)
            await socket.SendAsync(Encoding.UTF8.GetBytes(message), WebSocketMessageType.Text, true, context.RequestAborted);
        await Task.Delay(1000, context.RequestAborted);
    }
});

// HAL API brightness: "?brightness:level=N" sets the level of every backlight of display 0,
// "?brightness:control_mode=manual|automatic" its mode; both answer ACK.
app.MapGet("/brightness/{index}", (string index, HttpRequest request) =>
{
    var state = Load();
    var key = "brightness/" + index;
    if (state[key] is not JsonObject brightness)
        return Results.NotFound();
    var level = request.Query["brightness:level"].ToString();
    var mode = request.Query["brightness:control_mode"].ToString();
    if (level == "" && mode == "")
        return Results.Text(brightness.ToJsonString(), "application/json");
    foreach (var backlight in Backlights(brightness))
    {
        if (level != "" && backlight["Brightness"] is JsonObject b)
            b["Level"] = int.Parse(level);
        if (mode != "")
            backlight["Automatic"] = mode == "automatic";
    }
    Save(state);
    return Results.Json(new { reply = "ACK" });
});

// Q7 API backlight: a form "level=N" sets it, "state=ON|OFF" on cfg/manual its manual mode.
app.MapPost("/backlights/{index}", async (string index, HttpRequest request) =>
{
    var form = await request.ReadFormAsync();
    var state = Load();
    var backlight = state["backlights/" + index] as JsonObject ?? new JsonObject();
    backlight["level"] = int.Parse(form["level"].ToString());
    state["backlights/" + index] = backlight;
    Save(state);
    return Results.Text(backlight.ToJsonString(), "application/json");
});
app.MapPost("/backlights/{index}/cfg/manual", async (string index, HttpRequest request) =>
{
    var form = await request.ReadFormAsync();
    var state = Load();
    var manual = new JsonObject { [index] = new JsonObject { ["state"] = form["state"].ToString() } };
    state[$"backlights/{index}/cfg/manual"] = manual;
    Save(state);
    return Results.Text(manual.ToJsonString(), "application/json");
});

// Any other GET answers the state file's entry for its path.
app.MapGet("/{**path}", (string path) =>
{
    var answer = Load()[path ?? ""];
    return answer is null ? Results.NotFound() : Results.Text(answer.ToJsonString(), "application/json");
});

app.Run();

static IEnumerable<JsonObject> Backlights(JsonNode node)
{
    if (node is not JsonObject obj)
        yield break;
    if (obj.ContainsKey("Brightness"))
        yield return obj;
    foreach (var child in obj.Select(p => p.Value).ToList())
        foreach (var found in Backlights(child))
            yield return found;
}
