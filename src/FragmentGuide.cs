/*
 * Shows a list of guides downloaded as JSON and opens a chosen guide either in an in-app WebView
 * or through another app. OnCreateView shows the list layout, hides the web layout and keeps the
 * list unclickable while loadGuideList fetches the sheet, which it does only when online. The
 * completion handler turns each named row into a GuideClass entry, binds the list through
 * updateList and then enables clicks. An item click shows a dialog whose Open button either calls
 * openWeb, which swaps the two layouts, or starts a view intent.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Newtonsoft.Json;
using Square.Picasso;

using Object = Java.Lang.Object;
using Uri = Android.Net.Uri;


namespace ROMHelper {

    public class FragmentGuide : Fragment {

        ProgressBar pbAPI;

        ListView myList;

        /// <summary>
        /// MyList_ItemClick indexes this list by list position. That matches the rows on screen
        /// because the adapter is built over this same list.
        /// </summary>
        List<GuideClass> myGuideList;

        GuideListViewAdapter myAdapter;

        System.Uri mUrl;
        WebClient clientData;

        /// <summary>
        /// lay1 holds the guide list and lay2 the web view. OnCreateView and openWeb keep only one
        /// of them visible.
        /// </summary>
        public View lay1, lay2;

        WebView localWebView;

        public override void OnCreate(Bundle savedInstanceState) {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {

            var view = inflater.Inflate(Resource.Layout.fragmentGuide, container, false);


            pbAPI = view.FindViewById<ProgressBar>(Resource.Id.pbAPI);

            localWebView = view.FindViewById<WebView>(Resource.Id.gashaponWebView);
            lay1 = view.FindViewById<View>(Resource.Id.linearLay1);
            lay2 = view.FindViewById<View>(Resource.Id.linearLay2);

            lay1.Visibility = ViewStates.Visible;
            lay2.Visibility = ViewStates.Gone;

            myGuideList = new List<GuideClass>();

            myList = view.FindViewById<ListView>(Resource.Id.myList);
            myList.ItemClick += MyList_ItemClick;
            // Clicks stay off until the download handler has filled the list.
            myList.Clickable = false;

            loadGuideList();

            return view;

        }

        private void loadGuideList() {

            if (MyHelperClass.isOnline()) {

                pbAPI.Visibility = ViewStates.Visible;

                clientData = new WebClient();

                mUrl = new System.Uri("https://script.google.com/macros/s/YOUR_SCRIPT_ID/exec?sheetID=YOUR_GUIDES_SHEET_ID&sheetName=Guides");
                clientData.DownloadDataAsync(mUrl);
                clientData.DownloadDataCompleted += ClientData_DownloadDataCompleted;
            }

        }

        void ClientData_DownloadDataCompleted(object sender, DownloadDataCompletedEventArgs e) {

            try {


                // A failed download makes e.Result throw. The catch hides the progress bar and
                // asks the user to try again.
                string jsonStr = Encoding.UTF8.GetString(e.Result);

                sheetToJSONClass SheetJSON = JsonConvert.DeserializeObject<sheetToJSONClass>(jsonStr);

                foreach (Row r in SheetJSON.rows) {
                    // Rows with an empty name are skipped, so they never show as blank entries.
                    // Entries are appended to the list made in OnCreateView, so a second
                    // completion adds to the existing entries.
                    if (r.guide_name != "") {
                        myGuideList.Add(new GuideClass { GUIDE_NAME = r.guide_name, GUIDE_LINK = r.guide_link, GUIDE_DESCRIPTION = r.guide_description, GUIDE_TYPE = r.guide_type });
                    }
                }


                updateList();
                myList.Clickable = true;

                pbAPI.Visibility = ViewStates.Gone;

            } catch (Exception) {
                pbAPI.Visibility = ViewStates.Gone;
                MyHelperClass.msgBoxLong("Please try again");
            }

        }

        private void updateList() {
            // Each call builds a new adapter over myGuideList and does not notify the old one.
            myAdapter = new GuideListViewAdapter(Application.Context, myGuideList);
            myList.Adapter = myAdapter;
        }

        private void MyList_ItemClick(object sender, AdapterView.ItemClickEventArgs e) {

            if (myGuideList[e.Position].GUIDE_NAME == "") {
                return;
            }

            try {


                var alertDialog = new AlertDialog.Builder(Activity);
                alertDialog.SetCancelable(true);
                alertDialog.SetTitle(myGuideList[e.Position].GUIDE_NAME);
                alertDialog.SetMessage(myGuideList[e.Position].GUIDE_DESCRIPTION);
                // The lambda captures e, so Open acts on the guide at the position that was
                // clicked when the dialog was built.
                alertDialog.SetNeutralButton("Open", (a, b) => {


                    // The ad counter goes up on each Open press, before the link opens.
                    MyHelperClass.interstitialAdIncrement(FragmentManager);

                    // Only the exact type "webview" opens inside the app. Any other value goes to
                    // an external ACTION_VIEW intent; a link that no app handles gets a message.
                    if (myGuideList[e.Position].GUIDE_TYPE == "webview") {
                        openWeb(myGuideList[e.Position].GUIDE_LINK);
                    } else {
                        Uri uri = Uri.Parse(myGuideList[e.Position].GUIDE_LINK);
                        Intent intent = new Intent(Intent.ActionView, uri);
                        try {
                            StartActivity(intent);
                        } catch (ActivityNotFoundException) {
                            MyHelperClass.msgBoxLong("No app can open this link");
                        }
                    }

                    alertDialog.Dispose();


                });

                alertDialog.Show();


            } catch (Exception) {

            }

        }

        private void openWeb(string url) {


            // Showing lay2 and hiding lay1 replaces the list with the web view.
            lay2.Visibility = ViewStates.Visible;
            lay1.Visibility = ViewStates.Gone;

            localWebView.SetWebChromeClient(new WebChromeClient());

            localWebView.Settings.DefaultZoom = WebSettings.ZoomDensity.Far;
            localWebView.Settings.SetSupportZoom(true);
            localWebView.Settings.BuiltInZoomControls = true;

            // SetInitialScale takes a percentage, so 100 shows the page at full size.
            // UseWideViewPort lets the page's viewport settings set its layout width.
            localWebView.SetInitialScale(100);
            localWebView.Settings.UseWideViewPort = true;

            localWebView.LoadUrl(url);

        }

    }
}
