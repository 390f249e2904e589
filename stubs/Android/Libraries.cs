// Stand-in for the Android support libraries (Android.Support.V4/V7), the Google mobile ads SDK
// (Android.Gms.Ads), and replacements for Picasso (Square.Picasso) and Microcharts
// (Microcharts, Microcharts.Droid).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Android.Support.V7.App
{
    public class ActionBar : Java.Lang.Object
    {
        internal Android.Support.V7.Widget.Toolbar mToolbar;

        /// <summary>
        /// Does nothing in this stub, unlike the support library's ActionBar, which makes the home
        /// button respond to taps.
        /// </summary>
        public void SetHomeButtonEnabled(bool enabled)
        {
        }

        /// <summary>
        /// Does nothing in this stub, unlike the support library, which draws the up arrow on the
        /// action bar.
        /// </summary>
        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp)
        {
        }

        public void SetTitle(int resId)
        {
            mToolbar.mTitle = Application.StringResource(resId);
        }
    }

    public class AppCompatActivity : Activity
    {
        public ActionBar SupportActionBar { get; private set; }

        /// <summary>
        /// Unlike the support library, which turns the toolbar into the activity's action bar, this
        /// stub only sets the toolbar title from the activity's Activity attribute label.
        /// </summary>
        public void SetSupportActionBar(Android.Support.V7.Widget.Toolbar toolbar)
        {
            toolbar.mTitle = GetType().GetCustomAttributes(typeof(ActivityAttribute), false).Cast<ActivityAttribute>().FirstOrDefault()?.Label;
            SupportActionBar = new ActionBar { mToolbar = toolbar };
        }
    }

    /// <summary>Opens and closes the drawer from the toolbar's home button.</summary>
    public class ActionBarDrawerToggle : Java.Lang.Object, Android.Support.V4.Widget.DrawerLayout.IDrawerListener
    {
        readonly Android.Support.V4.Widget.DrawerLayout mDrawerLayout;

        /// <summary>
        /// The activity and both content description ids are ignored here, while the support
        /// library uses them for the toggle's accessibility text.
        /// </summary>
        public ActionBarDrawerToggle(Activity activity, Android.Support.V4.Widget.DrawerLayout drawerLayout, int openDrawerContentDescRes, int closeDrawerContentDescRes)
        {
            mDrawerLayout = drawerLayout;
        }

        public virtual void OnDrawerOpened(Android.Views.View drawerView)
        {
        }

        public virtual void OnDrawerClosed(Android.Views.View drawerView)
        {
        }

        /// <summary>
        /// Empty in this stub, while the support library updates the drawer indicator to match the
        /// drawer's state.
        /// </summary>
        public void SyncState()
        {
        }

        public void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
        }

        public bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId != Android.Resource.Id.Home)
            {
                return false;
            }
            var drawer = mDrawerLayout.Drawer;
            if (mDrawerLayout.mOpen)
            {
                mDrawerLayout.CloseDrawer(drawer);
            }
            else
            {
                mDrawerLayout.OpenDrawer(drawer);
            }
            return true;
        }
    }
}

namespace Android.Support.V7.Widget
{
    public class Toolbar : ViewGroup
    {
        internal string mTitle;

        public Toolbar(Context context) : base(context)
        {
        }
    }
}

namespace Android.Support.V4.Widget
{
    /// <summary>Its first child is the content; the others are drawers, seen only while open.</summary>
    public class DrawerLayout : ViewGroup
    {
        internal bool mOpen;
        readonly List<IDrawerListener> mListeners = new List<IDrawerListener>();

        public DrawerLayout(Context context) : base(context)
        {
        }

        internal Android.Views.View Drawer
        {
            get { return mChildren.Last(); }
        }

        public void AddDrawerListener(IDrawerListener listener)
        {
            mListeners.Add(listener);
        }

        public void OpenDrawer(Android.Views.View drawerView)
        {
            if (!mOpen)
            {
                mOpen = true;
                mListeners.ForEach(l => l.OnDrawerOpened(drawerView));
            }
        }

        public void CloseDrawer(Android.Views.View drawerView)
        {
            if (mOpen)
            {
                mOpen = false;
                mListeners.ForEach(l => l.OnDrawerClosed(drawerView));
            }
        }

        public bool IsDrawerOpen(int drawerGravity)
        {
            return mOpen;
        }

        public interface IDrawerListener
        {
            void OnDrawerOpened(Android.Views.View drawerView);
            void OnDrawerClosed(Android.Views.View drawerView);
        }
    }
}

namespace Android.Support.V4.View
{
    public class ViewPager : Android.Views.ViewGroup
    {
        public ViewPager(Context context) : base(context)
        {
        }
    }
}

namespace Android.Support.V4.Content
{
    public class ContextCompat : Java.Lang.Object
    {
    }
}

namespace Android.Support.V4.App
{
    public class NotificationManagerCompat : Java.Lang.Object
    {
        public static NotificationManagerCompat From(Context context)
        {
            return new NotificationManagerCompat();
        }
    }
}

namespace Android.Gms.Ads
{
    public class AdRequest : Java.Lang.Object
    {
        public class Builder : Java.Lang.Object
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class AdListener : Java.Lang.Object
    {
        public virtual void OnAdClosed()
        {
        }
    }

    /// <summary>No ad network: a loaded banner is a blank test banner.</summary>
    public class AdView : ViewGroup
    {
        internal bool mLoaded;

        public AdView(Context context) : base(context)
        {
        }

        /// <summary>
        /// No request goes to the network here: the banner counts as loaded at once, and no
        /// listener is called.
        /// </summary>
        public void LoadAd(AdRequest request)
        {
            mLoaded = true;
        }

        public void Pause()
        {
        }

        public void Resume()
        {
        }

        public void Destroy()
        {
        }
    }

    /// <summary>Loads on the next main-thread turn; Show displays it until the phone closes it.</summary>
    public class InterstitialAd : Java.Lang.Object
    {
        internal static InterstitialAd Showing;

        public InterstitialAd(Context context)
        {
        }

        public string AdUnitId { get; set; }
        public AdListener AdListener { get; set; }
        public bool IsLoaded { get; private set; }

        public void LoadAd(AdRequest request)
        {
            Application.MainLooper.Enqueue(() => IsLoaded = true);
        }

        public void Show()
        {
            if (!IsLoaded)
            {
                return;
            }
            IsLoaded = false;
            Showing = this;
            Application.Print("interstitial: test ad shown (" + AdUnitId + ")");
        }

        internal static void Close()
        {
            var ad = Showing;
            Showing = null;
            Application.Print("interstitial: closed");
            ad.AdListener?.OnAdClosed();
        }
    }
}

namespace Square.Picasso
{
    /// <summary>Downloads an image off the main thread and sets it on the main thread.</summary>
    public class Picasso : Java.Lang.Object
    {
        static readonly HttpClient mClient = new HttpClient();

        /// <summary>
        /// Returns a new instance on each call, unlike Picasso, which returns one shared instance.
        /// </summary>
        public static Picasso With(Context context)
        {
            return new Picasso();
        }

        public RequestCreator Load(string path)
        {
            if (path != null && path.Trim().Length == 0)
            {
                throw new ArgumentException("Path must not be empty.");
            }
            return new RequestCreator(path);
        }

        internal static void Fetch(string url, ImageView target)
        {
            var looper = Application.MainLooper;
            looper.OperationStarted();
            Task.Run(async () =>
            {
                try
                {
                    await mClient.GetByteArrayAsync(url);
                    // Only the URL is stored on the target, and only after the download succeeds;
                    // a failed download leaves the view as it was.
                    looper.Enqueue(() => target.mImage = url);
                }
                catch (Exception)
                {
                }
                finally
                {
                    looper.OperationCompleted();
                }
            });
        }
    }

    public class RequestCreator : Java.Lang.Object
    {
        readonly string mPath;

        internal RequestCreator(string path)
        {
            mPath = path;
        }

        public void Into(ImageView target)
        {
            if (mPath != null)
            {
                Picasso.Fetch(mPath, target);
            }
        }
    }
}

namespace Microcharts
{
    public class Entry
    {
        public Entry(float value)
        {
            Value = value;
        }

        public float Value { get; }
        public string Label { get; set; }
        public string ValueLabel { get; set; }
        public SkiaSharp.SKColor Color { get; set; }
    }

    public abstract class Chart
    {
        public IEnumerable<Entry> Entries { get; set; } = new List<Entry>();
    }

    public class LineChart : Chart
    {
    }
}

namespace Microcharts.Droid
{
    /// <summary>Keeps its chart; the phone lists the points instead of drawing them.</summary>
    public class ChartView : View
    {
        public ChartView(Context context) : base(context)
        {
        }

        public Microcharts.Chart Chart { get; set; }
    }
}
