using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Widget;
using AndroidX.Fragment.App;
using Bralalia.Ajustes.Wifi;
using Bralalia.Ajustes.Vinculation;
using Bralalia.Linkers.Ajustes;
using Core.Errors;
using Modelo.DeviceWifi;
using Modelo.UpdateActions;
using Modelo.Viviendas;
using Modelo.Ventanas;
using Modelo.Wifi;
using Fragment = AndroidX.Fragment.App.Fragment;
using FragmentManager = AndroidX.Fragment.App.FragmentManager;
using FragmentTransaction = AndroidX.Fragment.App.FragmentTransaction;

namespace Bralalia.Principal.Utils
{
    /// <summary>
    /// Runs one-off migration steps per app version and per signed-in user, recording each
    /// completed version in the update actions table. State lives in static fields, so only one
    /// activity's run is tracked at a time.
    /// </summary>
    public static class UpdateActionsManager
    {
        //PROPERTIES

        public static DrawerActivityPrincipal MainActivity;
        public static VincAssistant3 MyFragment;
        public static DialogManager Dm;
        public static Dialog DialogProgressBar;
        public static AlertDialog.Builder CDialog;

        //CONSTANTS

        public const string Version1 = "1.5.0";

        //PUBLIC METHODS
        //CHECK UPDATE ACTIONS
        public static async Task<bool> UpdateActions(DrawerActivityPrincipal mainActivity)
        {
            // Any exception returns false, so a caller cannot tell a failed read from a partially
            // run migration.
            try
            {
                //FIRST WE NEED TO SET THE CURRENT APP VERSION INFO
                MainActivity = mainActivity;
                // The reads and logging here and below only print table contents; removing them
                // does not change which migrations run.
                List<UpdateActionsTable> UpdateActionsLocalList = UpdateActionsDatabase.GetDatabase().GetAll().ToList();
                if (UpdateActionsLocalList.Count > 0)
                {
                    foreach (UpdateActionsTable ua in UpdateActionsLocalList)
                    {
                        Console.WriteLine("UPDATE ACTIONS DATA:");
                        Console.WriteLine(ua.Id_Update);
                        Console.WriteLine(ua.Id_User);
                        Console.WriteLine(ua.Version);
                        Console.WriteLine(ua.Update);
                    }
                }
                else
                {
                    Console.WriteLine("NO UPDATE ACTIONS");
                }
                List<DeviceWifiTable> DeviceWifiList = DeviceWifiDatabase.GetDatabase().GetAll().ToList();
                if (DeviceWifiList.Count > 0)
                {
                    foreach (DeviceWifiTable dw in DeviceWifiList)
                    {
                        Console.WriteLine("DEVICE WIFI DATA:");
                        Console.WriteLine(dw.Device_Id);
                        Console.WriteLine(dw.Id_Home);
                        Console.WriteLine(dw.Ssid);
                        Console.WriteLine(dw.Bssid);
                    }
                }
                else
                {
                    Console.WriteLine("NO DEVICE");
                }
                // The version calls below read the package version; their results are discarded,
                // but a version name with a non-digit part makes the integer one throw and so
                // returns false.
                MyDeviceInfo myDeviceInfo = new MyDeviceInfo(MainActivity);
                myDeviceInfo.GetAppVersionInfo();
                myDeviceInfo.GetIntAppVersionInfo();
                //INIT THE VERSION UPDATE ACTIONS QUEUE
                List<string> UpdateConditions = new List<string>();
                UpdateConditions.Add(Version1);
                //AND THEN WE ARE READY TO CHECK THE COND
                foreach (string upd in UpdateConditions)
                {
                    // A version absent from the table has never been completed by anyone on this
                    // device.
                    if (!UpdateActionsDatabase.GetDatabase().exist(upd))
                    {
                        //THIS IS A NEW APP VERSION UPDATE - INSERT DATA AND BEGIN THE UPDATE PROCESS
                        await LoadUpdateActions(upd);
                    }
                    else if (!UpdateActionsDatabase.GetDatabase().existByUser(Core.Environment.clsEnvironment.Id))
                    {
                        // The version exists, but no completed row exists for the current user id,
                        // so this user still needs the migration.
                        await LoadUpdateActions(upd);
                    }
                    else
                    {
                        //THIS APP VERSION UPDATE HAS BEEN LOADED BEFORE BUT IT IS FOR OTHER USERS - ANYWAY ACTIONS NEED TO BE RUNNED FOR THIS CURRENT USER
                        bool _exist = false;
                        // Fallback match on both version and user; reached only when both earlier
                        // checks found rows, so it is usually already true.
                        List<UpdateActionsTable> ListUA = UpdateActionsDatabase.GetDatabase().GetAll().ToList();
                        foreach (UpdateActionsTable updInDatabase in ListUA)
                        {
                            if (updInDatabase.Version == upd && updInDatabase.Id_User == Core.Environment.clsEnvironment.Id)
                            {
                                _exist = true;
                                break;
                            }
                        }
                        if (!_exist)
                        {
                            //DOES NOT EXIST SO WE NEED TO RUN THE UPDATE ACTIONS
                            await LoadUpdateActions(upd);
                        }
                    }
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static async Task LoadUpdateActions(string updateVersion)
        {
            switch (updateVersion)
            {
                // Case labels must stay const strings, so each new version constant also needs an
                // entry in the conditions list above.
                case Version1:
                    //FOR VERSION 1.5.0 WE NEED TO DO THE FOLLOWING:
                    //FIRST THIS IS A MULTIWIFI INTRODUCTION
                    //TO DO THIS THE FOLLOWING NEEDS TO BE DONE:
                    //HANDLE FOR EACH HOME THE WIFI INSERTED IN THE LINKED DEVICE WIFI TABLE - HANDLE IT FOR EVERY SINGLE DEVICE IN THAT HOME
                    await UpdateDo_150(updateVersion);
                    break;
            }
        }

        /// <summary>
        /// Drops the dots and parses the rest, e.g. "1.5.0" becomes 150. Different versions can
        /// collide, since "1.50" gives 150 too, and a non-numeric part throws FormatException.
        /// </summary>
        public static int VersionToInt(string version)
        {
            return Int32.Parse(version.Replace(".", ""));
        }

        /// <summary>
        /// Copies each home's main wifi into the per-device wifi table. A home is done when it has
        /// no windows, already has device wifi rows, or all its windows were linked. The version is
        /// marked complete only when every home is done.
        /// </summary>
        public static async Task UpdateDo_150(string updateVersion)
        {
            const string SupportFragmentId = ("WifiAssistant2");
            bool ConfigWifiState = false;
            int HomeIdToWifi = -1;
            string HomeNameToWifi = "";
            try
            {
                // With no homes for the user, nothing is recorded, so the check repeats on every
                // start.
                List<ViviendaTable> HomesState = ViviendaDatabase.GetDatabase().GetHomesUser(Core.Environment.clsEnvironment.Id).ToList();
                if (HomesState.Count > 0)
                {
                    bool[] UpdateHomeStates = new bool[HomesState.Count];
                    for(int t = 0; t < UpdateHomeStates.Length; t++)
                    {
                        UpdateHomeStates[t] = false;
                    }
                    int index = 0;
                    foreach (ViviendaTable viv in HomesState)
                    {
                        // Homes with no windows need no per-device wifi and count as done.
                        List<VentanaTable> ListWindows = VentanaDatabase.GetDatabase().GetAllByHome(viv.Id_Home).ToList();
                        if (ListWindows.Count > 0)
                        {
                            //AT LEAST ONE WINDOW TYPE FOR THIS HOME
                            if (DeviceWifiDatabase.GetDatabase().Get(viv.Id_Home).ToList().Count == 0)
                            {
                                //HOME WIFI CONFIG NEEDED - BUT FIRST WE NEED TO CHECK IF IS ALREADY CONFIGURED - CHECK IN MAIN WIFI TABLE
                                WifiTable HomeWifi = WifiDatabase.GetDatabase().Get(viv.Id_Home);
                                // A null here means the home never had a main wifi, so the user
                                // must configure one.
                                if(HomeWifi != null)
                                {
                                    //WIFI IS ALREADY CONFIGURED FOR THE MAIN DEVICE - WE NEED TO INSERT IT ALSO IN THE DeviceWifi TABLE
                                    //LINK THE MAIN HOME WIFI FOR EACH DEVICE IN THAT HOME
                                    HomeWifi.Name = HomeWifi.SSID;
                                    HomeWifi.Dual = false;
                                    // The lambda captures index by reference, but the await
                                    // finishes before index++ runs, so the right slot is written.
                                    await Task.Run(() =>
                                    {
                                        try
                                        {
                                            foreach (VentanaTable ventana in ListWindows)
                                            {
                                                LinkerDeviceWifi.add(HomeWifi, ventana.Id_Window);
                                            }
                                            // One failed link marks the whole home as not done;
                                            // rows already added stay in place.
                                            UpdateHomeStates[index] = true;
                                        }
                                        catch
                                        {
                                            UpdateHomeStates[index] = false;
                                        }
                                    });
                                }
                                else
                                {
                                    //WIFI IS NOT CONFIGURED FOR THE MAIN DEVICE - THERE IS NOT PREVIOUS CONFIG - CONFIG THE WIFI INSTEAD
                                    //IMPORTANT - APP MUST BE DONE FOR LAST APP VERSION !
                                    HomeIdToWifi = viv.Id_Home;
                                    // Only the last home lacking wifi is remembered, so the dialog
                                    // offers a single home per run.
                                    HomeNameToWifi = viv.Name;
                                    //GO TO WIFI CONFIG FRAGMENT TO CREATE A NEW AUTHENTICATED WIFI
                                    ConfigWifiState = true;
                                    UpdateHomeStates[index] = false;
                                }
                            }
                            else
                            {
                                //THIS HOME ALERADY HAS SOME WIFI CONFIG - NOTHING TO UPDATE
                                UpdateHomeStates[index] = true;
                            }
                        }
                        else
                        {
                            //NO WINDOW IN THIS HOME
                            UpdateHomeStates[index] = true;
                        }
                        // Index stays aligned with the foreach order, which is the same order as
                        // UpdateHomeStates.
                        index++;
                    }
                    bool AllHomesUpdate = true;
                    foreach(bool updResult in UpdateHomeStates)
                    {
                        if(!updResult)
                        {
                            AllHomesUpdate = false;
                            break;
                        }
                    }
                    if(AllHomesUpdate)
                    {
                        UpdateActionsTable val = new UpdateActionsTable();
                        // Version number plus user id, e.g. 150 + 7 = 157. Version 150 with user 8
                        // and version 151 with user 7 both give 158, so this id is only unique
                        // within one version.
                        val.Id_Update = VersionToInt(updateVersion) + Core.Environment.clsEnvironment.Id;
                        val.Version = updateVersion;
                        val.Id_User = Core.Environment.clsEnvironment.Id;
                        val.Update = true;
                        // Not inserted while any home is pending; the next start retries the whole
                        // migration, and homes already linked are skipped through the device wifi
                        // check.
                        UpdateActionsDatabase.GetDatabase().insert(val);
                    }
                    if (ConfigWifiState)
                    {
                        //EVERY RESULT OPERATION BELONGS TO WifiAssistant2 fragment and WifiAssistantManager class
                        FragmentManager UpdateFragmentManager = MainActivity.SupportFragmentManager;
                        // Created only to compare types with the current fragment; it is never
                        // shown.
                        WifiAssistant2 UpdateWa2F = new WifiAssistant2();
                        //WHERE IM RIGHT NOW (Actual fragment)
                        Fragment CurrentFragment = UpdateFragmentManager.FindFragmentById(Resource.Id.container);
                        //WHERE I WANT TO GO
                        Fragment WhereIWantGo = UpdateFragmentManager.FindFragmentByTag(SupportFragmentId);
                        //WE NEED TO CHECK IF CurrentFragment IS NOT CURRENTY WifiAssistant2
                        if (CurrentFragment?.GetType() != UpdateWa2F.GetType())
                        {
                            //WifiAssistant2 IS NOT CURRENT FRAGMENT - SO LAUNCH ALERT DIALOG AND GET USER PERMISSION TO CONTINUE
                            GoToConfigWifi(HomeIdToWifi, HomeNameToWifi);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                Console.WriteLine(exc.ToString());
            }
        }

        public static void GoToConfigWifi(int homeId, string homeName)
        {
            // Dialog and fragment work must run on the UI thread because this may be called from a
            // continuation off that thread.
            MainActivity.RunOnUiThread(() =>
            { 
                //LAUNCH CONFIRM CONFIG WIFI DIALOG
                CDialog = new AlertDialog.Builder(MainActivity);
                CDialog.SetTitle(MainActivity.GetString(Resource.String.Welcome));
                CDialog.SetMessage(MainActivity.GetString(Resource.String.AlertMessWelcome) + homeName + MainActivity.GetString(Resource.String.AlertMessWelcome2));
                CDialog.SetCancelable(true);
                CDialog.SetPositiveButton(Resource.String.AccConfirm, (object senderAlert, DialogClickEventArgs args) =>
                {
                    //REDIRECT TO WIFI LIST SELECTOR
                    WifiAssistant2 WF2Fragment = new WifiAssistant2();
                    FragmentManager Wa2RFragmentManager = MainActivity.SupportFragmentManager;
                    // Pops any earlier wifi assistant back stack entries so only one
                    // WifiAssistant2 instance ends up on the stack.
                    Wa2RFragmentManager.PopBackStack("WifisFragmentList", Convert.ToInt32(PopBackStackFlags.Inclusive));
                    Wa2RFragmentManager.PopBackStack("WifiAssistant1", Convert.ToInt32(PopBackStackFlags.Inclusive));
                    Wa2RFragmentManager.PopBackStack("WifiAssistant2", Convert.ToInt32(PopBackStackFlags.Inclusive));
                    Wa2RFragmentManager.PopBackStack("WifiAssistant3", Convert.ToInt32(PopBackStackFlags.Inclusive));
                    // The home id must be set before the commit so the fragment knows which home
                    // to configure.
                    WF2Fragment.UpdateHomeId = homeId;
                    FragmentTransaction wa2RTransaction = Wa2RFragmentManager.BeginTransaction();
                    wa2RTransaction.SetCustomAnimations(Resource.Animation.fui_slide_in_right, Resource.Animation.fui_slide_out_left, Resource.Animation.fui_slide_in_left, Resource.Animation.fui_slide_out_right);
                    wa2RTransaction.Replace(Resource.Id.container, WF2Fragment);
                    wa2RTransaction.AddToBackStack("WifiAssistant2");
                    wa2RTransaction.Commit();
                });
                CDialog.SetNegativeButton(Resource.String.AccCancel, (object senderAlert, DialogClickEventArgs args) =>
                {
                    // Cancelling only shows a toast; the migration stays unrecorded, so the prompt
                    // comes back on the next run.
                    CancelOp();
                });
                Dialog CDialogCreated = CDialog.Create();
                CDialogCreated.Show();
            });
        }

        public static bool CancelOp()
        {
            try
            {
                Toast.MakeText(MainActivity.ApplicationContext, clsErrorCode.getErrorMessage(Core.Errors.Codes2.UpdatesFailCancelled), ToastLength.Long).Show();
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
