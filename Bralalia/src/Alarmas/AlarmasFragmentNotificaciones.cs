using System;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Bralalia.Principal.Services;
using Core.Environment;
using Modelo.Notifications;

namespace Bralalia.Alarmas
{
    /// <summary>
    /// Push notifications of the alarms: the switch registers the device token with the server
    /// (store, or refresh when already registered) or deletes it. The token tasks call ChangeView
    /// with the result.
    /// </summary>
    public class AlarmasFragmentNotificaciones : AndroidX.Fragment.App.Fragment
    {
        public Switch SwitchNotificaciones;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.alarmas_notificaciones, container, false);
            Activity.Title = GetString(Resource.String.title_notifications);

            SwitchNotificaciones = view.FindViewById<Switch>(Resource.Id.switchNotificaciones);

            // Registered for this user and not switched off by the user.
            bool inactive = Android.App.Application.Context.GetSharedPreferences("Notifications", FileCreationMode.Private).GetBoolean("InactiveNotification", false);
            SwitchNotificaciones.Checked = NotificationDatabase.GetDatabase().Exist(clsEnvironment.Id) && !inactive;
            SwitchNotificaciones.CheckedChange += SwitchNotificaciones_CheckedChange;

            return view;
        }

        public override void OnDestroy()
        {
            try
            {
                base.OnDestroy();
                SwitchNotificaciones.CheckedChange -= SwitchNotificaciones_CheckedChange;
                GC.Collect();
            }
            catch
            {
            }
        }

        private void SwitchNotificaciones_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            Android.OS.AsyncTask task;
            if (!e.IsChecked)
            {
                task = new DeleteTokenAsyncTask(Activity, this);
            }
            else if (NotificationDatabase.GetDatabase().Exist(clsEnvironment.Id))
            {
                task = new RefreshTokenAsyncTask(Activity, this);
            }
            else
            {
                task = new StoreTokenAsyncTask(Activity, this);
            }

            try
            {
                task.ExecuteOnExecutor(Android.OS.AsyncTask.ThreadPoolExecutor);
            }
            catch
            {
                task.Execute();
            }
        }

        /// <summary>
        /// Shows whether the notifications are on without running the switch handler again.
        /// </summary>
        public void ChangeView(bool enabled)
        {
            SwitchNotificaciones.CheckedChange -= SwitchNotificaciones_CheckedChange;
            SwitchNotificaciones.Checked = enabled;
            SwitchNotificaciones.CheckedChange += SwitchNotificaciones_CheckedChange;
        }
    }
}
