// Stand-in for Android.App of Mono.Android: the application object with the device's state,
// activities, fragments, dialogs, notifications and alarms.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public class Application : Context
    {
        public static Context Context { get; internal set; }

        // What the device sets up before the app's first class is touched.
        internal static Looper MainLooper;
        internal static Action<string> Print = Console.WriteLine;
        internal static Action<Type> LaunchActivity;
        internal static Activity CurrentActivity;
        internal static string AppDir, DataDir;
        internal static Type ResourceClass;
        internal static bool Online = true;
        internal static List<AlertDialog> Dialogs = new List<AlertDialog>();

        static Dictionary<string, string> mStrings;
        static XElement mManifest;

        internal static XElement Manifest
        {
            get { return mManifest ?? (mManifest = XElement.Load(Path.Combine(AppDir, "Properties", "AndroidManifest.xml"))); }
        }

        internal static string AndroidAttr(XElement e, string name)
        {
            return (string)e.Attribute(XName.Get(name, "http://schemas.android.com/apk/res/android"));
        }

        internal static int ResourceId(string type, string name)
        {
            var field = ResourceClass.GetNestedType(type)?.GetField(name);
            if (field == null)
            {
                throw new Android.Content.Res.Resources.NotFoundException(type + "/" + name);
            }
            return (int)field.GetValue(null);
        }

        internal static string ResourceName(string type, int id)
        {
            var field = ResourceClass.GetNestedType(type)?.GetFields().FirstOrDefault(f => f.IsLiteral && (int)f.GetValue(null) == id);
            return field?.Name;
        }

        internal static string StringResource(int id)
        {
            if (mStrings == null)
            {
                mStrings = new Dictionary<string, string>();
                foreach (var file in Directory.GetFiles(Path.Combine(AppDir, "Resources", "values"), "*.xml"))
                {
                    foreach (var e in XElement.Load(file).Elements("string"))
                    {
                        mStrings[(string)e.Attribute("name")] = e.Value;
                    }
                }
            }
            return mStrings[ResourceName("String", id) ?? throw new Android.Content.Res.Resources.NotFoundException(id.ToString())];
        }

        /// <summary>Runs on the main thread and stops the app if the app's code throws there.</summary>
        internal static void RunGuarded(Action a)
        {
            try
            {
                a();
            }
            catch (Exception e)
            {
                Print("FATAL EXCEPTION: " + e);
                Environment.Exit(1);
            }
        }
    }

    /// <summary>The device's single main thread; everything the app does runs here.</summary>
    internal class Looper : SynchronizationContext
    {
        readonly object mLock = new object();
        readonly List<(DateTime due, long seq, Action action)> mQueue = new List<(DateTime, long, Action)>();
        long mSeq;
        bool mBusy;
        int mPending;
        internal Action Tick;
        internal Thread Thread;

        public Looper()
        {
            Thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            Thread.Start();
        }

        internal void Enqueue(Action a, long delayMillis = 0)
        {
            lock (mLock)
            {
                mQueue.Add((DateTime.UtcNow.AddMilliseconds(delayMillis), mSeq++, a));
                Monitor.PulseAll(mLock);
            }
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            Enqueue(() => d(state));
        }

        public override void OperationStarted()
        {
            Interlocked.Increment(ref mPending);
        }

        public override void OperationCompleted()
        {
            Interlocked.Decrement(ref mPending);
        }

        bool DueLocked(out (DateTime due, long seq, Action action) next)
        {
            next = default;
            if (mQueue.Count == 0)
            {
                return false;
            }
            next = mQueue.OrderBy(q => q.due).ThenBy(q => q.seq).First();
            return next.due <= DateTime.UtcNow;
        }

        void Loop()
        {
            SetSynchronizationContext(this);
            while (true)
            {
                (DateTime due, long seq, Action action) next;
                lock (mLock)
                {
                    if (!DueLocked(out next))
                    {
                        mBusy = false;
                        Monitor.PulseAll(mLock);
                        Monitor.Wait(mLock, 50);
                        next.action = null;
                    }
                    else
                    {
                        mQueue.Remove(next);
                        mBusy = true;
                    }
                }
                Application.RunGuarded(next.action ?? Tick ?? (() => { }));
            }
        }

        /// <summary>Waits until nothing is due on the main thread (and, with pending, no async operation runs).</summary>
        internal bool WaitIdle(TimeSpan timeout, bool pending)
        {
            var end = DateTime.UtcNow + timeout;
            lock (mLock)
            {
                while (mBusy || DueLocked(out _) || (pending && Volatile.Read(ref mPending) > 0))
                {
                    if (DateTime.UtcNow >= end)
                    {
                        return false;
                    }
                    Monitor.Wait(mLock, 20);
                }
                return true;
            }
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    public class Activity : Context
    {
        internal ViewGroup mContent;
        internal FragmentManager mFragments;
        internal MenuInflater mMenuInflater;
        internal List<IMenuItem> mMenu = new List<IMenuItem>();
        internal bool mResumed;
        internal static View mFocus;

        public Activity()
        {
            mFragments = new FragmentManager(this);
        }

        public FragmentManager FragmentManager
        {
            get { return mFragments; }
        }

        public MenuInflater MenuInflater
        {
            get { return mMenuInflater ?? (mMenuInflater = new MenuInflater(this)); }
        }

        public View CurrentFocus
        {
            get { return mFocus; }
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnPostCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnSaveInstanceState(Bundle outState)
        {
            // Views keep their own state, as the drawer does its open state.
            foreach (var drawer in mContent.Descendants().OfType<Android.Support.V4.Widget.DrawerLayout>())
            {
                outState.PutString("android:drawer:" + drawer.Id, drawer.mOpen ? "open" : "closed");
            }
        }

        public virtual void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
        }

        public virtual bool OnOptionsItemSelected(IMenuItem item)
        {
            return false;
        }

        public virtual bool OnCreateOptionsMenu(IMenu menu)
        {
            return true;
        }

        public virtual void OnBackPressed()
        {
            Finish();
        }

        public void SetContentView(int layoutResID)
        {
            mContent = new FrameLayout(this);
            LayoutInflater.From(this).Inflate(layoutResID, mContent, true);
        }

        public T FindViewById<T>(int id) where T : View
        {
            return mContent.FindViewById<T>(id);
        }

        public void Finish()
        {
            Application.Print("app: " + GetType().Name + " finished");
            // Ends the whole process with exit code 0, unlike Android, where Finish only closes
            // this activity and the process keeps running.
            Environment.Exit(0);
        }

        // Called by the device to run the activity's lifecycle.
        internal void Create(Bundle state)
        {
            Application.CurrentActivity = this;
            OnCreate(state);
            if (state != null)
            {
                foreach (var drawer in mContent.Descendants().OfType<Android.Support.V4.Widget.DrawerLayout>())
                {
                    drawer.mOpen = state.GetString("android:drawer:" + drawer.Id) == "open";
                }
            }
            OnPostCreate(state);
            OnCreateOptionsMenu(new Menu(mMenu));
            mResumed = true;
            foreach (var f in mFragments.mAdded.ToList())
            {
                f.OnResume();
            }
        }

        internal void SaveState(Bundle outState)
        {
            OnSaveInstanceState(outState);
        }

        internal void Destroy()
        {
            foreach (var f in mFragments.mAdded.ToList())
            {
                f.OnPause();
                f.OnDestroy();
            }
            mResumed = false;
            Application.Dialogs.Clear();
        }

    }

    public class Fragment : Java.Lang.Object
    {
        internal Activity mActivity;
        internal View mView;
        internal bool mAdded, mHidden;

        public Activity Activity
        {
            get { return mActivity; }
        }

        public FragmentManager FragmentManager
        {
            get { return mActivity?.FragmentManager; }
        }

        public bool IsAdded
        {
            get { return mAdded; }
        }

        public bool IsVisible
        {
            get { return mAdded && !mHidden && mView != null && mView.mParent != null && mView.Visibility == ViewStates.Visible; }
        }

        public virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return null;
        }

        public virtual void OnResume()
        {
        }

        public virtual void OnPause()
        {
        }

        public virtual void OnDestroy()
        {
        }

        public string GetString(int resId)
        {
            // Works even when the fragment is not attached, unlike Android, which throws
            // IllegalStateException for a detached fragment.
            return Application.StringResource(resId);
        }

        public void StartActivity(Intent intent)
        {
            mActivity.StartActivity(intent);
        }
    }

    public class FragmentManager : Java.Lang.Object
    {
        internal Activity mActivity;
        internal List<Fragment> mAdded = new List<Fragment>();
        internal Dictionary<Fragment, string> mTags = new Dictionary<Fragment, string>();

        internal FragmentManager(Activity activity)
        {
            mActivity = activity;
        }

        public FragmentTransaction BeginTransaction()
        {
            return new FragmentTransaction(this);
        }

        public Fragment FindFragmentByTag(string tag)
        {
            return mAdded.LastOrDefault(f => mTags[f] == tag);
        }
    }

    /// <summary>Commit queues the transaction on the main thread; queued transactions run in order.</summary>
    public class FragmentTransaction : Java.Lang.Object
    {
        readonly FragmentManager mManager;
        readonly List<Action> mOps = new List<Action>();

        internal FragmentTransaction(FragmentManager manager)
        {
            mManager = manager;
        }

        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag)
        {
            mOps.Add(() =>
            {
                var activity = mManager.mActivity;
                fragment.mActivity = activity;
                fragment.mAdded = true;
                mManager.mAdded.Add(fragment);
                mManager.mTags[fragment] = tag;
                fragment.OnCreate(null);
                var container = activity.FindViewById<ViewGroup>(containerViewId);
                fragment.mView = fragment.OnCreateView(LayoutInflater.From(activity), container, null);
                if (fragment.mView != null)
                {
                    if (fragment.mHidden)
                    {
                        fragment.mView.Visibility = ViewStates.Gone;
                    }
                    container.AddView(fragment.mView);
                    Spinner.FirstShown(fragment.mView);
                }
                if (activity.mResumed)
                {
                    fragment.OnResume();
                }
            });
            return this;
        }

        public FragmentTransaction Remove(Fragment fragment)
        {
            mOps.Add(() =>
            {
                if (!fragment.mAdded)
                {
                    return;
                }
                fragment.OnPause();
                fragment.OnDestroy();
                fragment.mView?.mParent?.RemoveView(fragment.mView);
                fragment.mAdded = false;
                mManager.mAdded.Remove(fragment);
            });
            return this;
        }

        public FragmentTransaction Show(Fragment fragment)
        {
            mOps.Add(() => SetHidden(fragment, false));
            return this;
        }

        public FragmentTransaction Hide(Fragment fragment)
        {
            mOps.Add(() => SetHidden(fragment, true));
            return this;
        }

        static void SetHidden(Fragment fragment, bool hidden)
        {
            fragment.mHidden = hidden;
            if (fragment.mView != null)
            {
                fragment.mView.Visibility = hidden ? ViewStates.Gone : ViewStates.Visible;
            }
        }

        public int Commit()
        {
            var ops = mOps.ToList();
            Application.MainLooper.Enqueue(() => ops.ForEach(op => op()));
            // Always returns 0, unlike Android, which returns the back stack entry's ID, or a
            // negative number when the transaction was not added to the back stack.
            return 0;
        }
    }

    /// <summary>
    /// An empty class in this stub: none of Android's ProgressDialog members exist, so code that
    /// calls them will not compile against it.
    /// </summary>
    public class ProgressDialog : Java.Lang.Object
    {
    }

    /// <summary>Shows on top of the page; a pressed button runs its handler and dismisses the dialog.</summary>
    public class AlertDialog : Java.Lang.Object
    {
        internal string mTitle, mMessage;
        internal View mView;
        internal bool mCancelable = true;
        internal List<(string text, EventHandler<DialogClickEventArgs> handler, int which)> mButtons =
            new List<(string, EventHandler<DialogClickEventArgs>, int)>();

        AlertDialog()
        {
        }

        public void Show()
        {
            if (Application.Dialogs.Contains(this))
            {
                return;
            }
            Application.Dialogs.Add(this);
            Application.Print("dialog: " + (mTitle ?? mMessage ?? "(custom view)").Replace("\n", "\\n"));
            if (mView != null)
            {
                Spinner.FirstShown(mView);
            }
        }

        public void Cancel()
        {
            Dismiss();
        }

        public void Dismiss()
        {
            Application.Dialogs.Remove(this);
        }

        internal void Press(string text)
        {
            var button = mButtons.First(b => b.text == text);
            button.handler?.Invoke(this, new DialogClickEventArgs(button.which));
            Dismiss();
        }

        public class Builder : Java.Lang.Object
        {
            readonly AlertDialog mDialog;

            public Builder(Context context)
            {
                mDialog = new AlertDialog();
            }

            public Builder SetTitle(string title)
            {
                mDialog.mTitle = title;
                return this;
            }

            public Builder SetMessage(string message)
            {
                mDialog.mMessage = message;
                return this;
            }

            public Builder SetView(View view)
            {
                mDialog.mView = view;
                return this;
            }

            public Builder SetCancelable(bool cancelable)
            {
                mDialog.mCancelable = cancelable;
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                return SetButton(text, handler, -1);
            }

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                return SetButton(text, handler, -2);
            }

            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                return SetButton(text, handler, -3);
            }

            Builder SetButton(string text, EventHandler<DialogClickEventArgs> handler, int which)
            {
                mDialog.mButtons.RemoveAll(b => b.which == which);
                mDialog.mButtons.Add((text, handler, which));
                return this;
            }

            public AlertDialog Create()
            {
                // Returns the one dialog this builder has filled in, so every Create or Show call
                // gives the same object, and later builder calls change a dialog that may already
                // be shown. Android builds a new AlertDialog on each Create.
                return mDialog;
            }

            public AlertDialog Show()
            {
                mDialog.Show();
                return mDialog;
            }
        }
    }

    [Flags]
    public enum NotificationDefaults
    {
        Sound = 1,
        Lights = 4
    }

    public enum NotificationImportance
    {
        High = 4
    }

    public enum NotificationVisibility
    {
        Public = 1
    }

    public class Notification : Java.Lang.Object
    {
        internal string mTitle, mText;
        internal PendingIntent mContentIntent;
        internal bool mAutoCancel;

        internal string Line(int id)
        {
            return "notification " + id + ": " + mTitle + " - " + mText?.Replace("\n", "\\n");
        }

        public class Builder : Java.Lang.Object
        {
            readonly Notification mNotification = new Notification();

            public Builder(Context context)
            {
            }

            public Builder SetContentTitle(string title)
            {
                mNotification.mTitle = title;
                return this;
            }

            public Builder SetContentText(string text)
            {
                mNotification.mText = text;
                return this;
            }

            public Builder SetContentIntent(PendingIntent intent)
            {
                mNotification.mContentIntent = intent;
                return this;
            }

            public Builder SetAutoCancel(bool autoCancel)
            {
                mNotification.mAutoCancel = autoCancel;
                return this;
            }

            /// <summary>
            /// Ignores the defaults, just as SetSmallIcon and SetChannelId below ignore their
            /// arguments; Android stores all three on the notification.
            /// </summary>
            public Builder SetDefaults(NotificationDefaults defaults)
            {
                return this;
            }

            public Builder SetSmallIcon(int icon)
            {
                return this;
            }

            public Builder SetChannelId(string channelId)
            {
                return this;
            }

            public Notification Build()
            {
                return new Notification { mTitle = mNotification.mTitle, mText = mNotification.mText, mContentIntent = mNotification.mContentIntent, mAutoCancel = mNotification.mAutoCancel };
            }
        }
    }

    public class NotificationChannel : Java.Lang.Object
    {
        /// <summary>
        /// Ignores its ID, name and importance, and the methods below do nothing. On Android, a
        /// channel keeps these settings and notifications posted to it use them.
        /// </summary>
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
        }

        public NotificationVisibility LockscreenVisibility { get; set; }

        public void EnableVibration(bool vibration)
        {
        }

        public void EnableLights(bool lights)
        {
        }

        public void SetSound(Android.Net.Uri sound, Android.Media.AudioAttributes audioAttributes)
        {
        }
    }

    /// <summary>The notification shade: Notify shows or replaces by id.</summary>
    public class NotificationManager : Java.Lang.Object
    {
        internal static SortedDictionary<int, Notification> Shade = new SortedDictionary<int, Notification>();

        public void Notify(int id, Notification notification)
        {
            Shade[id] = notification;
            Application.Print(notification.Line(id));
        }

        /// <summary>
        /// Does nothing here; on Android it registers the channel with the system.
        /// </summary>
        public void CreateNotificationChannel(NotificationChannel channel)
        {
        }

        internal static void Tap(int id)
        {
            var notification = Shade[id];
            if (notification.mAutoCancel)
            {
                Shade.Remove(id);
            }
            notification.mContentIntent?.Send();
        }
    }

    [Flags]
    public enum PendingIntentFlags
    {
        OneShot = 0x40000000,
        UpdateCurrent = 0x08000000,
        CancelCurrent = 0x10000000
    }

    public class PendingIntent : Java.Lang.Object
    {
        internal Context mContext;
        internal Intent mIntent;
        internal int mRequestCode;
        internal bool mBroadcast;

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            // Ignores the flags: each call returns a new PendingIntent. Android applies OneShot,
            // UpdateCurrent and CancelCurrent to a matching PendingIntent it already holds.
            return new PendingIntent { mContext = context, mIntent = intent, mRequestCode = requestCode };
        }

        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            return new PendingIntent { mContext = context, mIntent = intent, mRequestCode = requestCode, mBroadcast = true };
        }

        /// <summary>
        /// Matches PendingIntents by target component and request code only; Android also compares
        /// the intent's action, data, type and categories, but not its extras.
        /// </summary>
        internal (Type, int) Key
        {
            get { return (mIntent.mComponent, mRequestCode); }
        }

        internal void Send()
        {
            if (mBroadcast)
            {
                var receiver = (BroadcastReceiver)System.Activator.CreateInstance(mIntent.mComponent);
                receiver.OnReceive(Application.Context, mIntent);
            }
            else
            {
                mContext.StartActivity(mIntent);
            }
        }
    }

    public enum AlarmType
    {
        RtcWakeup = 0
    }

    /// <summary>Alarms keyed by their PendingIntent's component and request code; the device delivers them when due.</summary>
    public class AlarmManager : Java.Lang.Object
    {
        internal static Dictionary<(Type, int), (long at, PendingIntent operation)> Alarms = new Dictionary<(Type, int), (long, PendingIntent)>();

        public void Set(AlarmType type, long triggerAtMillis, PendingIntent operation)
        {
            Alarms[operation.Key] = (triggerAtMillis, operation);
        }

        public void Cancel(PendingIntent operation)
        {
            Alarms.Remove(operation.Key);
        }

        internal static void DeliverDue()
        {
            long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            foreach (var alarm in Alarms.Where(a => a.Value.at <= now).ToList())
            {
                Alarms.Remove(alarm.Key);
                alarm.Value.operation.Send();
            }
        }
    }
}
