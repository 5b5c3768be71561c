using System;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using Core.Communications.Vinculation;
using Core.Environment;
using CyviZa.Create_Home;
using CyviZa.Get_Buildings;
using CyviZa.Login;
using CyviZa.Register;
using Xunit;

namespace Bralalia.Tests.Cloud
{
    // The cloud/device tests share clsEnvironment and the stand-in's devices: they run one at a time.
    [CollectionDefinition("Server", DisableParallelization = true)]
    public class ServerCollection { }

    // Steps the tests share, done through CyviZa against the running stand-ins (stubs/start).
    static class Stand
    {
        public const string Base = "https://api.service.example:22222";

        public static string NewUser() => "u" + Guid.NewGuid().ToString("N").Substring(0, 10) + "@test.example";

        // Registers a new user (temporary token, registration) and logs in; sets clsEnvironment.Id/Pin.
        public static CyviZa.Login.Remote_Data Login(string user = null, string pass = "clave1")
        {
            user ??= NewUser();
            var t = new CyviZa.Temporally_Token.TToken().getToken(user);
            new clsUserRegister().registerDo(t.Remote_Data.Token, pass);
            var l = new clsLogin().loginDo(user, pass);
            clsEnvironment.Id = l.Id_User;
            clsEnvironment.Pin = l.Pin;
            clsEnvironment.Home = 0;
            clsEnvironment.Ip_Internet = clsEnvironment.Ip_Ap_Esp32 = clsEnvironment.Ip_Union = clsEnvironment.Ip_Configurador = "127.0.0.1";
            return l;
        }

        // Creates a home and makes it the active one.
        public static CyviZa.Create_Home.Remote_Data Home(string name = "Casa")
        {
            var h = new clsCreateHome().createDo(clsEnvironment.Id, clsEnvironment.Pin, name);
            clsEnvironment.Home = h.Id_Home;
            clsEnvironment.HomeToken = h.HomeKey;
            return h;
        }

        // A device in range joins the home through the ESP32 access-point join, as the wizard does.
        public static void Join(string ip, string homeKey)
        {
            clsVAssistant.clear();
            clsVAssistant.addWifi("aa:bb:cc:dd:ee:ff", "MiWifi", "clave-wifi", false);
            clsEnvironment.Ip_Ap_Esp32 = ip;
            clsVAssistant.vinculationAp(null, homeKey);
        }

        public static Home Building(int id_home)
        {
            var b = new clsGetBuildings();
            b.getDo(clsEnvironment.Id, clsEnvironment.Pin);
            return b.Creators_Buildings.Concat(b.Associates_Buildings.Select(a => new Creator_Buildings { Home = a.Home }))
                .Select(c => c.Home).FirstOrDefault(h => h.Id_Home == id_home);
        }

        public static JsonNode Get(string path)
        {
            using var http = new HttpClient();
            return JsonNode.Parse(http.GetStringAsync(Base + path).Result);
        }

        public static JsonNode Device(string ip) => Get("/standin/devices").AsArray().First(d => (string)d["Ip"] == ip);

        // Switches a device of devices.json on or off.
        public static void Power(string ip, bool on)
        {
            using var http = new HttpClient();
            http.PostAsync(Base + "/standin/devices/" + ip + (on ? "/on" : "/off"), null).Result.EnsureSuccessStatusCode();
        }
    }
}
