// Stands in for the app's backend (Settings.WelvaZoServiceUrl): answers its endpoints from the JSON files in data/.
using System.Collections.Concurrent;
using System.Globalization;
using System.Reflection;
using System.Text.Encodings.Web;
using System.Text.Json.Nodes;
using Microsoft.Extensions.FileProviders;

namespace Server;

/// <summary>A premium customer of the membership check.</summary>
public record Member(string CardNum, string Password, string Salutation, string FirstName, string LastName, string Email);

public static class Backend
{
    /// <summary>
    /// The customers the login knows. Nothing but code fills it (a test's own call), so by default
    /// every card number and password is refused.
    /// </summary>
    public static readonly ConcurrentDictionary<string, Member> Members = new();

    static readonly string Data = typeof(Backend).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "DataDir").Value;
    static readonly object KeepLock = new();

    public static void Main(string[] args) => Build(args).Run();

    /// <summary>Builds and starts the stand-in on 127.0.0.1:port inside the calling process.</summary>
    public static async Task<WebApplication> Start(int port)
    {
        var app = Build(["--urls", $"http://127.0.0.1:{port}"]);
        await app.StartAsync();
        return app;
    }

    static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        // --urls or ASPNETCORE_URLS choose another address.
        if (builder.Configuration["urls"] == null)
            builder.WebHost.UseUrls("http://127.0.0.1:5080");
        // Keys as the C# property names, umlauts as they are.
        builder.Services.ConfigureHttpJsonOptions(o =>
        {
            o.SerializerOptions.PropertyNamingPolicy = null;
            o.SerializerOptions.Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping;
        });
        var app = builder.Build();
        // Radar frames, legends, videos and app icons; the app's Basic auth is accepted on every path.
        app.UseStaticFiles(new StaticFileOptions { FileProvider = new PhysicalFileProvider(Path.Combine(Data, "files")), RequestPath = "/files" });

        app.MapGet("/WeatherV4/GeoSearch/{text}", (string text) => Read("places.json").AsArray()
            .Where(p => ((string)p["Name"]).Contains(text, StringComparison.OrdinalIgnoreCase) || ((string)p["PostalCode"]).StartsWith(text)));
        app.MapGet("/WeatherV4/Forecast", (HttpRequest request, double latitude, double longitude) => Forecast(request, latitude, longitude, false));
        // The free forecast has 3-hourly steps only.
        app.MapGet("/WeatherV4/FuzzyForecast", (HttpRequest request, double latitude, double longitude) => Forecast(request, latitude, longitude, true));
        app.MapGet("/WeatherV4/XlForecast", (double latitude, double longitude) => XlForecast(latitude, longitude, true));
        app.MapGet("/WeatherV4/XlForecastFree", (double latitude, double longitude) => XlForecast(latitude, longitude, false));
        app.MapGet("/WeatherV4/WeatherModelTypes", () => Read("modeltypes.json"));
        app.MapGet("/WeatherV4/WeatherMapTypes", (HttpRequest request, string countryCode) =>
        {
            var maps = Read("maptypes.json");
            var names = maps["Countries"][countryCode]?.AsArray().Select(n => (string)n) ?? [];
            return Absolute(request, new JsonArray(names.Select(n => MapType(maps, n)).ToArray()));
        });
        app.MapGet("/WeatherV4/WeatherMapData/{type}", (HttpRequest request, string type) =>
        {
            var frames = Read("mapdata.json")[type]?.DeepClone().AsArray();
            if (frames == null)
                return Results.NotFound();
            Shift(frames, (string)frames.Last(f => !(bool)f["Forecast"])["DateTime"], TimeSpan.FromMinutes(15));
            foreach (var f in frames)
                f["DateText"] = Date((string)f["DateTime"]).ToLocalTime().ToString("ddd HH:mm", CultureInfo.GetCultureInfo("de-DE")) + ((bool)f["Forecast"] ? " (Prognose)" : "");
            return Results.Ok(Absolute(request, new JsonObject { ["MapType"] = MapType(Read("maptypes.json"), type), ["MapData"] = frames }));
        });
        app.MapGet("/WeatherV4/StormWarningTypes", () => Read("warningtypes.json"));
        app.MapGet("/WeatherV4/StormWarnings", (double latitude, double longitude, bool? welvaZo) =>
        {
            var warnings = Read("warnings.json")[Nearest(latitude, longitude)["Id"].ToString()]?.DeepClone().AsArray() ?? [];
            if (warnings.Count > 0)
                Shift(warnings, (string)warnings[0]["DateTime"], TimeSpan.FromDays(1));
            // Free users get no warnings of the premium sources.
            if (welvaZo != true)
                RemoveWhere(warnings, w => (bool)w["Type"]["WelvaZo"]);
            return new JsonObject { ["Latitude"] = latitude, ["Longitude"] = longitude, ["Warnings"] = warnings };
        });
        app.MapGet("/WeatherV4/WeatherStations", (double latitude, double longitude) =>
        {
            var stations = Read("stations.json").AsArray();
            Shift(stations, stations.Max(s => (string)s["Date"]), TimeSpan.FromHours(1));
            foreach (var s in stations)
                s["Distance"] = Math.Round(Km(latitude, longitude, s), 1);
            return stations.OrderBy(s => (double)s["Distance"]).Take(3);
        });
        app.MapPost("/User/UserAndToken", (JsonObject login) =>
            Members.TryGetValue((string)login["CardNum"] ?? "", out var m) && m.Password == (string)login["Password"]
                ? Results.Ok(new
                {
                    ContactId = m.CardNum, m.CardNum, m.Salutation, m.FirstName, m.LastName, m.Email, Roles = Array.Empty<string>(),
                    Token = new { ValidTo = DateTime.UtcNow.AddDays(1), Token = Guid.NewGuid().ToString("N"), m.CardNum },
                    PasswordReset = false
                })
                : Results.Unauthorized());
        app.MapPost("/Support/Request", (JsonNode request) => Keep("support", request));
        app.MapPost("/Push/{**method}", (string method, string deviceId, JsonNode locations) =>
            Keep("push", new JsonObject { ["Method"] = method?.Trim('/'), ["DeviceId"] = deviceId, ["Locations"] = locations }));
        app.MapGet("/App/AgrarWetterApps", (HttpRequest request) => Absolute(request, Read("apps.json")));
        app.MapGet("/Legal/AgrarWetterTermsAndConditions", () => Read("terms.json"));
        app.MapGet("/App/AppPages/AgrarWetter", () => Read("pages.json"));
        return app;
    }

    /// <summary>The forecast file of the place nearest to the point, with the names the app sends (else that place's) and days from today on.</summary>
    static JsonNode Forecast(HttpRequest request, double latitude, double longitude, bool fuzzy)
    {
        var place = Nearest(latitude, longitude);
        var forecast = Read($"forecast/{place["Id"]}.json");
        var days = forecast["Days"].AsArray();
        Shift(forecast, (string)days[0]["Date"], TimeSpan.FromDays(1));
        forecast["Latitude"] = latitude;
        forecast["Longitude"] = longitude;
        foreach (var key in new[] { "Name", "AdminName", "CountryCode" })
            forecast[key] = string.IsNullOrEmpty(request.Query[key]) ? place[key].DeepClone() : (string)request.Query[key];
        if (fuzzy)
            foreach (var day in days)
                RemoveWhere(day["Forecast"].AsArray(), d => Date((string)d["Time"]).Hour % 3 != 0);
        return forecast;
    }

    /// <summary>The models of the nearest place's country; the free variant leaves out the premium models.</summary>
    static JsonNode XlForecast(double latitude, double longitude, bool premium)
    {
        var models = Read($"xl/{Nearest(latitude, longitude)["CountryCode"]}.json").AsArray();
        Shift(models, (string)models[0]["Temperature"][0]["Timestamp"], TimeSpan.FromDays(1));
        if (!premium)
            RemoveWhere(models, m => (bool)m["Type"]["WelvaZo"]);
        return models;
    }

    static JsonNode MapType(JsonNode maps, string type) => maps["Types"].AsArray().FirstOrDefault(t => (string)t["Type"] == type)?.DeepClone();

    static JsonNode Nearest(double latitude, double longitude) => Read("places.json").AsArray().MinBy(p => Km(latitude, longitude, p));

    /// <summary>Great-circle distance in km from the point to the node's Latitude/Longitude.</summary>
    static double Km(double latitude, double longitude, JsonNode to)
    {
        static double Rad(double degrees) => degrees * Math.PI / 180;
        double lat = (double)to["Latitude"], lon = (double)to["Longitude"];
        var h = Math.Pow(Math.Sin(Rad(lat - latitude) / 2), 2) + Math.Cos(Rad(latitude)) * Math.Cos(Rad(lat)) * Math.Pow(Math.Sin(Rad(lon - longitude) / 2), 2);
        return 12742 * Math.Asin(Math.Sqrt(h));
    }

    /// <summary>
    /// Moves every date in node by the whole steps that bring anchor to the last step not after now,
    /// so a forecast's first day is today and the newest radar frame is the current quarter hour.
    /// </summary>
    static void Shift(JsonNode node, string anchor, TimeSpan step)
    {
        var now = anchor.EndsWith('Z') ? DateTime.UtcNow : DateTime.Now;
        var by = step * Math.Floor((now - Date(anchor)) / step);
        foreach (var (obj, key, text) in Strings(node).ToList())
            if (TryDate(text, out var date))
                obj[key] = (date + by).ToString("s") + (text.EndsWith('Z') ? "Z" : "");
    }

    static bool TryDate(string text, out DateTime date) =>
        DateTime.TryParseExact(text.TrimEnd('Z'), "s", CultureInfo.InvariantCulture, DateTimeStyles.None, out date);

    static DateTime Date(string text) => TryDate(text, out var date) ? date : default;

    /// <summary>URLs in the data are relative to this server; the app gets them whole, for the host and port it called.</summary>
    static JsonNode Absolute(HttpRequest request, JsonNode node)
    {
        foreach (var (obj, key, text) in Strings(node).Where(s => s.Key.EndsWith("Url") && !s.Text.StartsWith("http")).ToList())
            obj[key] = $"{request.Scheme}://{request.Host}/{text}";
        return node;
    }

    /// <summary>Every string value of an object property under node, with its object and key.</summary>
    static IEnumerable<(JsonObject Obj, string Key, string Text)> Strings(JsonNode node)
    {
        if (node is JsonArray array)
            foreach (var item in array)
                foreach (var s in Strings(item))
                    yield return s;
        if (node is JsonObject obj)
            foreach (var (key, value) in obj)
                if (value is JsonValue v && v.TryGetValue(out string text))
                    yield return (obj, key, text);
                else
                    foreach (var s in Strings(value))
                        yield return s;
    }

    static void RemoveWhere(JsonArray array, Func<JsonNode, bool> match)
    {
        foreach (var node in array.Where(match).ToList())
            array.Remove(node);
    }

    static JsonNode Read(string file) => JsonNode.Parse(File.ReadAllText(Path.Combine(Data, file)));

    /// <summary>Appends the entry to data/kept/{name}.jsonl and answers true, as the service does.</summary>
    static bool Keep(string name, JsonNode entry)
    {
        var line = new JsonObject { ["Time"] = DateTime.UtcNow, ["Entry"] = entry }.ToJsonString(new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
        lock (KeepLock)
        {
            Directory.CreateDirectory(Path.Combine(Data, "kept"));
            File.AppendAllText(Path.Combine(Data, "kept", name + ".jsonl"), line + "\n");
        }
        return true;
    }
}
