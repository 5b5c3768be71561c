/*
 * Receives push messages and token refreshes for the app. A new token is cleaned, saved to the
 * "Tokens" preferences and flagged through clsEnvironment.NewDeviceToken. Each incoming message
 * yields a title and a body, taken from the data payload when it has entries and from the
 * notification payload otherwise. The title then picks the handling: "sensor" bodies become sensor
 * readings, "ifjj" bodies become an update, and "Alta" bodies register a linked id and count the
 * registration. Titles other than the sensor and ifjj ones then go to SendNotification, which
 * shows a local notification.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.Util;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Bralalia.Linkers.Ajustes;
using Bralalia.Linkers.Ifjj;
using Bralalia.Linkers.Sensor;
using Core.Communications.Vinculation;
using Core.Environment;
using Firebase.Messaging;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Bralalia.Firebase
{
    /// <summary>
    /// The intent filter on MESSAGING_EVENT is what routes Firebase message and token events to
    /// this service.
    /// </summary>
    [Service]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class MyFirebaseMessagingService : FirebaseMessagingService
    {
        const string TAG = "MyFirebaseMsgService";
        // The three locks are static, so two handlers of the same kind never overlap, even across
        // service instances, while different kinds can still run at once.
        private static Object LockIfjj = new object();
        private static Object LockSensor = new object();
        private static Object LockAlta = new object();
        // title and body are instance fields that every message overwrites, so they hold only the
        // latest message's values.
        string title;
        string body;

        public override async void OnNewToken(string token)
        {
            base.OnNewToken(token);

            string FIREBASE_REGISTRATION_TOKEN = token;
            // A null or blank token skips the cleanup and is stored as received; otherwise the
            // surrounding whitespace and every inner space are removed.
            if (!string.IsNullOrWhiteSpace(FIREBASE_REGISTRATION_TOKEN))
            {
                FIREBASE_REGISTRATION_TOKEN = FIREBASE_REGISTRATION_TOKEN.Trim();
                FIREBASE_REGISTRATION_TOKEN = FIREBASE_REGISTRATION_TOKEN.Replace(" ", "");
            }
            var prefe = Application.Context.GetSharedPreferences("Tokens", FileCreationMode.Private);
            var edite = prefe.Edit();
            edite.PutString("PushInstanceToken", FIREBASE_REGISTRATION_TOKEN);
            edite.Apply();
            // This flag tells other code that the stored token has changed.
            clsEnvironment.NewDeviceToken = true;
            Console.WriteLine("El token de OnNewToken es: {0}", FIREBASE_REGISTRATION_TOKEN);
            var contextApp = Application.Context;
        }

        //Cuando se recibe la notificación
        public override void OnMessageReceived(RemoteMessage message)
        {  
            Log.Debug(TAG, "From: " + message.From);

            IDictionary<string, string> data;
            try
            {
                data = message.Data;
                // An empty data map means a notification-only message; when data is present, a
                // missing "title" or "body" key leaves that field null.
                if (data.Count > 0)
                {
                    data.TryGetValue("title", out title);
                    data.TryGetValue("body", out body);
                }
                else
                {
                    body = message.GetNotification().Body;
                    title = message.GetNotification().Title;
                }
            }
            catch
            {
                // If reading the data map throws, the notification payload is used instead.
                body = message.GetNotification().Body;
                title = message.GetNotification().Title;
            }
            // A message without a title, data or notification, is handled as one with an empty title.
            title ??= "";

            Console.WriteLine("El Título de la notificación es: {0}", title);
            Console.WriteLine("El Cuerpo de la notificación es: {0}", body);
            Log.Debug(TAG, "Notification Message Body: " + body);

            // These are case-sensitive substring tests made in this order, so a title holding both
            // "sensor" and "ifjj" is handled as a sensor message.
            if (title.Trim().Contains("sensor"))
            {
                lock (LockSensor)
                {
                    // Expected body: device id, then readings as "index,value", separated by ';',
                    // for example "D1;0,21.5;1,40". That example gives
                    // result = ["D1","0,21.5","1,40"].
                    string[] new_data = body.Split(";");
                    string[] result = new string[new_data.Length];
                    int j = 0;
                    // Each non-empty segment is copied to the same index, so an empty segment
                    // leaves a null entry; its Split then throws and is caught, and only that
                    // reading is skipped.
                    foreach (string s1 in new_data) { if (s1 != "") { result[j] = new_data[j]; } j++; }
                    // Index 0 is the device id, so readings start at 1; for the example this calls
                    // update_Data("D1", 0, 21.5, now) and then update_Data("D1", 1, 40.0, now).
                    for (int i = 1; i < result.Length; i++)
                    {
                        try
                        {
                            string[] result_data = result[i].Split(",");
                            // The value is parsed with the invariant culture, so "21.5" is read
                            // the same on every device.
                            LinkerSensorUpdate.update_Data(result[0], Int32.Parse(result_data[0]), double.Parse(result_data[1], CultureInfo.InvariantCulture), DateTime.Now.ToString());
                        }
                        catch { }
                    }
                }
            }
            else
            {
                if (title.Trim().Contains("ifjj"))
                {
                    lock (LockIfjj)
                    {
                        // The expected body is a client id, a UUID and a date separated by ';'.
                        // The date is parsed with the device culture, and the update runs only
                        // when that date is still in the future. A short body or a bad date is
                        // caught and ignored.
                        string[] new_data = body.Split(";");
                        try
                        {
                            string ClientID = new_data[0];
                            string UUID = new_data[1];
                            DateTime thisDate = DateTime.Parse(new_data[2]);
                            if (DateTime.Now < thisDate) { LinkerIfjjUpdate.update_Data(ClientID, UUID, new_data[2]); }
                        }
                        catch { }
                    }
                    // ifjj messages return here, so they never produce a notification.
                    return;
                }

                if (title.Trim().Contains("Alta"))
                {
                    lock (LockAlta)
                    {
                        // The linked id is the text between the first and second ':', trimmed and
                        // with every "%20" removed; for example, "Alta: AB%20C1" gives "ABC1".
                        string ssid = body.Split(":")[1].Trim();
                        ssid = ssid.Replace("%20", "");
                        try
                        {
                            clsVAssistant.AddVinculatedId(ssid);
                            LinkerDeviceWifi.add(clsVAssistant.GetWifi(), ssid);
                            var prefer_1 = Application.Context.GetSharedPreferences("NewWindow", FileCreationMode.Private);
                            var edit_1 = prefer_1.Edit();
                            // Both counters start at 0 when absent and each registration raises
                            // them by one; they are written together with IsRegistered set to
                            // true.
                            int contResumeRegister = prefer_1.GetInt("RegWinNum", 0);
                            int contRegisterTotal = prefer_1.GetInt("RegWinNumGlobal", 0);
                            ++contResumeRegister;
                            ++contRegisterTotal;
                            edit_1.PutBoolean("IsRegistered", true);
                            edit_1.PutInt("RegWinNumGlobal", contRegisterTotal);
                            edit_1.PutInt("RegWinNum", contResumeRegister);
                            edit_1.Apply();
                        }
                        catch (Exception ex) { Console.WriteLine(ex.ToString()); }
                    }
                }

                // Alta messages, after the registration attempt, and every title not matched above
                // are shown to the user.
                SendNotification(title, body);
            }
        }

        void SendNotification(string messageTitle, string messageBody)
        {
            // The id is a random value from 0 to 999, stored on DrawerActivityPrincipal. It serves
            // both as the pending intent's request code and as the notification id, so two
            // messages that draw the same number share one notification slot.
            DrawerActivityPrincipal.NOTIFICATION_ID = new Random().Next(0, 1000);

            var intent = new Intent(this, typeof(DrawerActivityPrincipal));
            intent.AddFlags(ActivityFlags.ClearTop);
            // OneShot lets the pending intent open DrawerActivityPrincipal only once; ClearTop
            // brings an existing instance forward and closes the activities above it.
            var pendingIntent = PendingIntent.GetActivity(this, DrawerActivityPrincipal.NOTIFICATION_ID, intent, PendingIntentFlags.OneShot);

            Android.Net.Uri notificationSound = Android.Net.Uri.Parse("android.resource://com.alarma.bralalia/" + Resource.Raw.alarm);

            // BigTextStyle shows the full body when the notification is expanded, where
            // SetContentText alone shows a single line.
            NotificationCompat.BigTextStyle textStyle = new NotificationCompat.BigTextStyle();
            textStyle.BigText(messageBody);

            NotificationCompat.Builder notificationBuilder = null;
            // From API 26 the builder takes the channel id from
            // DrawerActivityPrincipal.CHANNEL_ID; older versions build without a channel and are
            // otherwise set up the same way.
            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.O)
            {
                notificationBuilder = new NotificationCompat.Builder(this, DrawerActivityPrincipal.CHANNEL_ID)
                    .SetSmallIcon(Resource.Drawable.notification_icon)
                    .SetContentTitle(messageTitle)
                    .SetContentText(messageBody)
                    .SetAutoCancel(true)
                    .SetPriority(NotificationCompat.PriorityMax)
                    .SetVisibility(NotificationCompat.VisibilityPublic)
                    .SetStyle(textStyle)
                    .SetContentIntent(pendingIntent);
            }
            else
            {
                notificationBuilder = new NotificationCompat.Builder(this)
                .SetSmallIcon(Resource.Drawable.notification_icon)
                .SetContentTitle(messageTitle)
                .SetContentText(messageBody)
                .SetAutoCancel(true)
                .SetPriority(NotificationCompat.PriorityMax)
                .SetVisibility(NotificationCompat.VisibilityPublic)
                .SetStyle(textStyle)
                .SetContentIntent(pendingIntent);
            }


            var notificationManager = NotificationManagerCompat.From(this);
            var notification = notificationBuilder.Build();
            // The alarm sound from the raw resources is set on the built notification rather than
            // through the builder.
            notification.Sound = notificationSound;
            notificationManager.Notify(DrawerActivityPrincipal.NOTIFICATION_ID, notification);
        }
    }
}
