using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Bralalia.Conditions;
using Bralalia.Linkers.Login;
using Bralalia.Linkers.Register;
using Bralalia.Login;
using Bralalia.Register;
using Core.Environment;
using Modelo.Conditions;
using Modelo.Usuarios;
using StandIn;
using Xunit;

namespace Bralalia.Tests.App
{
    // Starts the app on the Android stand-in as just installed and records the screens it passes:
    // splash, terms (accepted), login. Needs the server stand-in (stubs/start).
    public sealed class PhoneFixture : IDisposable
    {
        public readonly bool SawSplash, SawTerms, SawLogin;

        public PhoneFixture()
        {
            Fresh();
            Screen.Launch();
            SawSplash = Phone.Until(() => Screen.Current is SplashActivity, 5);
            SawTerms = Phone.Until(() => Screen.Current is ConditionsActivity, 20);
            if (SawTerms) Phone.Tap("BtnAcept");
            SawLogin = Phone.Until(() => Screen.Current is LoginActivity, 20);
        }

        // Leaves the app stopped and signed out for the next phone test in this process.
        public void Dispose()
        {
            Phone.Reset();
            UsuarioDatabase.GetDatabase().EliminarAll();
            clsEnvironment.reset();
        }

        // A phone as just installed, in this test process: the app force-stopped, a new data
        // directory, no accepted terms and no users in its database, no session in memory.
        public static void Fresh()
        {
            Phone.Reset();
            Phone.Install(Path.Combine(Path.GetTempPath(), "bralalia-phone-" + Guid.NewGuid().ToString("N")));
            OpenNewDatabases();
            typeof(SplashActivity).Assembly.GetType("Java.Interop.__TypeRegistrations", true)
                .GetMethod("RegisterPackages", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            var terms = ConditionsDatabase.GetDatabase();
            foreach (var t in terms.GetAll().ToList()) terms.Eliminar(t);
            UsuarioDatabase.GetDatabase().EliminarAll();
            clsEnvironment.reset();
            clsEnvironment.Ip_Internet = clsEnvironment.Ip_Union = clsEnvironment.Ip_Configurador = "127.0.0.1";
            global::Firebase.Messaging.FirebaseMessagingService.Start();
        }

        // Each database class keeps the one connection it opened; a new phone's app opens its own.
        public static void OpenNewDatabases()
        {
            foreach (var type in typeof(UsuarioDatabase).Assembly.GetTypes())
                type.GetField("instance", BindingFlags.NonPublic | BindingFlags.Static)?.SetValue(null, null);
        }
    }

    [Collection("Server")]
    public class StartTests : IClassFixture<PhoneFixture>
    {
        readonly PhoneFixture _phone;

        public StartTests(PhoneFixture phone)
        {
            _phone = phone;
            clsEnvironment.Ip_Internet = "127.0.0.1";
            Output.Take();
        }

        static void Login(string user, string pass)
        {
            Phone.Type("txtUsername", user);
            Phone.Type("txtPassword", pass);
            Phone.Tap("btnLogin");
        }

        [Fact]
        public void StartShowsSplashThenTermsThenLogin()
        {
            Assert.True(_phone.SawSplash);
            Assert.True(_phone.SawTerms);
            Assert.True(_phone.SawLogin);
        }

        [Fact]
        public void WrongPasswordShowsTheCodesErrorAndStaysOnLogin()
        {
            Assert.True(Phone.Until(() => Screen.Current is LoginActivity));
            Login("u" + Guid.NewGuid().ToString("N").Substring(0, 10) + "@test.example", "mala");
            Assert.True(Phone.Until(() => Output.Any(l => l.StartsWith("TOAST:"))));
            Assert.Contains("TOAST: " + LinkerLoginAsynkTask.Error_Message, Output.Take());
            Assert.IsType<LoginActivity>(Screen.Current);
        }

        [Fact]
        public void RegisteredUserLogsInToTheMainScreenWithItsDrawer()
        {
            Assert.True(Phone.Until(() => Screen.Current is LoginActivity));
            string user = "u" + Guid.NewGuid().ToString("N").Substring(0, 10) + "@test.example";
            Phone.Tap("btnGotoReg");
            Assert.True(Phone.Until(() => Screen.Current is UserRegisterActivity));

            // A repeat that differs is refused with the code's message.
            Phone.Type("txtName", user);
            Phone.Type("txtPassword", "Secreta1");
            Phone.Type("txtPassword2", "Otra1");
            Phone.Tap("btnRegister");
            Assert.True(Phone.Until(() => Output.Any(l => l.StartsWith("TOAST:"))));
            Assert.Contains("TOAST: " + LinkerRegister.Error_Message, Output.Take());
            Assert.IsType<UserRegisterActivity>(Screen.Current);

            Phone.Type("txtPassword2", "Secreta1");
            Phone.Tap("btnRegister");
            Assert.True(Phone.Until(() => Screen.Current is DrawerActivityPrincipal));
            // The phone keeps the password only as a hash.
            Assert.DoesNotContain("Secreta1", UsuarioDatabase.GetDatabase().Get(user).Pass);

            // Signed out (after closing any prompt), the same user signs in again and gets the
            // main screen with its drawer.
            while (Screen.Dialog != null) Phone.Back();
            Phone.Menu("action_logout");
            Assert.True(Phone.Until(() => Screen.Current is LoginActivity));
            Login(user, "Secreta1");
            Assert.True(Phone.Until(() => Screen.Current is DrawerActivityPrincipal));
            Assert.IsType<AndroidX.DrawerLayout.Widget.DrawerLayout>(Phone.View("OpenHomeDrawerLayout"));
            Assert.Equal(user, UsuarioDatabase.GetDatabase().getActive().User);
            Assert.DoesNotContain("Secreta1", UsuarioDatabase.GetDatabase().getActive().Pass);
            Assert.Equal(UsuarioDatabase.GetDatabase().getActive().Id_User, UsuarioDatabase.GetDatabase().Login(user, "Secreta1"));
            Assert.Equal(0, UsuarioDatabase.GetDatabase().Login(user, "Otra1"));
        }
    }
}
