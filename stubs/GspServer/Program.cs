// Stand-in for the GST provider's server (GSP) that the GST code calls. It is not the provider's
// service: it answers on 127.0.0.1 from what it is configured with, sent and stores. Sign-in checks
// the client id, secret, e-mail and users it is given; e-way bills get numbers it issues and keeps
// (get and cancel work on those); HSN descriptions come from the small table hsn.tsv; GSTIN search
// answers the parties posted to it; GSTR-1 and GSTR-3B posts are recorded; /ip answers the
// caller's address as the public-IP look-up does.
// Start: GspServer PORT [--ClientId=.. --ClientSecret=.. --Email=.. --Users:NAME=PASSWORD --AccessToken=..]
using System.Globalization;
using System.Text.Json.Nodes;

namespace GspServer;

public static class Program
{
    const string DateFormat = "dd/MM/yyyy hh:mm:ss tt";

    public static void Main(string[] args) => Build(args).Run();

    /// <summary>
    /// The server on 127.0.0.1 at the port args[0]; the other arguments are its settings.
    /// </summary>
    public static WebApplication Build(string[] args, GspStore store = null)
    {
        var builder = WebApplication.CreateBuilder(args.Skip(1).ToArray());
        builder.WebHost.UseUrls($"http://127.0.0.1:{args[0]}");
        builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
        var app = builder.Build();
        store ??= new GspStore();
        var config = app.Configuration;
        var hsnTable = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "hsn.tsv"))
            .Select(l => l.Split('\t')).ToDictionary(p => p[0], p => p[1]);

        bool ClientValid(HttpRequest r) =>
            r.Headers["client_id"] == config["ClientId"] && r.Headers["client_secret"] == config["ClientSecret"];
        bool SignedIn(HttpRequest r) =>
            ClientValid(r) && store.Sessions.TryGetValue(r.Headers["gstin"].ToString(), out var at) && DateTime.Now - at < TimeSpan.FromHours(6);
        IResult Fail(string message, string code) =>
            Results.Json(new { status_cd = "0", status_desc = message, Error = new { Message = message, error_cd = code, info = "" } });
        async Task<JsonObject> Body(HttpRequest r) => JsonNode.Parse(await new StreamReader(r.Body).ReadToEndAsync()) as JsonObject;

        app.MapGet("/ip", (HttpContext c) => c.Connection.RemoteIpAddress?.MapToIPv4().ToString());

        app.MapGet("/ewaybill/authenticate", (HttpRequest r) =>
        {
            string user = r.Query["username"], password = r.Query["password"];
            if (!ClientValid(r) || r.Query["email"] != config["Email"] || string.IsNullOrEmpty(user) || config["Users:" + user] != password)
                return Fail("Invalid client or user credentials", "GSP102");
            store.Sessions[r.Headers["gstin"].ToString()] = DateTime.Now;
            return Results.Json(new { status_cd = "1", status_desc = "Authenticated", Data = new { Access_Token = Guid.NewGuid().ToString("N") } });
        });

        app.MapPost("/ewaybill/generate", async (HttpRequest r) =>
        {
            if (!SignedIn(r)) return Fail("Not signed in", "GSP106");
            var bill = await Body(r);
            if (string.IsNullOrEmpty((string)bill?["docNo"])) return Fail("Document number missing", "GSP201");
            long number = store.NextEWayBillNumber();
            var now = DateTime.Now;
            int.TryParse((string)bill["transDistance"], out int distance);
            // One day for each 200 km or part of it, to the end of the last day.
            var validUpto = now.Date.AddDays(Math.Max(1, (distance + 199) / 200) + 1).AddSeconds(-1);
            bill["ewbNo"] = number;
            bill["ewayBillDate"] = now.ToString(DateFormat, CultureInfo.InvariantCulture);
            bill["validUpto"] = validUpto.ToString(DateFormat, CultureInfo.InvariantCulture);
            bill["status"] = "ACT";
            store.EWayBills[number] = bill;
            return Results.Json(new { status_cd = "1", status_desc = "Generated", Data = new { EwayBillNo = number.ToString(), EwayBillDate = (string)bill["ewayBillDate"], validUpto = (string)bill["validUpto"] } });
        });

        app.MapPost("/ewaybill/cancel", async (HttpRequest r) =>
        {
            if (!SignedIn(r)) return Fail("Not signed in", "GSP106");
            var cancel = await Body(r);
            long number = (long?)cancel?["ewbNo"] ?? 0;
            if (!store.EWayBills.TryGetValue(number, out var bill)) return Fail("E-way bill not found", "GSP312");
            if ((string)bill["status"] == "CNL") return Fail("E-way bill already cancelled", "GSP313");
            bill["status"] = "CNL";
            bill["cancelRsnCode"] = (int?)cancel["cancelRsnCode"];
            bill["cancelDate"] = DateTime.Now.ToString(DateFormat, CultureInfo.InvariantCulture);
            return Results.Json(new { status_cd = "1", status_desc = "Cancelled", Data = new { ewayBillNo = number.ToString(), cancelDate = (string)bill["cancelDate"] } });
        });

        app.MapGet("/ewaybill/get", (HttpRequest r) =>
        {
            if (!SignedIn(r)) return Fail("Not signed in", "GSP106");
            if (!long.TryParse(r.Query["ewbNo"], out long number) || !store.EWayBills.TryGetValue(number, out var bill))
                return Fail("E-way bill not found", "GSP312");
            var data = (JsonObject)bill.DeepClone();
            var vehicles = new JsonArray();
            if (!string.IsNullOrEmpty((string)bill["vehicleNo"]))
                vehicles.Add(new JsonObject
                {
                    ["vehicleNo"] = (string)bill["vehicleNo"],
                    ["transMode"] = (string)bill["transMode"],
                    ["fromState"] = (int?)bill["actFromStateCode"] ?? (int?)bill["fromStateCode"] ?? 0,
                });
            data["VehiclListDetails"] = vehicles;
            return Results.Json(new JsonObject { ["status_cd"] = "1", ["status_desc"] = "", ["Data"] = data });
        });

        app.MapGet("/ewaybill/hsn", (HttpRequest r) =>
        {
            if (!SignedIn(r)) return Fail("Not signed in", "GSP106");
            string code = r.Query["hsncode"].ToString();
            // The longest heading of the table that the code starts with.
            var match = hsnTable.Keys.Where(k => code.StartsWith(k)).OrderByDescending(k => k.Length).FirstOrDefault();
            if (match == null) return Fail("Invalid HSN code " + code, "GSP601");
            return Results.Json(new { status_cd = "1", status_desc = "", Data = new { hsnCode = code, hsnDesc = hsnTable[match] } });
        });

        app.MapPost("/gstin", async (HttpRequest r) =>
        {
            var party = await Body(r);
            store.Parties[(string)party["gstin"]] = party;
            return Results.Ok();
        });

        app.MapGet("/gstin/{gstin}", (string gstin, HttpRequest r) =>
        {
            if (r.Headers.Authorization != "Bearer " + config["AccessToken"]) return Results.Unauthorized();
            return store.Parties.TryGetValue(gstin, out var party) ? Results.Json(party) : Results.NotFound();
        });

        app.MapPost("/returns/{form}/{action}", async (string form, string action, HttpRequest r) =>
        {
            var body = await Body(r);
            var reference = Guid.NewGuid().ToString("N");
            store.Returns.Enqueue(new GspReturn(form, action, reference, body));
            return Results.Json(new { status_cd = "1", status_desc = $"{form} {action} received", Data = new { reference_id = reference } });
        });

        return app;
    }
}
