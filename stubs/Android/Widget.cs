// Stand-in for Android.Widget of Mono.Android: the widgets and adapters that the app uses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Views;

namespace Android.Widget
{
    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }

    public class Toast : Java.Lang.Object
    {
        string mText;

        public static Toast MakeText(Context context, string text, ToastLength duration)
        {
            return new Toast { mText = text };
        }

        /// <summary>
        /// Only prints the text; the duration is ignored.
        /// </summary>
        public void Show()
        {
            Application.Print("toast: " + mText);
        }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context)
        {
        }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context)
        {
        }
    }

    public class TextView : View
    {
        public TextView(Context context) : base(context)
        {
        }

        public string Text { get; set; } = "";

        /// <summary>Formatted text is kept as the text a reader sees.</summary>
        public Android.Text.ISpanned TextFormatted
        {
            get { return new Android.Text.Spanned(Text); }
            set { Text = value.ToString(); }
        }

        public Android.Text.Method.IMovementMethod MovementMethod { get; set; }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }
    }

    public class ProgressBar : View
    {
        public ProgressBar(Context context) : base(context)
        {
        }
    }

    /// <summary>Keeps what it shows: a drawable's name or a loaded URL.</summary>
    public class ImageView : View
    {
        internal string mImage;

        public ImageView(Context context) : base(context)
        {
        }

        /// <summary>
        /// Keeps the drawable's resource name rather than a loaded image.
        /// </summary>
        public void SetImageResource(int resId)
        {
            mImage = "@drawable/" + Application.ResourceName("Drawable", resId);
        }
    }

    public abstract class BaseAdapter : Java.Lang.Object
    {
        public abstract int Count { get; }

        public abstract long GetItemId(int position);

        public abstract View GetView(int position, View convertView, ViewGroup parent);

        internal int mVersion;

        /// <summary>
        /// Only bumps the version that ListView compares against; no data set observers are called,
        /// unlike Android.
        /// </summary>
        public void NotifyDataSetChanged()
        {
            mVersion++;
        }
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
    }

    /// <summary>Shows each item's text in a plain row.</summary>
    public class ArrayAdapter : BaseAdapter
    {
        readonly Context mContext;
        internal readonly IList mObjects;

        public ArrayAdapter(Context context, int textViewResourceId, IList objects)
        {
            mContext = context;
            mObjects = objects;
        }

        public override int Count
        {
            get { return mObjects.Count; }
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        /// <summary>
        /// The layout id and convertView are ignored, so each call builds a new plain TextView,
        /// while Android reuses convertView and inflates the given layout.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            return new TextView(mContext) { Text = mObjects[position]?.ToString() ?? "" };
        }
    }

    public class ArrayAdapter<T> : ArrayAdapter
    {
        public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects)
            : base(context, textViewResourceId, objects as IList ?? objects.ToList())
        {
        }
    }

    public class AdapterView : ViewGroup
    {
        public AdapterView(Context context) : base(context)
        {
        }

        BaseAdapter mAdapter;

        public BaseAdapter Adapter
        {
            get { return mAdapter; }
            set
            {
                mAdapter = value;
                OnAdapterSet();
            }
        }

        internal virtual void OnAdapterSet()
        {
        }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(int position)
            {
                Position = position;
            }

            public int Position { get; }
        }

        public class ItemSelectedEventArgs : EventArgs
        {
            public ItemSelectedEventArgs(int position)
            {
                Position = position;
            }

            public int Position { get; }
        }
    }

    public class ListView : AdapterView
    {
        public ListView(Context context) : base(context)
        {
        }

        BaseAdapter mRowsAdapter;
        int mRowsVersion;
        readonly List<View> mRows = new List<View>();

        public event EventHandler<ItemClickEventArgs> ItemClick;

        /// <summary>As on the next layout pass, the rows are built soon after the adapter is set.</summary>
        internal override void OnAdapterSet()
        {
            var adapter = Adapter;
            Application.MainLooper.Enqueue(() =>
            {
                for (int i = 0; Adapter == adapter && adapter != null && i < adapter.Count; i++)
                {
                    RowView(i);
                }
            });
        }

        /// <summary>The row's view, kept until the adapter changes or reports new data.</summary>
        internal View RowView(int position)
        {
            if (mRowsAdapter != Adapter || mRowsVersion != Adapter.mVersion)
            {
                mRows.Clear();
                mRowsAdapter = Adapter;
                mRowsVersion = Adapter.mVersion;
            }
            while (mRows.Count <= position)
            {
                mRows.Add(null);
            }
            return mRows[position] ?? (mRows[position] = Adapter.GetView(position, null, this));
        }

        internal void PerformItemClick(int position)
        {
            ItemClick?.Invoke(this, new ItemClickEventArgs(position));
        }
    }

    /// <summary>Reports a selection when first shown with a non-empty adapter, then on each change.</summary>
    public class Spinner : AdapterView
    {
        int mPosition;
        bool mShown;

        public Spinner(Context context) : base(context)
        {
        }

        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        public int SelectedItemPosition
        {
            get { return Adapter == null || Adapter.Count == 0 ? -1 : mPosition; }
        }

        public void SetSelection(int position)
        {
            bool changed = position != mPosition;
            mPosition = position;
            if (changed && mShown)
            {
                ItemSelected?.Invoke(this, new ItemSelectedEventArgs(position));
            }
        }

        internal static void FirstShown(View root)
        {
            foreach (var spinner in root.Descendants().OfType<Spinner>().Where(s => !s.mShown && s.Adapter != null && s.Adapter.Count > 0))
            {
                spinner.mShown = true;
                Application.MainLooper.Enqueue(() => spinner.ItemSelected?.Invoke(spinner, new ItemSelectedEventArgs(spinner.mPosition)));
            }
        }
    }
}
