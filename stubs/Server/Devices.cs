// Stand-in for the window devices of devices.json: TCP 9500 (framed JSON), TLS 443 (ESP32 AP join), Compact firstset page.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using Microsoft.AspNetCore.Http;

// One device in range; once it joins a home it is also that home's window (same state for cloud and device).
class Dev
{
    public string Id { get; set; }
    public string Type { get; set; }
    public string Bssid { get; set; }
    public string Ip { get; set; }
    public string Firmware { get; set; }
    public string[] Services { get; set; } = new string[0];
    // Signal of the home Wi-Fi at the device, in dBm.
    public int Rssi { get; set; }
    // Switched off: it answers nothing on its ports and takes no request.
    public bool Off { get; set; }
    // The device's own sensors; a device reports only those it has.
    public double? Temperature { get; set; }
    public double? Humidity { get; set; }
    public double? Light { get; set; }
    public double? CO2 { get; set; }
    public double? VOC { get; set; }
    public string HomeToken, HexaToken, Ssid, Psk, Name, Description, Session, Expire, Date = St.Now();
    public int Home, Room, HomeId;
    // The services the device offers (devices.json); its window starts with them at each join.
    public string[] Own;
    // Requests the device has received (the cloud's request ids).
    public List<string> Requests = new();
    // Keys are the operation codes: 2 opening, 6 blind position, 4 temperature, 5 humidity, 55 tilt, 57 light, 58 CO2, 59 VOC.
    public Dictionary<string, double> State;
    public Dictionary<string, double> Defaults()
    {
        var s = new Dictionary<string, double> { ["2"] = 0, ["6"] = 0, ["55"] = 0 };
        foreach (var (op, v) in new[] { ("4", Temperature), ("5", Humidity), ("57", Light), ("58", CO2), ("59", VOC) })
            if (v != null) s[op] = v.Value;
        return s;
    }
    public double Value(int op) => State.GetValueOrDefault(op.ToString());
}

static class Devices
{
    static Dev LastCompact;
    static X509Certificate2 Cert;
    static readonly Dictionary<Dev, TcpListener[]> Ports = new();

    public static void Start(Dev d, X509Certificate2 cert)
    {
        Cert = cert;
        d.State = d.Defaults(); d.Own = d.Services;
        Power(d, !d.Off);
    }

    // Switches the device on (it listens on its ports) or off (its ports refuse).
    public static void Power(Dev d, bool on)
    {
        lock (Ports)
        {
            d.Off = !on;
            if (Ports.Remove(d, out var old)) foreach (var l in old) l.Stop();
            if (!on) return;
            var ip = IPAddress.Parse(d.Ip);
            Ports[d] = new[]
            {
                Listen(d, new TcpListener(ip, 9500), s => Serve(d, s)),
                Listen(d, new TcpListener(ip, 443), s => { using var ssl = new SslStream(s); ssl.AuthenticateAsServer(Cert); Serve(d, ssl); })
            };
        }
    }

    static TcpListener Listen(Dev d, TcpListener l, Action<Stream> serve)
    {
        l.Start();
        new Thread(() =>
        {
            while (true)
            {
                try
                {
                    var c = l.AcceptTcpClient();
                    new Thread(() => { try { using (c) serve(c.GetStream()); } catch { } }) { IsBackground = true }.Start();
                }
                catch { lock (Ports) if (!Ports.TryGetValue(d, out var ls) || !ls.Contains(l)) return; }
            }
        }) { IsBackground = true }.Start();
        return l;
    }

    // Messages end with CRLF (HELLO, tokens, commands) or '$' (state request); replies end with CRLF.
    static void Serve(Dev d, Stream s)
    {
        var buf = new byte[4096];
        var sb = new StringBuilder();
        int n;
        while ((n = s.Read(buf, 0, buf.Length)) > 0)
        {
            sb.Append(Encoding.UTF8.GetString(buf, 0, n));
            int i;
            while ((i = sb.ToString().IndexOfAny(new[] { '\n', '$' })) >= 0)
            {
                string msg = sb.ToString(0, i).Trim();
                sb.Remove(0, i + 1);
                if (msg.Length == 0) continue;
                if (d.Off) return;
                string reply;
                St.Gate.Wait();
                try { reply = Handle(d, msg); } finally { St.Gate.Release(); }
                if (reply != null) { s.Write(Encoding.UTF8.GetBytes(reply + "\r\n")); s.Flush(); }
            }
        }
    }

    static string Handle(Dev d, string msg)
    {
        if (msg == "HELLO") return d.Firmware;
        try
        {
            var j = JsonNode.Parse(msg);
            if (j["User_Data"] is JsonNode u)
            {
                d.HomeId = (int?)u["Id_Home"] ?? 0; d.HomeToken = (string)u["HomeToken"]; d.HexaToken = (string)u["HexaToken"];
                if (d.Type.StartsWith("Compact")) LastCompact = d;
                St.Join(d);
                return "{\"Device_Data\":{\"Ack\":true}}";
            }
            if (j["HomeToken"] != null)
            {
                d.HomeToken = (string)j["HomeToken"];
                if (j["Ssid"] != null) { d.Ssid = (string)j["Ssid"]; d.Psk = (string)j["Psk"]; }
                St.Join(d);
                return null;
            }
            if (j["Operation_Data"] is JsonNode o)
            {
                int sop = (int)o["Op"];
                string id = (string)j["Remote_Data"]?["Id_Request"];
                // 1001 received, 1002 completed (a request is done as it arrives); else the reading of that op.
                bool state = sop >= 1001 ? d.Requests.Contains(id) : d.Value(sop) != 0;
                return JsonSerializer.Serialize(new { Remote_Data = new { Id_Request = id, State = state, d.Date, Ack = true } });
            }
            if (j["Op"] is JsonValue v)
            {
                int op;
                if (!v.TryGetValue(out op) && !Decode(d, (string)v, out op)) return null;
                St.Local(d, op, j["Arguments"]?.ToString());
            }
        }
        catch { }
        return null;
    }

    // "<p><s[0..p)><Op><s[p..)>" with s the session the cloud gave for this window (ifjj call).
    static bool Decode(Dev d, string s, out int op)
    {
        op = 0;
        string k = d.Session;
        if (k == null || s.Length < k.Length + 2 || !char.IsDigit(s[0])) return false;
        int p = s[0] - '0';
        if (p > k.Length) return false;
        return s.Substring(1, p) == k[..p] && s.EndsWith(k[p..]) && int.TryParse(s.Substring(1 + p, s.Length - 1 - k.Length), out op);
    }

    // The Compact device's configuration page: the device that last took a home token gets the home Wi-Fi.
    // A V1 device restarts as it takes it, so its page never answers.
    public static IResult FirstSet(HttpContext c, string ssid, string pwd)
    {
        var d = LastCompact ?? St.Devices.FirstOrDefault(x => x.Type == "Compact");
        if (d != null && d.Off) { c.Abort(); return Results.Empty; }
        if (d == null || string.IsNullOrEmpty(ssid)) return Results.BadRequest();
        d.Ssid = ssid; d.Psk = pwd;
        St.Join(d);
        if (d.Type == "CompactV1") { c.Abort(); return Results.Empty; }
        return Results.Content("<html><body>OK</body></html>", "text/html");
    }
}
