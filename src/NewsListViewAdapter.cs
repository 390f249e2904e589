/*
 * Feeds a list of news items to an Android list view. Each position maps to the item at the same
 * index and doubles as its ID, and each row shows that item's title and date.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace ROMHelper
{
    class NewsListViewAdapter : BaseAdapter<NewsClass>
    {
        List<NewsClass> mItems;
        Context mContext;

        public NewsListViewAdapter(Context context, List<NewsClass> items)
        {
            mItems = items;
            mContext = context;
        }

        public override int Count
        {
            get { return mItems.Count; }
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override NewsClass this[int position]
        {
            get { return mItems[position]; }
        }

        /// <summary>
        /// Reuses the recycled row when the list view supplies one and inflates NewsRow only
        /// otherwise. Both text views are rewritten either way, so a reused row never shows the
        /// previous item's text.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View row = convertView;
            if (row == null)
            {
                row = LayoutInflater.From(mContext).Inflate(Resource.Layout.NewsRow, null, false);
            }

            TextView txtTitle = row.FindViewById<TextView>(Resource.Id.textViewNewsTitle);
            TextView txtDate = row.FindViewById<TextView>(Resource.Id.textViewNewsDate);

            txtTitle.Text = mItems[position].title;
            txtDate.Text = mItems[position].date;

            return row;
        }
    }
}
