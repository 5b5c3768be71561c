using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using Bralalia.Principal.Utils;
using Modelo.Conditions;
using System;

namespace Bralalia.Conditions
{
    /// <summary>
    /// NoHistory removes this screen from the back stack as soon as the user leaves it.
    /// </summary>
    [Android.App.Activity(Label = "Condiciones", NoHistory = true)]
    public class ConditionsActivity : AppCompatActivity
    {
        WebView TextConditions;
        AppCompatButton BtnAcept;
        AppCompatButton BtnNoAcept;

        public LocaleList LangList;
        public string Lang;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // Set our view from the "main" layout resource
            SetContentView(Resource.Layout.layout_conditions);
            init();
        }
        public override void OnBackPressed()
        {
            base.OnBackPressed();
            // Runs after base.OnBackPressed, which may already have finished the activity, so the
            // WebView's back step may never show.
            TextConditions.GoBack();
        }
        protected override void OnDestroy()
        {
            try
            {
                base.OnDestroy();
                Dispose();
            }
            catch { }
        }

        /// <summary>
        /// The acceptance date is saved before leaving the screen. On any exception the screen
        /// stays open so the user can tap the button again.
        /// </summary>
        private void BtnAcept_Click(object sender, EventArgs e)
        {
            try
            {
                //Se inserta en la base de datos que se han aceptado las condiciones del servicio
                ConditionTable condition = new ConditionTable();

                //Se pone la fecha actual a la condición
                condition.Date_Accept = DateTime.Now.ToString();

                //Se inserta dichá condición en la base de datos
                ConditionsDatabase.GetDatabase().Insertar(condition);

                //Se crea un nuevo intent para ejecutar el código necesario
                Intent principal = new Intent(this, typeof(DrawerActivityPrincipal));

                //Se le pone la bandera a la nueva ventana
                principal.SetFlags(ActivityFlags.ClearTop);

                //Se inicia la nueva actividad
                StartActivity(principal);

                //Se finaliza la actividad actual
                Finish();
            }
            catch { }
        }

        /// <summary>
        /// FinishAffinity closes this activity and the ones under it in the task. A failure leaves
        /// the screen open.
        /// </summary>
        private void BtnNoAcept_Click(object sender, EventArgs e)
        {
            try { FinishAffinity(); }
            catch { }
        }

        private void init()
        {
            //Se obtiene la configuración de idioma del dispositivo
            LangList = Resources.Configuration.Locales;
            //Se obtiene el idioma del dispositivo
            Lang = LangList.ToLanguageTags();

            //Se inicializan las variables
            TextConditions = FindViewById<WebView>(Resource.Id.TextConditions);
            BtnAcept = FindViewById<AppCompatButton>(Resource.Id.BtnAcept);
            BtnNoAcept = FindViewById<AppCompatButton>(Resource.Id.BtnNoAcept);

            //Se añaden los escuchadores de eventos
            BtnAcept.Click += BtnAcept_Click;
            BtnNoAcept.Click += BtnNoAcept_Click;

            // Clears the cache so the terms are always fetched again.
            TextConditions.ClearCache(true);

            //Si inicializa el webview
            if (Lang.Contains("es")) { TextConditions.LoadUrl("https://www.vendor.example/app/tyc/tyc.php"); }
            else { TextConditions.LoadUrl("https://www.vendor.example/app/tyc/en/tyc.php"); }

            TextConditions.Settings.JavaScriptEnabled = true;
            TextConditions.Settings.DomStorageEnabled = true;
            // Supplying a WebViewClient keeps link navigation inside this WebView instead of
            // opening an external browser.
            TextConditions.SetWebViewClient(new WebViewClient());
        }

        private bool testApiAbove(int apiNumber)
        {
            //Comprueba que la versión del dispositivo es al menos del número proporcionado
            if ((int)Android.OS.Build.VERSION.SdkInt < apiNumber) { return false; }

            return true;
        }

        /// <summary>
        /// Called from OnDestroy; each part has its own try so one failure does not stop the rest.
        /// </summary>
        public void Dispose() {
            try {
                //Se quitan los escuchadores de eventos
                try {                    
                    BtnAcept.Click -= BtnAcept_Click;
                    BtnNoAcept.Click -= BtnNoAcept_Click;
                }
                catch {}
                try {
                    TextConditions.Dispose();
                    BtnAcept.Dispose();
                    BtnNoAcept.Dispose();
                } catch {}
                try {
                    TextConditions = null;
                    BtnAcept = null;
                    BtnNoAcept = null;
                } catch { }
                GC.Collect();
                Java.Lang.Runtime.GetRuntime().Gc();
            } catch { }
        }
    }
}
