// Stub server: stands in for the knowledge API (QUATELOR), the sign-in service, the object store and
// the update feed, which cannot be had here. Data is kept in memory; every answer is built from what
// was stored. Start: dotnet run --project stubs/StubServer -- --urls http://127.0.0.1:5080
using System.Collections.Concurrent;

var app = WebApplication.CreateBuilder(args).Build();
var users = new ConcurrentDictionary<string, User>();          // access token -> user
var cosTokens = new ConcurrentDictionary<string, string>();    // session token -> merchant
var sharePasswords = new ConcurrentDictionary<string, string>(); // packet md5 -> password
var packets = new ConcurrentDictionary<int, Packet>();         // category id -> packet
var objects = new ConcurrentDictionary<string, byte[]>();      // bucket/key -> content
const string Bucket = "knowledge";

string BaseUrl(HttpRequest request) => $"{request.Scheme}://{request.Host}";
User Caller(HttpContext context) => (User)context.Items["user"]!;
object Ok(object? data) => new { code = 0, message = "", data };

// Sign-in stand-in: the page gets a token here and hands it to the program through the bridge.
app.MapGet("/login", () => Results.Content(LoginPage, "text/html; charset=utf-8"));
app.MapPost("/token", (TokenRequest request) =>
{
    var token = Guid.NewGuid().ToString("N");
    users[token] = new User(string.IsNullOrEmpty(request.Name) ? "测试用户" : request.Name, request.Mobile ?? "", request.Merchant ?? "1001");
    return new { access_token = token, expires_in = 7200, refresh_token = Guid.NewGuid().ToString("N"), scope = "knowledge" };
});

var api = app.MapGroup("/knowledge").AddEndpointFilter(async (context, next) =>
{
    var header = context.HttpContext.Request.Headers.Authorization.ToString();
    if (!header.StartsWith("Bearer ") || !users.TryGetValue(header["Bearer ".Length..], out var user))
    {
        return Results.Unauthorized();
    }
    context.HttpContext.Items["user"] = user;
    return await next(context);
});

api.MapPost("/users/GetUserInfo", (HttpContext context) => Ok(new { k_name = Caller(context).Name, mobile = Caller(context).Mobile }));

api.MapPost("/share/SaveSharePacket", (SharePacket packet) =>
{
    sharePasswords[packet.packet_md5] = packet.packet_pwd;
    return Ok(null);
});

api.MapPost("/share/GetSharePacketPwd", (Md5Request request) =>
    sharePasswords.TryGetValue(request.md5, out var password) ? Ok(password) : new { code = 1, message = "分享包不存在", data = (string?)null });

// Each packet stored takes the next version of its category.
api.MapPost("/Category/UpdatePacketAsync", (List<Packet> inputs) => Ok(inputs.Select(input =>
{
    var stored = packets.AddOrUpdate(input.c_id, _ => input with { c_version = 1 }, (_, old) => input with { c_version = old.c_version + 1 });
    return new { stored.c_id, stored.c_version };
}).ToList()));

api.MapPost("/Category/GetCategoryPacketInfoAsync", (CategoryRequest request) =>
    Ok(packets.Values.Where(p => request.category_ids.Count == 0 || request.category_ids.Contains(p.c_id)).OrderBy(p => p.c_id)));

// Temporary write credentials: the region is this server's object store, as the COSXML stand-in reads it.
api.MapPost("/Users/GetCosWriteConfig", (HttpContext context) =>
{
    var merchant = Caller(context).Merchant;
    var token = Guid.NewGuid().ToString("N");
    cosTokens[token] = merchant;
    var store = $"{BaseUrl(context.Request)}/cos";
    return Ok(new
    {
        id = merchant,
        name = "stub",
        supplier = "stub",
        businessList = new[] { new { businessId = "knowledge", businessName = "知识库", pathPrefix = "knowledge", fullPathPrefix = $"Y3_{merchant}/1001_{merchant}/knowledge", tags = Array.Empty<object>() } },
        config = new
        {
            appid = merchant,
            region = store,
            bucket = Bucket,
            writeDomain = $"{store}/{Bucket}",
            readDomain = $"{store}/{Bucket}",
            cdnDomain = $"{store}/{Bucket}",
            prefix = "",
            token,
            tmpSecretId = "stub",
            tmpSecretKey = "stub",
            expired = DateTimeOffset.UtcNow.AddHours(1).ToUnixTimeSeconds()
        }
    });
});

// Object store: writes need a session token from GetCosWriteConfig, reads are open.
app.MapPut("/cos/{bucket}/{**key}", async (string bucket, string key, HttpRequest request) =>
{
    if (!cosTokens.ContainsKey(request.Headers["x-cos-security-token"].ToString()))
    {
        return Results.StatusCode(403);
    }
    using var body = new MemoryStream();
    await request.Body.CopyToAsync(body);
    objects[$"{bucket}/{key}"] = body.ToArray();
    return Results.Ok();
});
app.MapGet("/cos/{bucket}/{**key}", (string bucket, string key) =>
    objects.TryGetValue($"{bucket}/{key}", out var content) ? Results.Bytes(content, "application/octet-stream") : Results.Content("NoSuchKey", "text/plain", statusCode: 404));

// Update feed: the version given with --UpdateVersion (none newer by default), its installer in the store.
app.MapGet("/update.xml", (HttpRequest request) => Results.Content(
    $"<item><version>{app.Configuration["UpdateVersion"] ?? "0.0.0.0"}</version><url>{BaseUrl(request)}/cos/{Bucket}/update/setup.exe</url></item>", "application/xml"));

app.Run();

record User(string Name, string Mobile, string Merchant);
record TokenRequest(string? Name, string? Mobile, string? Merchant);
record SharePacket(string packet_md5, string packet_pwd, long share_log_id, int? share_categroy_id);
record Md5Request(string md5);
record CategoryRequest(List<int> category_ids);
record Packet(int c_id, string packet_path, string packet_md5, string packet_pwd, int c_version, long packet_size);

partial class Program
{
    const string LoginPage = """
        <!DOCTYPE html>
        <html lang="zh-CN">
        <head><meta charset="utf-8" /><title>登录</title></head>
        <body>
            <p>登录（测试服务）</p>
            <input id="name" placeholder="用户名" />
            <button onclick="login()">登录</button>
            <script>
                async function login() {
                    const response = await fetch('/token', {
                        method: 'POST',
                        headers: { 'Content-Type': 'application/json' },
                        body: JSON.stringify({ name: document.getElementById('name').value })
                    });
                    const token = await response.json();
                    await chrome.webview.hostObjects.bridge.PostMessage('Login', JSON.stringify(token));
                }
            </script>
        </body>
        </html>
        """;
}
