/*
 * Turns alarm states polled for each stored alarm into Android notifications, and drives the
 * login, auto-login and registration screens. After boot, DeviceBootReceiver schedules
 * AlarmReceiver. Each AlarmReceiver broadcast re-arms itself, then on a worker task scans every
 * AlarmaTable row with clsAlarm and hands any non-null result to LinkerAlarmsService.
 * MsgNotification turns an alert type and a window into title and text, and clsNotification posts
 * them with a Stop action that reopens DrawerActivityPrincipal with the alarm type and
 * notification code. LoginActivityPreferencias routes to DrawerActivityPrincipal when an active
 * user exists and to LoginActivity otherwise, while LoginActivity and UserRegisterActivity start a
 * fresh AsyncTask on each button press.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Text;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.App;
using AndroidX.Core.Graphics.Drawable;
using Bralalia.Comunicaciones;
using Bralalia.Linkers.Alarmas;
using Bralalia.Linkers.Login;
using Bralalia.Principal;
using Bralalia.Principal.Utils;
using Bralalia.ProgressBar;
using Bralalia.Register;
using CyviZa.Alarm_Scan.User;
using CyviZa.Login;
using CyviZa.Register;
using Core.Alarms;
using Core.Background;
using Core.Background.Alarm;
using Core.Environment;
using Core.Errors;
using Java.IO;
using Java.Lang;
using Modelo.Alarmas;
using Modelo.Usuarios;
using Modelo.Viviendas;
using SQLite;
using Xamarin.Essentials;
using Android.Widget;
using System.Runtime;
using Android.OS;
using System.Runtime;
using Modelo.Ventanas;
using Modelo.Ventanas;
using AndroidX.CoordinatorLayout.Widget;
using Android.App;
using System.Threading.Tasks.Sources;
using System.Threading.Tasks;
using Activity = Android.App.Activity;

namespace Bralalia {
		/// <summary>
		/// Holds the title and the short and long notification text for one alert, all computed in
		/// the constructor from the alert type and the window it fired on.
		/// </summary>
		public class MsgNotification
		{
			public string Title;
			public string Content;
			public string ExtendContent;
			Alert Alert;
			VentanaTable Window;
			/// <summary>
			/// The title lookup reads the home row whose id is the window's Id_Home and runs
			/// outside msgDo's try, so anything that lookup throws reaches the caller. msgDo's
			/// result is discarded, so after a failed msgDo Content and ExtendContent keep whatever
			/// they held, which is null for a new object.
			/// </summary>
			public MsgNotification(VentanaTable window, Alert alert)
			{
				Alert = alert;
				Window = window;
				Title = "Alerta Activada: " + ViviendaDatabase.GetDatabase().Get(window.Id_Home).Name;
				msgDo();

			}

			/// <summary>
			/// Picks a pair of string resources from Type_Alarm; the mapping is not in order, for
			/// example type 1 uses Content13 and type 5 uses Content8. The long text gets the
			/// window id and name appended, so window "7" named "Hall" gives the resource text
			/// followed by "7 ( Hall )". A type outside 1 to 8 matches no branch and still returns
			/// true. Resources are read through Platform.CurrentActivity, so with no current
			/// activity the call ends in the catch and returns false.
			/// </summary>
			public bool msgDo()
			{
				try
				{
					// These are separate if statements rather than else-if, but a single
					// Type_Alarm value can satisfy at most one of them.
					if (Alert.Type_Alarm == 1)
					{
						Content = Platform.CurrentActivity.Resources.GetString(Resource.String.Content13);
						ExtendContent = Platform.CurrentActivity.Resources.GetString(Resource.String.ExtendContent13) + Window.Id_Window + " ( " + Window.Name + " )";
					}
					if (Alert.Type_Alarm == 2)
					{
						Content = Platform.CurrentActivity.Resources.GetString(Resource.String.Content14);
						ExtendContent = Platform.CurrentActivity.Resources.GetString(Resource.String.ExtendContent14) + Window.Id_Window + " ( " + Window.Name + " )";
					}
					if (Alert.Type_Alarm == 3)
					{
						Content = Platform.CurrentActivity.Resources.GetString(Resource.String.Content9);
						ExtendContent = Platform.CurrentActivity.Resources.GetString(Resource.String.ExtendContent9) + Window.Id_Window + " ( " + Window.Name + " )";
					}
					if (Alert.Type_Alarm == 4)
					{
						Content = Platform.CurrentActivity.Resources.GetString(Resource.String.Content10);
						ExtendContent = Platform.CurrentActivity.Resources.GetString(Resource.String.ExtendContent10) + Window.Id_Window + " ( " + Window.Name + " )";
					}
					if (Alert.Type_Alarm == 5)
					{
						Content = Platform.CurrentActivity.Resources.GetString(Resource.String.Content8);
						ExtendContent = Platform.CurrentActivity.Resources.GetString(Resource.String.ExtendContent8) + Window.Id_Window + " ( " + Window.Name + " )";
					}
					if (Alert.Type_Alarm == 6)
					{
						Content = Platform.CurrentActivity.Resources.GetString(Resource.String.Content11);
						ExtendContent = Platform.CurrentActivity.Resources.GetString(Resource.String.ExtendContent11) + Window.Id_Window + " ( " + Window.Name + " )";
					}
					if (Alert.Type_Alarm == 7)
					{
						Content = Platform.CurrentActivity.Resources.GetString(Resource.String.Content12);
						ExtendContent = Platform.CurrentActivity.Resources.GetString(Resource.String.ExtendContent12) + Window.Id_Window + " ( " + Window.Name + " )";
					}
					if (Alert.Type_Alarm == 8)
					{
						Content = Platform.CurrentActivity.Resources.GetString(Resource.String.Content15);
						ExtendContent = Platform.CurrentActivity.Resources.GetString(Resource.String.ExtendContent15) + Window.Id_Window + " ( " + Window.Name + " )";
					}
					return true;

				}
				catch
				{
					return false;
				}

			}

	}


		/// <summary>
		/// Posts the alert notification for one window and alert, or a bare notification through
		/// setSound. The five-argument constructor supplies everything alarmDo reads. The
		/// two-argument one supplies only the package name and context that setSound and getSound
		/// use, so alarmDo on such an instance hits a null Window and returns false.
		/// </summary>
		public class clsNotification
		{
			static public bool shouldContinue = true;
			public bool shouldSendEmail = true;
			/// <summary>
			/// Assigned at the start of alarmDo and setSound, and startActions relies on it having
			/// been set by one of them first.
			/// </summary>
			NotificationManagerCompat manager;
			ICharSequence Title;
			ICharSequence Content;
			ICharSequence ExtendContent;
			string PackageName;
			VentanaTable Window;
			Context Ctx;
			Alert Alert;
			public static object lockAlarm = new object();

		public clsNotification(MsgNotification Msg, string packagename, VentanaTable window, Context ctx, Alert alert)
			{
				// The builder takes ICharSequence, so the message strings are wrapped as Java
				// strings once here and reused for each post.
				Title = new Java.Lang.String(Msg.Title);
				Content = new Java.Lang.String(Msg.Content);
				ExtendContent = new Java.Lang.String(Msg.ExtendContent);
				PackageName = packagename;
				Window = window;
				Ctx = ctx;
				Alert = alert;
			}

			public clsNotification(string packagename, Context ctx)
			{
				PackageName = packagename;
				Ctx = ctx;
			}

			/// <summary>
			/// Combines the UTF-16 values of every character in order. An empty string gives 0, and any
			/// exception (for example a null argument) also gives 0, which is the same code
			/// setSound uses.
			/// </summary>
			int notificationCode(string Window)
			{
				try
				{
					int suma = 0;
					var letters = Window.ToCharArray();
					foreach (var chart in letters)
					{
						suma = unchecked(suma * 31 + System.Convert.ToInt32(chart));
					}
					return suma;
				}
				catch { return 0; }
			}

			Android.Net.Uri getSound()
			{
				return Android.Net.Uri.Parse("android.resource://" + PackageName + "/raw/" + Resource.Raw.Alarma);
			}

			/// <summary>
			/// Registers the alert channel under the fixed id "2456" with maximum importance, the
			/// alarm sound and vibration, and returns that id for the builder. It runs on every
			/// post on API 26 and later. Android keeps an existing channel's sound and importance
			/// when a channel with the same id is created again, so later changes here do not reach
			/// devices that already have the channel.
			/// </summary>
			private string create_Channel()
			{

				string id = "2456";
				string name = "Alertas";
				string description = "Alertas Bralalia";
				NotificationImportance importance = NotificationImportance.Max;

				NotificationChannel notificationChannel = new NotificationChannel(id, name, importance);
				notificationChannel.Description = description;
				notificationChannel.SetSound(getSound(), Android.App.Notification.AudioAttributesDefault);
				notificationChannel.EnableVibration(true);

				var notificationManager = Ctx.GetSystemService(Context.NotificationService) as NotificationManager;
				notificationManager.CreateNotificationChannel(notificationChannel);

				return id;
			}

			/// <summary>
			/// Builds and posts the notification under the given code with vibration and the alarm
			/// sound added. A failure is absorbed by a 500 ms pause, so the caller still continues
			/// as if the post succeeded.
			/// </summary>
			void startActions(NotificationCompat.Builder builder, int NotificationCode)
			{
				try
				{
					Android.App.Notification notification = builder.Build();
					notification.Defaults |= NotificationDefaults.Vibrate;
					notification.Sound = getSound();
					manager.Notify(NotificationCode, notification);
				}
				catch
				{
					Java.Lang.Thread.Sleep(500);
				}

			}

			public bool alarmDo()
			{
				try
				{
					// The code is built from the character values of the window id followed by the
					// alarm type, so one window and one type always reuse the same id and a repeat
					// alert replaces the earlier notification instead of stacking. For example, id
					// "12" with type 3 gives the code for "123".
					var NotificationCode = notificationCode(Window.Id_Window + Alert.Type_Alarm.ToString());
					// A PendingIntent created with request code 0 and CancelCurrent cancels any
					// earlier one matching this intent before the new one is made. The extras
					// "servicio" and "codigo_notificacion" tell DrawerActivityPrincipal which
					// alarm type to stop and which notification to clear.
					manager = NotificationManagerCompat.From(Ctx);
					var resultarIntent = new Intent(Ctx, typeof(DrawerActivityPrincipal));
					resultarIntent.SetAction("PARAR_SERVICIO");
					var bundle = new Bundle();
					bundle.PutInt("servicio", Alert.Type_Alarm);
					bundle.PutInt("codigo_notificacion", NotificationCode);
					resultarIntent.PutExtras(bundle);
					var resultarPendingIntent = PendingIntent.GetActivity(Ctx, 0, resultarIntent, PendingIntentFlags.CancelCurrent);
					var stopAction = new NotificationCompat.Action.Builder(Resource.Drawable.BtOff, "Stop", resultarPendingIntent).Build();

					var textStyle = new NotificationCompat.BigTextStyle();
					textStyle.BigText(ExtendContent);

					// NotificationChannel exists only from API 26, so only this branch calls
					// create_Channel; the channel then decides sound and importance. This builder
					// sets no big-text style and no Stop action.
					if ((int)Android.OS.Build.VERSION.SdkInt >= 26)
					{
						var notification = new NotificationCompat.Builder(Ctx)
							.SetSmallIcon(Resource.Drawable.BtOff)
							.SetContentTitle(Title)
							.SetContentText(Content)
							.SetWhen(Java.Lang.JavaSystem.CurrentTimeMillis())
							.SetAutoCancel(true)
							.SetCategory(Notification.CategoryAlarm)
							.SetChannelId(create_Channel()).Build();
						notification.Defaults |= NotificationDefaults.Vibrate;
						notification.Sound = getSound();

						manager.Notify(NotificationCode, notification);

					}
					else
					{
						// Before API 26 there are no channels, so priority, public lock-screen
						// visibility, the long text and the Stop action are all set on the builder
						// itself.
						var notification = new NotificationCompat.Builder(Ctx)
							.SetSmallIcon(Resource.Drawable.BtOff)
							.SetContentTitle(Title)
							.SetContentText(Content)
							.SetStyle(textStyle)
							.SetWhen(Java.Lang.JavaSystem.CurrentTimeMillis())
							.SetAutoCancel(true)
							.SetPriority(Convert.ToInt32(NotificationPriority.Max))
							.SetVisibility(Convert.ToInt32(NotificationVisibility.Public))
							.SetCategory(Notification.CategoryAlarm)
							.AddAction(stopAction)
							.Build();
						notification.Defaults |= NotificationDefaults.Vibrate;
						notification.Sound = getSound();
						manager.Notify(NotificationCode, notification);
					}
					// Blocks the calling thread for 2 s after posting, so a caller posting several
					// alerts in a row waits that long between them.
					Java.Lang.Thread.Sleep(2000);
					return true;
				}
				catch
				{
					// Any exception ends this attempt, and the call returns false.
					return false;
				}

			}

			/// <summary>
			/// Posts a notification with no title or text under code 0 through startActions. It
			/// returns true even when startActions absorbed a failure, and false only if building
			/// the builder throws.
			/// </summary>
			public bool setSound()
			{
				try
				{
					manager = NotificationManagerCompat.From(Ctx);
					var notification = new NotificationCompat.Builder(Ctx)
						.SetSmallIcon(Resource.Drawable.BtOff)
						.SetWhen(Java.Lang.JavaSystem.CurrentTimeMillis())
						.SetAutoCancel(true)
						.SetPriority(Convert.ToInt32(NotificationPriority.Max))
						.SetVisibility(Convert.ToInt32(NotificationVisibility.Public))
						.SetCategory(Notification.CategoryAlarm);

					startActions(notification, 0);
					return true;
				}
				catch { return false; }
			}

		}

		/// <summary>
		/// Polls every stored alarm each time the scheduled broadcast arrives.
		/// </summary>
		[BroadcastReceiverAttribute]
		public class AlarmReceiver : BroadcastReceiver
		{
			Context _Context;
			Intent Intent;
			static public object lockCommunications = new object();
			public AlarmReceiver()
			{

			}

			/// <summary>
			/// Stores the context and intent in fields for scanDo, re-arms the next broadcast and
			/// starts the scan on a task. The broadcast runs on the main thread and OnReceive must
			/// return quickly, so the scan goes to a task. On API 23 and later the next run is 30 s
			/// away, with 30 * 1000 = 30000 ms added to the current time. Below 23 nothing is
			/// re-armed here, so later runs come only from the repeating alarm DeviceBootReceiver
			/// sets.
			/// </summary>
			public override void OnReceive(Context context, Intent intent)
			{
				try
				{
					_Context = context;
					Intent = intent;
					Intent alarmIntent = new Intent(context, typeof(AlarmReceiver));

					// DeviceBootReceiver builds an identical PendingIntent, and AlarmManager
					// replaces any alarm already set with an equal PendingIntent, so each re-arm
					// takes the place of the previous alarm instead of adding one.
					PendingIntent pendingIntent = PendingIntent.GetBroadcast(context, 0, alarmIntent, 0);
					AlarmManager manager = (AlarmManager)context.GetSystemService(Context.AlarmService);

					if ((int)Android.OS.Build.VERSION.SdkInt >= 23)
					{
						manager.SetExactAndAllowWhileIdle(AlarmType.RtcWakeup, Java.Lang.JavaSystem.CurrentTimeMillis() + (30 * 1000), pendingIntent);
					}
					System.Threading.Tasks.Task task = new System.Threading.Tasks.Task(() =>

						init()

					);
					task.Start();

				}
				catch { }
			}


			/// <summary>
			/// An empty alarm table does nothing. scanDo catches its own exceptions, so one failing
			/// alarm does not stop the rest; only an exception from the table reads ends the loop
			/// early.
			/// </summary>
			public void init()
			{
                try
                {
					if (AlarmaDatabase.GetDatabase().GetAll().Count() > 0)
					{
						foreach (var Alarma in AlarmaDatabase.GetDatabase().GetAll())
						{
							scanDo(Alarma);
						}
					}
				}
                catch { }

            }

			/// <summary>
			/// Queries the alarm state by home, user and PIN, then passes a non-null result to a
			/// LinkerAlarmsService built for that home with the receiver's package name and
			/// context. A null result returns true without further work, and only an exception
			/// gives false.
			/// </summary>
			private bool scanDo(AlarmaTable Alarma)
			{
				try
				{
					var JsonResult = new clsAlarm().scanAlarm(Alarma.Id_Home, Alarma.Id_User, Alarma.Pin);
					if (JsonResult != null) {
						var linkersAlarmsService = new LinkerAlarmsService(
							Alarma.Id_Home, _Context.PackageName, _Context
						);
						linkersAlarmsService.init(JsonResult);
					}
					return true;
				}
				catch { return false; }
			}

		}

		/// <summary>
		/// Starts polling after a reboot, because alarms set with AlarmManager do not survive a
		/// restart.
		/// </summary>
		public class DeviceBootReceiver : BroadcastReceiver
		{
			public DeviceBootReceiver()
			{

			}

			public override void OnReceive(Context context, Intent intent)
			{
				// Any other action is ignored.
				if (intent.Action.Equals(Android.Content.Intent.ActionBootCompleted))
				{
					Intent alarmIntent = new Intent(context, typeof(AlarmReceiver));

					PendingIntent pendingIntent = PendingIntent.GetBroadcast(context, 0, alarmIntent, 0);
					AlarmManager manager = (AlarmManager)context.GetSystemService(Context.AlarmService);
					// First run 5 s after boot, then roughly every 67000 ms; the system may shift
					// inexact repeats to batch them with other alarms.
					manager.SetInexactRepeating(AlarmType.RtcWakeup, Java.Lang.JavaSystem.CurrentTimeMillis() + (5 * 1000), 67000, pendingIntent);
				}
			}

		}

		/// <summary>
		/// Starts and stops AlarmService through an explicit intent, reporting any exception as
		/// false instead of throwing.
		/// </summary>
		public static class ServiceManager
		{

			public static bool startService(Context _context)
			{
				try
				{
					Intent intentService = new Intent(_context, typeof(AlarmService));
					_context.StartService(intentService);
					return true;
				}
				catch { return false; }
			}

			public static bool stopService(Context _context)
			{
				try
				{
					Intent intentService = new Intent(_context, typeof(AlarmService));
					_context.StopService(intentService);
					return true;
				}
				catch { return false; }
			}
		}


		//***************************PROGRESSBAR*********************************

		namespace ProgressBar
		{
			/// <summary>
			/// Runs the login call off the UI thread. OnPreExecute, on the UI thread, looks up the
			/// form views and shows the progress dialog, DoInBackground calls EjecutarLogin on a
			/// worker thread, and OnPostExecute or OnCancelled hides the dialog again.
			/// </summary>
			public class LoginAsynkTask : AsyncTask
			{
				public Activity _context;
				public DialogManager Dm;
				public Dialog DialogProgressBar;
				private ProgressDialog _progressDialog;
				public EditText txtUsername;
				public EditText txtPassword;
				public CheckBox cbCredenciales;
				public LoginAsynkTask(Activity context) : base()
				{
					_context = context;
				}

				protected override void OnPreExecute()
				{
					base.OnPreExecute();

					txtUsername = _context.FindViewById<EditText>(Resource.Id.txtUsername);
					txtPassword = _context.FindViewById<EditText>(Resource.Id.txtPassword);
					cbCredenciales = _context.FindViewById<CheckBox>(Resource.Id.checkBoxCredenciales);
					// If the DialogManager path throws, a ProgressDialog with the same layout is
					// prepared instead; cancelProgress works only with Dm and DialogProgressBar.
					try
					{
						Dm = new DialogManager(_context);
						DialogProgressBar = Dm.CreateDialogProgressBar(Resource.Layout.progressbar, true);
						Dm.SetDialogProgressBar(true, DialogProgressBar);
					}
					catch
					{
						_progressDialog = new ProgressDialog(_context);
						_progressDialog.Window.SetBackgroundDrawable(_context.Resources.GetDrawable(Resource.Drawable.GreenTransparent));
						_progressDialog.SetContentView(Resource.Layout.progressbar);
						_progressDialog.SetCancelable(true);
						
					}
				}
				/// <summary>
				/// The returned value becomes a boxed Java object and is not inspected by
				/// OnPostExecute.
				/// </summary>
				protected override Java.Lang.Object DoInBackground(params Java.Lang.Object[] @params)
				{
					EjecutarLogin();
					return true;
				}

				protected override void OnPostExecute(Java.Lang.Object result)
				{
					base.OnPostExecute(result);
					cancelProgress();
				}


				/// <summary>
				/// Hides the dialog and shows error 759 on the UI thread; base.OnCancelled is
				/// called both on success and from the catch.
				/// </summary>
				protected override void OnCancelled()
				{
					try
					{
						cancelProgress();
						_context.RunOnUiThread(() =>
						{
							Toast.MakeText(_context, clsErrorCode.getErrorMessage(759), ToastLength.Long).Show();
						});
						base.OnCancelled();
					}
					catch { base.OnCancelled(); }

				}
				
				/// <summary>
				/// Returns false when either step throws, for example when Dm is null because
				/// OnPreExecute took the ProgressDialog path.
				/// </summary>
				private bool cancelProgress()
				{
					try
					{
						Dm.SetDialogProgressBar(false, DialogProgressBar);
						DialogProgressBar.Dispose();
						return true;
					}
					catch { return false; }

				}

				/// <summary>
				/// Passes the remember-credentials checkbox, user name and password to
				/// LinkerLoginAsynkTask.executeLogin. On false its Error_Message is toasted; on
				/// true the main screen opens with ClearTop and this login activity finishes.
				/// Toasts go through RunOnUiThread because this runs on the worker thread, and any
				/// exception shows error 751.
				/// </summary>
				public void EjecutarLogin()
				{

					try
					{

						Intent intent = new Intent(_context, typeof(DrawerActivityPrincipal));

						if (!LinkerLoginAsynkTask.executeLogin(cbCredenciales.Checked, txtUsername.Text, txtPassword.Text))
						{
							_context.RunOnUiThread(() =>
							{
								Toast.MakeText(_context, LinkerLoginAsynkTask.Error_Message, ToastLength.Long).Show();
							});
						}
						else
						{

							Intent newintent = new Intent(_context, typeof(DrawerActivityPrincipal));
							newintent.SetFlags(ActivityFlags.ClearTop);
							_context.StartActivity(newintent);
							_context.Finish();
						}
					}
					catch
					{


						_context.RunOnUiThread(() =>
						{
							Toast.MakeText(_context, clsErrorCode.getErrorMessage(751), ToastLength.Long).Show();
						});
					}
				}
			}
		}

		//************************************LOGINACTIVITY************************************	

		namespace Login
		{
			/// <summary>
			/// NoHistory keeps this screen out of the back stack once the user leaves it.
			/// </summary>
			[Activity(Label = "@string/title_fragment_login",
				NoHistory = true,
				ScreenOrientation = ScreenOrientation.Portrait)]

			public class LoginActivity : Activity
			{
				private LinearLayout linearLayoutMain;
				private EditText EditTextPass;
				private AppCompatImageButton btnEye;
				private ProgressBar.LoginAsynkTask loginProgress;
				private bool passVisible;
				private Button btnLogin;
				private Button btnRegister;
				/// <summary>
				/// The layout must be set before init, because init finds every view by id in it.
				/// </summary>
				protected override void OnCreate(Bundle bundle)
				{
					RequestedOrientation = ScreenOrientation.Portrait;
					SetContentView(Resource.Layout.loginactivity);
					init();
					base.OnCreate(bundle);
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
				/// clsEnvironment.BackPressed is a shared static flag; the login and register
				/// handlers reset it to false, so it stays true only after a back press.
				/// </summary>
				public override void OnBackPressed()
				{
					base.OnBackPressed();
					clsEnvironment.BackPressed = true;
				}

				void BtnEye_Click(object sender, EventArgs e)
				{
					try { passVisible = togglePassword(EditTextPass, passVisible); }
					catch { }
				}

				/// <summary>
				/// A new task is created on every press because an AsyncTask can execute only once.
				/// ExecuteOnExecutor runs it on the parallel pool, and Execute is the path taken if
				/// that call throws.
				/// </summary>
				private void mButton_Click(object sender, EventArgs e)
				{
					clsEnvironment.BackPressed = false;
					if (loginProgress != null) { loginProgress = null; }
					loginProgress = new ProgressBar.LoginAsynkTask(this);
					try { loginProgress.ExecuteOnExecutor(AsyncTask.ThreadPoolExecutor); } catch { loginProgress.Execute(); }
				}
				void Register_Click(object sender, EventArgs e)
				{
					try
					{
						clsEnvironment.BackPressed = false;
						Intent intent = new Intent(this, typeof(UserRegisterActivity));
						StartActivity(intent);
					}
					catch { }
				}
				/// <summary>
				/// Registers this activity with ComunicacionesClase before wiring the buttons, and
				/// starts passVisible as false to match a masked password field.
				/// </summary>
				private void init()
				{
					ComunicacionesClase.setContext(this);

					EditTextPass = FindViewById<EditText>(Resource.Id.txtPassword);
					passVisible = false;
					linearLayoutMain = FindViewById<LinearLayout>(Resource.Id.linearLayoutLogin);
					btnEye = FindViewById<AppCompatImageButton>(Resource.Id.btnEyePass);
					btnLogin = FindViewById<Button>(Resource.Id.btnLogin);
					btnRegister = FindViewById<Button>(Resource.Id.btnGotoReg);
					btnEye.Click += BtnEye_Click;
					btnLogin.Click += mButton_Click; ;
					btnRegister.Click += Register_Click;

				}




				/// <summary>
				/// Switches between masked and visible password input and puts the cursor back at
				/// the end of the text. The parameter hides the field, so the caller must store the
				/// result. For example, false sets the visible variation and returns true.
				/// </summary>
				bool togglePassword(EditText TextField, bool passVisible)
				{

					if (passVisible)
					{
						TextField.InputType = Android.Text.InputTypes.ClassText | Android.Text.InputTypes.TextVariationPassword;
					}
					else
					{
						TextField.InputType = Android.Text.InputTypes.ClassText | Android.Text.InputTypes.TextVariationVisiblePassword;
					}
					TextField.SetSelection(TextField.Text.Length);
					passVisible = !passVisible;
					return passVisible;
				}

				/// <summary>
				/// Detaches handlers, disposes the view wrappers, drops the references and forces a
				/// collection. Each stage has its own try, so a failure in one still lets the later
				/// stages run.
				/// </summary>
				public void Dispose()
				{
					try
					{
						try
						{
							btnEye.Click -= BtnEye_Click;
							btnLogin.Click -= mButton_Click;
							btnRegister.Click -= Register_Click;
						}
						catch { }
						try
						{
							EditTextPass.Dispose();
							btnEye.Dispose();
							btnLogin.Dispose();
							btnRegister.Dispose();
						}
						catch
						{
						}
						try
						{
							EditTextPass = null;
							btnEye = null;
							btnLogin = null;
							btnRegister =null;
						}
						catch
						{
						}
						GC.Collect();
					}
					catch { }
				}
			}



			/// <summary>
			/// Routes at start-up: with no active user, or on any error, it opens LoginActivity,
			/// and otherwise it opens the main screen.
			/// </summary>
			[Activity(Label = "Bralalia",
				NoHistory = true,
				ScreenOrientation = ScreenOrientation.Portrait)]
			public class LoginActivityPreferencias : Activity
			{
				protected override void OnCreate(Bundle bundle)
				{
					try
					{
						
						RequestedOrientation = ScreenOrientation.Portrait;
						SetContentView(Resource.Layout.LoginActivityPreferencias);
						// getActive returning null leaves Id_User at 0, which loadPrincipal treats
						// as "not logged in".
						var users = new UsuarioTable();
						users = UsuarioDatabase.GetDatabase().getActive();
						var Id_User = 0;
						if (users != null)
						{
							Id_User = users.Id_User;
						}
						// The routing runs on a task; if anything above throws, the catch routes
						// synchronously with id 0, which opens the login screen.
						System.Threading.Tasks.Task task = new System.Threading.Tasks.Task(() =>

							loadPrincipal(Id_User)

						);
						task.Start();

						base.OnCreate(bundle);
					}
					catch
					{ base.OnCreate(bundle); loadPrincipal(0); }
				}

				protected override void OnDestroy()
				{
					base.OnDestroy();
					Dispose();
				}
				/// <summary>
				/// For a non-zero id it reads the ActiveUserDatabase row with that id and marks its
				/// user active in UsuarioDatabase before opening the main screen. Any exception,
				/// such as a missing row, opens the login screen instead. Every path uses ClearTop
				/// and finishes this activity.
				/// </summary>
				protected void loadPrincipal(int Id_User)
				{
					try
					{
						if (Id_User == 0)
						{
							Intent intent = new Intent(this, typeof(LoginActivity));
							intent.SetFlags(ActivityFlags.ClearTop);
							StartActivity(intent);
							Finish();
						}
						else
						{

							var activeUser = ActiveUserDatabase.GetDatabase().Get(Id_User);
							Intent intent = new Intent(this, typeof(DrawerActivityPrincipal));
							var DB = UsuarioDatabase.GetDatabase();
							DB.setActive(activeUser.User);
							intent.SetFlags(ActivityFlags.ClearTop);
							StartActivity(intent);
							Finish();
						}
					}
					catch
					{
						Intent intent = new Intent(this, typeof(LoginActivity));
						intent.SetFlags(ActivityFlags.ClearTop);
						StartActivity(intent);
						Finish();
					}
				}
				/// <summary>
				/// Requests a collection from both the .NET and the Java runtime.
				/// </summary>
				public void Dispose()
				{
					try
					{
						GC.Collect();
						Runtime.GetRuntime().Gc();
					}
					catch { }
				}


			}

		}

		namespace Register
		{
			/// <summary>
			/// Registration form with a user name and two password fields, each with its own
			/// visibility toggle.
			/// </summary>
			[Activity(Label = "@string/title_fragment_registration",
				NoHistory = true)
			]
			public class UserRegisterActivity : Activity
			{
				private LinearLayout linearLayoutMain;
				private AppCompatImageButton btnEye;
				private AppCompatImageButton btnEye2;
				/// <summary>
				/// Separate flags let the two password fields be shown or masked independently.
				/// </summary>
				private bool passVisibleNew;
				private bool passVisibleRep;
				public
				EditText txtUser;
				public EditText txtPass;
				public EditText txtRepeat;
				private Button btnRegister;

				UserRegisterService Register;

				protected override void OnCreate(Bundle bundle)
				{
					RequestedOrientation = ScreenOrientation.Portrait;
					SetContentView(Resource.Layout.UserRegister);
					init();
					base.OnCreate(bundle);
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

				void BtnEye_Click(object sender, EventArgs e)
				{
					try { passVisibleNew = togglePassword(txtPass, passVisibleNew); }
					catch { }
				}
				/// <summary>
				/// If toggling the repeat field throws, the first password field is toggled
				/// instead.
				/// </summary>
				void BtnEye2_Click(object sender, EventArgs e)
				{
					try { passVisibleRep = togglePassword(txtRepeat, passVisibleRep); }
					catch { BtnEye_Click(sender, e); }
				}
				/// <summary>
				/// Creates a new UserRegisterService on each press, since an AsyncTask runs only
				/// once, with the same parallel-then-serial start as the login screen. If
				/// construction or both starts fail, error 751 is shown.
				/// </summary>
				void Register_Click(object sender, EventArgs e)
				{
					try
					{
						if (Register != null) { Register = null; }
						Register = new UserRegisterService(this, this);
						try { Register.ExecuteOnExecutor(AsyncTask.ThreadPoolExecutor); } catch { Register.Execute(); }
					}
					catch
					{
						Toast.MakeText(this, clsErrorCode.getErrorMessage(751), ToastLength.Long).Show();
					}
				}

				private void init()
				{
					// Registers this activity with ComunicacionesClase before the views are found
					// and wired.
					ComunicacionesClase.setContext(this);
					linearLayoutMain = FindViewById<LinearLayout>(Resource.Id.linearLayoutLogin);
					passVisibleNew = false;
					passVisibleRep = false;
					btnEye = FindViewById<AppCompatImageButton>(Resource.Id.btnEyePass);
					btnEye2 = FindViewById<AppCompatImageButton>(Resource.Id.btnEyePass2);
					btnEye.Click += BtnEye_Click;
					btnEye2.Click += BtnEye2_Click;
					txtUser = FindViewById<EditText>(Resource.Id.txtName);
					txtPass = FindViewById<EditText>(Resource.Id.txtPassword);
					txtRepeat = FindViewById<EditText>(Resource.Id.txtPassword2);
					btnRegister = FindViewById<Button>(Resource.Id.btnRegister);
					btnRegister.Click += Register_Click;
				}
				/// <summary>
				/// Works the same way as LoginActivity.togglePassword: it returns the new state,
				/// which the caller stores in the flag for that field.
				/// </summary>
				bool togglePassword(EditText TextField, bool passVisible)
				{
					if (passVisible)
					{
						TextField.InputType = Android.Text.InputTypes.ClassText | Android.Text.InputTypes.TextVariationPassword;
					}
					else
					{
						TextField.InputType = Android.Text.InputTypes.ClassText | Android.Text.InputTypes.TextVariationVisiblePassword;
					}
					TextField.SetSelection(TextField.Text.Length);
					passVisible = !passVisible;
					return passVisible;
				}

				/// <summary>
				/// Follows the same staged teardown as LoginActivity.Dispose, and also drops the
				/// reference to the registration task.
				/// </summary>
				public void Dispose()
				{
					try
					{
						try
						{
							btnEye.Click -= BtnEye_Click;
							btnEye2.Click -= BtnEye2_Click;
							btnRegister.Click -= Register_Click;
						}
						catch { }
						try
						{
							linearLayoutMain.Dispose();
							btnEye.Dispose();
							btnEye2.Dispose();
							txtUser.Dispose();
							txtPass.Dispose();
							txtRepeat.Dispose();
							btnRegister.Dispose();
						}
						catch { }
						try
						{
							Register = null;
							linearLayoutMain = null;
							btnEye = null;
							btnEye2 = null;
							txtUser = null;
							txtPass = null;
							txtRepeat = null;
							btnRegister = null;
						}
						catch { }
						GC.Collect();
					}
					catch { }
				}

			}
		}



	}
