using System;
using System.Threading.Tasks;
using Android.OS;
using Android.Views;
using Android.Widget;
using Bralalia.Linkers.Administrador.Data_Access;
using Core.Environment;

namespace Bralalia.Ajustes.DatosAcceso
{
    /// <summary>
    /// Access data of the account (a Fragment despite its name): shows the user and changes the
    /// password on the server when the new one is typed twice.
    /// </summary>
    public class AdminActivity : AndroidX.Fragment.App.Fragment
    {
        public TextView TxtUser;
        public EditText TxtPassword;
        public EditText TxtPassword2;
        public Button BtnSave;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.datos_acceso, container, false);
            Activity.Title = GetString(Resource.String.title_access_data);

            TxtUser = view.FindViewById<TextView>(Resource.Id.txtUsuarioAcceso);
            TxtPassword = view.FindViewById<EditText>(Resource.Id.txtPasswordAcceso);
            TxtPassword2 = view.FindViewById<EditText>(Resource.Id.txtPasswordAcceso2);
            BtnSave = view.FindViewById<Button>(Resource.Id.btnSaveAcceso);

            TxtUser.Text = clsEnvironment.User;
            BtnSave.Click += BtnSave_Click;
            return view;
        }

        public override void OnDestroy()
        {
            try
            {
                base.OnDestroy();
                BtnSave.Click -= BtnSave_Click;
                GC.Collect();
            }
            catch
            {
            }
        }

        private void BtnSave_Click(object sender, EventArgs e)
        {
            string password = TxtPassword.Text;
            if (string.IsNullOrWhiteSpace(password) || password != TxtPassword2.Text)
            {
                Toast.MakeText(Activity, GetString(Resource.String.register_message_equals), ToastLength.Long).Show();
                return;
            }

            BtnSave.Enabled = false;
            new Task(() =>
            {
                bool done = LinkerDataAccess.EjecutarLogin(password);
                Activity?.RunOnUiThread(() =>
                {
                    BtnSave.Enabled = true;
                    Toast.MakeText(Activity, done ? GetString(Resource.String.password_changed) : LinkerDataAccess.Error_Message, ToastLength.Long).Show();
                });
            }).Start();
        }
    }
}
