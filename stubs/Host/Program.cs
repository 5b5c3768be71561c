// Stand-in: Android's part for the app: registers its types, points its addresses at loopback, starts the launcher activity, then reads a user's commands.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text.Json;
using System.Text.RegularExpressions;
using StandIn;

static class Program
{
    static void Main(string[] args)
    {
        var app = typeof(Bralalia.SplashActivity).Assembly;
        var repo = Repo();
        var data = args.Length > 1 && args[0] == "--data" ? args[1]
            : Environment.GetEnvironmentVariable("BRALALIA_DATA") ?? Path.Combine(repo ?? Path.GetTempPath(), "stubs", ".run", "phone");
        Init(app, repo == null ? null : Path.Combine(repo, "stubs", "Server", "devices.json"));
        Phone.Start(data);
        Console.WriteLine(Screen.Describe());
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            var w = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0) continue;
            try
            {
                switch (w[0])
                {
                    case "tap": Phone.Tap(w[1]); break;
                    case "longtap": Phone.LongTap(w[1], w.Length > 2 ? int.Parse(w[2]) : -1); break;
                    case "type": Phone.Type(w[1], w.Length > 2 ? w[2] : ""); break;
                    case "check": Phone.Check(w[1]); break;
                    case "pick": Phone.Pick(w[1], int.Parse(w[2])); break;
                    case "menu": Phone.Menu(w[1]); break;
                    case "back": Phone.Back(); break;
                    case "wifi": Radio.Join(line.Trim().Substring(5)); Phone.Return(); break;
                    // A value runs up to the next " key=": push title=Alta body=Nueva ventana: X
                    case "push": Phone.Push(Regex.Matches(line.Trim().Substring(4), @"([^\s=]+)=(.*?)(?=\s+[^\s=]+=|$)").ToDictionary(m => m.Groups[1].Value, m => m.Groups[2].Value)); break;
                    case "device": Power(w[1], w[2]); break;
                    case "wait": Phone.Wait(w.Length > 1 ? double.Parse(w[1], System.Globalization.CultureInfo.InvariantCulture) : 1); break;
                    case "quit": return;
                    default: Console.WriteLine("commands: tap|longtap|type|check|pick|menu|back|wifi <ssid> (joined in the system settings)|push|device <ip> on|off|wait|quit"); continue;
                }
            }
            catch (Exception e) { Console.WriteLine("ERROR: " + e.Message); }
            Console.WriteLine(Screen.Describe());
        }
    }

    // What Android does before the app's first activity, plus the stand-in's loopback addresses.
    public static void Init(Assembly app, string devicesJson)
    {
        app.GetType("Java.Interop.__TypeRegistrations", true).GetMethod("RegisterPackages", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
        Core.Environment.clsEnvironment.Ip_Internet = "127.0.0.1";
        Core.Environment.clsEnvironment.Ip_Union = "127.0.0.1";
        Core.Environment.clsEnvironment.Ip_Configurador = "127.0.0.1";
        string esp = null, compact = null;
        var all = new System.Collections.Generic.List<JsonElement>();
        if (devicesJson != null && File.Exists(devicesJson))
        {
            all = JsonDocument.Parse(File.ReadAllText(devicesJson)).RootElement.EnumerateArray().ToList();
            esp = all.Where(d => d.GetProperty("Type").GetString() == "Esp32").Select(d => d.GetProperty("Ip").GetString()).FirstOrDefault();
            compact = all.Where(d => d.GetProperty("Type").GetString() == "Compact").Select(d => d.GetProperty("Ip").GetString()).FirstOrDefault();
        }
        Core.Environment.clsEnvironment.Ip_Ap_Esp32 = esp ?? "127.0.0.2";
        // The Compact's access point: the device the phone joins in the wizard.
        if (compact != null) Core.Environment.clsEnvironment.Ip_Union = compact;
        // On a Compact's access point (V1 or SSL) the code's access-point address is that device.
        Radio.Changed += () =>
        {
            var ap = all.FirstOrDefault(d => d.GetProperty("Bssid").GetString() == Radio.JoinedNetwork?.Bssid);
            if (ap.ValueKind == JsonValueKind.Object && ap.GetProperty("Type").GetString().StartsWith("Compact"))
                Core.Environment.clsEnvironment.Ip_Union = ap.GetProperty("Ip").GetString();
        };
    }

    // Switches a device of devices.json on or off (the server stand-in's /standin/devices/<ip>/on|off).
    static void Power(string ip, string power)
    {
        using var http = new HttpClient();
        http.PostAsync("https://api.service.example:22222/standin/devices/" + ip + "/" + power, null).Result.EnsureSuccessStatusCode();
    }

    static string Repo()
    {
        for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
            if (File.Exists(Path.Combine(d.FullName, "Bralalia.sln"))) return d.FullName;
        return null;
    }
}
