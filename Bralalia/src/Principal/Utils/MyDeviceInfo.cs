/*
 * Reports the app's version name and a numeric form of it, and builds a one-line description of
 * the phone's hardware and OS. An instance works through either an activity or a plain context,
 * depending on which constructor ran. Each version method needs the matching constructor to have
 * been used.
 */
using System;
using Android;
using AndroidX.Core.App;
using Android.App;
using Android.Content;
using Android.Provider;
using Android.Hardware.Camera2;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Graphics.Drawables;
using Android.Net.Wifi;
using Java.Util;
using Android.Telephony;
using Android.Hardware;
using Firebase;
using Android.Net;
using Android.Content.PM;
using AndroidX.AppCompat.App;
using Android.Locations;

namespace Bralalia.Principal.Utils
{
    public class MyDeviceInfo
    {

        //PROPERTIES

        private Activity MainActivity;
        /// <summary>
        /// Only one of MainActivity and AppContext is set, by whichever constructor is used; the
        /// other stays null.
        /// </summary>
        private Context AppContext;
        /// <summary>
        /// OSVersionName and OSVersionCode hold the app package's version name and code, read from
        /// PackageManager, not the OS version.
        /// </summary>
        private string OSVersionName;
        private int OSVersionCode;
        //UMBRAL ARRANCAR NOTIFICACIONES
        //WE NEED TO UPDATE IT EVERY RELEASE
        //LATEST VERSION - 1.5.0
        public int UmbralVersion = 135;  

        //CONSTRUCTORS

        public MyDeviceInfo(Activity activity)
        {
            MainActivity = activity;
            OSVersionName = MainActivity.PackageManager.GetPackageInfo(MainActivity.PackageName, 0).VersionName;
            OSVersionCode = MainActivity.PackageManager.GetPackageInfo(MainActivity.PackageName, 0).VersionCode;
        }

        //THIS CONSTRUCTOR CAN BE USED TO CALL RAW UTILITY METHODS
        public MyDeviceInfo(Context appContext)
        {
            AppContext = appContext;
            OSVersionName = AppContext.PackageManager.GetPackageInfo(AppContext.PackageName, 0).VersionName;
            OSVersionCode = AppContext.PackageManager.GetPackageInfo(AppContext.PackageName, 0).VersionCode;
        }

        //PUBLIC METHODS

        //GET APP INFO

        public string GetAppVersionInfo(bool dots = true)
        {
            // Needs the activity constructor; if the instance was built from a context,
            // MainActivity is null and this throws.
            string VersionName = MainActivity.ApplicationContext.PackageManager.GetPackageInfo(MainActivity.ApplicationContext.PackageName, 0).VersionName;
            if (!dots)
            {
                VersionName = VersionName.Replace(".", "");
            }
            return VersionName;
        }

        public int GetIntAppVersionInfo()
        {
            string VersionName = MainActivity.ApplicationContext.PackageManager.GetPackageInfo(MainActivity.ApplicationContext.PackageName, 0).VersionName;
            VersionName = VersionName.Replace(".", "");
            // The dots are removed and the rest is parsed, so "1.5.0" becomes "150" and then 150;
            // any other non-digit in the name makes int.Parse throw.
            return (int.Parse(VersionName));
        }

        public int GetIntAppVersionInfoWithContext()
        {
            // Context-based counterpart of GetIntAppVersionInfo, for instances built from a
            // Context.
            string VersionName = AppContext.ApplicationContext.PackageManager.GetPackageInfo(AppContext.ApplicationContext.PackageName, 0).VersionName;
            VersionName = VersionName.Replace(".", "");
            return (int.Parse(VersionName));
        }

        public string GetHardwareInfo()
        {
            string OSRelease = Build.VERSION.Release;
            string OSVersion = Build.VERSION.Sdk;
            string Model = Build.Model;
            string Device = Build.Product;
            string Brand = Build.Manufacturer;
            // Brand and model are joined with no separator, and the remaining fields are
            // colon-separated: brand B, model M, product P, release R and SDK 30 give
            // "BM:P:android:R:API 30".
            return (Brand + Model + ":" + Device + ":" + "android" + ":" + OSRelease + ":" + "API " + OSVersion);
        }
    }
}
