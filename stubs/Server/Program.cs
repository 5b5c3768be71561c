// Stand-in for the cloud API ("hope", HTTPS 22222) that CyviZa calls; state kept in memory. Devices: Devices.cs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using System.Threading;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

var run = args.Length > 0 ? args[0] : Path.Combine(Directory.GetCurrentDirectory(), "stubs", ".run");
var cert = X509Certificate2.CreateFromPemFile(Path.Combine(run, "server.crt"), Path.Combine(run, "server.key"));
cert = X509CertificateLoader.LoadPkcs12(cert.Export(X509ContentType.Pkcs12), null);
St.Devices = JsonSerializer.Deserialize<List<Dev>>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "devices.json")));
foreach (var d in St.Devices) Devices.Start(d, cert);

var builder = WebApplication.CreateBuilder();
builder.Logging.SetMinimumLevel(LogLevel.Warning);
builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
builder.WebHost.ConfigureKestrel(k =>
{
    k.Listen(System.Net.IPAddress.Loopback, 22222, l => l.UseHttps(cert));
    k.Listen(System.Net.IPAddress.Loopback, 80);
});
var app = builder.Build();
app.Use(async (c, next) => { await St.Gate.WaitAsync(); try { await next(); } finally { St.Gate.Release(); } });

// ---- stand-in only ----
app.MapGet("/standin/push/{token}", (string token) =>
{
    var l = St.Push.GetValueOrDefault(token) ?? new List<Dictionary<string, string>>();
    St.Push.Remove(token);
    return Results.Json(l);
});
app.MapPost("/standin/smartconfig", async (HttpContext c) =>
{
    var s = JsonSerializer.Deserialize<SmartConfig>(await new StreamReader(c.Request.Body).ReadToEndAsync(), JsonSerializerOptions.Web);
    return Results.Json(St.Devices.Where(d => d.Type == "Esp32" && !d.Off).Select(d =>
    {
        d.Ssid = s.Ssid; d.Psk = s.Password; St.Join(d);
        return new { d.Ip, d.Bssid };
    }).ToList());
});
app.MapGet("/standin/devices", () => Results.Json(St.Devices.Select(d => new { d.Id, d.Ip, d.Bssid, d.Type, d.Off, d.HomeToken, d.Ssid, d.Psk, d.State })));
// A run switches a device off or on: POST /standin/devices/127.0.0.3/off.
app.MapPost("/standin/devices/{ip}/{power}", (string ip, string power) =>
{
    var d = St.Devices.FirstOrDefault(x => x.Ip == ip);
    if (d == null || (power != "on" && power != "off")) return Results.NotFound();
    Devices.Power(d, power == "on");
    return Results.Ok();
});

// ---- Compact device page (device.example:80) ----
app.MapGet("/firstset.cgi", (HttpContext c) => Devices.FirstSet(c, c.Request.Query["SSID"], c.Request.Query["PWD"]));
app.MapPost("/firstset.html", async (HttpContext c) => { var f = await c.Request.ReadFormAsync(); return Devices.FirstSet(c, f["SSID"], f["PWD"]); });

// ---- cloud API ----
var g = app.MapGroup("/hope/{v}");

// users
g.MapPost("/token", (string user) => R(St.Users.Any(u => u.Name == user) || string.IsNullOrWhiteSpace(user)
    ? Fail(102, "El usuario ya existe o no es válido") : new { Token = St.NewToken(user), Ack = true }));
g.MapPost("/recovery_token", (string user) => R(St.Users.Any(u => u.Name == user)
    ? new { Token = St.NewToken(user), Ack = true } : Fail(103, "Usuario no encontrado")));
g.MapPost("/registration", (string token, string pass) =>
{
    if (token == null || !St.Tokens.Remove(token, out var name) || string.IsNullOrEmpty(pass)) return R(Fail(104, "Token no válido"));
    var u = St.Users.FirstOrDefault(x => x.Name == name);
    if (u == null) St.Users.Add(u = new User { Id = St.NextId++, Name = name });
    u.Pass = pass;
    return R(St.Session(u));
});
g.MapGet("/authentication", (HttpContext c) =>
{
    string basic = c.Request.Headers.Authorization.ToString();
    string[] up = basic.StartsWith("Basic ") ? Encoding.UTF8.GetString(Convert.FromBase64String(basic[6..])).Split(':', 2) : new string[0];
    var u = St.Users.FirstOrDefault(x => up.Length == 2 && x.Name == up[0] && x.Pass == up[1]);
    return R(u == null ? Fail(100, "Usuario o contraseña incorrectos") : St.Session(u));
});
// A refresh renews the caller's session: its Pin gives way to the new one.
g.MapPut("/users/refresh", (HttpContext c) => A(c, u => { u.Pins.Remove(c.Request.Headers.Authorization.ToString()[7..]); return St.Session(u); }));
g.MapPut("/users/passwords", (HttpContext c, string newpass) => A(c, u => { if (string.IsNullOrEmpty(newpass)) return Fail(106, "Contraseña no válida"); u.Pass = newpass; return Ok; }));
g.MapDelete("/users/deletion", (HttpContext c) => A(c, u =>
{
    foreach (var h in St.Homes.Where(h => h.Owner == u.Id).ToList()) St.DeleteHome(h);
    foreach (var h in St.Homes) h.Associates.Remove(u.Id);
    St.Users.Remove(u);
    return Ok;
}));
g.MapGet("/users/buildings", (HttpContext c, string device_token) => A(c, u =>
{
    if (!string.IsNullOrEmpty(device_token) && !u.DeviceTokens.Contains(device_token)) u.DeviceTokens.Add(device_token);
    return new
    {
        Creator_Buildings = St.Homes.Where(h => h.Owner == u.Id).Select(h => new { Home = St.HomeJson(h) }).ToList(),
        Associates_Buildings = St.Homes.Where(h => h.Associates.Contains(u.Id)).Select(h => new { Home = St.HomeJson(h) }).ToList(),
        Ack = true
    };
}));
g.MapPost("/users/associates", (HttpContext c, string invitation) => A(c, u =>
{
    if (invitation == null || !St.Invitations.Remove(invitation, out int id)) return Fail(105, "Invitación no válida");
    var h = St.Homes.FirstOrDefault(x => x.Id == id);
    if (h == null) return Fail(103, "Vivienda no encontrada");
    if (h.Owner != u.Id && !h.Associates.Contains(u.Id)) h.Associates.Add(u.Id);
    return Ok;
}));

// homes
g.MapPost("/homes/creations", (HttpContext c, string name) => A(c, u =>
{
    if (string.IsNullOrWhiteSpace(name)) return Fail(106, "Nombre no válido");
    var h = new Home { Id = St.NextId++, Owner = u.Id, Name = name, Key = St.Hex(16), Master = St.Hex(16) };
    St.Homes.Add(h);
    return new { Id_Home = h.Id, HomeKey = h.Key, MasterKey = h.Master, Ack = true };
}));
g.MapPut("/homes/{h}/updatings", (HttpContext c, int h, string name, string description) => H(c, h, (u, x) =>
{
    if (string.IsNullOrWhiteSpace(name)) return Fail(106, "Nombre no válido");
    x.Name = name; x.Description = description; return Ok;
}));
g.MapDelete("/homes/{h}/deletions", (HttpContext c, int h) => H(c, h, (u, x) =>
{
    if (x.Owner != u.Id) return Fail(107, "Solo el creador puede hacerlo");
    St.DeleteHome(x); return Ok;
}));
g.MapPost("/homes/{h}/invitations", (HttpContext c, int h) => H(c, h, (u, x) =>
{
    if (x.Owner != u.Id) return Fail(107, "Solo el creador puede hacerlo");
    string inv = St.Hex(4).ToUpperInvariant();
    St.Invitations[inv] = x.Id;
    return new { Invitation = inv, Date = St.Now(), Ack = true };
}));
g.MapGet("/homes/{h}/associates", (HttpContext c, int h) => H(c, h, (u, x) => new
{
    List_Associates = St.Users.Where(y => x.Associates.Contains(y.Id)).Select(y => new { User = new { Id_User = y.Id, User = y.Name } }).ToList(),
    Ack = true
}));
g.MapDelete("/homes/{h}/desertions", (HttpContext c, int h, int user_leave) => H(c, h, (u, x) =>
{
    if (user_leave != u.Id && x.Owner != u.Id) return Fail(107, "Solo el creador puede hacerlo");
    return x.Associates.Remove(user_leave) ? Ok : Fail(103, "Usuario no encontrado");
}));
g.MapGet("/homes/{h}/connections", (HttpContext c, int h) => H(c, h, (u, x) => Connections(St.Windows(x.Id, 0, null))));
g.MapGet("/homes/{h}/rooms/{r}/connections", (HttpContext c, int h, int r) => H(c, h, (u, x) => Connections(St.Windows(x.Id, r, null))));
g.MapGet("/homes/{h}/rooms/{r}/windows/{w}/connections", (HttpContext c, int h, int r, string w) => W(c, h, w, (u, x, d) => Connections(new List<Dev> { d })));

// rooms
g.MapPost("/homes/{h}/rooms/creations", (HttpContext c, int h, string name, string description) => H(c, h, (u, x) =>
{
    if (string.IsNullOrWhiteSpace(name)) return Fail(106, "Nombre no válido");
    var r = new Room { Id = St.NextId++, Name = name, Description = description };
    x.Rooms.Add(r);
    return new { Id_Room = r.Id, Ack = true };
}));
g.MapPut("/homes/{h}/rooms/{r}/updatings", (HttpContext c, int h, int r, string name, string description) => Rm(c, h, r, (x, room) =>
{
    if (string.IsNullOrWhiteSpace(name)) return Fail(106, "Nombre no válido");
    room.Name = name; room.Description = description; return Ok;
}));
g.MapDelete("/homes/{h}/rooms/{r}/deletions", (HttpContext c, int h, int r) => Rm(c, h, r, (x, room) =>
{
    if (St.Windows(x.Id, r, null).Count > 0) return Fail(108, "La habitación tiene ventanas");
    x.Rooms.Remove(room); return Ok;
}));
g.MapPut("/homes/{h}/rooms/{r}/windows/{w}/associates", (HttpContext c, int h, int r, string w) => W(c, h, w, (u, x, d) =>
{
    if (!x.Rooms.Any(y => y.Id == r)) return Fail(103, "Habitación no encontrada");
    d.Room = r; return Ok;
}));

// windows
g.MapPut("/homes/{h}/rooms/{r}/windows/{w}/updatings", (HttpContext c, int h, int r, string w, string name, string description) => W(c, h, w, (u, x, d) =>
{
    if (string.IsNullOrWhiteSpace(name)) return Fail(106, "Nombre no válido");
    d.Name = name; d.Description = description; return Ok;
}));
g.MapDelete("/homes/{h}/rooms/{r}/windows/{w}/deletions", (HttpContext c, int h, int r, string w) => W(c, h, w, (u, x, d) => { St.Leave(d); return Ok; }));
g.MapPost("/homes/{h}/rooms/{r}/windows/{w}/resets", (HttpContext c, int h, int r, string w) => W(c, h, w, (u, x, d) =>
{
    St.Leave(d); d.HomeToken = d.Ssid = d.Psk = null; d.State = d.Defaults(); return Ok;
}));
g.MapGet("/homes/{h}/rooms/{r}/windows/{w}/states", (HttpContext c, int h, int r, string w) => W(c, h, w, (u, x, d) => new { Id_Window = d.Id, d.Date, Ack = true }));
g.MapGet("/homes/{h}/rooms/{r}/windows/{w}/services/abilities", (HttpContext c, int h, int r, string w) => W(c, h, w, (u, x, d) => new { Id_Window = d.Id, d.Services, Ack = true }));
g.MapPost("/homes/{h}/rooms/{r}/windows/{w}/services/creations", (HttpContext c, int h, int r, string w, string service) => W(c, h, w, (u, x, d) =>
{
    d.Services = d.Services.Union((service ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries)).ToArray(); return Ok;
}));
g.MapDelete("/homes/{h}/rooms/{r}/windows/{w}/services/deletions", (HttpContext c, int h, int r, string w, string services) => W(c, h, w, (u, x, d) =>
{
    d.Services = d.Services.Except((services ?? "").Split(',')).ToArray(); return Ok;
}));
g.MapGet("/homes/{h}/windows/{w}/ifjj", (HttpContext c, int h, string w) => W(c, h, w, (u, x, d) =>
{
    if (d.Session == null || DateTime.Parse(d.Expire) < DateTime.Now) { d.Session = St.Hex(8); d.Expire = DateTime.Now.AddHours(1).ToString("s"); }
    return new { Idl_Session = d.Session, Expire_In = d.Expire, Ack = true };
}));

// requests: actuators and sensors
g.MapPost("/homes/{h}/requests/actuators", (HttpContext c, int h, int op, string args) => Act(c, h, 0, null, op, args));
g.MapPost("/homes/{h}/rooms/{r}/requests/actuators", (HttpContext c, int h, int r, int op, string args) => Act(c, h, r, null, op, args));
g.MapPost("/homes/{h}/rooms/{r}/windows/{w}/requests/actuators", (HttpContext c, int h, int r, string w, int op, string args) => Act(c, h, 0, w, op, args));
g.MapGet("/homes/{h}/requests/sensors", (HttpContext c, int h, string op) => H(c, h, (u, x) =>
    new { Home_Data = new { Id_Home = h }, Sensor_Data = Sensors(St.Windows(h, 0, null), op), Ack = true }));
g.MapGet("/homes/{h}/rooms/{r}/requests/sensors", (HttpContext c, int h, int r, string op) => H(c, h, (u, x) =>
    new { Room_Data = new { Id_Room = r }, Sensor_Data = Sensors(St.Windows(h, r, null), op), Ack = true }));
g.MapGet("/homes/{h}/rooms/{r}/windows/{w}/requests/sensors", (HttpContext c, int h, int r, string w, string op) => W(c, h, w, (u, x, d) =>
    new { Window_Data = new { Id_Window = d.Id }, Sensor_Data = Sensors(new List<Dev> { d }, op), Ack = true }));
g.MapGet("/homes/{h}/windows/{w}/requests/sensors", (HttpContext c, int h, string w, int op) => W(c, h, w, (u, x, d) =>
    new { Id_Window = d.Id, Op = op, Value = d.Value(op), d.Date, Ack = true }));
g.MapGet("/homes/{h}/windows/{w}/requests/multisensors", (HttpContext c, int h, string w, int op) => H(c, h, (u, x) =>
{
    var ids = (w ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries);
    var found = St.Windows(h, 0, ids);
    return new
    {
        Windows_Success_Data = found.Select(d => new { Id_Window = d.Id, d.Date, Value = d.Value(op) }).ToList(),
        Windows_Failure_Data = ids.Where(i => !found.Any(d => d.Id == i)).Select(i => new { Id_Window = i, Error = new { Code = 103, Error_Message = "Ventana no encontrada" } }).ToList()
    };
}));

// alarms: what was armed, and the windows that opened past its threshold while armed
g.MapGet("/homes/{h}/alarms/states", (HttpContext c, int h) => H(c, h, (u, x) => new
{
    Alarm_Data = x.Alarm == 0 ? null : new { Id_Alarm = x.Alarm, Alarms = new[] { new { Alarm = new { Type_Alarm = x.AlarmType, x.Umbral } } } },
    Ack = true
}));
g.MapGet("/homes/{h}/alarms/alerts", (HttpContext c, int h) => H(c, h, (u, x) => new
{
    Alerts = St.Windows(h, 0, x.Opened.ToArray()).Select(d => (object)new { Alert = new { Type_Alarm = x.AlarmType, Id_Window = d.Id } }).ToList(),
    Ack = true
}));

// user connection state
g.MapPost("/homes/{h}/connection", (HttpContext c, int h, string date) => H(c, h, (u, x) => { x.UserStates[u.Id] = (true, date); return Ok; }));
g.MapPut("/homes/{h}/disconnections", (HttpContext c, int h, string date) => H(c, h, (u, x) => { x.UserStates[u.Id] = (false, date); return Ok; }));
g.MapGet("/homes/{h}/user_states", (HttpContext c, int h) => H(c, h, (u, x) =>
{
    var s = x.UserStates.GetValueOrDefault(u.Id);
    return new { Id_Home = h, Id_User = u.Id, Active = s.Active, Date = s.Date, Ack = true };
}));

// notifications
g.MapPost("/notifications/register", (HttpContext c, string device_token) => A(c, u =>
{
    if (string.IsNullOrWhiteSpace(device_token)) return Fail(109, "Token de dispositivo no válido");
    if (!u.DeviceTokens.Contains(device_token)) u.DeviceTokens.Add(device_token);
    return Ok;
}));
g.MapPut("/notifications/refresh", (HttpContext c, string device_token, string old_token) => A(c, u =>
{
    if (string.IsNullOrWhiteSpace(device_token)) return Fail(109, "Token de dispositivo no válido");
    u.DeviceTokens.Remove(old_token ?? "");
    if (!u.DeviceTokens.Contains(device_token)) u.DeviceTokens.Add(device_token);
    return Ok;
}));
g.MapDelete("/notifications/delete", (HttpContext c, string device_token) => A(c, u =>
    u.DeviceTokens.Remove(device_token ?? "") ? Ok : Fail(103, "Token de dispositivo no encontrado")));

// oauth2
g.MapPost("/homes/{h}/oauth2/validation", (HttpContext c, int h) => H(c, h, (u, x) =>
{
    var o = new OAuth { User = u.Id, Home = h, Code = St.Hex(6), Name = x.Name };
    St.OAuths.Add(o);
    return new { Id_User = u.Id, Id_Home = h, o.Code, Ack = true };
}));
g.MapGet("/oauth2", (HttpContext c) => A(c, u => new
{
    Connection_Data = St.OAuths.Where(o => o.User == u.Id).Select(o => new { Connection_Name = o.Name, Description = "Vivienda " + o.Home, Support_Url = "https://www.vendor.example/support", Authorization_Code = o.Code }).ToList(),
    Ack = true
}));
g.MapDelete("/oauth2/{code}", (HttpContext c, string code) => A(c, u =>
    St.OAuths.RemoveAll(o => o.User == u.Id && o.Code == code) > 0 ? Ok : Fail(103, "Conexión no encontrada")));

// wifis
g.MapPost("/homes/{h}/wifis", (HttpContext c, int h, string ssid, string bssid, string deviceid) => H(c, h, (u, x) =>
{
    if (string.IsNullOrEmpty(deviceid)) return Fail(106, "Dispositivo no válido");
    x.Wifis.RemoveAll(y => y.DeviceId == deviceid);
    x.Wifis.Add(new Wifi { DeviceId = deviceid, Bssid = bssid, Ssid = ssid });
    return Ok;
}));
g.MapDelete("/homes/{h}/wifis", (HttpContext c, int h, string deviceid) => H(c, h, (u, x) =>
    x.Wifis.RemoveAll(y => y.DeviceId == deviceid) > 0 ? Ok : Fail(103, "Dispositivo no encontrado")));
g.MapGet("/homes/{h}/wifis", (HttpContext c, int h) => H(c, h, (u, x) => new { Wifi_Data = x.Wifis, Ack = true }));

app.Run();

// ---- helpers ----
partial class Program
{
    static readonly object Ok = new { Ack = true };
    static object Fail(int code, string msg) => new { Ack = false, Error = new { Code = code, Error_Message = msg } };
    static IResult R(object data) => Results.Json(new { Remote_Data = data });

    // Bearer must be a Pin that a login/registration/refresh of the user gave and that has not expired.
    static IResult A(HttpContext c, Func<User, object> f)
    {
        string a = c.Request.Headers.Authorization.ToString();
        var u = a.StartsWith("Bearer ") ? St.Users.FirstOrDefault(x => x.Pins.TryGetValue(a[7..], out var e) && e > DateTime.Now) : null;
        return R(u == null ? Fail(101, "Token no válido o caducado") : f(u));
    }
    static IResult H(HttpContext c, int h, Func<User, Home, object> f) => A(c, u =>
    {
        var x = St.Homes.FirstOrDefault(y => y.Id == h && (y.Owner == u.Id || y.Associates.Contains(u.Id)));
        return x == null ? Fail(103, "Vivienda no encontrada") : f(u, x);
    });
    static IResult Rm(HttpContext c, int h, int r, Func<Home, Room, object> f) => H(c, h, (u, x) =>
    {
        var room = x.Rooms.FirstOrDefault(y => y.Id == r);
        return room == null ? Fail(103, "Habitación no encontrada") : f(x, room);
    });
    static IResult W(HttpContext c, int h, string w, Func<User, Home, Dev, object> f) => H(c, h, (u, x) =>
    {
        var d = St.Windows(h, 0, new[] { w }).FirstOrDefault();
        return d == null ? Fail(103, "Ventana no encontrada") : f(u, x, d);
    });
    static IResult Act(HttpContext c, int h, int r, string w, int op, string args) => H(c, h, (u, x) =>
    {
        var ds = St.Windows(h, r, w?.Split(','));
        if (ds.Count == 0 && (w != null || r > 0)) return Fail(103, "Ventana no encontrada");
        if (op == 901 || op == 902) St.Alarm(x, op, args);
        var ids = ds.Select(d => St.Hex(4)).ToList();
        for (int i = 0; i < ds.Count; i++) St.Apply(ds[i], op, args, ids[i]);
        return new { Requests = ids.Select(i => new { Id_Request = i }).ToList(), Ack = true };
    });
    static object Connections(List<Dev> ds) => new { Window_Data = ds.Select(d => new { Id_Window = d.Id, Active = !d.Off, d.Ip, d.Date }).ToList(), Ack = true };
    static List<object> Sensors(List<Dev> ds, string ops) => ds.Select(d => (object)new
    {
        Id_Window = d.Id,
        Sensors = (ops ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries).Select(o => int.TryParse(o, out int op) ? op : 0)
            .Where(op => d.State.ContainsKey(op.ToString())).Select(op => new { Op = op, d.Date, Value = d.Value(op) }).ToList()
    }).ToList();
}

record SmartConfig(string Ssid, string Bssid, string Password);
class User { public int Id; public string Name, Pass; public Dictionary<string, DateTime> Pins = new(); public List<string> DeviceTokens = new(); }
class Room { public int Id; public string Name, Description; }
class Wifi { public string DeviceId { get; set; } public string Bssid { get; set; } public string Ssid { get; set; } }
class OAuth { public int User, Home; public string Code, Name; }
class Home
{
    public int Id, Owner, Alarm, AlarmType, Umbral;
    public List<string> Opened = new();
    public string Key, Master, Name, Description;
    public List<int> Associates = new();
    public List<Room> Rooms = new();
    public List<Wifi> Wifis = new();
    public Dictionary<int, (bool Active, string Date)> UserStates = new();
}

// Cloud state. All access holds Gate (the HTTP middleware and the device threads take it).
static class St
{
    public static SemaphoreSlim Gate = new(1, 1);
    public static int NextId = 1, NextAlarm = 1;
    public static List<User> Users = new();
    public static List<Home> Homes = new();
    public static List<Dev> Devices;
    public static List<OAuth> OAuths = new();
    public static Dictionary<string, string> Tokens = new();
    public static Dictionary<string, int> Invitations = new();
    public static Dictionary<string, List<Dictionary<string, string>>> Push = new();

    public static string Hex(int bytes) => Convert.ToHexString(System.Security.Cryptography.RandomNumberGenerator.GetBytes(bytes)).ToLowerInvariant();
    public static string Now() => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
    public static string NewToken(string user) { string t = Hex(8); Tokens[t] = user; return t; }
    // A new session: its Pin stays valid until it expires, beside the user's other sessions.
    public static object Session(User u)
    {
        string pin = Hex(16);
        var expires = DateTime.Now.AddDays(1);
        foreach (var p in u.Pins.Where(p => p.Value <= DateTime.Now).ToList()) u.Pins.Remove(p.Key);
        u.Pins[pin] = expires;
        return new { Id_User = u.Id, Pin = pin, Expires_in = expires.ToString("s"), Puk = Hex(16), Ack = true };
    }
    public static List<Dev> Windows(int h, int r, string[] ids) =>
        Devices.Where(d => d.Home == h && h != 0 && (r == 0 || d.Room == r) && (ids == null || ids.Contains(d.Id))).ToList();
    public static object HomeJson(Home h) => new
    {
        Id_Home = h.Id, HomeKey = h.Key, MasterKey = h.Master, h.Name, h.Description, PushSensors = false,
        Rooms = h.Rooms.Select(r => new
        {
            Room = new
            {
                Id_Room = r.Id, r.Name, r.Description, PushSensors = false,
                Windows = Windows(h.Id, r.Id, null).Select(d => new
                {
                    // Rssi as the app stores it: the dBm without its sign; 0 (no signal) while off.
                    Window = new { Id_Window = d.Id, d.Ip, d.Name, d.Description, Active = d.Off ? 0 : 1, Last_Connection = d.Date, d.Services, Rssi = d.Off ? 0 : -d.Rssi, d.Ssid, d.Firmware, PushSensors = false }
                }).ToList()
            }
        }).ToList()
    };
    public static void DeleteHome(Home h)
    {
        foreach (var d in Windows(h.Id, 0, null)) Leave(d);
        Homes.Remove(h);
    }
    public static void Leave(Dev d) { d.Home = d.Room = 0; d.Session = null; }

    // Armed: the type given (1, tampering, by default), tripped by any opening above Umbral.
    public static void Alarm(Home h, int op, string args)
    {
        h.Opened.Clear();
        if (op == 902) { h.Alarm = 0; return; }
        h.Alarm = NextAlarm++;
        h.AlarmType = int.TryParse(args, out int t) && t > 0 ? t : 1;
        h.Umbral = 0;
    }
    // One command to one window, from the cloud (with its request id) or from the device's own port.
    // A device that is off takes nothing.
    public static void Apply(Dev d, int op, string args, string id = null)
    {
        if (d.Off) return;
        if (id != null) d.Requests.Add(id);
        int.TryParse(args, out int a);
        switch (op)
        {
            case 7: d.State["6"] = 100; break;
            case 8: d.State["6"] = 0; break;
            case 52: d.State["6"] = (5 - Math.Clamp(a, 1, 5)) * 25; break;   // preset 1 (opened) .. 5 (closed)
            case 53: d.State["2"] = 1; break;
            case 54: d.State["2"] = 0; break;
        }
        d.Date = Now();
        var h = Homes.FirstOrDefault(x => x.Id == d.Home);
        if (op == 53 && h != null && h.Alarm != 0 && d.Value(2) > h.Umbral && !h.Opened.Contains(d.Id)) h.Opened.Add(d.Id);
    }
    public static void Local(Dev d, int op, string args)
    {
        var h = Homes.FirstOrDefault(x => x.Id == d.Home);
        if ((op == 901 || op == 902) && h != null) Alarm(h, op, args);
        Apply(d, op, args);
    }
    // A device that holds a home token and Wi-Fi credentials joins the home it names, as a window.
    public static void Join(Dev d)
    {
        if (d.HomeToken == null || d.Ssid == null) return;
        var h = Homes.FirstOrDefault(x => x.Key == d.HomeToken) ?? Homes.FirstOrDefault(x => x.Id == d.HomeId);
        if (h == null || d.Home == h.Id) return;
        if (h.Rooms.Count == 0) h.Rooms.Add(new Room { Id = NextId++, Name = "General" });
        d.Home = h.Id; d.Room = h.Rooms[0].Id; d.Session = null; d.Name ??= d.Type + " " + d.Id; d.Date = Now(); d.Services = d.Own;
        foreach (var t in Users.Where(u => u.Id == h.Owner || h.Associates.Contains(u.Id)).SelectMany(u => u.DeviceTokens))
        {
            if (!Push.ContainsKey(t)) Push[t] = new();
            Push[t].Add(new Dictionary<string, string> { ["title"] = "Alta", ["body"] = "Nueva ventana: " + d.Id });
        }
    }
}
