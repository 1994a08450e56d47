// Replacement for the GalvanoWeb care server (not to be had): the calls the app makes, over the
// users, patients and messages of galvano.json, read at start. Every call needs the HTTP Basic
// credentials of a user of the file.
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json.Nodes;

var data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "galvano.json")))!.AsObject();
var gate = new object();

var app = WebApplication.CreateBuilder(args).Build();

app.Use(async (context, next) =>
{
    var user = FindUser(context.Request.Headers.Authorization.ToString());
    if (user == null)
    {
        context.Response.StatusCode = StatusCodes.Status401Unauthorized;
        context.Response.Headers.WWWAuthenticate = "Basic realm=\"GalvanoWeb\"";
        return;
    }
    context.Items["user"] = user;
    await next();
});

app.MapGet("/api/authenticate", () => true);

app.MapGet("/api/applications", (HttpContext context) => Json(((JsonObject)context.Items["user"]!)["applications"]));

app.MapGet("/api/patients", () => Json(data["patients"]));

app.MapPost("/api/care", (JsonObject care, HttpContext context) =>
{
    lock (gate)
    {
        Console.WriteLine($"prestazione da {((JsonObject)context.Items["user"]!)["userName"]}: {care.ToJsonString()}");

        // The report closes its scheduled care.
        var patient = data["patients"]!.AsArray().FirstOrDefault(p => Same(p!["id"], Field(care, "patientID")));
        var scheduledCare = patient?["scheduledCares"]?.AsArray().FirstOrDefault(s => Same(s!["id"], Field(care, "scheduledCareID")));
        if (scheduledCare != null)
            scheduledCare["flgDone"] = true;
    }
    return Results.Ok();
});

app.MapGet("/api/messages", () => Json(data["messages"]));

app.MapGet("/api/message/{id:int}", (int id) =>
{
    var message = data["messages"]!.AsArray().FirstOrDefault(m => (int)m!["id"]! == id);
    return message == null ? Results.NotFound() : Json(message);
});

app.Run();

JsonObject? FindUser(string authorization)
{
    if (!AuthenticationHeaderValue.TryParse(authorization, out var header) || header.Scheme != "Basic" || header.Parameter == null)
        return null;
    string credentials;
    try
    {
        credentials = Encoding.UTF8.GetString(Convert.FromBase64String(header.Parameter));
    }
    catch (FormatException)
    {
        return null;
    }
    var colon = credentials.IndexOf(':');
    if (colon < 0)
        return null;
    return data["users"]!.AsArray().Cast<JsonObject>().FirstOrDefault(u =>
        (string?)u["userName"] == credentials[..colon] && (string?)u["password"] == credentials[(colon + 1)..]);
}

IResult Json(JsonNode? node)
{
    lock (gate)
        return Results.Content(node?.ToJsonString() ?? "null", "application/json");
}

// The app sends its own property names; they are matched without regard to case.
JsonNode? Field(JsonObject item, string name) =>
    item.FirstOrDefault(p => string.Equals(p.Key, name, StringComparison.OrdinalIgnoreCase)).Value;

bool Same(JsonNode? a, JsonNode? b) => a != null && b != null && a.ToJsonString() == b.ToJsonString();
