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
    public string HomeToken, HexaToken, Ssid, Psk, Name, Description, Session, Expire, Date = St.Now();
    public int Home, Room, HomeId;
    // Keys are the operation codes: 2 opening, 6 blind position, 4 temperature, 5 humidity, 55 tilt, 57 light, 58 CO2, 59 VOC.
    public Dictionary<string, double> State = Defaults();
    public static Dictionary<string, double> Defaults() => new() { ["2"] = 0, ["6"] = 0, ["4"] = 21.5, ["5"] = 45, ["55"] = 0, ["57"] = 300, ["58"] = 600, ["59"] = 120 };
    public double Value(int op) => State.GetValueOrDefault(op.ToString());
}

static class Devices
{
    static Dev LastCompact;

    public static void Start(Dev d, X509Certificate2 cert)
    {
        var ip = IPAddress.Parse(d.Ip);
        Listen(new TcpListener(ip, 9500), s => Serve(d, s));
        Listen(new TcpListener(ip, 443), s => { using var ssl = new SslStream(s); ssl.AuthenticateAsServer(cert); Serve(d, ssl); });
    }

    static void Listen(TcpListener l, Action<Stream> serve)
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
                catch { }
            }
        }) { IsBackground = true }.Start();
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
                if (d.Type == "Compact") LastCompact = d;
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
                return JsonSerializer.Serialize(new { Remote_Data = new { Id_Request = (string)j["Remote_Data"]?["Id_Request"], State = sop >= 1001 || d.Value(sop) != 0, d.Date, Ack = true } });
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
    public static IResult FirstSet(string ssid, string pwd)
    {
        var d = LastCompact ?? St.Devices.FirstOrDefault(x => x.Type == "Compact");
        if (d == null || string.IsNullOrEmpty(ssid)) return Results.BadRequest();
        d.Ssid = ssid; d.Psk = pwd;
        St.Join(d);
        return Results.Content("<html><body>OK</body></html>", "text/html");
    }
}
