// Stand-in for the small Android namespaces the app touches: Graphics, Media, Webkit, Provider, Locations, Runtime, Gms.Common.
using System;
using Android.Content;
using StandIn;

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.Property)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    // Names the app's generated Resource class (Bralalia.Resource).
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName) { FullName = fullName; }
        public string FullName { get; }
        public bool IsApplication { get; set; }
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        readonly int _argb;
        public Color(int argb) { _argb = argb; }
        public static implicit operator int(Color c) => c._argb;

        public static Color Black => new Color(unchecked((int)0xFF000000));
        public static Color Blue => new Color(unchecked((int)0xFF0000FF));
        public static Color Gray => new Color(unchecked((int)0xFF888888));
        public static Color Green => new Color(unchecked((int)0xFF00FF00));
        public static Color LightGray => new Color(unchecked((int)0xFFCCCCCC));
        public static Color Red => new Color(unchecked((int)0xFFFF0000));
        public static Color Transparent => new Color(0);
        public static Color White => new Color(unchecked((int)0xFFFFFFFF));
        public static Color Yellow => new Color(unchecked((int)0xFFFFFF00));
    }

    public class ColorSpace : Java.Lang.Object
    {
    }

    public sealed class Rect : Java.Lang.Object
    {
        public int Left, Top, Right, Bottom;
        public void Set(int left, int top, int right, int bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public int Height() => Bottom - Top;
        public int Width() => Right - Left;
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        internal Drawable() { }
        public readonly int ResId;   // the drawable id it was made from, for tests
        internal Drawable(int resId) { ResId = resId; }
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color) { }
    }
}

namespace Android.Graphics.Drawables.Shapes { internal class __Placeholder { } }

namespace Android.Media
{
    public enum AudioContentType { Sonification = 4 }
    public enum AudioUsageKind { Alarm = 4 }

    public sealed class AudioAttributes : Java.Lang.Object
    {
        public class Builder : Java.Lang.Object
        {
            public Builder SetContentType(AudioContentType contentType) => this;
            public Builder SetUsage(AudioUsageKind usage) => this;
            public AudioAttributes Build() => new AudioAttributes();
        }
    }
}

namespace Android.Webkit
{
    public abstract class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }
        public bool DomStorageEnabled { get; set; }
    }

    internal sealed class Settings : WebSettings { }

    // Shows which page it would load; pages from the network are not fetched. An app asset
    // (file:///android_asset/, the app's Assets folder) is read: its title, or that it is missing.
    public class WebView : Android.Widget.AbsoluteLayout
    {
        const string AssetUrl = "file:///android_asset/";

        public WebView(Context context) : base(context) { }
        public WebView(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }

        public WebSettings Settings { get; } = new Webkit.Settings();
        public string Url { get; private set; }
        internal string Page { get; private set; }

        public void LoadUrl(string url)
        {
            Url = url;
            Page = null;
            if (url == null || !url.StartsWith(AssetUrl)) return;
            var file = System.IO.Path.Combine(Apk.Dir, "Assets", url.Substring(AssetUrl.Length));
            if (!System.IO.File.Exists(file)) { Page = "(not found)"; return; }
            var title = System.Text.RegularExpressions.Regex.Match(System.IO.File.ReadAllText(file), "<title>(.*?)</title>", System.Text.RegularExpressions.RegexOptions.Singleline);
            Page = title.Success ? "\"" + title.Groups[1].Value.Trim() + "\"" : "(loaded)";
        }
        public void ClearCache(bool includeDiskFiles) { }
        public void GoBack() { }
        public void SetWebViewClient(WebViewClient client) { }
    }

    public class WebViewClient : Java.Lang.Object
    {
    }
}

namespace Android.Provider
{
    public sealed class Settings : Java.Lang.Object
    {
        public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";
        public const string ActionWifiSettings = "android.settings.WIFI_SETTINGS";
    }
}

namespace Android.Locations
{
    public class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";
        public bool IsProviderEnabled(string provider) => true;
    }
}

namespace Android.Telephony
{
    public class CarrierConfigManager : Java.Lang.Object { }
}

namespace Android.Icu.Text
{
    public sealed class ListFormatter : Java.Lang.Object { }
}

namespace Android.Gms.Common
{
    public sealed class ConnectionResult : Java.Lang.Object
    {
        public const int Success = 0;
    }

    // Play services are there.
    public class GoogleApiAvailability : Java.Lang.Object
    {
        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();
        public int IsGooglePlayServicesAvailable(Context context) => ConnectionResult.Success;
        public bool IsUserResolvableError(int errorCode) => false;
        public string GetErrorString(int errorCode) => "SUCCESS";
    }
}

// Namespaces the app imports without using a type of them.
namespace Android.Annotation { internal class __Placeholder { } }
namespace Android.Bluetooth { internal class __Placeholder { } }
namespace Android.Gms.Tasks { internal class __Placeholder { } }
namespace Android.Hardware.Camera2 { internal class __Placeholder { } }
namespace Android.Preferences { internal class __Placeholder { } }
namespace Android.Renderscripts { internal class __Placeholder { } }
namespace Android.Text.Method { internal class __Placeholder { } }
namespace Android.Views.InputMethods { internal class __Placeholder { } }
namespace AndroidX.Core.Graphics.Drawable { internal class __Placeholder { } }
namespace AndroidX.Core.View { internal class __Placeholder { } }
namespace Google.Android.Material.BottomNavigation { internal class __Placeholder { } }
namespace Google.Android.Material.Button { internal class __Placeholder { } }
namespace Google.Android.Material.Tooltip { internal class __Placeholder { } }
