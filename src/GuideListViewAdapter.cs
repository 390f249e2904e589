/*
 * Guide record type and a ListView adapter that shows one row per guide, displaying only its name.
 * Rows are inflated once and reused through convertView. The adapter reads the caller's list
 * directly.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace ROMHelper
{
    class GuideClass
    {
        public string GUIDE_NAME { get; set; }
        public string GUIDE_LINK { get; set; }
        public string GUIDE_DESCRIPTION { get; set; }
        public string GUIDE_TYPE { get; set; }
    }

    class GuideListViewAdapter : BaseAdapter<GuideClass>
    {
        private List<GuideClass> mItems;
        private Context mContext;

        public GuideListViewAdapter(Context context, List<GuideClass> items)
        {
            mItems = items;
            mContext = context;
        }
        public override int Count
        {
            get { return mItems.Count; }
        }

        /// <summary>
        /// The position serves as the ID, so IDs stay tied to a guide only while the list order
        /// does not change.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        public override GuideClass this[int position]
        {
            get { return mItems[position]; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View row = convertView;

            if (row == null)
            {
                // Inflated only when no recycled row is offered; otherwise the recycled row's name
                // text is overwritten below.
                row = LayoutInflater.From(mContext).Inflate(Resource.Layout.GuideListItem, null, false);
            }

            TextView txtName = row.FindViewById<TextView>(Resource.Id.txtName_Guide);
            txtName.Text = mItems[position].GUIDE_NAME;

            return row;
        }
    }
}
