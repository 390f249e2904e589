/*
 * Downloads the monster table as JSON, turns each row with a non-zero id into a MonsterDBClass in
 * myMonsterList, and shows it in a ListView. The filter button and row taps are held back until
 * that load succeeds. The filter dialog rebuilds its spinner choices from the loaded rows,
 * restores the last saved choices from the selected* fields, and on apply writes a filtered,
 * sorted copy to myTempMonsterList. listUsed records which of the two lists the adapter shows, so
 * row taps read the same list that is on screen.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Android.App;
using Android.OS;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using Microcharts;
using Microcharts.Droid;
using Newtonsoft.Json;
using SkiaSharp;
using Square.Picasso;


namespace ROMHelper
{
    public class FragmentMonsterDB : Fragment
    {
        /// <summary>
        /// Disabled and hidden in OnCreateView and shown again only after a download has been
        /// parsed, so the filter dialog never opens on an empty list.
        /// </summary>
        Button btnFilter;
        ProgressBar pbAPI;
        ListView myList;

        /// <summary>
        /// myMonsterList holds every parsed row and is never filtered. myTempMonsterList holds the
        /// result of the latest filter and is rebuilt from myMonsterList on each apply.
        /// </summary>
        List<MonsterDBClass> myMonsterList, myTempMonsterList;
        MonsterDBListViewAdapter myAdapter;

        /// <summary>
        /// Shared by the filter dialog and the detail dialog, and holds whichever was created last.
        /// </summary>
        AlertDialog myAlert;
        System.Uri mUrl;
        WebClient clientData;

        sheetToJSONClass savedMRoot;

        int listUsed = 1; //MonsterList:1 TempMonsterList:2

        string selectedName = "";
        /// <summary>
        /// Only selectedLevel2 is given 999 here, so selectedLevel1 starts at the int default of 0.
        /// The starting range is therefore 0 to 999, the same values the dialog treats as "no
        /// limit".
        /// </summary>
        int selectedLevel1, selectedLevel2 = 999;
        /// <summary>
        /// "All" in a spinner field and "" in a text field mean that criterion is not applied.
        /// </summary>
        string selectedType = "All";
        string selectedSize = "All";
        string selectedRace = "All";
        string selectedElement = "All";
        string selectedLocation = "";
        string selectedItem = "";
        string selectedSortBy = "Level";
        string selectedSortBy2 = "Ascending";

        /// <summary>
        /// Rebuilt by the getFilter* methods each time the filter dialog opens. Position n in each
        /// list is position n in its spinner, which is how the spinner choices are mapped back to
        /// strings.
        /// </summary>
        List<string> filterTypeList;
        List<string> filterSizeList;
        List<string> filterRaceList;
        List<string> filterElementList;
        List<string> filterSortByList, filterSortByList2;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.Fragment_MonsterDB, container, false);

            // The filter button's handler is attached here, but the button stays disabled below
            // until data has been loaded.
            btnFilter = view.FindViewById<Button>(Resource.Id.mBtnFilter);
            btnFilter.Click += BtnFilter_Click;

            pbAPI = view.FindViewById<ProgressBar>(Resource.Id.mListPbAPI);

            myMonsterList = new List<MonsterDBClass>();
            myList = view.FindViewById<ListView>(Resource.Id.mLV);
            myList.ItemClick += MyList_ItemClick;

            // Row taps and filtering need myMonsterList to be filled, so both stay off until
            // ClientData_DownloadDataCompleted turns them on.
            btnFilter.Enabled = false;
            btnFilter.Visibility = ViewStates.Gone;
            myList.Clickable = false;

            // Starts the download. The list is empty until the completion handler runs.
            loadMonsterList();

            return view;
        }

        void loadMonsterList()
        {
            //checkIf have internet
            if (MyHelperClass.isOnline())
            {
                // The spinner is shown only when online. When offline nothing is requested, and
                // the filter button stays hidden for the life of this view.
                pbAPI.Visibility = ViewStates.Visible;

                clientData = new WebClient();
                mUrl = new System.Uri("https://script.google.com/macros/s/YOUR_SCRIPT_ID/exec?sheetID=YOUR_MONSTER_SHEET_ID&sheetName=monster");
                clientData.DownloadDataAsync(mUrl);
                clientData.DownloadDataCompleted += ClientData_DownloadDataCompleted;
            }
        }

        void ClientData_DownloadDataCompleted(object sender, DownloadDataCompletedEventArgs e)
        {
            try
            {
                // Reading e.Result throws when the download failed or was cancelled. That
                // exception, or any parse error, ends in the catch block.
                string jsonString = System.Text.Encoding.UTF8.GetString(e.Result);
                sheetToJSONClass myRoot = JsonConvert.DeserializeObject<sheetToJSONClass>(jsonString);
                // Keeps the parsed root in a field. The monster list itself is built from the rows
                // below.
                savedMRoot = myRoot; //save ref

                foreach (var item in myRoot.rows)
                {
                    // Rows whose monster_id is 0 are left out of myMonsterList, and so out of the
                    // list, the filter and the spinner choices.
                    if(item.monster_id != 0)
                    {
                        myMonsterList.Add(new MonsterDBClass()
                        {
                            MONSTER_ID = item.monster_id,
                            MONSTER_NAME = item.monster_name,
                            MONSTER_LEVEL = item.monster_level,
                            MONSTER_HP = item.monster_hp,
                            MONSTER_TYPE = item.monster_type,
                            MONSTER_RACE = item.monster_race,
                            MONSTER_ELEMENT = item.monster_element,
                            MONSTER_SIZE = item.monster_size,
                            MONSTER_BASE_EXP = item.monster_base_exp,
                            MONSTER_JOB_EXP = item.monster_job_exp,
                            MONSTER_ATK = item.monster_atk,
                            MONSTER_MATK = item.monster_matk,
                            MONSTER_DEF = item.monster_def,
                            MONSTER_MDEF = item.monster_mdef,
                            MONSTER_ATK_SPEED = item.monster_atk_speed,
                            MONSTER_LOCATION = item.monster_location,
                            MONSTER_HIT = item.monster_hit,
                            MONSTER_FLEE = item.monster_flee,
                            MONSTER_MOVE_SPEED = item.monster_move_speed,
                            MONSTER_DROP = item.monster_drop,
                            MONSTER_CARD_EFFECT = item.monster_card_effect,
                            MONSTER_IMAGE = item.monster_image,
                            MONSTER_CARD_IMAGE = item.monster_card_image,
                        });
                    }
                }

                // Binds the full list. listUsed is not touched, so taps read myMonsterList until a
                // filter is applied.
                updateList();

                // Turned on only after a successful parse. The catch path hides the spinner but
                // leaves the button disabled and hidden.
                btnFilter.Enabled = true;
                btnFilter.Visibility = ViewStates.Visible;
                myList.Clickable = true;
                pbAPI.Visibility = ViewStates.Gone;

            }
            catch (Exception ex)
            {
                // On failure nothing is retried here, and the filter stays unavailable.
                MyHelperClass.msgBoxLong("Please try again");
                pbAPI.Visibility = ViewStates.Gone;
            }
        }

        private void updateList()
        {
            // Builds a new adapter on myMonsterList each time rather than notifying an existing
            // one.
            myAdapter = new MonsterDBListViewAdapter(Application.Context, myMonsterList);
            myList.Adapter = myAdapter;
        }

        private void BtnFilter_Click(object sender, EventArgs e)
        {
            List<MonsterDBClass> mList = new List<MonsterDBClass>();

            if (listUsed == 1)
            {
                mList = myMonsterList;
            }
            else
            {
                mList = myTempMonsterList;
            }

            try
            {
                // A fresh dialog view is inflated on every click, so the apply handler below is
                // attached to a new button each time and is not stacked.
                LayoutInflater inflater = LayoutInflater.From(Activity);
                var view = inflater.Inflate(Resource.Layout.ListLayout_MonsterDB_Filter, null);
                var alertDialogBuilder = new AlertDialog.Builder(Activity);
                alertDialogBuilder.SetView(view);

                //control
                EditText etFilterName = view.FindViewById<EditText>(Resource.Id.mFilterEtName);
                EditText etFilterLevel1 = view.FindViewById<EditText>(Resource.Id.mFilterEtLevel1);
                EditText etFilterLevel2 = view.FindViewById<EditText>(Resource.Id.mFilterEtLevel2);

                // The getFilter* calls that fill these spinners also refill the filter*List
                // fields. The restore block and the apply handler index into those fields, so the
                // adapters must be set first.
                Spinner spFilterType = view.FindViewById<Spinner>(Resource.Id.mFilterSpType);
                Spinner spFilterSize = view.FindViewById<Spinner>(Resource.Id.mFilterSpSize);
                Spinner spFilterRace = view.FindViewById<Spinner>(Resource.Id.mFilterSpRace);
                Spinner spFilterElement = view.FindViewById<Spinner>(Resource.Id.mFilterSpElement);

                EditText etFilterLocation = view.FindViewById<EditText>(Resource.Id.mFilterEtLocation);
                EditText etFilterItem = view.FindViewById<EditText>(Resource.Id.mFilterEtItem);
                Spinner spFilterSortBy = view.FindViewById<Spinner>(Resource.Id.mFilterSpSortBy);
                Spinner spFilterSortBy2 = view.FindViewById<Spinner>(Resource.Id.mFilterSpSortBy2);
                Button btnFilterApply = view.FindViewById<Button>(Resource.Id.mBtnFilter);

                //setup spinner
                spFilterType.Adapter = new ArrayAdapter(Activity, Android.Resource.Layout.SimpleSpinnerDropDownItem, getFilterType());
                spFilterSize.Adapter = new ArrayAdapter(Activity, Android.Resource.Layout.SimpleSpinnerDropDownItem, getFilterSize());
                spFilterRace.Adapter = new ArrayAdapter(Activity, Android.Resource.Layout.SimpleSpinnerDropDownItem, getFilterRace());
                spFilterElement.Adapter = new ArrayAdapter(Activity, Android.Resource.Layout.SimpleSpinnerDropDownItem, getFilterElement());
                spFilterSortBy.Adapter = new ArrayAdapter(Activity, Android.Resource.Layout.SimpleSpinnerDropDownItem, getFilterSortBy());
                spFilterSortBy2.Adapter = new ArrayAdapter(Activity, Android.Resource.Layout.SimpleSpinnerDropDownItem, getFilterSortBy2());

                //load last save
                if (selectedName != "")
                {
                    etFilterName.Text = selectedName;
                }
                // A saved minimum of 0 cannot be told apart from "unset", so both leave the box
                // empty. Likewise, a maximum of 999 leaves its box empty.
                if (selectedLevel1 != 0)
                {
                    etFilterLevel1.Text = selectedLevel1.ToString();
                }
                if (selectedLevel2 != 999)
                {
                    etFilterLevel2.Text = selectedLevel2.ToString();
                }
                // Only values that differ from the default are restored. IndexOf looks the saved
                // string up in the list just rebuilt from the current rows.
                if (selectedType != "All")
                {
                    spFilterType.SetSelection(filterTypeList.IndexOf(selectedType));
                }
                if (selectedSize != "All")
                {
                    spFilterSize.SetSelection(filterSizeList.IndexOf(selectedSize));
                }
                if (selectedRace != "All")
                {
                    spFilterRace.SetSelection(filterRaceList.IndexOf(selectedRace));
                }
                if (selectedElement != "All")
                {
                    spFilterElement.SetSelection(filterElementList.IndexOf(selectedElement));
                }
                if (selectedLocation != "")
                {
                    etFilterLocation.Text = selectedLocation;
                }
                if (selectedItem != "")
                {
                    etFilterItem.Text = selectedItem;
                }
                if (selectedSortBy != "Level")
                {
                    spFilterSortBy.SetSelection(filterSortByList.IndexOf(selectedSortBy));
                }
                if (selectedSortBy2 != "Ascending")
                {
                    spFilterSortBy2.SetSelection(filterSortByList2.IndexOf(selectedSortBy2));
                }

                // Runs only when Apply is tapped. It saves the dialog's choices, filters, sorts,
                // shows the result and closes the dialog.
                btnFilterApply.Click += (senderBtn, eBtn) =>
                {
                    MyHelperClass.interstitialAdIncrement(FragmentManager);

                    // An empty box falls back to 0 or 999. Anything that is not an integer is
                    // refused with a message, and the filter stays as it was.
                    int level1 = 0, level2 = 999;
                    // Example: Level1 empty and Level2 "50" leave level1 at 0 and parse level2 as
                    // 50, which keeps levels 0 to 50. Because of the short circuit, a bad Level1
                    // is reported before Level2 is looked at.
                    if ((etFilterLevel1.Text != "" && !int.TryParse(etFilterLevel1.Text, out level1)) || (etFilterLevel2.Text != "" && !int.TryParse(etFilterLevel2.Text, out level2)))
                    {
                        MyHelperClass.msgBoxShort("Level must be a whole number");
                        return;
                    }

                    // Saved to fields so the next opening of the dialog shows the same choices.
                    selectedName = etFilterName.Text;
                    selectedLevel1 = level1;
                    selectedLevel2 = level2;
                    // SelectedItemPosition is turned back into its string through the list that
                    // fed that spinner.
                    selectedType = filterTypeList[spFilterType.SelectedItemPosition];
                    selectedSize = filterSizeList[spFilterSize.SelectedItemPosition];
                    selectedRace = filterRaceList[spFilterRace.SelectedItemPosition];
                    selectedElement = filterElementList[spFilterElement.SelectedItemPosition];
                    selectedLocation = etFilterLocation.Text;
                    selectedItem = etFilterItem.Text;
                    selectedSortBy = filterSortByList[spFilterSortBy.SelectedItemPosition];
                    selectedSortBy2 = filterSortByList2[spFilterSortBy2.SelectedItemPosition];

                    //filterData
                    myTempMonsterList = new List<MonsterDBClass>(myMonsterList);

                    // Walks backwards so that RemoveAt(i) does not shift items that are still to
                    // be checked. The else-if chain removes each item at most once, at the first
                    // criterion it fails.
                    for (int i = myTempMonsterList.Count - 1; i >= 0; i-- )
                    {
                        // Case-insensitive substring match. An empty name is contained in every
                        // string, so it keeps every row, e.g. "por" keeps both "Poring" and
                        // "Poporing".
                        if ( !myTempMonsterList[i].MONSTER_NAME.ToLower().Contains(selectedName.ToLower()))
                        {
                            myTempMonsterList.RemoveAt(i);
                        }
                        else if(myTempMonsterList[i].MONSTER_LEVEL < selectedLevel1 || myTempMonsterList[i].MONSTER_LEVEL > selectedLevel2)
                        {
                            // The level range is inclusive at both ends: with 10 and 20, levels 10
                            // and 20 stay and 9 and 21 are removed.
                            myTempMonsterList.RemoveAt(i);
                        }
                        else if (selectedType != "All" && !myTempMonsterList[i].MONSTER_TYPE.Contains(selectedType))
                        {
                            // Type, size, race and element are case-sensitive substring tests
                            // against the exact spinner string. They are skipped when "All" is
                            // chosen.
                            myTempMonsterList.RemoveAt(i);
                        }
                        else if (selectedSize != "All" && !myTempMonsterList[i].MONSTER_SIZE.Contains(selectedSize))
                        {
                            myTempMonsterList.RemoveAt(i);
                        }
                        else if (selectedRace != "All" && !myTempMonsterList[i].MONSTER_RACE.Contains(selectedRace))
                        {
                            myTempMonsterList.RemoveAt(i);
                        }
                        else if (selectedElement != "All" && !myTempMonsterList[i].MONSTER_ELEMENT.Contains(selectedElement))
                        {
                            myTempMonsterList.RemoveAt(i);
                        }
                        else if (!myTempMonsterList[i].MONSTER_LOCATION.ToLower().Contains(selectedLocation.ToLower()))
                        {
                            // Location and drop use the same case-insensitive substring rule as
                            // the name, so an empty box keeps everything.
                            myTempMonsterList.RemoveAt(i);
                        }
                        else if (!myTempMonsterList[i].MONSTER_DROP.ToLower().Contains(selectedItem.ToLower()))
                        {
                            myTempMonsterList.RemoveAt(i);
                        }
                    }

                    //sortData
                    if(selectedSortBy2 == "Ascending")
                    {
                        // The strings compared here must equal the ones added in getFilterSortBy
                        // and getFilterSortBy2. A value that matches no branch leaves the order as
                        // filtering left it.
                        if (selectedSortBy == "Level")
                        {
                            // List.Sort is not stable, so monsters with equal keys may come out in
                            // any order relative to each other.
                            myTempMonsterList.Sort((a, b) => a.MONSTER_LEVEL.CompareTo(b.MONSTER_LEVEL));
                        }
                        else if (selectedSortBy == "HP")
                        {
                            myTempMonsterList.Sort((a, b) => a.MONSTER_HP.CompareTo(b.MONSTER_HP));
                        }
                        else if (selectedSortBy == "Base EXP")
                        {
                            myTempMonsterList.Sort((a, b) => a.MONSTER_BASE_EXP.CompareTo(b.MONSTER_BASE_EXP));
                        }
                        else if (selectedSortBy == "Job EXP")
                        {
                            myTempMonsterList.Sort((a, b) => a.MONSTER_JOB_EXP.CompareTo(b.MONSTER_JOB_EXP));
                        }
                    }
                    else if(selectedSortBy2 == "Descending")
                    {
                        if (selectedSortBy == "Level")
                        {
                            // Descending is the same comparison with a and b swapped.
                            myTempMonsterList.Sort((a, b) => b.MONSTER_LEVEL.CompareTo(a.MONSTER_LEVEL));
                        }
                        else if (selectedSortBy == "HP")
                        {
                            myTempMonsterList.Sort((a, b) => b.MONSTER_HP.CompareTo(a.MONSTER_HP));
                        }
                        else if (selectedSortBy == "Base EXP")
                        {
                            myTempMonsterList.Sort((a, b) => b.MONSTER_BASE_EXP.CompareTo(a.MONSTER_BASE_EXP));
                        }
                        else if (selectedSortBy == "Job EXP")
                        {
                            myTempMonsterList.Sort((a, b) => b.MONSTER_JOB_EXP.CompareTo(a.MONSTER_JOB_EXP));
                        }
                    }

                    // Switches the adapter to the filtered list and sets listUsed to 2, so later
                    // row taps index myTempMonsterList.
                    updateSearchList(myTempMonsterList);
                    // myAlert is read when Apply is tapped, after the assignment below has run, so
                    // it refers to this dialog unless another one was created in between.
                    myAlert.Cancel();
                };

                //popup
                myAlert = alertDialogBuilder.Create();
                // Created after the handler is attached, so the Apply button is ready as soon as
                // the dialog appears.
                myAlert.Show();
            }
            catch (Exception ex)
            {

            }
        }

        void updateSearchList(List<MonsterDBClass> mList)
        {
            // Nothing in this class sets listUsed back to 1, so after the first filter, taps and
            // filters keep reading myTempMonsterList.
            listUsed = 2;
            // A new adapter is built for each result list.
            myAdapter = new MonsterDBListViewAdapter(Application.Context, mList);
            myList.Adapter = myAdapter;
        }

        void MyList_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // Each tap counts toward the interstitial ad before the detail dialog is built.
            MyHelperClass.interstitialAdIncrement(FragmentManager);

            List<MonsterDBClass> mList = new List<MonsterDBClass>();

            // Picks the list that the current adapter was built from, so e.Position (the row index
            // on screen) points at the same monster in mList.
            if (listUsed == 1)
            {
                mList = myMonsterList;
            }
            else
            {
                mList = myTempMonsterList;
            }

            try
            {
                LayoutInflater inflater = LayoutInflater.From(Activity);
                var view = inflater.Inflate(Resource.Layout.ListLayout_MonsterDB, null);
                var alertDialogBuilder = new AlertDialog.Builder(Activity);
                alertDialogBuilder.SetView(view);

                // The detail layout is inflated fresh for each tap and filled from the tapped row.
                TextView tvTitle = view.FindViewById<TextView>(Resource.Id.mMonStatus_Title);
                ImageView ivIcon = view.FindViewById<ImageView>(Resource.Id.mMonStatus_Icon);

                TextView tvType, tvSize, tvLocation, tvDrop, tvEffect, tvDetail, tvBaseStats, tvJobStats;
                tvType = view.FindViewById<TextView>(Resource.Id.mMonStatus_Type);
                tvSize = view.FindViewById<TextView>(Resource.Id.mMonStatus_Size);
                tvDetail = view.FindViewById<TextView>(Resource.Id.mMonStatus_Level);
                tvBaseStats = view.FindViewById<TextView>(Resource.Id.mMonStatus_BaseStats);
                tvJobStats = view.FindViewById<TextView>(Resource.Id.mMonStatus_JobStats);
                tvLocation = view.FindViewById<TextView>(Resource.Id.mMonStatus_Location);
                tvDrop = view.FindViewById<TextView>(Resource.Id.mMonStatus_Drop);
                tvEffect = view.FindViewById<TextView>(Resource.Id.mMonStatus_CardEffect);

                tvTitle.Text = mList[e.Position].MONSTER_NAME;

                // Placeholder n takes the (n+1)th argument below, so the labels and the field
                // order must change together.
                string myDetail = string.Format
                    (
                        "Level: {0}\n\n" +
                        "Type: {1}\n" +
                        "Race: {2}\n" +
                        "Element: {3}\n" +
                        "Size: {4}\n\n" +
                        "Base EXP: {5}\n" +
                        "Job EXP: {6}\n\n" +
                        "ATK: {7}\n" +
                        "MATK: {8}\n" +
                        "DEF: {9}\n" +
                        "MDEF: {10}\n" +
                        "HP: {11}\n" +
                        "Hit: {12}\n" +
                        "Flee: {13}\n" +
                        "Atk Speed: {14}\n" +
                        "Move Speed: {15}"
                        ,
                        mList[e.Position].MONSTER_LEVEL,
                        mList[e.Position].MONSTER_TYPE,
                        mList[e.Position].MONSTER_RACE,
                        mList[e.Position].MONSTER_ELEMENT,
                        mList[e.Position].MONSTER_SIZE,
                        mList[e.Position].MONSTER_BASE_EXP,
                        mList[e.Position].MONSTER_JOB_EXP,
                        mList[e.Position].MONSTER_ATK,
                        mList[e.Position].MONSTER_MATK,
                        mList[e.Position].MONSTER_DEF,
                        mList[e.Position].MONSTER_MDEF,
                        mList[e.Position].MONSTER_HP,
                        mList[e.Position].MONSTER_HIT,
                        mList[e.Position].MONSTER_FLEE,
                        mList[e.Position].MONSTER_ATK_SPEED,
                        mList[e.Position].MONSTER_MOVE_SPEED
                    );

                tvDetail.Text = myDetail;
                // Drop, card effect and location are shown as raw text, apart from the stats
                // block.
                tvDrop.Text = mList[e.Position].MONSTER_DROP;
                tvEffect.Text = mList[e.Position].MONSTER_CARD_EFFECT;
                tvLocation.Text = mList[e.Position].MONSTER_LOCATION;

                // "Blank" or an empty cell (which Picasso refuses) in the card image column means
                // the monster has no card image. The icon is then given the Blank drawable, which
                // is looked up by name through reflection, and hidden.
                if (!string.IsNullOrWhiteSpace(mList[e.Position].MONSTER_CARD_IMAGE) && mList[e.Position].MONSTER_CARD_IMAGE != "Blank")
                {
                    // Picasso fetches the URL in the background and places the image into ivIcon
                    // when it arrives.
                    Picasso.With(Application.Context).Load(mList[e.Position].MONSTER_CARD_IMAGE).Into(ivIcon);
                    ivIcon.Visibility = ViewStates.Visible;
                }
                else
                {
                    ivIcon.SetImageResource((int)typeof(Resource.Drawable).GetField("Blank").GetValue(null));
                    ivIcon.Visibility = ViewStates.Gone;
                }

                //popup
                myAlert = alertDialogBuilder.Create();
                myAlert.Show();
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Builds the type spinner choices: "All" first, then each distinct MONSTER_TYPE in the
        /// order it first appears. Example: types A, B, A give All, A, B. The inner loop scans the
        /// growing list for every monster. The result is also stored in filterTypeList for the
        /// restore and apply steps.
        /// </summary>
        List<string> getFilterType()
        {
            filterTypeList = new List<string>();
            filterTypeList.Add("All");
            for (int i = 0; i < myMonsterList.Count; i++)
            {
                bool exist = false;
                for (int j = 0; j < filterTypeList.Count; j++)
                {
                    if (filterTypeList[j] == myMonsterList[i].MONSTER_TYPE)
                    {
                        exist = true;
                    }
                }
                if (!exist)
                {
                    filterTypeList.Add(myMonsterList[i].MONSTER_TYPE);
                }
            }
            return filterTypeList;
        }

        /// <summary>
        /// Same construction for sizes: "All", then distinct sizes in first-seen order, also kept
        /// in filterSizeList.
        /// </summary>
        List<string> getFilterSize()
        {
            filterSizeList = new List<string>();
            filterSizeList.Add("All");
            for (int i = 0; i < myMonsterList.Count; i++)
            {
                bool exist = false;
                for (int j = 0; j < filterSizeList.Count; j++)
                {
                    if (filterSizeList[j] == myMonsterList[i].MONSTER_SIZE)
                    {
                        exist = true;
                    }
                }
                if (!exist)
                {
                    filterSizeList.Add(myMonsterList[i].MONSTER_SIZE);
                }
            }
            return filterSizeList;
        }

        /// <summary>
        /// Same construction for races, kept in filterRaceList. A race spelled "All" would not be
        /// added twice.
        /// </summary>
        List<string> getFilterRace()
        {
            filterRaceList = new List<string>();
            filterRaceList.Add("All");
            for (int i = 0; i < myMonsterList.Count; i++)
            {
                bool exist = false;
                for (int j = 0; j < filterRaceList.Count; j++)
                {
                    if (filterRaceList[j] == myMonsterList[i].MONSTER_RACE)
                    {
                        exist = true;
                    }
                }
                if (!exist)
                {
                    filterRaceList.Add(myMonsterList[i].MONSTER_RACE);
                }
            }
            return filterRaceList;
        }

        /// <summary>
        /// Same construction for elements, kept in filterElementList.
        /// </summary>
        List<string> getFilterElement()
        {
            filterElementList = new List<string>();
            filterElementList.Add("All");
            for (int i = 0; i < myMonsterList.Count; i++)
            {
                bool exist = false;
                for (int j = 0; j < filterElementList.Count; j++)
                {
                    if (filterElementList[j] == myMonsterList[i].MONSTER_ELEMENT)
                    {
                        exist = true;
                    }
                }
                if (!exist)
                {
                    filterElementList.Add(myMonsterList[i].MONSTER_ELEMENT);
                }
            }
            return filterElementList;
        }

        /// <summary>
        /// Fixed sort keys. The apply handler compares against these exact strings, and "Level" is
        /// the default that the restore step skips.
        /// </summary>
        List<string> getFilterSortBy()
        {
            filterSortByList = new List<string>();
            filterSortByList.Add("Level");
            filterSortByList.Add("HP");
            filterSortByList.Add("Base EXP");
            filterSortByList.Add("Job EXP");
            return filterSortByList;
        }

        /// <summary>
        /// Fixed sort directions. "Ascending" is the default that the restore step skips.
        /// </summary>
        List<string> getFilterSortBy2()
        {
            filterSortByList2 = new List<string>();
            filterSortByList2.Add("Ascending");
            filterSortByList2.Add("Descending");
            return filterSortByList2;
        }
    }
}
