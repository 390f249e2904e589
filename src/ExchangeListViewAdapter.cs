/*
 * Turns flattened exchange records into rows of an Android ListView. ExchangeClass carries one
 * item's latest price, latest time, snap flag and month change for both the SEA and Global
 * servers. ExchangeListViewAdapter reads the record at a position and formats those fields into
 * seven TextViews of the item_exchange_list layout. The adapter keeps the caller's list by
 * reference, so sorting or clearing that list changes what the rows show the next time they are
 * drawn.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;

namespace ROMHelper
{
    class ExchangeClass {
    public string EXCHANGE_NAME { get; set; }

    public string EXCHANGE_IMAGE { get; set; }

    public int EXCHANGE_SEA_PRICE { get; set; }

    public DateTime EXCHANGE_SEA_LATEST_TIME { get; set; }

    public bool EXCHANGE_SEA_SNAP { get; set; }

    /// <summary>
    /// Filled from the month block's change value and shown as a percentage with two decimals.
    /// </summary>
    public double EXCHANGE_SEA_CHANGE { get; set; }

    public int EXCHANGE_GLOBAL_PRICE { get; set; }

    public DateTime EXCHANGE_GLOBAL_LATEST_TIME { get; set; }

    /// <summary>
    /// Filled from the snap flag of the last point of the last series that has one; see
    /// FragmentExchange.
    /// </summary>
    public bool EXCHANGE_GLOBAL_SNAP { get; set; }

    public double EXCHANGE_GLOBAL_CHANGE { get; set; }
    }

    class ExchangeListViewAdapter : BaseAdapter<ExchangeClass>
    {
        List<ExchangeClass> mItems;
        Context mContext;

        /// <summary>
        /// Stores the list reference itself, not a copy, so Count and the indexer always reflect
        /// the caller's current contents.
        /// </summary>
        public ExchangeListViewAdapter(Context context, List<ExchangeClass> items)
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
            // The position doubles as the id, so ids are not stable if the list is re-sorted.
            return position;
        }
        public override ExchangeClass this[int position]
        {
            get { return mItems[position]; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // The ListView passes back a scrolled-off row as convertView. Inflating only when it
            // is null reuses old rows, and every field below is overwritten so no stale text
            // survives.
            View row = convertView;
            
            if (row == null)
            {
                row = LayoutInflater.From(mContext).Inflate(Resource.Layout.item_exchange_list, null, false);

            }
 
            TextView txtTitle = row.FindViewById<TextView>(Resource.Id.itemExchangeListTitle);
            TextView txtSEAStatus = row.FindViewById<TextView>(Resource.Id.itemExchangeListSEAStatus);
            TextView txtSEAPrice = row.FindViewById<TextView>(Resource.Id.itemExchangeListSEAPrice);
            TextView txtSEASnap = row.FindViewById<TextView>(Resource.Id.itemExchangeListSEASnap);
            TextView txtGlobalStatus = row.FindViewById<TextView>(Resource.Id.itemExchangeListGlobalStatus);
            TextView txtGlobalPrice = row.FindViewById<TextView>(Resource.Id.itemExchangeListGlobalPrice);
            TextView txtGlobalSnap = row.FindViewById<TextView>(Resource.Id.itemExchangeListGlobalSnap);

            string seaPrice = MyHelperClass.moneyFormator(mItems[position].EXCHANGE_SEA_PRICE) + " Z";

            // Shows the day, short month name, year and 24-hour time in brackets. The check below
            // may replace it with "(Not Found)".
            string seaTime = "(" + mItems[position].EXCHANGE_SEA_LATEST_TIME.ToString("dd MMM yyyy HH:mm") + ")";

            double seaChange = mItems[position].EXCHANGE_SEA_CHANGE;

            // Only positive values get an explicit "+". For example, 3.456 becomes "+3.46%", -1.2
            // becomes "-1.20%" and 0 becomes "0.00%". N2 also inserts the current culture's group
            // separators.
            string seastatus = seaChange > 0 ? "+" + seaChange.ToString("N2") + "%" : seaChange.ToString("N2") + "%";

            string globalPrice = MyHelperClass.moneyFormator(mItems[position].EXCHANGE_GLOBAL_PRICE) + " Z";

            string globalTime = "(" + mItems[position].EXCHANGE_GLOBAL_LATEST_TIME.ToString("dd MMM yyyy HH:mm") + ")";

            double globalChange = mItems[position].EXCHANGE_GLOBAL_CHANGE;

            string globalstatus = globalChange > 0 ? "+" + globalChange.ToString("N2") + "%" : globalChange.ToString("N2") + "%";

            // A DateTime missing from the JSON stays at DateTime.MinValue, so the row shows
            // "(Not Found)" for it.
            if (mItems[position].EXCHANGE_SEA_LATEST_TIME == DateTime.MinValue) {
                seaTime = "(Not Found)";
            }

            if (mItems[position].EXCHANGE_GLOBAL_LATEST_TIME == DateTime.MinValue) {
                globalTime = "(Not Found)";
            }

            // Populate your row here
            txtTitle.Text = mItems[position].EXCHANGE_NAME;
            // Each status and price cell holds two lines: the label or price on top, and the
            // change or timestamp underneath.
            txtSEAStatus.Text = "SEA" + "\n" + seastatus;
            txtSEAPrice.Text = seaPrice + "\n" + seaTime;
            // Invisible rather than Gone keeps the snap marker's space, so rows line up whether or
            // not it shows.
            txtSEASnap.Visibility = mItems[position].EXCHANGE_SEA_SNAP ? ViewStates.Visible : ViewStates.Invisible;
            txtGlobalStatus.Text = "Global" + "\n" + globalstatus;
            txtGlobalPrice.Text = globalPrice + "\n" + globalTime;
            txtGlobalSnap.Visibility = mItems[position].EXCHANGE_GLOBAL_SNAP ? ViewStates.Visible : ViewStates.Invisible;

            return row;
        }
    }
}
