// Stands in for the program's web API server: a small local replacement, started by
// `dotnet run --project stubs/ApiServer -- --urls http://127.0.0.1:5080`, with the program run under
// GALNONIA_API_URL=http://127.0.0.1:5080/api. One route per DatabaseMethods path, under /api.
using GalnoNia.ApiServer;

var builder = WebApplication.CreateBuilder(args);
if (string.IsNullOrEmpty(builder.Configuration["urls"]) && string.IsNullOrEmpty(builder.Configuration["ASPNETCORE_URLS"]))
    builder.WebHost.UseUrls("http://127.0.0.1:5080");
builder.Logging.AddFilter("Microsoft", LogLevel.Warning);
// The client's models use PascalCase names (Newtonsoft reads them case-insensitively anyway).
builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);

var app = builder.Build();
var dataFolder = DataFolder.Find();
var products = new ProductFiles(Path.Combine(dataFolder, "Products"));
var accounts = new Accounts();

Console.WriteLine($"[server] data folder: {dataFolder}");
products.PrintAll();

// One console line per request (path and status only: query strings carry password hashes).
app.Use(async (ctx, next) =>
{
    await next();
    Console.WriteLine($"[http] {ctx.Request.Method} {ctx.Request.Path} -> {ctx.Response.StatusCode}");
});

// Connection check: 200 while the server runs.
app.MapGet("/api/helpers/checkInternetConnection", () => Results.Text("Ok"));

// Catalogue: each list is a plain JSON file in Data/, read on every request. "{server}" in the file is
// replaced by this request's scheme and host, so links follow the server's own address.
var catalogue = new Dictionary<string, string>
{
    ["/api/app/getAll"] = "apps.json",
    ["/api/supportedAppOs/getAll"] = "supportedAppOs.json",
    ["/api/documentation/getAll"] = "documentation.json",
    ["/api/programmingLanguage/getAll"] = "programmingLanguages.json",
    ["/api/additionalApp/getAll"] = "additionalApps.json",
    ["/api/additionalTranslation/getAll"] = "additionalTranslations.json",
    ["/api/advertising/getAll"] = "advertising.json",
    ["/api/accessType/getAll"] = "accessTypes.json",
};
foreach (var (route, file) in catalogue)
{
    app.MapGet(route, (HttpRequest req) =>
    {
        var path = Path.Combine(dataFolder, file);
        if (!File.Exists(path))
        {
            Console.WriteLine($"[catalogue] {file} is missing: serving an empty list");
            return Results.Text("[]", "application/json");
        }
        return Results.Text(File.ReadAllText(path).Replace("{server}", ServerAddress(req)), "application/json");
    });
}

// Images: blank placeholder PNGs, one flat colour per name.
app.MapGet("/api/images/{name}", (string name) => Results.Bytes(Png.Placeholder(name), "image/png"));

// Pages for doc, add-on and advert links: a plain placeholder page.
app.MapGet("/api/pages/{name}", (string name) => Results.Content(
    $"<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>{System.Net.WebUtility.HtmlEncode(name)}</title></head>" +
    $"<body><h1>{System.Net.WebUtility.HtmlEncode(name)}</h1><p>Placeholder page served by the GalnoNia server stand-in.</p></body></html>",
    "text/html"));

// Product files: <DownloadLink>/<platform folder>/<relative path>, and computed_hash.json per platform folder.
app.MapGet("/api/products/{product}/{platform}/{**path}", (string product, string platform, string path) =>
    products.Serve(product, platform, path));

// Sign-in stand-in.
app.MapGet("/api/user/verifyEmail", accounts.VerifyEmail);
app.MapPost("/api/user/tryEnter", accounts.TryEnter);
app.MapPost("/api/user/tryRegister", accounts.TryRegister);
app.MapPut("/api/user/tryResetPassword", accounts.TryResetPassword);
app.MapPut("/api/user/tryChangeLogin", accounts.TryChangeLogin);
app.MapPut("/api/user/tryChangePassword", accounts.TryChangePassword);
app.MapPut("/api/user/tryChangeUsername", accounts.TryChangeUsername);
app.MapPut("/api/user/trySetImage", accounts.TrySetImage);
app.MapGet("/api/user/tryGetImage", accounts.TryGetImage);
app.MapGet("/api/user/getData", accounts.GetData);

// Usage logs: printed.
app.MapPost("/api/log/update", (HttpRequest req) =>
{
    var entry = req.Query.Where(q => q.Key != "default").ToDictionary(q => q.Key, q => q.Value.ToString());
    Console.WriteLine("[log] " + string.Join(", ", entry.Select(e => $"{e.Key}={e.Value}")));
    return Results.Text("Ok");
});

// Licences: every method under /api/appLicense/ refuses, whatever it is sent.
app.Map("/api/appLicense/{**method}", (string method, HttpRequest req) =>
{
    var reply = method switch
    {
        "getAccessTypes" or "getChildLicenses" => "[]",
        "getTeachingClass" => "{}",
        "isActivated" => "NotActivated",
        "isParent" => "false",
        "tryActivate" => "KeyRejected",
        "tryEnterParent" => "ParentKeyRejected",
        _ => "Refused",
    };
    Console.WriteLine($"[licence] refused {method} (appId={req.Query["appId"]}): {reply}");
    return Results.Text(reply, reply is "[]" or "{}" ? "application/json" : "text/plain", statusCode: StatusCodes.Status403Forbidden);
});

app.Lifetime.ApplicationStarted.Register(() => Console.WriteLine(
    $"[server] listening on {string.Join(", ", app.Urls)}; start the program with GALNONIA_API_URL=<that address>/api"));
app.Run();

static string ServerAddress(HttpRequest req) => $"{req.Scheme}://{req.Host}";
