// Stand-in for the pincode look-up server the party screen asks (PincodeApiUrl, QuaraLix.PincodeService).
// It is not the postal service's API: it looks the code up in its own small table pincodes.tsv
// (pincode, post office, district, state; a code may have several post offices) and answers in the
// format the caller reads: [{"Status":"Success","PostOffice":[{"Name","District","State","Pincode"}]}],
// or Status "Error" with no post office for a code the table lacks.
// Start: PincodeServer PORT (App.config's PincodeApiUrl names 127.0.0.1:5095)
namespace PincodeServer;

public static class Program
{
    public static void Main(string[] args) => Build(args).Run();

    /// <summary>
    /// The server on 127.0.0.1 at the port args[0], answering GET /pincode/{pincode}.
    /// </summary>
    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args.Skip(1).ToArray());
        builder.WebHost.UseUrls($"http://127.0.0.1:{args[0]}");
        builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
        var app = builder.Build();
        var offices = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "pincodes.tsv"))
            .Select(l => l.Split('\t'))
            .ToLookup(p => p[0], p => new { Name = p[1], District = p[2], State = p[3], Pincode = p[0] });

        app.MapGet("/pincode/{pincode}", (string pincode) =>
        {
            var found = offices[pincode.Trim()].ToArray();
            return found.Length == 0
                ? Results.Json(new[] { new { Message = "No records found", Status = "Error", PostOffice = (object)null } })
                : Results.Json(new[] { new { Message = $"Number of post office(s) found: {found.Length}", Status = "Success", PostOffice = (object)found } });
        });

        return app;
    }
}
