// Stand-in for Android.Views of Mono.Android: views, the layout and menu inflaters, and the
// input method manager.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    public enum GravityFlags
    {
        Left = 3
    }

    public class View : Java.Lang.Object
    {
        internal ViewGroup mParent;
        internal Context mContext;

        public View(Context context)
        {
            mContext = context;
        }

        public int Id { get; set; }
        public ViewStates Visibility { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Clickable { get; set; } = true;

        public event EventHandler Click;

        /// <summary>
        /// Returns a new object on each read and never null, whereas Android gives null for a view
        /// that is not attached to a window.
        /// </summary>
        public Android.OS.IBinder WindowToken
        {
            get { return new Android.OS.Binder(); }
        }

        /// <summary>
        /// A view whose id matches but whose type is not T is skipped, unlike Mono.Android, which
        /// throws InvalidCastException.
        /// </summary>
        public T FindViewById<T>(int id) where T : View
        {
            return Descendants().OfType<T>().FirstOrDefault(v => v.Id == id);
        }

        internal IEnumerable<View> Descendants()
        {
            yield return this;
            if (this is ViewGroup group)
            {
                foreach (var child in group.mChildren.ToList())
                {
                    foreach (var v in child.Descendants())
                    {
                        yield return v;
                    }
                }
            }
        }

        internal void PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
        }

        public interface IOnClickListener
        {
            void OnClick(View v);
        }
    }

    public class ViewGroup : View
    {
        internal List<View> mChildren = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        /// <summary>
        /// A child that already has a parent is moved here, while Android throws
        /// IllegalStateException for it.
        /// </summary>
        public void AddView(View child)
        {
            child.mParent?.RemoveView(child);
            mChildren.Add(child);
            child.mParent = this;
        }

        public void RemoveView(View child)
        {
            mChildren.Remove(child);
            child.mParent = null;
        }
    }

    /// <summary>Builds views from Resources/layout/NAME.axml for the tags it meets.</summary>
    public class LayoutInflater : Java.Lang.Object
    {
        static readonly Dictionary<string, Type> mTags = new Dictionary<string, Type>
        {
            { "android.support.v7.widget.Toolbar", typeof(Android.Support.V7.Widget.Toolbar) },
            { "android.support.v4.widget.DrawerLayout", typeof(Android.Support.V4.Widget.DrawerLayout) },
            { "com.google.android.gms.ads.AdView", typeof(Android.Gms.Ads.AdView) },
            { "microcharts.droid.ChartView", typeof(Microcharts.Droid.ChartView) },
        };

        readonly Context mContext;

        LayoutInflater(Context context)
        {
            mContext = context;
        }

        public static LayoutInflater From(Context context)
        {
            return new LayoutInflater(context);
        }

        public View Inflate(int resource, ViewGroup root)
        {
            return Inflate(resource, root, root != null);
        }

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var name = Application.ResourceName("Layout", resource);
            var view = Build(XElement.Load(Path.Combine(Application.AppDir, "Resources", "layout", name + ".axml")));
            if (root != null && attachToRoot)
            {
                root.AddView(view);
                return root;
            }
            return view;
        }

        /// <summary>
        /// Only the id, text and visibility attributes are applied; layout sizes, margins and every
        /// other attribute are ignored.
        /// </summary>
        View Build(XElement e)
        {
            var tag = e.Name.LocalName;
            var type = mTags.TryGetValue(tag, out var t) ? t : new[] { "Android.Widget.", "Android.Views.", "Android.Webkit." }
                .Select(ns => typeof(View).Assembly.GetType(ns + tag)).FirstOrDefault(x => x != null);
            if (type == null)
            {
                throw new InvalidOperationException("Binary XML file: Error inflating class " + tag);
            }
            var view = (View)System.Activator.CreateInstance(type, mContext);

            var id = Application.AndroidAttr(e, "id");
            if (id != null)
            {
                view.Id = Application.ResourceId("Id", id.Substring(id.IndexOf('/') + 1));
            }
            var text = Application.AndroidAttr(e, "text");
            if (text != null && view is Android.Widget.TextView textView)
            {
                textView.Text = text.StartsWith("@string/")
                    ? Application.StringResource(Application.ResourceId("String", text.Substring(8)))
                    : text;
            }
            switch (Application.AndroidAttr(e, "visibility"))
            {
                case "gone":
                    view.Visibility = ViewStates.Gone;
                    break;
                case "invisible":
                    view.Visibility = ViewStates.Invisible;
                    break;
            }
            foreach (var child in e.Elements())
            {
                ((ViewGroup)view).AddView(Build(child));
            }
            return view;
        }
    }

    public interface IMenuItem
    {
        int ItemId { get; }
    }

    public interface IMenu
    {
    }

    internal class MenuItem : IMenuItem
    {
        public int ItemId { get; set; }
        public string Title { get; set; }
    }

    internal class Menu : IMenu
    {
        internal List<IMenuItem> mItems;

        public Menu(List<IMenuItem> items)
        {
            mItems = items;
        }
    }

    /// <summary>Reads Resources/menu/NAME.xml into the toolbar's menu.</summary>
    public class MenuInflater : Java.Lang.Object
    {
        internal MenuInflater(Context context)
        {
        }

        /// <summary>
        /// Only each top-level item's id and title are read; groups, submenus and other attributes
        /// are skipped.
        /// </summary>
        public void Inflate(int menuRes, IMenu menu)
        {
            var file = Path.Combine(Application.AppDir, "Resources", "menu", Application.ResourceName("Menu", menuRes) + ".xml");
            foreach (var item in XElement.Load(file).Elements("item"))
            {
                var id = Application.AndroidAttr(item, "id");
                ((Menu)menu).mItems.Add(new MenuItem
                {
                    ItemId = Application.ResourceId("Id", id.Substring(id.IndexOf('/') + 1)),
                    Title = Application.AndroidAttr(item, "title")
                });
            }
        }
    }
}

namespace Android.Views.InputMethods
{
    public class InputMethodManager : Java.Lang.Object
    {
        /// <summary>
        /// Always returns true here, while Android returns true only when the request was made.
        /// </summary>
        public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, int flags)
        {
            return true;
        }
    }
}
