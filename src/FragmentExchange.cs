/*
 * Searches item prices through an online exchange API and lists them, with a chart dialog for each
 * item. A search click builds the query URL from the search text and downloads JSON with
 * WebClient. The completion handler deserializes the JSON into ExchangeAPIClass[], keeps the array
 * in savedMRootExchange, flattens each item into an ExchangeClass and binds the name-sorted list
 * through ExchangeListViewAdapter. Tapping a row opens a dialog whose Week/Month spinner rebuilds
 * two line charts from the saved array for the item with the same name. Both searching and tapping
 * a row advance the interstitial ad counter through MyHelperClass.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using Microcharts;
using Java.Lang;
using Microcharts.Droid;
using Newtonsoft.Json;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Net;

namespace ROMHelper
{
    public class FragmentExchange : Fragment
    {
        private EditText etSearch;
        private Button btnSearch;
        private TextView tvSource;
        private ListView myList;
        /// <summary>
        /// Created once in OnCreateView and cleared in place on each result. The current adapter
        /// wraps this same list, so row positions index into it.
        /// </summary>
        private List<ExchangeClass> myExchangeList;
        private ExchangeListViewAdapter myAdapter;
        private ProgressBar pbAPI;
        private AlertDialog myAlert;
        /// <summary>
        /// Rebuilt by getExchangeTime each time a dialog opens. Spinner positions index into it, so
        /// it must hold the same entries, in the same order, as the spinner's adapter.
        /// </summary>
        private List<string> exchangeTimeList;

        /// <summary>
        /// Replaced on every search, so only the latest URL and client are kept in these fields.
        /// </summary>
        private System.Uri mUrl;
        private WebClient clientExchangeData;

        //temp data
        private ExchangeAPIClass[] savedMRootExchange;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflate the layout for this fragment
            View myView = inflater.Inflate(Resource.Layout.fragment_exchange, container, false);

            etSearch = myView.FindViewById<EditText>(Resource.Id.edittextExchangeSearch);
            btnSearch = myView.FindViewById<Button>(Resource.Id.btnExchangeSearch);
            btnSearch.Click += BtnSearch_Click;
            pbAPI = myView.FindViewById<ProgressBar>(Resource.Id.progressbarExchangeAPI);
            tvSource = myView.FindViewById<TextView>(Resource.Id.textViewExchangeSource);
            myExchangeList = new List<ExchangeClass>();
            myList = myView.FindViewById<ListView>(Resource.Id.lvExchange);
            myList.ItemClick += MyList_ItemClick;

            // Renders the source credit as a tappable link, since LinkMovementMethod is what makes
            // the anchor respond to taps. If building it throws, plain text with the address is
            // shown instead.
            try
            {
                string sourceName = "romexchange.com";
                string sourceLink = "https://www.romexchange.com/";
                tvSource.TextFormatted = Android.Text.Html.FromHtml("Powered by <a href=\"" + sourceLink +
                                                                    "\">" +
                                                                    sourceName + "</a> ");
                tvSource.MovementMethod = LinkMovementMethod.Instance;
            }
            catch (System.Exception e1)
            {
                tvSource.Text = "Powered by\nhttps://www.romexchange.com/";
            }

            return myView;
        }

        private void BtnSearch_Click(object sender, EventArgs e)
        {
            // Only an exactly empty box is rejected. Whitespace-only text passes and is sent as
            // the query.
            if (etSearch.Text == "")
            {
                MyHelperClass.msgBoxLong("Search box cannot be empty");
                return;
            }

            MyHelperClass.closeAllKeyboard(Activity);

            // When offline, nothing is searched and no message is shown. The ad counter also
            // advances only for searches that go out.
            if (MyHelperClass.isOnline())
            {
                MyHelperClass.interstitialAdIncrement(FragmentManager);

                pbAPI.Visibility = ViewStates.Visible;

                clientExchangeData = new WebClient();
                // EscapeDataString percent-encodes the search text, so spaces and characters such
                // as & or ? cannot break the query. The exact and range parameters are fixed; the
                // chart code later reads only the month series.
                mUrl = new System.Uri("https://www.romexchange.com/api?item=" + System.Uri.EscapeDataString(etSearch.Text) + "&exact=false&range=month");

                clientExchangeData.DownloadDataAsync(mUrl);
                clientExchangeData.DownloadDataCompleted += ClientExchangeData_DownloadDataCompleted;
            }
        }

        private void ClientExchangeData_DownloadDataCompleted(object sender, DownloadDataCompletedEventArgs e)
        {
            // Get the response from server (JSON Data)

            try
            {
                // Reading e.Result throws if the download failed or was cancelled. That, any JSON
                // parse error and any missing block below all land in the outer catch as "No data
                // found".
                string rawJSON = System.Text.Encoding.UTF8.GetString(e.Result);

                // JSON nulls are skipped and leave the C# defaults in place. For example, a null
                // latest_time stays DateTime.MinValue, which the adapter shows as "(Not Found)".
                JsonSerializerSettings jsonSetting = new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore
                };

                // A JSON null body deserializes to null, and the foreach below then throws into
                // the same catch.
                ExchangeAPIClass[] mRootExchange = JsonConvert.DeserializeObject<ExchangeAPIClass[]>(rawJSON, jsonSetting);

                // Kept for the chart dialog, which reads the full series of the tapped item from
                // this array rather than from the flattened list.
                savedMRootExchange = mRootExchange;

                // Cleared, not replaced, so the list object stays the same one the rows index
                // into.
                if (myExchangeList != null)
                {
                    myExchangeList.Clear();
                }

                // Use the model
                foreach (ExchangeAPIClass exchange in mRootExchange)
                {
                    //SEA
                    string name = exchange.name;
                    // Stays "Blank" when image is null, because the ToString call then throws and
                    // the catch leaves the default.
                    string image = "Blank";
                    try
                    {
                        image = exchange.image.ToString();
                    }
                    catch (System.Exception e4)
                    {
                    }


                    // These reads are not guarded: a missing sea block throws, aborting the whole
                    // loop and showing "No data found" for every item.
                    int sea_latest = exchange.sea.latest;
                    DateTime sea_latest_time = exchange.sea.latest_time;

                    // Three attempts, each overwriting the last, so the flag comes from the last
                    // point of the last series that has one, checked in week, month, all order. An
                    // empty or missing series throws and keeps the earlier value. Example: week
                    // ends with snap true, month is missing and all is empty, so the result is
                    // true.
                    bool sea_snap = false;
                    try
                    {
                        sea_snap = exchange.sea.week.data[exchange.sea.week.data.Count - 1].snap;
                    }
                    catch (System.Exception e2)
                    {

                    }
                    try
                    {
                        sea_snap = exchange.sea.month.data[exchange.sea.month.data.Count - 1].snap;
                    }
                    catch (System.Exception e3)
                    {

                    }
                    try
                    {
                        sea_snap = exchange.sea.all.data[exchange.sea.all.data.Count - 1].snap;
                    }
                    catch (System.Exception e4)
                    {

                    }

                    // Only the month change is shown; a missing month block throws like the latest
                    // fields above.
                    double sea_change = exchange.sea.month.change;


                    //Global
                    int global_latest = exchange.global.latest;
                    DateTime global_latest_time = exchange.global.latest_time;

                    // Same week, month, all overwrite order as the SEA flag, so the all-time
                    // series wins when it has points.
                    bool global_snap = false;
                    try
                    {
                        global_snap = exchange.global.week.data[exchange.global.week.data.Count - 1].snap;
                    }
                    catch (System.Exception e2)
                    {

                    }
                    try
                    {
                        global_snap = exchange.global.month.data[exchange.global.month.data.Count - 1].snap;
                    }
                    catch (System.Exception e3)
                    {

                    }
                    try
                    {
                        global_snap = exchange.global.all.data[exchange.global.all.data.Count - 1].snap;
                    }
                    catch (System.Exception e4)
                    {

                    }

                    double global_change = exchange.global.month.change;

                    myExchangeList.Add(new ExchangeClass {
                        EXCHANGE_NAME = name,
                        EXCHANGE_IMAGE = image,
                        EXCHANGE_SEA_PRICE = sea_latest,
                        EXCHANGE_SEA_LATEST_TIME = sea_latest_time,
                        EXCHANGE_SEA_SNAP = sea_snap,
                        EXCHANGE_SEA_CHANGE = sea_change,
                        EXCHANGE_GLOBAL_PRICE = global_latest,
                        EXCHANGE_GLOBAL_LATEST_TIME = global_latest_time,
                        EXCHANGE_GLOBAL_SNAP = global_snap,
                        EXCHANGE_GLOBAL_CHANGE = global_change
                    });
                }

                // updateList sorts and binds the list before the progress bar is hidden. A null
                // name makes the sort throw into the catch.
                updateList();
                pbAPI.Visibility = ViewStates.Gone;

            }
            catch (System.Exception e1)
            {
                MyHelperClass.msgBoxLong("No data found");
                pbAPI.Visibility = ViewStates.Gone;
            }
        }

        private void MyList_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // Counts a tap toward the interstitial threshold before the dialog is built.
            MyHelperClass.interstitialAdIncrement(FragmentManager);

            try
            {
                LayoutInflater li = LayoutInflater.From(Activity);
                View promptsView = li.Inflate(Resource.Layout.dialog_chart, null);

                AlertDialog.Builder alertDialogBuilder = new AlertDialog.Builder(Activity);
                alertDialogBuilder.SetView(promptsView);

                TextView tvTitle = promptsView.FindViewById<TextView>(Resource.Id.tvChartTitle);
                ChartView myChartSEA = promptsView.FindViewById<ChartView>(Resource.Id.chartviewChartSEA);
                ChartView myChartGlobal = promptsView.FindViewById<ChartView>(Resource.Id.chartviewChartGlobal);
                Spinner spTime = promptsView.FindViewById<Spinner>(Resource.Id.spChartTime);
                // getExchangeTime also resets exchangeTimeList, keeping the handler's index in
                // step with this spinner.
                spTime.Adapter = new ArrayAdapter<string>(Activity, Android.Resource.Layout.SimpleSpinnerItem, getExchangeTime());

                // e.Position indexes the same sorted list the adapter shows, so the title matches
                // the tapped row.
                tvTitle.Text = myExchangeList[e.Position].EXCHANGE_NAME;

                // The charts are drawn only inside this handler. Each spinner selection rebuilds
                // both entry lists from scratch.
                spTime.ItemSelected += (senderItemData, eItemData) =>
                {
                    string chosenTime = exchangeTimeList[spTime.SelectedItemPosition];

                    List<Entry> yAxisSEA = new List<Entry>();
                    List<Entry> yAxisGlobal = new List<Entry>();

                    foreach (ExchangeAPIClass exchange in savedMRootExchange)
                    {

                        // Matches by name, so if several saved items share a name, all their
                        // points are appended to the same two charts.
                        if (exchange.name == myExchangeList[e.Position].EXCHANGE_NAME)
                        {
                            string lineColor = "#986400";

                            if (chosenTime == "Month")
                            {
                                //SEA
                                int startCtrSEA = 7;
                                // Thins the month chart to about 7 points. The gap is floor(count
                                // / min(7, count)). With 30 points the gap is floor(4.28) = 4, so
                                // every fourth in-window point is plotted. With 5 points the gap
                                // is 1 and every point is plotted.
                                int dataCountSEA = exchange.sea.month.data.Count;
                                if (dataCountSEA < startCtrSEA)
                                {
                                    startCtrSEA = dataCountSEA;
                                }

                                decimal gapSEA;
                                try
                                {
                                    // With zero points the decimal division throws, the gap
                                    // becomes 0 and the loop below has nothing to plot.
                                    gapSEA = (decimal)dataCountSEA / startCtrSEA;
                                }
                                catch (System.Exception)
                                {
                                    gapSEA = 0;
                                }

                                int labelGapSEA = (int)System.Math.Floor(gapSEA);

                                int currentCtrSEA = 0;

                                //Global
                                int startCtrGlobal = 7;
                                // Same thinning for the Global series, computed from its own point
                                // count.
                                int dataCountGlobal = exchange.global.month.data.Count;
                                if (dataCountGlobal < startCtrGlobal)
                                {
                                    startCtrGlobal = dataCountGlobal;
                                }

                                decimal gapGlobal;
                                try
                                {
                                    gapGlobal = (decimal)dataCountGlobal / startCtrGlobal;
                                }
                                catch (System.Exception)
                                {
                                    gapGlobal = 0;
                                }

                                int labelGapGlobal = (int)System.Math.Floor(gapGlobal);
                                int currentCtrGlobal = 0;

                                foreach (var item in exchange.sea.month.data)
                                {
                                    // Only points strictly newer than 30 days before latest_time
                                    // are counted. The gap counter advances only for these points,
                                    // while the gap was computed from all points.
                                    if (item.time > exchange.sea.latest_time.AddDays(-30))
                                    {
                                        if (currentCtrSEA == 0)
                                        {
                                            yAxisSEA.Add(new Entry(item.price)
                                            {
                                                Color = SKColor.Parse(lineColor),
                                                Label = item.time.ToString("MMM d"),
                                                ValueLabel = MyHelperClass.moneyFormator(item.price)
                                            });
                                        }

                                        currentCtrSEA++;
                                        // A point is plotted whenever the counter is 0. Resetting
                                        // at the gap plots one point in every labelGapSEA. A gap
                                        // of 0 or 1 plots every point.
                                        if (currentCtrSEA >= labelGapSEA)
                                        {
                                            currentCtrSEA = 0;
                                        }
                                    }
                                }

                                foreach (var item in exchange.global.month.data)
                                {
                                    if (item.time > exchange.global.latest_time.AddDays(-30))
                                    {
                                        if (currentCtrGlobal == 0)
                                        {
                                            yAxisGlobal.Add(new Entry(item.price)
                                            {
                                                Color = SKColor.Parse(lineColor),
                                                Label = item.time.ToString("MMM d"),
                                                ValueLabel = MyHelperClass.moneyFormator(item.price)
                                            });
                                        }

                                        currentCtrGlobal++;
                                        if (currentCtrGlobal >= labelGapGlobal)
                                        {
                                            currentCtrGlobal = 0;
                                        }
                                    }
                                }
                            }

                            // Week also reads the month series, keeping every point from the last
                            // 7 days before latest_time with no thinning.
                            if (chosenTime == "Week")
                            {
                                foreach (var item in exchange.sea.month.data)
                                {
                                    if (item.time > exchange.sea.latest_time.AddDays(-7))
                                    {
                                        yAxisSEA.Add(new Entry(item.price)
                                        {
                                            Color = SKColor.Parse(lineColor),
                                            Label = item.time.ToString("MMM d"),
                                            ValueLabel = MyHelperClass.moneyFormator(item.price)
                                        });
                                    }
                                }

                                foreach (var item in exchange.global.month.data)
                                {
                                    if (item.time > exchange.global.latest_time.AddDays(-7))
                                    {
                                        yAxisGlobal.Add(new Entry(item.price)
                                        {
                                            Color = SKColor.Parse(lineColor),
                                            Label = item.time.ToString("MMM d"),
                                            ValueLabel = MyHelperClass.moneyFormator(item.price)
                                        });
                                    }
                                }

                            }
                        }

                    }

                    // New chart objects each time replace whatever the previous selection drew.
                    var chartSEA = new LineChart { Entries = yAxisSEA };
                    var chartGlobal = new LineChart { Entries = yAxisGlobal };

                    myChartSEA.Chart = chartSEA;
                    myChartGlobal.Chart = chartGlobal;
                };

                // The catch below covers only building and showing the dialog. The ItemSelected
                // handler runs later, outside this try.
                myAlert = alertDialogBuilder.Create();
                myAlert.Show();
            }
            catch (System.Exception e1)
            {
                MyHelperClass.msgBoxLong("Error, please try again later");
            }
        }

        private List<string> getExchangeTime()
        {
            exchangeTimeList = new List<string>();
            exchangeTimeList.Add("Week");
            exchangeTimeList.Add("Month");

            return exchangeTimeList;
        }

        /// <summary>
        /// Sorts by name with string.CompareTo, which follows the current culture's ordering. A new
        /// adapter on the application context is then bound each time.
        /// </summary>
        private void updateList()
        {
            myExchangeList.Sort(delegate (ExchangeClass a, ExchangeClass b)
            {
                return a.EXCHANGE_NAME.CompareTo(b.EXCHANGE_NAME);
            });
            myAdapter = new ExchangeListViewAdapter(Android.App.Application.Context, myExchangeList);
            myList.Adapter = myAdapter;
        }
    }
}
