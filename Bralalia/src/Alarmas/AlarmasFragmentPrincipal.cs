using System;
using System.Threading.Tasks;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;
using Bralalia.Linkers.Alarmas;
using Core.Environment;

namespace Bralalia.Alarmas
{
    /// <summary>
    /// Alarms screen of the drawer: shows whether the alarm of the active home is armed on the
    /// server and arms or disarms it with imgActivated; panelNotificaciones opens the push
    /// notifications screen.
    /// </summary>
    public class AlarmasFragmentPrincipal : AndroidX.Fragment.App.Fragment
    {
        public AppCompatImageButton ImgActivated;
        public TextView TxtAlarmState;
        public RelativeLayout PanelNotificaciones;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Activity.Title = GetString(Resource.String.Ajustes_Item_Alarmas);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.alarmas_principal, container, false);

            ImgActivated = view.FindViewById<AppCompatImageButton>(Resource.Id.imgActivated);
            TxtAlarmState = view.FindViewById<TextView>(Resource.Id.txtAlarmState);
            PanelNotificaciones = view.FindViewById<RelativeLayout>(Resource.Id.panelNotificaciones);

            ImgActivated.Click += ImgActivated_Click;
            PanelNotificaciones.Click += PanelNotificaciones_Click;

            ChangeView(LinkerAlarmState.Active);
            // Reads the state from the server off the UI thread; the view follows when it answers.
            new Task(() =>
            {
                if (LinkerAlarmState.alarmStateDo())
                {
                    Activity?.RunOnUiThread(() => ChangeView(LinkerAlarmState.Active));
                }
            }).Start();

            return view;
        }

        public override void OnDestroy()
        {
            try
            {
                base.OnDestroy();
                ImgActivated.Click -= ImgActivated_Click;
                PanelNotificaciones.Click -= PanelNotificaciones_Click;
                GC.Collect();
            }
            catch
            {
            }
        }

        private void ImgActivated_Click(object sender, EventArgs e)
        {
            bool Activated = LinkerAlarmState.Active;
            ImgActivated.Enabled = false;
            new Task(() =>
            {
                bool done = LinkerAlarmsActivation.imgActivated_Click(Activated);
                if (done)
                {
                    LinkerAlarmState.Active = !Activated;
                    // The alarm polling runs while Alarm_Service is set: AlarmService loops on it,
                    // AlarmReceiver books itself again until its alarm is deleted.
                    clsEnvironment.Alarm_Service = LinkerAlarmState.Active;
                    if (clsEnvironment.Alarm_Service)
                    {
                        ServiceManager.startService(Activity);
                        LinkerAlarmManager.initAlarm(Activity, 30);
                    }
                    else
                    {
                        ServiceManager.stopService(Activity);
                        LinkerAlarmManager.deleteAlarm(Activity);
                    }
                }
                Activity?.RunOnUiThread(() =>
                {
                    ImgActivated.Enabled = true;
                    ChangeView(LinkerAlarmState.Active);
                    if (!done)
                    {
                        Toast.MakeText(Activity, LinkerAlarmsActivation.Error_Message, ToastLength.Long).Show();
                    }
                });
            }).Start();
        }

        private void PanelNotificaciones_Click(object sender, EventArgs e)
        {
            AlarmasFragmentNotificaciones fragment = new AlarmasFragmentNotificaciones();
            FragmentTransaction ft = Activity.SupportFragmentManager.BeginTransaction();
            ft.Replace(Resource.Id.FragmentContainer, fragment);
            ft.AddToBackStack("Alarms");
            ft.Commit();
        }

        private void ChangeView(bool active)
        {
            if (active)
            {
                ImgActivated.SetImageResource(Resource.Drawable.btn_green_on);
                TxtAlarmState.Text = GetString(Resource.String.alarm_state_on);
            }
            else
            {
                ImgActivated.SetImageResource(Resource.Drawable.btn_green_off);
                TxtAlarmState.Text = GetString(Resource.String.alarm_state_off);
            }
        }
    }
}
