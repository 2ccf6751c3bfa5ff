// Stand-in for the farm's server, used to run and test the app (no real server can be had here).
// Written from the client's calls only (002_ValreTraFarmManager/src/Client, Sync, SyncRouter).
//
//   dotnet run --project stubs/MobileServer -- [--port 5080] [--data DIR] [--user name:password:farmGuid]...
//
//   --port N   port on 127.0.0.1 (default 5080; 0 takes a free port)
//   --data DIR data folder (default ./mobileserver-data), holding:
//                state.json    devices and their pins, per-farm subscriptions and pushed transactions
//                users.json    optional, [{"Name":"..","Password":"..","FarmGuid":".."}], read on every
//                              request, so a test may write it while the server runs
//                mail/         one folder per sent e-mail: message.json and its attachments
//                requests.log  one line per request
//   --user     a user beside those in users.json (repeatable)
//
// When ready it prints one line, "Listening on http://127.0.0.1:PORT", and nothing after it; stop it
// with SIGTERM or Ctrl+C. A farm's transactions pushed by one subscription reach its other ones.
// The app's server name is then "127.0.0.1:PORT" (base URL http://127.0.0.1:PORT/services/).
// Every call needs Basic credentials of a user; without them it answers 401 with a Basic challenge.
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http.Features;

const int Authorised = 2; // the client's AuthenticationStatus.Authorised
int port = 5080;
string data = "mobileserver-data";
var seeds = new List<User>();
for (int i = 0; i < args.Length; i += 2)
{
    switch (i + 1 < args.Length ? args[i] : "")
    {
        case "--port": port = int.Parse(args[i + 1]); break;
        case "--data": data = args[i + 1]; break;
        case "--user":
            // The password may hold ':'; the name and the farm may not.
            var u = args[i + 1];
            int a = u.IndexOf(':'), b = u.LastIndexOf(':');
            seeds.Add(new User { Name = u.Substring(0, a), Password = u.Substring(a + 1, b - a - 1), FarmGuid = Guid.Parse(u.Substring(b + 1)) });
            break;
        default: Console.Error.WriteLine("Usage: MobileServer [--port N] [--data DIR] [--user name:password:farmGuid]..."); return 2;
    }
}

data = Path.GetFullPath(data);
Directory.CreateDirectory(data);
var statePath = Path.Combine(data, "state.json");
var read = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
var state = File.Exists(statePath) ? JsonSerializer.Deserialize<State>(File.ReadAllText(statePath), read) : new State();

var builder = WebApplication.CreateBuilder();
builder.Logging.ClearProviders();
builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, port));
var app = builder.Build();

app.Use(async (ctx, next) =>
{
    await next();
    lock (state)
        File.AppendAllText(Path.Combine(data, "requests.log"),
            $"{DateTime.Now:O} {ctx.Request.Method} {ctx.Request.Path}{ctx.Request.QueryString} -> {ctx.Response.StatusCode}\n");
});

app.Run(async ctx =>
{
    var method = ctx.Request.Method;
    var path = ctx.Request.Path.Value ?? "";
    if (!path.StartsWith("/services/"))
    {
        await Fail(ctx, 404, "Not found");
        return;
    }
    path = path.Substring("/services/".Length);

    var user = SignedIn(ctx);
    if (user == null)
    {
        ctx.Response.Headers.WWWAuthenticate = "Basic realm=\"farm\"";
        await Fail(ctx, 401, "Unauthorized");
        return;
    }

    if (method == "POST" && path == "auth/authorise")
    {
        await Reply(ctx, new { FarmGuid = user.FarmGuid.ToString(), Status = Authorised });
    }
    // The client builds "auth" + "/" + "/device/register".
    else if (method == "POST" && (path == "auth//device/register" || path == "auth/device/register"))
    {
        var r = await Body<RegisterRequest>(ctx);
        if (r == null || !Guid.TryParse(r.DeviceGuid, out var device) || !Guid.TryParse(r.FarmGuid, out var farm))
        {
            await Fail(ctx, 400, "FarmGuid and DeviceGuid are required");
            return;
        }
        if (farm != user.FarmGuid)
        {
            await Fail(ctx, 403, "Not a farm of this user");
            return;
        }
        lock (state)
        {
            state.Devices.RemoveAll(d => d.DeviceGuid == device);
            state.Devices.Add(new Device { DeviceGuid = device, FarmGuid = farm, DeviceName = r.DeviceName, DevicePin = r.DevicePin, Username = user.Name, Registered = DateTime.Now });
            Save();
        }
        await Reply(ctx, new { });
    }
    else if (method == "POST" && path == "auth/authenticate")
    {
        var r = await Body<RegisterRequest>(ctx);
        Device d = null;
        if (r != null && Guid.TryParse(r.DeviceGuid, out var device) && Guid.TryParse(r.FarmGuid, out var farm) && farm == user.FarmGuid)
            lock (state)
                d = state.Devices.FirstOrDefault(x => x.DeviceGuid == device && x.FarmGuid == farm);
        if (d == null)
        {
            // The client takes 401 as a rejection; the challenge keeps its handler from asking again.
            ctx.Response.Headers.WWWAuthenticate = "Basic realm=\"farm\"";
            await Fail(ctx, 401, "Device not registered for this farm");
            return;
        }
        await Reply(ctx, new { Status = Authorised, DevicePin = d.DevicePin });
    }
    else if (method == "POST" && path == "sync/in")
    {
        var r = await Body<InRequest>(ctx);
        if (r == null || r.subid == Guid.Empty || r.txns == null)
        {
            await Fail(ctx, 400, "subid, farmguid and txns are required");
            return;
        }
        if (r.farmguid != user.FarmGuid)
        {
            await Fail(ctx, 403, "Not a farm of this user");
            return;
        }
        var invalid = r.txns.Select(Invalid).FirstOrDefault(m => m != null);
        if (invalid != null)
        {
            await Fail(ctx, 400, invalid);
            return;
        }
        lock (state)
        {
            var f = FarmOf(r.farmguid, r.subid);
            foreach (var t in r.txns)
            {
                // A batch sent again (the client lost the answer) is taken once.
                if (t.txnguid != null && f.Log.Any(e => e.Origin == r.subid && e.Txn.txnguid == t.txnguid))
                    continue;
                t.obqid = ++f.Last[t.priority - 1];
                f.Log.Add(new Entry { Origin = r.subid, Txn = t });
            }
            Save();
        }
        await Reply(ctx, new { });
    }
    else if (method == "GET" && path.StartsWith("sync/out/"))
    {
        var s = path.Substring("sync/out/".Length).Split('/');
        if (s.Length != 2 || !Guid.TryParse(s[0], out var farm) || !Guid.TryParse(s[1], out var sub))
        {
            await Fail(ctx, 400, "Expected sync/out/{farm}/{subscription}");
            return;
        }
        if (farm != user.FarmGuid)
        {
            await Fail(ctx, 403, "Not a farm of this user");
            return;
        }
        var anchor = new[] { Query(ctx, "a1"), Query(ctx, "a2"), Query(ctx, "a3") };
        var max = Query(ctx, "d");
        List<Txn> txns;
        bool eof;
        lock (state)
        {
            var f = FarmOf(farm, sub);
            // Another subscription's changes above the client's anchor, in the order they came.
            // Client exception reports are for the server only.
            var due = f.Log.Where(e => e.Origin != sub && e.Txn.obqid > anchor[e.Txn.priority - 1] && e.Txn.table != "SyncClientException")
                .Select(e => e.Txn).ToList();
            txns = max > 0 ? due.Take(max).ToList() : due;
            eof = txns.Count == due.Count;
        }
        await Reply(ctx, new { eof, txns });
    }
    else if (method == "GET" && path.StartsWith("sync/schema/"))
    {
        var table = SchemaOf(Uri.UnescapeDataString(path.Substring("sync/schema/".Length)));
        if (table == null)
        {
            await Fail(ctx, 410, "Unknown table");
            return;
        }
        await Reply(ctx, new { Table = table });
    }
    else if (method == "POST" && path == "email/send")
    {
        if (!ctx.Request.HasFormContentType)
        {
            await Fail(ctx, 400, "Expected multipart form data");
            return;
        }
        var form = await ctx.Request.ReadFormAsync();
        if (string.IsNullOrWhiteSpace(form["To"]))
        {
            await Fail(ctx, 400, "To is required");
            return;
        }
        var dir = Path.Combine(data, "mail", $"{DateTime.Now:yyyyMMdd-HHmmss-fff}-{Guid.NewGuid().ToString("N").Substring(0, 8)}");
        Directory.CreateDirectory(dir);
        var names = new List<string>();
        foreach (var file in form.Files)
        {
            var name = Path.GetFileName(file.FileName ?? file.Name);
            names.Add(name);
            await using var target = File.Create(Path.Combine(dir, name));
            await file.CopyToAsync(target);
        }
        var message = new
        {
            From = user.Name,
            To = form["To"].ToString(),
            CC = form["CC"].ToString(),
            BCC = form["BCC"].ToString(),
            Subject = form["Subject"].ToString(),
            Body = form["Body"].ToString(),
            Attachments = names,
            Sent = DateTime.Now
        };
        await File.WriteAllTextAsync(Path.Combine(dir, "message.json"), JsonSerializer.Serialize(message, new JsonSerializerOptions { WriteIndented = true }));
        await Reply(ctx, new { });
    }
    else
    {
        await Fail(ctx, 404, "Not found");
    }
});

await app.StartAsync();
var address = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
Console.WriteLine("Listening on " + address);
await app.WaitForShutdownAsync();
return 0;

// The users of the command line and of users.json.
List<User> Users()
{
    var file = Path.Combine(data, "users.json");
    var list = new List<User>(seeds);
    if (File.Exists(file))
        list.AddRange(JsonSerializer.Deserialize<List<User>>(File.ReadAllText(file), read) ?? new List<User>());
    return list;
}

User SignedIn(HttpContext ctx)
{
    var header = ctx.Request.Headers.Authorization.ToString();
    if (!header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
        return null;
    string pair;
    try { pair = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim())); }
    catch (FormatException) { return null; }
    var colon = pair.IndexOf(':');
    if (colon < 0)
        return null;
    var name = pair.Substring(0, colon);
    var password = pair.Substring(colon + 1);
    return Users().FirstOrDefault(u => string.Equals(u.Name, name, StringComparison.OrdinalIgnoreCase) && u.Password == password);
}

Farm FarmOf(Guid farmGuid, Guid subscription)
{
    if (!state.Farms.TryGetValue(farmGuid, out var farm))
        state.Farms[farmGuid] = farm = new Farm();
    if (!farm.Subscriptions.Contains(subscription))
    {
        farm.Subscriptions.Add(subscription);
        Save();
    }
    return farm;
}

// The rules the client's TransactionValidator applies to what it receives.
static string Invalid(Txn t)
{
    if (t == null) return "A transaction is empty";
    if (t.priority < 1 || t.priority > 3) return "Transaction Priority should be in range 1-3";
    if (string.IsNullOrEmpty(t.table)) return "Transaction Table must be specified";
    if (t.fn == null || t.fn.Count == 0 || t.fv == null || t.fn.Count != t.fv.Count) return "Transaction Field Names and Values must match";
    if (t.txnType != "INSERT" && t.txnType != "UPDATE" && t.txnType != "DELETE") return "Invalid Transaction Type " + t.txnType;
    if (t.txnType == "DELETE" && t.fn.Count > 1) return "Delete transactions can only specify one field";
    if (t.txnType == "UPDATE" && t.fn.Count < 2) return "UPDATE transactions must have at least 2 fields specified";
    return null;
}

// A table as seen in pushed transactions: its columns in the order first seen, the key (the first
// field of every transaction) and a type guessed from the values.
SyncTable SchemaOf(string name)
{
    List<Txn> txns;
    lock (state)
        txns = state.Farms.Values.SelectMany(f => f.Log).Select(e => e.Txn)
            .Where(t => string.Equals(t.table, name, StringComparison.OrdinalIgnoreCase)).ToList();
    if (txns.Count == 0)
        return null;
    var columns = new List<SyncColumn>();
    foreach (var column in txns.SelectMany(t => t.fn).Distinct(StringComparer.OrdinalIgnoreCase))
    {
        var values = txns.SelectMany(t => t.fn.Select((n, i) => (n, v: t.fv[i])))
            .Where(x => string.Equals(x.n, column, StringComparison.OrdinalIgnoreCase)).Select(x => x.v);
        columns.Add(new SyncColumn
        {
            Name = column,
            DataType = TypeOf(values),
            IsPrimaryKey = txns.Any(t => string.Equals(t.fn[0], column, StringComparison.OrdinalIgnoreCase))
        });
    }
    return new SyncTable { Name = txns[0].table, Columns = columns };
}

// Names the client's MigrateSchemaFailResolver maps: uniqueidentifier, int, decimal, datetime, nvarchar.
static string TypeOf(IEnumerable<string> values)
{
    string type = null;
    foreach (var v in values.Where(v => v != null && v != "NULL"))
    {
        var kind = Guid.TryParse(v, out _) ? "uniqueidentifier"
            : long.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out _) ? "int"
            : decimal.TryParse(v, NumberStyles.Number, CultureInfo.InvariantCulture, out _) ? "decimal"
            : v.Length >= 10 && v[4] == '-' && v[7] == '-' && DateTime.TryParse(v, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out _) ? "datetime"
            : "nvarchar";
        type = type == null || type == kind ? kind
            : (type == "int" || type == "decimal") && (kind == "int" || kind == "decimal") ? "decimal"
            : "nvarchar";
    }
    return type ?? "nvarchar";
}

static int Query(HttpContext ctx, string key) => int.TryParse(ctx.Request.Query[key], out var n) ? n : 0;

async Task<T> Body<T>(HttpContext ctx) where T : class
{
    // The client posts JSON as "text/json", so the body is read whatever its content type.
    try { return await JsonSerializer.DeserializeAsync<T>(ctx.Request.Body, read); }
    catch (JsonException) { return null; }
}

static Task Reply(HttpContext ctx, object body)
{
    ctx.Response.StatusCode = 200;
    ctx.Response.ContentType = "application/json; charset=utf-8";
    return ctx.Response.WriteAsync(JsonSerializer.Serialize(body));
}

// The client shows the reason phrase of a failed sync call, so it carries the message too.
static Task Fail(HttpContext ctx, int status, string message)
{
    ctx.Response.StatusCode = status;
    ctx.Features.Get<IHttpResponseFeature>().ReasonPhrase = message;
    ctx.Response.ContentType = "text/plain; charset=utf-8";
    return ctx.Response.WriteAsync(message);
}

void Save() => File.WriteAllText(statePath, JsonSerializer.Serialize(state));

class User
{
    public string Name { get; set; }
    public string Password { get; set; }
    public Guid FarmGuid { get; set; }
}

class Device
{
    public Guid DeviceGuid { get; set; }
    public Guid FarmGuid { get; set; }
    public string DeviceName { get; set; }
    public string DevicePin { get; set; }
    public string Username { get; set; }
    public DateTime Registered { get; set; }
}

class State
{
    public List<Device> Devices { get; set; } = new List<Device>();
    public Dictionary<Guid, Farm> Farms { get; set; } = new Dictionary<Guid, Farm>();
}

// A farm's subscriptions, the last obqid given per priority and every pushed transaction.
class Farm
{
    public List<Guid> Subscriptions { get; set; } = new List<Guid>();
    public int[] Last { get; set; } = new int[3];
    public List<Entry> Log { get; set; } = new List<Entry>();
}

class Entry
{
    public Guid Origin { get; set; }
    public Txn Txn { get; set; }
}

// The client's RegisterRequest (auth//device/register) and AuthenticationRequest (auth/authenticate).
class RegisterRequest
{
    public string FarmGuid { get; set; }
    public string DeviceGuid { get; set; }
    public string DeviceName { get; set; }
    public string DevicePin { get; set; }
}

// The client's SyncEndpoint.InRequest and Sync.Transaction, with their lower-case names.
class InRequest
{
    public Guid subid { get; set; }
    public Guid farmguid { get; set; }
    public List<Txn> txns { get; set; }
}

class Txn
{
    public List<string> fn { get; set; }
    public List<string> fv { get; set; }
    public int obqid { get; set; }
    public int priority { get; set; }
    public string table { get; set; }
    public string txnType { get; set; }
    public string txnguid { get; set; }
}

// The client's Sync.Storage.SchemaFormat.
class SyncTable
{
    public string Name { get; set; }
    public List<SyncColumn> Columns { get; set; }
}

class SyncColumn
{
    public string Name { get; set; }
    public string DataType { get; set; }
    public int? Size { get; set; }
    public bool IsPrimaryKey { get; set; }
    public bool IsIndexed { get; set; }
}
