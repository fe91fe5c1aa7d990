// Stand-in for the maker's web API server, which can't be had: an ASP.NET Core server on 127.0.0.1 that answers
// the routes the BusinessLayer *API classes call (App.config route keys and their literal paths), doing the work
// through the BusinessLayer local managers and the DataLayer on a SQLite database of its own. What only the server
// keeps (summary documents, e-way bills) sits in WebApiStore beside that database.
// Start: dotnet run --project stubs/WebApi -- PORT [FOLDER]
using System.Text.Json;
using BusinessLayer;
using Common;
using CommonLib;
using DataLayer;
using EntityLayer;

namespace WebApi
{
    public static class WebApiServer
    {
        public static void Main(string[] args)
        {
            string folder = args.Length > 1 ? args[1] : Path.Combine(Path.GetTempPath(), "webapi-" + Guid.NewGuid());
            Create(int.Parse(args[0]), folder).Run();
        }

        /// <summary>
        /// The server on 127.0.0.1:port over the databases in folder (made when missing).
        /// </summary>
        public static WebApplication Create(int port, string folder)
        {
            CommonInfo.SystemFilePath = folder;
            DatabaseConnection.WriteDbSettings(folder, "WebApi");
            DatabaseConnection.CreateDatabase();
            WebApiStore.Folder = folder;
            using (var store = new WebApiStore())
                store.Database.EnsureCreated();

            var builder = WebApplication.CreateBuilder();
            builder.WebHost.UseUrls("http://127.0.0.1:" + port);
            builder.Logging.ClearProviders();
            var app = builder.Build();
            var routes = new Routes(app);
            TransactionRoutes.Map(routes);
            CatalogRoutes.Map(routes);
            UserRoutes.Map(routes);
            PartyProductRoutes.Map(routes);
            DocumentRoutes.Map(routes);
            return app;
        }
    }

    /// <summary>
    /// One request as the handlers read it: its query values and its JSON body.
    /// </summary>
    public class Req
    {
        public HttpContext Context { get; init; }
        public string Body { get; init; }

        public string Q(string name) => Context.Request.Query.TryGetValue(name, out var value) && value.Count > 0 ? value[0] : null;
        public bool B(string name) => bool.TryParse(Q(name), out bool value) && value;
        public int I(string name) => int.TryParse(Q(name), out int value) ? value : 0;
        public DateTime D(string name) => DateTime.TryParse(Q(name), out DateTime value) ? value : default;
        /// <summary>
        /// An enum sent by its number or its name.
        /// </summary>
        public T E<T>(string name) where T : struct, Enum => Enum.TryParse(Q(name), true, out T value) ? value : default;
        public T J<T>() => string.IsNullOrEmpty(Body) ? default : JsonSerializer.Deserialize<T>(Body, Routes.Json);

        /// <summary>
        /// A flag sent in the query or anywhere in the JSON body under one of these names (any case), else null.
        /// </summary>
        public bool? Flag(params string[] names)
        {
            foreach (string name in names)
                if (bool.TryParse(Q(name), out bool value))
                    return value;
            return string.IsNullOrEmpty(Body) || (Body[0] != '{' && Body[0] != '[') ? null : Flag(JsonDocument.Parse(Body).RootElement, names);
        }

        private static bool? Flag(JsonElement json, string[] names)
        {
            var children = json.ValueKind == JsonValueKind.Object ? json.EnumerateObject().Select(x => (x.Name, x.Value))
                : json.ValueKind == JsonValueKind.Array ? json.EnumerateArray().Select(x => ("", x)) : Enumerable.Empty<(string, JsonElement)>();
            foreach (var (name, value) in children)
            {
                bool? found = names.Contains(name, StringComparer.OrdinalIgnoreCase) && value.ValueKind is JsonValueKind.True or JsonValueKind.False
                    ? value.GetBoolean() : Flag(value, names);
                if (found != null)
                    return found;
            }
            return null;
        }
    }

    /// <summary>
    /// Maps each route to a handler. Requests run one at a time, as the local managers read the selected company,
    /// its client and that client's flags from CommonInfo: the request's companyId (query, body or path) is selected
    /// first (ClientScope). A string result is sent as plain text (receipt numbers, new ids), anything else as JSON.
    /// </summary>
    public class Routes
    {
        public static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web);
        private static readonly SemaphoreSlim OneAtATime = new(1, 1);
        private readonly WebApplication _app;

        public Routes(WebApplication app) => _app = app;

        public void Add(string path, Func<Req, object> handler)
        {
            _app.Map(path, async context =>
            {
                string body = context.Request.HasFormContentType ? null : await new StreamReader(context.Request.Body).ReadToEndAsync();
                var req = new Req { Context = context, Body = body };
                object result;
                await OneAtATime.WaitAsync();
                try
                {
                    string companyId = req.Q("companyId") ?? BodyCompanyId(body) ?? context.Request.RouteValues["companyId"] as string;
                    if (!string.IsNullOrEmpty(companyId))
                        ClientScope.Select(companyId, req);
                    result = handler(req);
                }
                catch (Exception ex)
                {
                    context.Response.StatusCode = 400;
                    await context.Response.WriteAsync(ex.Message);
                    return;
                }
                finally
                {
                    OneAtATime.Release();
                }
                if (result is IResult response)
                    await response.ExecuteAsync(context);
                else if (result is string text)
                    await context.Response.WriteAsync(text);
                else
                    await context.Response.WriteAsJsonAsync(result, result?.GetType() ?? typeof(object), Json);
            });
        }

        private static string BodyCompanyId(string body)
        {
            if (string.IsNullOrEmpty(body) || body[0] != '{')
                return null;
            using var json = JsonDocument.Parse(body);
            foreach (var property in json.RootElement.EnumerateObject())
                if (property.NameEquals("companyId") && property.Value.ValueKind == JsonValueKind.String)
                    return property.Value.GetString();
            return null;
        }
    }

    /// <summary>
    /// The client of the selected company and its flags (IsSeparatePartyForEveryCompany,
    /// IsSeparateProductsForEveryCompany), set in CommonInfo for each request: the local managers then show a client
    /// only its own parties and products, and each company only its own when the flags say so. The flags are kept per
    /// client as its requests send them (AddParty, the lists, ProductById, ...); a client that has sent none has
    /// CommonInfo's defaults.
    /// </summary>
    public static class ClientScope
    {
        private static readonly Dictionary<Guid, bool[]> Flags = new();

        public static void Select(string companyId, Req req)
        {
            CommonInfo.SelectedCompanyId = companyId;
            var company = TableProvider<CompanyInformationEntity>.List(x => x.Id == companyId).FirstOrDefault();
            if (company == null)
                return;
            CommonInfo.ClientId = company.ClientId;
            if (!Flags.TryGetValue(company.ClientId, out bool[] flags))
                Flags[company.ClientId] = flags = new bool[2];
            flags[0] = req.Flag("isSeparatePartyForEveryCompany") ?? flags[0];
            flags[1] = req.Flag("isSeparateProductsForEveryCompany", "isSeparateProductForEveryCompany", "isEveryCompanyHasSeparteProduct") ?? flags[1];
            CommonInfo.IsSeparatePartyForEveryCompany = flags[0];
            CommonInfo.IsSeparateProductsForEveryCompany = flags[1];
        }
    }
}
