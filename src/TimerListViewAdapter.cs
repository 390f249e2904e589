/*
 * Supplies a ListView with one row per TimerClass in the list passed to the constructor. Count and
 * the indexer read that list directly. GetView reuses the recycled row when one is handed back,
 * otherwise it inflates TimerListViewRow, and then fills in the row's name, channel and trigger
 * time. The list is kept by reference, so changes the caller makes to it show up the next time
 * rows are drawn.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace ROMHelper
{
    /// <summary>
    /// One timer as stored in the "MyTimer" preferences; TIMER_ID is also its notification ID.
    /// </summary>
    class TimerClass
    {
        public string TIMER_ID { get; set; }
        public string TIMER_NAME { get; set; }
        public string TIMER_CHANNEL { get; set; }
        public DateTime TIMER_TIMETRIGGER { get; set; }
    }

    class TimerListViewAdapter : BaseAdapter<TimerClass>
    {
        private List<TimerClass> mItems;
        private Context mContext;

        public TimerListViewAdapter(Context context, List<TimerClass> items)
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
            // The ID is just the position, so it is not stable: a timer's ID changes when the list
            // is reordered or an earlier timer is removed.
            return position;
        }

        public override TimerClass this[int position]
        {
            get { return mItems[position]; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View row = convertView;

            if (row == null)
            {
                row = LayoutInflater.From(mContext).Inflate(Resource.Layout.TimerListViewRow, null, false);
            }

            TextView txtName = row.FindViewById<TextView>(Resource.Id.tvTimerRowName);
            TextView txtChannel = row.FindViewById<TextView>(Resource.Id.tvTimerRowChannel);
            TextView txtTime = row.FindViewById<TextView>(Resource.Id.tvTimerRowTime);

            // Same rounding as FragmentTimer.updateList, so a row shows expired exactly when the
            // list sorts it with the expired timers.
            int diffInMinutes = Convert.ToInt32(mItems[position].TIMER_TIMETRIGGER.Subtract(DateTime.Now).TotalMinutes);

            txtName.Text = mItems[position].TIMER_NAME;
            txtChannel.Text = mItems[position].TIMER_CHANNEL;
            // Convert.ToInt32 rounds to the nearest whole minute, with ties going to even. With 30
            // seconds left the value is 0.5, which rounds to 0, so the row already shows Expired;
            // with 90 seconds left it is 1.5, shown as 2 minutes left.
            if (diffInMinutes > 0)
            {
                txtTime.Text = mItems[position].TIMER_TIMETRIGGER.ToString("dd MMM yyyy HH:mm") + " (" + diffInMinutes + " minutes left)";
            }
            else
            {
                txtTime.Text = mItems[position].TIMER_TIMETRIGGER.ToString("dd MMM yyyy HH:mm") + " (Expired)";
            }

            return row;
        }
    }
}
