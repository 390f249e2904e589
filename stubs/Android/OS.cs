// Stand-in for Android.OS, Android.Net, Android.Webkit, Android.Text, Android.Media,
// Android.Graphics, Android.Util and the platform's Android.Resource ids of Mono.Android.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Android.App;
using Android.Content;
using Android.Views;

namespace Android
{
    public sealed class Resource
    {
        public sealed class Id
        {
            public const int Home = 16908332;
        }

        public sealed class Layout
        {
            public const int SimpleListItem1 = 17367043;
            public const int SimpleSpinnerItem = 17367048;
            public const int SimpleSpinnerDropDownItem = 17367049;
        }
    }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, string> mStrings = new Dictionary<string, string>();

        public void PutString(string key, string value)
        {
            mStrings[key] = value;
        }

        public string GetString(string key)
        {
            return mStrings.TryGetValue(key, out var value) ? value : null;
        }
    }

    /// <summary>Posts to the main thread's looper.</summary>
    public class Handler : Java.Lang.Object
    {
        /// <summary>
        /// Every action goes to the main looper here, while Android posts to the looper of the
        /// thread that created the Handler.
        /// </summary>
        public bool PostDelayed(Action action, long delayMillis)
        {
            Application.MainLooper.Enqueue(action, delayMillis);
            return true;
        }
    }

    public enum BuildVersionCodes
    {
        P = 28
    }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt
            {
                // Fixed at API level 28, while Android reports the running device's level.
                get { return BuildVersionCodes.P; }
            }
        }
    }

    public interface IBinder
    {
    }

    public class Binder : Java.Lang.Object, IBinder
    {
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string mText;

        Uri(string text)
        {
            mText = text;
        }

        public static Uri Parse(string uriString)
        {
            return new Uri(uriString);
        }

        public string Scheme
        {
            get { int i = mText.IndexOf(':'); return i < 0 ? null : mText.Substring(0, i).ToLowerInvariant(); }
        }

        public override string ToString()
        {
            return mText;
        }
    }

    public class NetworkInfo : Java.Lang.Object
    {
        public bool IsConnected
        {
            get { return Application.Online; }
        }
    }

    /// <summary>Online unless the phone's network was switched off.</summary>
    public class ConnectivityManager : Java.Lang.Object
    {
        public NetworkInfo ActiveNetworkInfo
        {
            get { return Application.Online ? new NetworkInfo() : null; }
        }
    }
}

namespace Android.Webkit
{
    public class WebChromeClient : Java.Lang.Object
    {
    }

    public class WebSettings : Java.Lang.Object
    {
        public enum ZoomDensity
        {
            Far
        }

        public ZoomDensity DefaultZoom { get; set; }
        public bool BuiltInZoomControls { get; set; }
        public bool UseWideViewPort { get; set; }

        public void SetSupportZoom(bool support)
        {
        }
    }

    /// <summary>Records the page it shows; nothing is rendered.</summary>
    public class WebView : ViewGroup
    {
        internal string mUrl;

        public WebView(Context context) : base(context)
        {
        }

        public WebSettings Settings { get; } = new WebSettings();

        public void SetWebChromeClient(WebChromeClient client)
        {
        }

        public void SetInitialScale(int scaleInPercent)
        {
        }

        public void LoadUrl(string url)
        {
            mUrl = url;
        }
    }
}

namespace Android.Text
{
    public interface ISpanned
    {
    }

    internal class Spanned : ISpanned
    {
        readonly string mText;

        public Spanned(string text)
        {
            mText = text;
        }

        public override string ToString()
        {
            return mText;
        }
    }

    public static class Html
    {
        /// <summary>Keeps the text that a reader sees: tags are dropped.</summary>
        public static ISpanned FromHtml(string source)
        {
            // Only tags are removed, so entities such as &amp; stay as written, unlike Android,
            // which decodes them and keeps styling spans.
            return new Spanned(Regex.Replace(source, "<[^>]*>", ""));
        }
    }
}

namespace Android.Text.Method
{
    public interface IMovementMethod
    {
    }

    public class LinkMovementMethod : Java.Lang.Object, IMovementMethod
    {
        public static IMovementMethod Instance { get; } = new LinkMovementMethod();
    }
}

namespace Android.Text.Style
{
    public class URLSpan : Java.Lang.Object
    {
    }
}

namespace Android.Media
{
    public enum RingtoneType
    {
        Notification = 2
    }

    public enum AudioUsageKind
    {
        Notification = 5
    }

    public static class RingtoneManager
    {
        /// <summary>
        /// The type is ignored, so every type gives the notification sound URI.
        /// </summary>
        public static Android.Net.Uri GetDefaultUri(RingtoneType type)
        {
            return Android.Net.Uri.Parse("content://settings/system/notification_sound");
        }
    }

    public class AudioAttributes : Java.Lang.Object
    {
        public class Builder : Java.Lang.Object
        {
            public Builder SetUsage(AudioUsageKind usage)
            {
                return this;
            }

            public AudioAttributes Build()
            {
                return new AudioAttributes();
            }
        }
    }
}

namespace Android.Graphics
{
    public class Color : Java.Lang.Object
    {
    }
}

namespace Android.Util
{
    public static class Log
    {
    }
}
