/*
 * Binds a list of MonsterDBClass records to list rows, each showing the monster's image, name and
 * level. A row is inflated only when the list offers no view to recycle, and an item's id is
 * simply its position.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Square.Picasso;

namespace ROMHelper
{
    class MonsterDBListViewAdapter : BaseAdapter<MonsterDBClass>
    {
        private List<MonsterDBClass> mItems;
        private Context mContext;
        public MonsterDBListViewAdapter(Context context, List<MonsterDBClass> items)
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

        public override MonsterDBClass this[int position]
        {
            get { return mItems[position]; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View row = convertView;
            if (row == null)
            {
                row = LayoutInflater.From(mContext).Inflate(Resource.Layout.monsterDB_listView_row, null, false);
            }
            ImageView ivMonsterImage = row.FindViewById<ImageView>(Resource.Id.monsterImage_ImageView);
            TextView tvMonsterNameAndID = row.FindViewById<TextView>(Resource.Id.monsterDB_monsterName_TextView);
            TextView tvMonsterLevel = row.FindViewById<TextView>(Resource.Id.monsterDB_monsterLvl_TextView);
            
            try
            {
                // Picasso loads MONSTER_IMAGE into the row's ImageView; if that call throws, the
                // image falls back to the drawable named "Blank", looked up by reflection on
                // Resource.Drawable.
                Picasso.With(Android.App.Application.Context).Load(mItems[position].MONSTER_IMAGE).Into(ivMonsterImage);
            }
            catch (Exception)
            {
                ivMonsterImage.SetImageResource((int)typeof(Resource.Drawable).GetField("Blank").GetValue(null));
            }
            tvMonsterNameAndID.Text = mItems[position].MONSTER_NAME;
            // The level is shown with a prefix, so level 12 reads "Level: 12".
            tvMonsterLevel.Text = "Level: " + mItems[position].MONSTER_LEVEL;
            return row;
        }
    }
}
