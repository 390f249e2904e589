/*
 * Loads news rows from a spreadsheet endpoint chosen by the SEA or Global button and lists them
 * newest-last-row-first. It also shows the current UTC, GMT+7 and CST times once when the view is
 * created. Each load shares one myNewsList: the completion handler clears it, refills it from the
 * JSON rows, reverses it, and either binds a new adapter or notifies the existing one. Tapping a
 * row that has a link offers to share it or to open it in a viewer after any pending interstitial
 * ad.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;

namespace ROMHelper
{
    public class FragmentNews : Fragment
    {
        ProgressBar pbLoading;
        Button btnNewsSEA, btnNewsGlobal;
        TextView tvTime;
        ListView myList;

        List<NewsClass> myNewsList;
        NewsListViewAdapter myAdapter;

        /// <summary>
        /// Set to the sheet name of the last requested feed.
        /// </summary>
        string selectedNews = "News_SEA";

        System.Uri mUrl;
        WebClient clientNews;

        /// <summary>
        /// Stays 0 until the first load, so the automatic load from OnCreateView does not count
        /// toward an ad. Every later button press does.
        /// </summary>
        int loadNewsOnlyOnce;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.Fragment_News, container, false);

            pbLoading = view.FindViewById<ProgressBar>(Resource.Id.mNewsPbLoading);
            // Hidden at first. loadNewsData shows it only when a request is actually sent.
            MyHelperClass.hideProgressBar(pbLoading);
            btnNewsSEA = view.FindViewById<Button>(Resource.Id.mNewsBtnSEA);
            btnNewsGlobal = view.FindViewById<Button>(Resource.Id.mNewsBtnGlobal);

            tvTime = view.FindViewById<TextView>(Resource.Id.mTVTime);

            // Both buttons reload through the same path, and only the sheet name differs.
            btnNewsSEA.Click += (sender, e) =>
            {
                loadNewsData("News_SEA");
            };

            btnNewsGlobal.Click += (sender, e) =>
            {
                loadNewsData("News_Global");
            };

            myList = view.FindViewById<ListView>(Resource.Id.mLV);
            myList.ItemClick += MyList_ItemClick;

            myNewsList = new List<NewsClass>();

            loadNewsData("News_SEA");
            // Refreshes the helper's time values before they are formatted below. The text is set
            // once per view and does not update afterwards.
            MyHelperClass.refreshGameTime();

            tvTime.Text = string.Format("UTC: {0}\nGMT +7: {1}\nCST: {2}",
                MyHelperClass.utcTime.ToString("dddd, MMMM dd ' | ' hh:mm tt", CultureInfo.InvariantCulture), MyHelperClass.gmt7Time.ToString("dddd, MMMM dd ' | ' hh:mm tt", CultureInfo.InvariantCulture), MyHelperClass.cstTime.ToString("dddd, MMMM dd ' | ' hh:mm tt", CultureInfo.InvariantCulture));

            return view;
        }

        private void loadNewsData(string newsType)
        {
            if (loadNewsOnlyOnce == 1)
            {
                //show ads
                MyHelperClass.interstitialAdIncrement(FragmentManager);
            }
            loadNewsOnlyOnce = 1;

            selectedNews = newsType;
            // newsType is used as the sheet name, so "News_SEA" and "News_Global" select different
            // sheets.
            string url = "https://script.google.com/macros/s/YOUR_SCRIPT_ID/exec?sheetID=YOUR_NEWS_SHEET_ID&sheetName=" + newsType;

            //checkIf have internet
            if (MyHelperClass.isOnline())
            {
                MyHelperClass.showProgressBar(pbLoading);
                clientNews = new WebClient();
                mUrl = new System.Uri(url);
                clientNews.DownloadDataAsync(mUrl);
                clientNews.DownloadDataCompleted += ClientNews_DownloadDataCompleted;
            }
        }

        void ClientNews_DownloadDataCompleted(object sender, DownloadDataCompletedEventArgs e)
        {
            // Runs for every completed request, whether it succeeded or failed.
            MyHelperClass.hideProgressBar(pbLoading);
            // The list is cleared before parsing. If parsing fails, the adapter is told of the
            // empty list and the user is asked to try again.
            if (myNewsList != null)
            {
                myNewsList.Clear();
            }

            try
            {
                //read from internet
                string jsonString = System.Text.Encoding.UTF8.GetString(e.Result);
                sheetToJSONClass myRoot = JsonConvert.DeserializeObject<sheetToJSONClass>(jsonString);

                // Blank lines are added around date and title for display. news_link is stored as
                // is, and an empty one makes the row untappable.
                foreach (var item in myRoot.rows)
                {
                    myNewsList.Add(new NewsClass()
                    {
                        date = "\n" + item.news_date + "\n",
                        title = "\n" + item.news_title + "\n",
                        url = item.news_link
                    });
                }
                //if this is empty
                if (myNewsList.Count <= 0)
                {

                    // An empty sheet shows this dialog, but the empty list is still bound below.
                    MyHelperClass.alertDialogShow("Whoops!", "There is no data found.\n\nThe website might be undergoing maintenance.\n\nPlease try again in few hours.\nThank you!" + "\n\n", this.Activity);
                }

                updateList();
            }
            catch (Exception ex)
            {
                myAdapter?.NotifyDataSetChanged();
                MyHelperClass.msgBoxLong("Please try again");
            }
        }

        private void updateList()
        {
            // Reverses in place right after filling, so the last sheet row is shown first.
            myNewsList.Reverse();
            // The first successful load creates the adapter. Later loads refill the same list
            // object and only notify the existing adapter.
            if (myList.Adapter == null)
            {
                myAdapter = new NewsListViewAdapter(this.Activity, myNewsList);
                myList.Adapter = myAdapter;
            }
            else
            {
                myAdapter.NotifyDataSetChanged();
            }
        }

        void MyList_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            //check if have url
            if (string.IsNullOrEmpty(myNewsList[e.Position].url))
            {
                // Rows without a link do nothing when tapped.
                return;
            }
            // The link is read when the row is tapped, so a reload while the dialog is open does
            // not change it.
            string url = myNewsList[e.Position].url;

            //open link
            try
            {
                AlertDialog.Builder alertDialog = new AlertDialog.Builder(this.Activity);
                alertDialog.SetTitle("News");
                alertDialog.SetMessage("Sauce: \n" + myNewsList[e.Position].url + "\n\nWhat do you want to do?");
                alertDialog.SetNegativeButton("Share", delegate
                {
                    alertDialog.Dispose();
                    MyHelperClass.shareContent(this.Activity, url);
                });
                // Counts toward an ad and waits for the ad to finish before starting the view
                // intent for the link.
                alertDialog.SetPositiveButton("Open", async delegate
                {
                    alertDialog.Dispose();

                    //ads
                    MyHelperClass.interstitialAdIncrement(FragmentManager);
                    await MyHelperClass.waitInterstititalAdsFinished(FragmentManager);

                    var uri = Android.Net.Uri.Parse(url);
                    var intent = new Intent(Intent.ActionView, uri);
                    StartActivity(intent);
                });
                alertDialog.Show();
            }
            catch (Exception ex)
            {
            }
        }
    }
}
