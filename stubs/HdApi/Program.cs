// Stand-in for the company's web service: serves, from data.json, every address the app calls (the
// endpoint lookup, hdapi reads and posts, the sync time, the route optimiser, the offline map items).
// Lists go out as a JSON string that holds the JSON, with no '/' inside values; posted rows are kept.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace HdApi
{
    public static class Server
    {
        public static void Main(string[] args) => Build(args).Run();

        public static WebApplication Build(string[] args, Store store = null)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
            var app = builder.Build();
            store = store ?? Store.Load();

            app.MapGet("/api/EndPoint/GetHomeDelivery/{group}/{user}/{password}", (HttpRequest request, string group) =>
            {
                var found = store.Table("groups").FirstOrDefault(g => Store.Text(g, "GroupID") == group);
                var endPoint = new JsonObject();
                if (found != null)
                {
                    endPoint = (JsonObject)found.DeepClone();
                    endPoint["EndPoint"] = $"{request.Scheme}://{request.Host}";
                }
                return Wrapped(endPoint.ToJsonString(Json));
            });

            app.MapGet("/hdapi/accounts/get/{company}/{user}/{password}", (string company, string user, string password) =>
                List(store.Table("accounts").Where(a => Store.Text(a, "CorporateID") == company
                        && (Store.Text(a, "Username") == user && Store.Text(a, "Password") == password
                            || Store.Text(a, "Login") == user && Store.Text(a, "LoginPassword") == password))
                    .Select(a => store.Account(a))));

            foreach (var table in new[] { "location", "routelocationproduct", "delivery", "vacation" })
            {
                app.MapGet($"/hdapi/{table}/get/{{company}}/{{route}}/{{search}}/{{carrier}}/{{device}}",
                    (string company, string route, string search, string carrier, string device) =>
                        List(store.RouteRows(table, company, route, carrier, search == "all" ? (DateTime?)null : store.LastSync(device))));
            }
            app.MapGet("/hdapi/route/get/{company}/{route}/{search}/{carrier}", (string company, string route, string carrier) =>
                List(store.Routes(company, route, carrier)));
            app.MapGet("/hdapi/product/get/{company}/{route}", (string company) => List(store.Table("products").Where(p => Store.Text(p, "CorporateID") == company)));
            app.MapGet("/hdapi/edition/get/{company}/{route}", (string company) => List(store.Table("editions").Where(p => Store.Text(p, "CorporateID") == company)));
            app.MapGet("/hdapi/sync/get/{company}/{device}/{route}", (string device) => Wrapped(store.Synced(device).ToString("s")));

            app.MapPost("/hdapi/version/post", async (HttpRequest request) => store.Post("versions", "VersionID", (await Body(request))["Versions"]));
            app.MapPost("/hdapi/delivery/post", async (HttpRequest request) => store.Post("deliveries", "DeliveryID", (await Body(request))["Deliveries"]));
            app.MapPost("/hdapi/location/post", async (HttpRequest request) => store.Post("locations", "LocationID", (await Body(request))["Locations"]));

            app.MapPost("/arcgisapi/route", async (HttpRequest request) => List(Optimizer.Order(((JsonArray)(await Body(request))["Locations"]).Select(l => (JsonObject)l).ToList())));

            // Offline map items, sent in slow pieces as a download over a phone's network would come.
            app.MapGet("/sharing/rest/content/items/{item}/data", async (HttpContext context, string item) =>
            {
                var data = store.OfflineItem(item);
                if (data == null)
                {
                    context.Response.StatusCode = 404;
                    return;
                }
                var bytes = Encoding.UTF8.GetBytes(data);
                context.Response.ContentType = "application/json";
                context.Response.ContentLength = bytes.Length;
                var piece = bytes.Length / 10 + 1;
                for (var offset = 0; offset < bytes.Length; offset += piece)
                {
                    await Task.Delay(150, context.RequestAborted);
                    await context.Response.Body.WriteAsync(bytes, offset, Math.Min(piece, bytes.Length - offset), context.RequestAborted);
                    await context.Response.Body.FlushAsync(context.RequestAborted);
                }
            });

            app.MapGet("/", () => Results.Text("HdApi stand-in: " + store.Summary()));
            return app;
        }

        public static readonly JsonSerializerOptions Json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        static async Task<JsonObject> Body(HttpRequest request) => (JsonObject)await JsonNode.ParseAsync(request.Body);

        /// <summary>The form the app's repositories unwrap: the JSON inside a JSON string.</summary>
        static IResult Wrapped(string json) => Results.Content("\"" + json.Replace("\"", "\\\"") + "\"", "application/json");

        static IResult List(IEnumerable<JsonObject> rows)
        {
            var list = new JsonArray(rows.Select(r => (JsonNode)r.DeepClone()).ToArray());
            return Wrapped(list.ToJsonString(Json).Replace("/", "-"));
        }
    }

    /// <summary>The service's rows, by table, with the time each one last changed on the service.</summary>
    public class Store
    {
        readonly Dictionary<string, List<(JsonObject row, DateTime changed)>> tables = new Dictionary<string, List<(JsonObject, DateTime)>>();
        readonly Dictionary<string, DateTime> syncTimes = new Dictionary<string, DateTime>();
        readonly JsonObject offlineItems;

        public static Store Load() => new Store(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")));

        public Store(string json)
        {
            var today = DateTime.Today;
            var dayOfWeek = (int)today.DayOfWeek;
            json = json.Replace("{today}", today.ToString("yyyyMMdd"))
                .Replace("{lastweek}", today.AddDays(-7).ToString("yyyyMMdd"))
                .Replace("{todaydow}", dayOfWeek.ToString(CultureInfo.InvariantCulture))
                .Replace("{todayonly}", new string('0', dayOfWeek) + "1" + new string('0', 6 - dayOfWeek));
            var data = JsonNode.Parse(json).AsObject();
            offlineItems = data["offlineItems"].AsObject();
            foreach (var table in data.Where(t => t.Value is JsonArray))
                tables[table.Key] = table.Value.AsArray().Select(r => ((JsonObject)r.DeepClone(), DateTime.MinValue)).ToList();
        }

        public static string Text(JsonObject row, string name)
        {
            var node = row[name];
            return node is JsonValue value && value.TryGetValue(out string text) ? text : node?.ToJsonString();
        }

        public IEnumerable<JsonObject> Table(string name)
        {
            lock (tables)
                return tables.TryGetValue(name, out var rows) ? rows.Select(r => r.row).ToList() : new List<JsonObject>();
        }

        /// <summary>An account as the app reads it, with its route.</summary>
        public JsonObject Account(JsonObject account)
        {
            var result = (JsonObject)account.DeepClone();
            result.Remove("Login");
            result.Remove("LoginPassword");
            var route = Table("routes").FirstOrDefault(r => Text(r, "RouteID") == Text(account, "RouteID"));
            result["Route"] = route?.DeepClone();
            result["RouteName"] = route == null ? null : Text(route, "RouteName");
            return result;
        }

        /// <summary>A route's rows, or a carrier's (its CarrierID given as route): all its routes'.</summary>
        public IEnumerable<JsonObject> Routes(string company, string route, string carrier) =>
            Table("routes").Where(r => Text(r, "CorporateID") == company && (carrier == "true" ? Text(r, "CarrierID") : Text(r, "RouteID")) == route);

        public IEnumerable<JsonObject> RouteRows(string table, string company, string route, string carrier, DateTime? since)
        {
            var routeIds = Routes(company, route, carrier).Select(r => Text(r, "RouteID")).ToHashSet();
            var locations = Table("locations").Where(l => routeIds.Contains(Text(l, "RouteID"))).ToList();
            var locationIds = locations.Select(l => Text(l, "LocationID")).ToHashSet();
            var corporateLocationIds = locations.Select(l => Text(l, "CorporateLocationID")).ToHashSet();
            Func<JsonObject, bool> belongs;
            switch (table)
            {
                case "location": belongs = l => locationIds.Contains(Text(l, "LocationID")); table = "locations"; break;
                case "routelocationproduct": belongs = r => routeIds.Contains(Text(r, "RouteID")); table = "routeLocationProducts"; break;
                case "delivery": belongs = d => locationIds.Contains(Text(d, "LocationID")); table = "deliveries"; break;
                default: belongs = v => corporateLocationIds.Contains(Text(v, "CorporateLocationID")); table = "vacations"; break;
            }
            lock (tables)
                return tables[table].Where(r => (since == null || r.changed > since) && belongs(r.row)).Select(r => r.row).ToList();
        }

        /// <summary>Records the device's sync time; the rows it pulls by syncDate next are those changed after it.</summary>
        public DateTime Synced(string device)
        {
            lock (syncTimes)
                return syncTimes[device] = DateTime.UtcNow;
        }

        public DateTime? LastSync(string device)
        {
            lock (syncTimes)
                return syncTimes.TryGetValue(device, out var time) ? time : (DateTime?)null;
        }

        /// <summary>Keeps posted rows (replacing those with the same key), as accepted: SyncFlag '0'.</summary>
        public IResult Post(string table, string key, JsonNode rows)
        {
            lock (tables)
            {
                if (!tables.TryGetValue(table, out var list))
                    tables[table] = list = new List<(JsonObject, DateTime)>();
                foreach (JsonObject row in rows.AsArray().Select(r => (JsonObject)r.DeepClone()))
                {
                    row["SyncFlag"] = "0";
                    list.RemoveAll(r => Text(r.row, key) == Text(row, key));
                    list.Add((row, DateTime.UtcNow));
                }
            }
            return Results.Content("true", "application/json");
        }

        public string OfflineItem(string item) => offlineItems[item]?.ToJsonString(Server.Json);

        public string Summary()
        {
            lock (tables)
                return string.Join(", ", tables.Select(t => t.Key + " " + t.Value.Count));
        }
    }

    /// <summary>The route optimiser: the stops in nearest-neighbour order from the first, S1 renumbered.</summary>
    public static class Optimizer
    {
        public static IEnumerable<JsonObject> Order(List<JsonObject> stops)
        {
            if (stops.Count == 0)
                return stops;
            var ordered = new List<JsonObject> { stops[0] };
            var left = stops.Skip(1).ToList();
            while (left.Count > 0)
            {
                var last = ordered[ordered.Count - 1];
                var next = left.OrderBy(s => Distance(last, s)).First();
                ordered.Add(next);
                left.Remove(next);
            }
            var sequence = Store.Text(stops[0], "LocationID") == "xxx!!!xxx" ? 0 : 1;
            foreach (var stop in ordered)
                stop["S1"] = sequence++;
            return ordered;
        }

        static double Coordinate(JsonObject stop, string name) =>
            double.TryParse(Store.Text(stop, name), NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : 0;

        static double Distance(JsonObject a, JsonObject b)
        {
            var latitude = Coordinate(a, "Latitude") - Coordinate(b, "Latitude");
            var longitude = (Coordinate(a, "Longitude") - Coordinate(b, "Longitude")) * Math.Cos(Coordinate(a, "Latitude") * Math.PI / 180);
            return latitude * latitude + longitude * longitude;
        }
    }
}
