// Stands in for the update server at UpdateUrl (the version list the player's updater reads and the
// packages it downloads, resumable) and for the weather API and other feeds the data providers read.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.StaticFiles;

namespace CentralServer
{
    public static class UpdateEndpoints
    {
        private static readonly string[] Platforms = { "win-x64", "win-arm64", "linux-x64", "linux-arm64" };
        private static readonly ConcurrentDictionary<(string, long, DateTime), string> hashes = new();

        private static string Sha256(string path)
        {
            var info = new FileInfo(path);
            return hashes.GetOrAdd((path, info.Length, info.LastWriteTimeUtc), _ =>
            {
                using var stream = File.OpenRead(path);
                return Convert.ToHexString(SHA256.HashData(stream)).ToLowerInvariant();
            });
        }

        /// <summary>
        /// The package folder holds {channel}/{version}/ folders of packages whose file names carry
        /// their platform (e.g. iclient-linux-x64.zip). Each channel offers its highest version.
        /// </summary>
        public static void Map(WebApplication app)
        {
            app.MapGet("/updates", (HttpRequest request, ServerFolders folders) =>
            {
                var root = Path.Combine(folders.Data, "updates");
                var list = (Directory.Exists(root) ? Directory.GetDirectories(root) : Array.Empty<string>()).Select(channelDir =>
                {
                    var versionDir = Directory.GetDirectories(channelDir)
                        .OrderBy(d => Version.TryParse(Path.GetFileName(d), out var v) ? v : new Version()).LastOrDefault();
                    if (versionDir == null) return null;
                    string channel = Path.GetFileName(channelDir), version = Path.GetFileName(versionDir);
                    var baseUrl = $"{request.Scheme}://{request.Host}/updates/{channel}/{version}";
                    var packages = Directory.GetFiles(versionDir).Select(f => new
                    {
                        Platform = Platforms.FirstOrDefault(p => Path.GetFileName(f).Contains(p, StringComparison.OrdinalIgnoreCase)),
                        Sha256sum = Sha256(f),
                        Filename = Path.GetFileName(f),
                    }).Where(p => p.Platform != null).ToList();
                    var first = packages.FirstOrDefault();
                    return new { Channel = channel, Version = version, Sha256sum = first?.Sha256sum, Url = first == null ? null : baseUrl + "/" + first.Filename, BaseUrl = baseUrl, Packages = packages };
                }).Where(r => r != null).ToList();
                return Results.Text(Newtonsoft.Json.JsonConvert.SerializeObject(list), "application/json");
            });
            app.MapGet("/updates/{channel}/{version}/{file}", (string channel, string version, string file, ServerFolders folders) =>
                ServeFile(Path.Combine(folders.Data, "updates"), Path.Combine(channel, version, file), "application/octet-stream"));
        }

        /// <summary>
        /// A file under root (never above it), with Range support; 404 when it is missing.
        /// </summary>
        public static IResult ServeFile(string root, string relativePath, string contentType = null)
        {
            var path = Path.GetFullPath(Path.Combine(root, relativePath));
            if (!path.StartsWith(Path.GetFullPath(root) + Path.DirectorySeparatorChar) || !File.Exists(path))
                return Results.NotFound();
            if (contentType == null && !new FileExtensionContentTypeProvider().TryGetContentType(path, out contentType))
                contentType = "application/octet-stream";
            return Results.File(path, contentType, enableRangeProcessing: true);
        }
    }

    public static class FeedEndpoints
    {
        /// <summary>
        /// WeatherApiUrl's /Current and /Forecast answer from data/weather/current.json and
        /// forecast.json; any other feed a data provider is pointed at comes from data/feeds.
        /// </summary>
        public static void Map(WebApplication app)
        {
            app.MapGet("/weather/Current", (decimal lat, decimal lon, ServerFolders folders) => Weather(folders, lat, lon, "current.json"));
            app.MapGet("/weather/Forecast", (decimal lat, decimal lon, ServerFolders folders) => Weather(folders, lat, lon, "forecast.json"));
            // A feed's token or query endpoint may be posted to; a folder answers with its index.json.
            app.MapMethods("/feeds/{**path}", new[] { "GET", "POST" }, (string path, ServerFolders folders) =>
                UpdateEndpoints.ServeFile(Path.Combine(folders.Data, "feeds"), Directory.Exists(Path.Combine(folders.Data, "feeds", path)) ? Path.Combine(path, "index.json") : path));
        }

        /// <summary>
        /// The readings of data/weather/{lat}_{lon}/ (invariant numbers, e.g. 45.5_-73.6), else of data/weather/,
        /// for the place asked: taken now, the forecast's days moved so that the first one is today.
        /// </summary>
        private static IResult Weather(ServerFolders folders, decimal lat, decimal lon, string name)
        {
            var place = Path.Combine(folders.Data, "weather", FormattableString.Invariant($"{lat:0.######}_{lon:0.######}"));
            var json = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(Path.Combine(Directory.Exists(place) ? place : Path.Combine(folders.Data, "weather"), name)));
            json["Location"]["Lat"] = lat;
            json["Location"]["Lon"] = lon;
            if (json["CurrentWeather"] is Newtonsoft.Json.Linq.JObject current)
                current["LastUpdate"] = DateTimeOffset.UtcNow.ToString("O");
            var days = json["Days"] as Newtonsoft.Json.Linq.JArray;
            var shift = days?.Count > 0 ? DateTime.UtcNow.Date - DateTime.Parse((string)days[0]["Date"]) : TimeSpan.Zero;
            foreach (var day in days ?? new Newtonsoft.Json.Linq.JArray())
                day["Date"] = DateTime.Parse((string)day["Date"]).Add(shift).ToString("yyyy-MM-dd");
            return Results.Content(json.ToString(), "application/json");
        }
    }
}
