// Stand-in for Android.Content (with .PM and .Res) of Mono.Android: contexts, intents and shared
// preferences, kept in the device's data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Android.App;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string InputMethodService = "input_method";
        public const string NotificationService = "notification";
        public const string AlarmService = "alarm";

        static readonly Dictionary<string, Java.Lang.Object> mServices = new Dictionary<string, Java.Lang.Object>
        {
            { InputMethodService, new Android.Views.InputMethods.InputMethodManager() },
            { NotificationService, new NotificationManager() },
            { AlarmService, new AlarmManager() },
            { "connectivity", new Android.Net.ConnectivityManager() },
        };

        public Context ApplicationContext
        {
            get { return Application.Context; }
        }

        public string PackageName
        {
            get { return (string)Application.Manifest.Attribute("package"); }
        }

        public PM.PackageManager PackageManager
        {
            get { return new PM.PackageManager(); }
        }

        public string GetString(int resId)
        {
            return Application.StringResource(resId);
        }

        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode)
        {
            // Ignores the mode and reads the file anew on each call, giving separate objects, so
            // values put on one are not seen through another. Android returns one shared instance
            // per name.
            return new SharedPreferences(Path.Combine(Application.DataDir, "shared_prefs", name + ".json"));
        }

        public Java.Lang.Object GetSystemService(string name)
        {
            return mServices.TryGetValue(name, out var service) ? service : null;
        }

        /// <summary>
        /// An activity of the app comes to the front; a VIEW of an http(s) page opens the browser; a
        /// chooser shows what is shared. Nothing else is handled on this phone.
        /// </summary>
        public virtual void StartActivity(Intent intent)
        {
            if (intent.mComponent != null && typeof(Activity).IsAssignableFrom(intent.mComponent))
            {
                if (Application.CurrentActivity?.GetType() == intent.mComponent)
                {
                    Application.Print("activity: " + intent.mComponent.Name + " brought to front");
                }
                else
                {
                    Application.LaunchActivity(intent.mComponent);
                }
            }
            else if (intent.mAction == Intent.ActionChooser)
            {
                var shared = intent.mExtras["android.intent.extra.INTENT"] as Intent;
                Application.Print("share: " + (shared.GetStringExtra(Intent.ExtraText) ?? "").Replace("\n", "\\n"));
            }
            else if (intent.mAction == Intent.ActionView && intent.mData != null &&
                     (intent.mData.Scheme == "http" || intent.mData.Scheme == "https"))
            {
                Application.Print("browser: " + intent.mData);
            }
            else
            {
                throw new ActivityNotFoundException("No Activity found to handle " + intent);
            }
        }
    }

    public class ActivityNotFoundException : Exception
    {
        public ActivityNotFoundException(string message) : base(message)
        {
        }
    }

    [Flags]
    public enum ActivityFlags
    {
        NewTask = 0x10000000
    }

    public enum FileCreationMode
    {
        Private = 0
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        internal string mAction, mType;
        internal Android.Net.Uri mData;
        internal Type mComponent;
        internal Dictionary<string, object> mExtras = new Dictionary<string, object>();

        public Intent(string action)
        {
            mAction = action;
        }

        public Intent(string action, Android.Net.Uri uri)
        {
            mAction = action;
            mData = uri;
        }

        public Intent(Context packageContext, Type type)
        {
            mComponent = type;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            // Ignores the flags and leaves the intent unchanged, unlike Android, which adds them
            // to the intent.
            return this;
        }

        public Intent SetType(string type)
        {
            mType = type;
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            mExtras[name] = value;
            return this;
        }

        public Intent PutExtra(string name, int value)
        {
            mExtras[name] = value;
            return this;
        }

        public string GetStringExtra(string name)
        {
            return mExtras.TryGetValue(name, out var value) ? value as string : null;
        }

        public int GetIntExtra(string name, int defaultValue)
        {
            return mExtras.TryGetValue(name, out var value) && value is int i ? i : defaultValue;
        }

        public static Intent CreateChooser(Intent target, string title)
        {
            var chooser = new Intent(ActionChooser);
            chooser.mExtras["android.intent.extra.INTENT"] = target;
            chooser.mExtras[ExtraTitle] = title;
            return chooser;
        }

        public override string ToString()
        {
            return "Intent { act=" + mAction + " dat=" + mData + " cmp=" + mComponent?.Name + " }";
        }
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        public int Which { get; }
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public bool Enabled { get; set; }
    }

    public interface ISharedPreferences
    {
        int GetInt(string key, int defValue);
        string GetString(string key, string defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor Clear();
        bool Commit();
    }

    /// <summary>One JSON file per preferences name, so values survive restarts.</summary>
    internal class SharedPreferences : ISharedPreferences, ISharedPreferencesEditor
    {
        readonly string mFile;
        readonly Dictionary<string, JsonElement> mValues;

        public SharedPreferences(string file)
        {
            mFile = file;
            mValues = File.Exists(file)
                ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file))
                : new Dictionary<string, JsonElement>();
        }

        public int GetInt(string key, int defValue)
        {
            return mValues.TryGetValue(key, out var value) ? value.GetInt32() : defValue;
        }

        public string GetString(string key, string defValue)
        {
            return mValues.TryGetValue(key, out var value) ? value.GetString() : defValue;
        }

        public ISharedPreferencesEditor Edit()
        {
            // Returns the preferences object itself, so values that are put become readable right
            // away, before Commit. On Android, edits become visible only when committed or
            // applied.
            return this;
        }

        public ISharedPreferencesEditor PutInt(string key, int value)
        {
            mValues[key] = JsonSerializer.SerializeToElement(value);
            return this;
        }

        public ISharedPreferencesEditor PutString(string key, string value)
        {
            mValues[key] = JsonSerializer.SerializeToElement(value);
            return this;
        }

        public ISharedPreferencesEditor Clear()
        {
            // Clears at once, dropping values put earlier in the same edit. On Android, Clear runs
            // first at commit no matter where it was called, so those earlier puts survive.
            mValues.Clear();
            return this;
        }

        public bool Commit()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(mFile));
            File.WriteAllText(mFile, JsonSerializer.Serialize(mValues));
            return true;
        }
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation
    {
        Portrait = 1
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string VersionName { get; internal set; }
        public int VersionCode { get; internal set; }
    }

    public class PackageManager : Java.Lang.Object
    {
        public PackageInfo GetPackageInfo(string packageName, int flags)
        {
            // Ignores the package name and flags and always reads this app's manifest; Android
            // throws NameNotFoundException for a package that is not installed.
            var manifest = Application.Manifest;
            return new PackageInfo
            {
                VersionName = Application.AndroidAttr(manifest, "versionName"),
                VersionCode = int.Parse(Application.AndroidAttr(manifest, "versionCode"))
            };
        }
    }
}

namespace Android.Content.Res
{
    public class Configuration : Java.Lang.Object
    {
    }

    public class Resources : Java.Lang.Object
    {
        public class NotFoundException : Exception
        {
            public NotFoundException(string name) : base("Resource not found: " + name)
            {
            }
        }
    }
}
