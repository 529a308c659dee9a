// Stand-in for the app's backend (not the real service): settings, routes and request handling.
using System.Text.Json;
using System.Text.RegularExpressions;
using Server;

var builder = WebApplication.CreateBuilder(new WebApplicationOptions
{
    Args = args,
    ContentRootPath = AppContext.BaseDirectory,
});
builder.Services.ConfigureHttpJsonOptions(o =>
{
    o.SerializerOptions.PropertyNamingPolicy = JsonNamingPolicy.CamelCase;
    o.SerializerOptions.PropertyNameCaseInsensitive = true;
});
var app = builder.Build();
var cfg = app.Configuration;

var dataDir = cfg["DataDir"];
if (string.IsNullOrWhiteSpace(dataDir)) dataDir = Path.Combine(Path.GetTempPath(), "jallavio-server");
int accessSeconds = cfg.GetValue("AccessTokenSeconds", 900);
int refreshDays = cfg.GetValue("RefreshTokenDays", 30);
// A list in the settings file; on the command line also "--AdminEmails a@x,b@y" or "--AdminEmails:0 a@x".
var adminEmails = cfg.GetSection("AdminEmails").GetChildren().Select(c => c.Value)
    .Concat((cfg["AdminEmails"] ?? "").Split(','))
    .Where(e => !string.IsNullOrWhiteSpace(e)).Select(e => e!.Trim().ToLowerInvariant()).ToHashSet();
string[] langs = ["de", "en", "tr", "zh", "it", "sr"];

var store = new Store(dataDir);
var games = new Games(Path.Combine(AppContext.BaseDirectory, "seed.json"), DateTimeOffset.UtcNow);
Console.WriteLine($"JallaVio stand-in backend: {games.Count} seed games, data file {store.FilePath}, admins: {string.Join(",", adminEmails)}");

// ---------------- unauthenticated ----------------

app.MapPost("/api/auth/login", async (HttpRequest req) =>
{
    var b = await Body.Read(req);
    var name = b?.Str("Username")?.Trim().ToLowerInvariant();
    var password = b?.Str("Password") ?? "";
    var now = DateTime.UtcNow;
    var result = store.Change(d =>
    {
        var u = d.Users.FirstOrDefault(x => x.Email == name);
        if (u == null || u.State != UserState.Active || !Store.CheckPassword(u, password)) return ((object?)null, false);
        return (LoginResult(u, Store.NewSession(d, u.Id, now, accessSeconds, refreshDays)), true);
    });
    return result != null ? Results.Json(result)
        : Results.Json(new { message = "Unknown e-mail, wrong password or e-mail not yet confirmed." }, statusCode: 401);
});

app.MapPost("/api/auth/refresh", async (HttpRequest req) =>
{
    var b = await Body.Read(req);
    var token = b?.Str("refreshToken");
    var now = DateTime.UtcNow;
    var result = string.IsNullOrEmpty(token) ? null : store.Change(d =>
    {
        var hash = Store.TokenHash(token);
        var s = d.Sessions.FirstOrDefault(x => x.RefreshHash == hash);
        if (s == null) return ((object?)null, false);
        d.Sessions.Remove(s); // rotation: the old pair is gone either way
        var u = d.Users.FirstOrDefault(x => x.Id == s.UserId && x.State == UserState.Active);
        if (u == null || s.RefreshExpiresAt <= now) return (null, true);
        return (LoginResult(u, Store.NewSession(d, u.Id, now, accessSeconds, refreshDays)), true);
    });
    return result != null ? Results.Json(result)
        : Results.Json(new { message = "Unknown or expired refresh token." }, statusCode: 401);
});

app.MapPost("/api/auth/register", async (HttpRequest req) =>
{
    var b = await Body.Read(req);
    if (b == null) return BadBody();
    var email = b.Str("email")?.Trim().ToLowerInvariant() ?? "";
    var password = b.Str("password") ?? "";
    var problems = new List<string>();
    if (!Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$")) problems.Add("the e-mail address is not valid");
    if (password.Length < 6 || !password.Any(char.IsUpper) || !password.Any(char.IsLower) || !password.Any(char.IsDigit))
        problems.Add("the password needs at least 6 characters with upper case, lower case and a digit");
    if (password != (b.Str("confirmPassword") ?? "")) problems.Add("the passwords differ");
    if (problems.Count > 0) return Check(false, "F02", "Registration refused: " + string.Join("; ", problems) + ".");
    var now = DateTime.UtcNow;
    var made = store.Change<(UserRec? user, string code)>(d =>
    {
        if (d.Users.Any(u => u.Email == email)) return ((null, ""), false);
        var salt = Store.NewSalt();
        var u = new UserRec
        {
            Id = Guid.NewGuid().ToString("N"), Email = email, Salt = salt, PasswordHash = Store.HashPassword(password, salt),
            State = UserState.New, Role = adminEmails.Contains(email) ? "admin" : "user",
            Lng = b.Str("lng"), DeviceToken = b.Str("DeviceToken"), CreatedAt = now,
        };
        d.Users.Add(u);
        return ((u, Store.NewCode(d, u.Id, "register", now)), true);
    });
    if (made.user == null) return Check(false, "F01", "This e-mail address is already registered.");
    Mail(email, "register", made.code);
    return Check(true, "M02", $"Registration received. A confirmation code was sent to {email}.", made.user.Id);
});

app.MapPost("/api/auth/resend", async (HttpRequest req) =>
{
    var b = await Body.Read(req);
    if (b == null) return BadBody();
    var id = b.Str("Id");
    var now = DateTime.UtcNow;
    var (code, user) = store.Change<(string? code, UserRec? user)>(d =>
    {
        var u = d.Users.FirstOrDefault(x => x.Id == id);
        if (u == null || u.State != UserState.New) return ((null, u), false);
        return ((Store.NewCode(d, u.Id, "register", now), u), true);
    });
    if (user == null) return Check(false, "F06", "Unknown user id.");
    if (code == null) return Check(false, "F07", "This e-mail address is already confirmed.");
    Mail(user.Email, "register", code);
    return Check(true, "M02", $"A new confirmation code was sent to {user.Email}.", user.Id);
});

app.MapPost("/api/auth/confirm", async (HttpRequest req) =>
{
    var b = await Body.Read(req);
    if (b == null) return BadBody();
    var now = DateTime.UtcNow;
    var userId = store.Change(d =>
    {
        var c = Store.FindCode(d, b.Str("Code"), "register", now);
        var u = c == null ? null : d.Users.FirstOrDefault(x => x.Id == c.UserId);
        if (c == null || u == null) return ((string?)null, false);
        d.Codes.Remove(c);
        u.State = UserState.Active;
        return (u.Id, true);
    });
    return userId == null
        ? Check(false, "F03", "The code is unknown, expired or already used.")
        : Check(true, "M03", "Your e-mail address is confirmed. You can log in now.", userId);
});

app.MapPost("/api/auth/forgot", async (HttpRequest req) =>
{
    var b = await Body.Read(req);
    if (b == null) return BadBody();
    var email = b.Str("Email")?.Trim().ToLowerInvariant();
    var now = DateTime.UtcNow;
    var code = store.Change(d =>
    {
        var u = d.Users.FirstOrDefault(x => x.Email == email);
        return u == null ? ((string?)null, false) : (Store.NewCode(d, u.Id, "reset", now), true);
    });
    if (code == null) return Check(false, "F04", "No account is registered for this e-mail address.");
    Mail(email!, "reset", code);
    return Check(true, "M05", $"A password reset code was sent to {email}.");
});

app.MapPost("/api/auth/reset", async (HttpRequest req) =>
{
    var b = await Body.Read(req);
    if (b == null) return BadBody();
    var password = b.Str("Password") ?? "";
    bool passwordOk = password.Length >= 6 && password == (b.Str("ConfirmPassword") ?? "");
    var now = DateTime.UtcNow;
    var (found, userId) = store.Change<(bool found, string? userId)>(d =>
    {
        var c = Store.FindCode(d, b.Str("Hash"), "reset", now);
        var u = c == null ? null : d.Users.FirstOrDefault(x => x.Id == c.UserId);
        if (c == null || u == null) return ((false, null), false);
        if (!passwordOk) return ((true, null), false); // the code stays usable
        d.Codes.Remove(c);
        u.Salt = Store.NewSalt();
        u.PasswordHash = Store.HashPassword(password, u.Salt);
        d.Sessions.RemoveAll(s => s.UserId == u.Id); // a new password ends every session
        return ((true, u.Id), true);
    });
    if (!found) return Check(false, "F03", "The code is unknown, expired or already used.");
    if (userId == null) return Check(false, "F05", "The passwords differ or are shorter than 6 characters.");
    return Check(true, "M10", "Your password was changed. You can log in now.", userId);
});

app.MapGet("/api/config/{version}", (string version) => Results.Json(new
{
    version = cfg.GetValue("DynamicConfig:Version", 1),
    trialMode = new { time = cfg.GetValue("DynamicConfig:TrialMode:time", 59) },
}));

app.MapGet("/imprint", () => Page("Imprint", "This is the placeholder imprint page of the backend stand-in; it holds no real imprint."));

app.MapGet("/privacy", () => Page("Privacy policy", "This is the placeholder privacy page of the backend stand-in; it holds no real privacy policy."));

app.MapGet("/terms", () => Page("Terms of use", "This is the placeholder terms page of the backend stand-in; it holds no real terms of use."));

// ---------------- authenticated ----------------

var api = app.MapGroup("/api").AddEndpointFilter(async (ctx, next) =>
{
    var http = ctx.HttpContext;
    var user = Auth(http);
    if (user == null) return Results.StatusCode(401);
    http.Items["user"] = user;
    if (http.GetRouteValue("lang") is string lang && !langs.Contains(lang))
        return Results.Json(new { message = $"Unknown language '{lang}'." }, statusCode: 404);
    return await next(ctx);
});

api.MapGet("/{lang}/infobox", (string lang) => Results.Json(new
{
    headline = cfg["Infobox:Headline"] ?? "",
    text = cfg["Infobox:Text"] ?? "",
    show = cfg.GetValue("Infobox:Show", true),
}));

api.MapGet("/{lang}/games/live", (string lang) => Results.Json(games.Live(DateTimeOffset.UtcNow)));

api.MapGet("/{lang}/games/upcoming", (string lang) =>
{
    var (today, tomorrow) = games.Upcoming(DateTimeOffset.UtcNow);
    return Results.Json(new { today, tomorrow });
});

api.MapGet("/{lang}/games/history", (string lang) => Results.Json(games.History(DateTimeOffset.UtcNow)));

api.MapGet("/{lang}/games/multicheck", (string lang) => Results.Json(games.Live(DateTimeOffset.UtcNow, true)));

api.MapGet("/games/multicheck/counter", () =>
    Results.Json(new { counter = games.Live(DateTimeOffset.UtcNow, true).Count }));

api.MapPost("/{lang}/games/favorites", async (string lang, HttpRequest req) =>
{
    var b = await Body.Read(req);
    if (b == null) return Results.Json(new { message = "The request body is not valid JSON." }, statusCode: 400);
    return Results.Json(games.Favorites(b.List("matches"), DateTimeOffset.UtcNow));
});

api.MapGet("/{lang}/games/{id}", (string lang, string id) =>
{
    var g = games.Find(id);
    return g == null ? Results.Json(new { message = $"Unknown game '{id}'." }, statusCode: 404)
        : Results.Json(games.Detail(g, DateTimeOffset.UtcNow));
});

api.MapPost("/push", async (HttpContext http) =>
{
    var user = (UserRec)http.Items["user"]!;
    if (user.Role is not ("admin" or "superadmin"))
        return Results.Json(new { status = "Forbidden", message = "Only administrators may send pushes." }, statusCode: 403);
    var b = await Body.Read(http.Request);
    if (b == null) return Results.Json(new { status = "BadRequest", message = "The request body is not valid JSON." }, statusCode: 400);
    var type = b.Str("Type") ?? "";
    var side = type switch { "1" => "home", "2" => "away", "3" => "both", _ => null };
    if (side == null) return Results.Json(new { status = "BadRequest", message = "Type must be 1 (home), 2 (away) or 3 (both)." }, statusCode: 400);
    var g = games.Find(b.Str("MatchId") ?? "");
    if (g == null) return Results.Json(new { status = "NotFound", message = $"Unknown match '{b.Str("MatchId")}'." }, statusCode: 404);
    const string topic = "livetip";
    var rec = new PushRec
    {
        MatchId = g.Id, Type = type, Side = side, Topic = topic, Domain = b.Str("Domain"),
        Title = $"{g.Home.Name} - {g.Away.Name}", UserId = user.Id, SentAt = DateTime.UtcNow,
    };
    store.Change(d => { d.PushLog.Add(rec); return (0, true); });
    Console.WriteLine($"PUSH match={g.Id} type={type} topic={topic}");
    return Results.Json(new { status = "OK", message = $"Push sent for {rec.Title} ({side})" });
});

api.MapPost("/purchase/check", async (HttpContext http) =>
{
    await Body.Read(http.Request); // read and ignored: the stand-in never grants premium
    Console.WriteLine($"PURCHASE refused user={((UserRec)http.Items["user"]!).Id}");
    return Check(false, "F09", "Purchase could not be verified.");
});

api.MapGet("/device/{uuid}", (string uuid) =>
{
    var dev = store.Read(d => d.Devices.FirstOrDefault(x => x.DeviceToken == uuid || x.Id == uuid));
    return dev == null ? Results.Json(new { message = "Unknown device." }, statusCode: 404) : Results.Json(dev);
});

api.MapPost("/device", async (HttpRequest req) =>
{
    var b = await Body.Read(req);
    var token = b?.Str("DeviceToken");
    if (b == null || string.IsNullOrWhiteSpace(token))
        return Results.Json(new { message = "DeviceToken is required." }, statusCode: 400);
    var now = DateTime.UtcNow.ToString("o");
    var dev = store.Change(d =>
    {
        var x = d.Devices.FirstOrDefault(v => v.DeviceToken == token);
        if (x == null) d.Devices.Add(x = new DeviceRec { Id = Guid.NewGuid().ToString("N"), CreatedDate = now, DeviceToken = token });
        ApplyDevice(x, b, now);
        return (x, true);
    });
    return Results.Json(dev);
});

api.MapPut("/device", async (HttpRequest req) =>
{
    var b = await Body.Read(req);
    if (b == null) return Results.Json(new { message = "The request body is not valid JSON." }, statusCode: 400);
    var id = b.Str("Id");
    var token = b.Str("DeviceToken");
    var now = DateTime.UtcNow.ToString("o");
    var found = store.Change(d =>
    {
        var x = d.Devices.FirstOrDefault(v => (id != null && v.Id == id) || (token != null && v.DeviceToken == token));
        if (x == null) return (false, false);
        ApplyDevice(x, b, now);
        return (true, true);
    });
    return found ? Results.Json(new { message = "updated" }) : Results.Json(new { message = "Unknown device." }, statusCode: 404);
});

app.Run();

// ---------------- helpers ----------------

UserRec? Auth(HttpContext http)
{
    var h = http.Request.Headers.Authorization.ToString();
    if (!h.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) || h.Length <= 7) return null;
    var hash = Store.TokenHash(h[7..].Trim());
    var now = DateTime.UtcNow;
    return store.Read(d =>
    {
        var s = d.Sessions.FirstOrDefault(x => x.AccessHash == hash && x.AccessExpiresAt > now);
        return s == null ? null : d.Users.FirstOrDefault(u => u.Id == s.UserId && u.State == UserState.Active);
    });
}

object LoginResult(UserRec u, Issued t)
{
    // The stand-in grants no premium and no trial: both lie a day before registration.
    var past = u.CreatedAt.AddDays(-1).ToString("o");
    return new
    {
        id = u.Id,
        user = new { firstname = u.Firstname, lastname = u.Lastname },
        userSimpleApp = new { state = u.State, role = u.Role },
        token = new
        {
            accessToken = t.AccessToken,
            refreshToken = t.RefreshToken,
            accessTokenExpiresIn = accessSeconds,
            refreshTokenExpiresIn = ((long)refreshDays * 86400).ToString(),
            accessTokenExpiresAt = t.AccessExpiresAt.ToString("o"),
            refreshTokenExpiresAt = t.RefreshExpiresAt.ToString("o"),
            tokenType = "Bearer",
        },
        purchase = new { purchaseDateExpired = past, purchaseHistory = Array.Empty<object>() },
        trialMode = new { trialDateExpired = past, isTrial = false },
    };
}

static void ApplyDevice(DeviceRec x, Body b, string now)
{
    x.PushToken = b.Str("PushToken") ?? x.PushToken;
    x.PurchaseToken = b.Str("PurchaseToken") ?? x.PurchaseToken;
    x.PaidUntil = b.Str("PaidUntil") ?? x.PaidUntil;
    x.IsPurchased = b.Bool("IsPurchased") ?? x.IsPurchased;
    x.UpdateDate = now;
}

static void Mail(string to, string kind, string code) => Console.WriteLine($"MAIL to={to} kind={kind} code={code}");

static IResult Check(bool ok, string code, string message, string? id = null) =>
    Results.Json(new { ok, code, message, id });

static IResult Page(string heading, string text) =>
    Results.Content($"<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>{heading}</title></head><body><h1>{heading}</h1><p>{text}</p></body></html>", "text/html");

static IResult BadBody() =>
    Results.Json(new { ok = false, code = "F00", message = "The request body is not valid JSON.", id = (string?)null }, statusCode: 400);

/// <summary>A request body read leniently: names match case-insensitively, numbers read as text.</summary>
sealed class Body(JsonElement root)
{
    public static async Task<Body?> Read(HttpRequest req)
    {
        try
        {
            using var doc = await JsonDocument.ParseAsync(req.Body);
            return doc.RootElement.ValueKind == JsonValueKind.Object ? new Body(doc.RootElement.Clone()) : null;
        }
        catch (JsonException) { return null; }
    }

    JsonElement? Get(string name)
    {
        foreach (var p in root.EnumerateObject())
            if (string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase)) return p.Value;
        return null;
    }

    public string? Str(string name) => Get(name) is { } v ? v.ValueKind switch
    {
        JsonValueKind.String => v.GetString(),
        JsonValueKind.Number => v.GetRawText(),
        JsonValueKind.True => "true",
        JsonValueKind.False => "false",
        _ => null,
    } : null;

    public bool? Bool(string name) => Str(name) is { } s && bool.TryParse(s, out var r) ? r : null;

    public List<string> List(string name) => Get(name) is { ValueKind: JsonValueKind.Array } a
        ? a.EnumerateArray().Select(e => e.ValueKind == JsonValueKind.String ? e.GetString()! : e.GetRawText()).ToList()
        : new();
}
