/*
 * Runs the app's one screen: a toolbar with a left navigation drawer, and a set of page fragments
 * that are each created once and then switched by hiding every page and showing one. A drawer tap
 * picks a page by its list position, counts toward the interstitial ad for content pages, and
 * calls the matching show method. Opening settings also records which page was on screen so the
 * back button can return to it. The back button checks settings first, then the guide's second
 * layout, then asks for a second press before exiting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Android.App;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Toolbar = Android.Support.V7.Widget.Toolbar;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Content.Res;


namespace ROMHelper
{
    [Activity(Label = "ROM Helper", MainLauncher = true, Icon = "@drawable/iconApps", Theme = "@style/MyTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainActivity : AppCompatActivity
    {
        Toolbar mToolbar;
        MyActionBarDrawerToggle mDrawerToggle;
        DrawerLayout mDrawerLayout;
        ListView mLeftDrawer;
        ArrayAdapter mLeftAdapter;
        List<string> mLeftDataSet;

        /// <summary>
        /// Shared by every show, hide and refresh method; each one replaces it with a fresh
        /// transaction and commits it, so the value left here has already been committed.
        /// </summary>
        public FragmentTransaction trans;

        /// <summary>
        /// Page fragments live as long as the activity, so a page keeps its state between switches;
        /// fragmentRefresh swaps in new instances.
        /// </summary>
        FragmentAdMob fragAdMob;
        FragmentSettings fragSettings;
        FragmentNews fragNews;
        FragmentTimer fragTimer;
        FragmentExchange fragExchange;
        FragmentMonsterDB fragMonsterDB;
        FragmentExpCalculator fragExpCalculator;
        FragmentGuide fragGuide;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // The pages are made again below, so the saved fragments are not restored beside them.
            base.OnCreate(null);

            // Set our view from the "main" layout resource
            SetContentView(Resource.Layout.Main);

            // Gets the real saved state, unlike base.OnCreate, because the drawer title is
            // restored from it.
            createLeftDrawer(savedInstanceState);

            // Must run before anything reads the fragment fields, since the show methods,
            // hideAllFragment and OnBackPressed all use them.
            initializeFragment();
            showAdsFragment();

            MyHelperClass.askToReviewIncrementCtr(this);
            MyHelperClass.appUpdaterChecker(this);
            MyHelperClass.appMessageChecker(this);
        }
        private void showAdsFragment()
        {
            fragAdMob = new FragmentAdMob();
            // The banner sits in its own container, which hideAllFragment never touches, so
            // switching pages leaves it in place.
            trans = FragmentManager.BeginTransaction();
            trans.Add(Resource.Id.banner_FrameLayout, new FragmentAdMob(), "FragmentAdMob");
            trans.Commit();
        }
        private void initializeFragment()
        {
            fragSettings = new FragmentSettings();
            fragNews = new FragmentNews();
            fragTimer = new FragmentTimer();
            fragExchange = new FragmentExchange();
            fragMonsterDB = new FragmentMonsterDB();
            fragExpCalculator = new FragmentExpCalculator();
            fragGuide = new FragmentGuide();

            trans = FragmentManager.BeginTransaction();
            // Only News is added at start; every other page is added to its own container the
            // first time it is shown.
            trans.Add(Resource.Id.main_FrameLayout, fragNews, "FragmentNews");
            trans.Commit();
        }
        private void showFragmentNews()
        {
            // The hide is committed first, and committed transactions run in order, so the Show
            // below wins over that Hide for this page.
            hideAllFragment();
            MyHelperClass.setBannerAdVisibility(FragmentManager, ViewStates.Visible);

            trans = FragmentManager.BeginTransaction();
            // Add only on first show, because adding a fragment that is already added throws.
            if (!fragNews.IsAdded)
            {
                trans.Add(Resource.Id.main_FrameLayout, fragNews, "FragmentNews");
            }
            trans.Show(fragNews);
            trans.Commit();
        }
        private void showFragmentTimer()
        {
            hideAllFragment();
            MyHelperClass.setBannerAdVisibility(FragmentManager, ViewStates.Visible);

            trans = FragmentManager.BeginTransaction();
            if (!fragTimer.IsAdded)
            {
                // Each page has its own FrameLayout, so pages sit side by side and are switched by
                // Hide and Show instead of being replaced.
                trans.Add(Resource.Id.timer_FrameLayout, fragTimer, "FragmentTimer");
            }
            trans.Show(fragTimer);
            trans.Commit();
        }
        private void showFragmentExchange()
        {
            hideAllFragment();
            MyHelperClass.setBannerAdVisibility(FragmentManager, ViewStates.Visible);

            trans = FragmentManager.BeginTransaction();
            if (!fragExchange.IsAdded)
            {
                trans.Add(Resource.Id.exchange_FrameLayout, fragExchange, "FragmentExchange");
            }
            trans.Show(fragExchange);
            trans.Commit();
        }
        private void showFragmentMonsterDB()
        {
            hideAllFragment();
            MyHelperClass.setBannerAdVisibility(FragmentManager, ViewStates.Visible);

            trans = FragmentManager.BeginTransaction();
            if (!fragMonsterDB.IsAdded)
            {
                trans.Add(Resource.Id.monsterDB_FrameLayout, fragMonsterDB, "FragmentMonsterDB");
            }
            trans.Show(fragMonsterDB);
            trans.Commit();
        }
        private void showFragmentExpCalculator()
        {
            hideAllFragment();
            MyHelperClass.setBannerAdVisibility(FragmentManager, ViewStates.Visible);

            trans = FragmentManager.BeginTransaction();
            if (!fragExpCalculator.IsAdded)
            {
                trans.Add(Resource.Id.expCalculator_FrameLayout, fragExpCalculator, "FragmentExpCalculator");
            }
            trans.Show(fragExpCalculator);
            trans.Commit();
        }
        private void showFragmentGuide()
        {
            hideAllFragment();
            MyHelperClass.setBannerAdVisibility(FragmentManager, ViewStates.Visible);

            trans = FragmentManager.BeginTransaction();
            if (!fragGuide.IsAdded)
            {
                trans.Add(Resource.Id.guide_FrameLayout, fragGuide, "FragmentGuide");
            }
            // Runs only when the guide was already added: picking it again from the drawer resets
            // it to lay1 if lay2 was showing. A guide added in this same call is not touched,
            // since the Add has not run yet.
            if (fragGuide.IsAdded)
            {
                if (fragGuide.lay1.Visibility == ViewStates.Gone)
                {
                    fragGuide.lay1.Visibility = ViewStates.Visible;
                    fragGuide.lay2.Visibility = ViewStates.Gone;
                }
            }
            trans.Show(fragGuide);
            trans.Commit();
        }
        private void showFragmentSettings()
        {
            hideAllFragment();
            // Settings is the only page that hides the banner.
            MyHelperClass.setBannerAdVisibility(FragmentManager, ViewStates.Gone);

            trans = FragmentManager.BeginTransaction();
            if (!fragSettings.IsAdded)
            {
                trans.Add(Resource.Id.settings_FrameLayout, fragSettings, "FragmentSettings");
            }
            trans.Show(fragSettings);
            trans.Commit();
        }
        /// <summary>
        /// Called by every show method and by refresh, so only the page shown afterwards stays
        /// visible.
        /// </summary>
        private void hideAllFragment()
        {
            trans = FragmentManager.BeginTransaction();
            trans.Hide(fragNews);
            trans.Hide(fragTimer);
            trans.Hide(fragExchange);
            trans.Hide(fragMonsterDB);
            trans.Hide(fragExpCalculator);
            trans.Hide(fragGuide);
            trans.Hide(fragSettings);
            trans.Commit();
        }
        private void fragmentRefresh()
        {
            hideAllFragment();
            // Commit only schedules the hide, so the IsVisible checks below still see the page
            // that was on screen. That page is removed and a new instance is added in the same
            // container with the same tag; it is not hidden, so it appears in its place and loads
            // from scratch. For example, with Timer on screen only the Timer block runs.
            trans = FragmentManager.BeginTransaction();
            if (fragNews.IsVisible)
            {
                trans.Remove(fragNews);
                // The field must point at the new instance, because the show methods and
                // OnBackPressed act on these fields.
                fragNews = new FragmentNews();
                trans.Add(Resource.Id.main_FrameLayout, fragNews, "FragmentNews");
            }
            if (fragTimer.IsVisible)
            {
                trans.Remove(fragTimer);
                fragTimer = new FragmentTimer();
                trans.Add(Resource.Id.timer_FrameLayout, fragTimer, "FragmentTimer");
            }
            if (fragExchange.IsVisible)
            {
                trans.Remove(fragExchange);
                fragExchange = new FragmentExchange();
                trans.Add(Resource.Id.exchange_FrameLayout, fragExchange, "FragmentExchange");
            }
            if (fragMonsterDB.IsVisible)
            {
                trans.Remove(fragMonsterDB);
                fragMonsterDB = new FragmentMonsterDB();
                trans.Add(Resource.Id.monsterDB_FrameLayout, fragMonsterDB, "FragmentMonsterDB");
            }
            if (fragExpCalculator.IsVisible)
            {
                trans.Remove(fragExpCalculator);
                fragExpCalculator = new FragmentExpCalculator();
                trans.Add(Resource.Id.expCalculator_FrameLayout, fragExpCalculator, "FragmentExpCalculator");
            }
            if (fragGuide.IsVisible)
            {
                trans.Remove(fragGuide);
                fragGuide = new FragmentGuide();
                trans.Add(Resource.Id.guide_FrameLayout, fragGuide, "FragmentGuide");
            }
            if (fragSettings.IsVisible)
            {
                trans.Remove(fragSettings);
                fragSettings = new FragmentSettings();
                trans.Add(Resource.Id.settings_FrameLayout, fragSettings, "FragmentSettings");
            }
            trans.Commit();
        }

        private void createLeftDrawer(Bundle bundleParam)
        {
            mToolbar = FindViewById<Toolbar>(Resource.Id.toolBar);
            mDrawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawerLayout);
            mLeftDrawer = FindViewById<ListView>(Resource.Id.drawerlistLeft);

            SetSupportActionBar(mToolbar);

            // An item's position in this list is the case number in listView_itemClick, so adding
            // or moving an entry means changing the switch too.
            mLeftDataSet = new List<string>();
            //items
            mLeftDataSet.Add("News");               //0
            mLeftDataSet.Add("Exchange");           //1
            mLeftDataSet.Add("Monster Database");   //2
            mLeftDataSet.Add("Timer");              //3
            mLeftDataSet.Add("EXP Calculator");     //4
            mLeftDataSet.Add("Other");              //5
            mLeftDataSet.Add("Settings");           //6
            // Blank row used as a spacer; its click does nothing.
            mLeftDataSet.Add("");                   //7
            mLeftDataSet.Add("Exit");               //8


            mLeftAdapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleListItem1, mLeftDataSet);
            mLeftDrawer.Adapter = mLeftAdapter;

            mLeftDrawer.ItemClick += listView_itemClick;

            mDrawerToggle = new MyActionBarDrawerToggle(this, mDrawerLayout, Resource.String.openDrawer, Resource.String.closeDrawer);
            mDrawerLayout.AddDrawerListener(mDrawerToggle);

            SupportActionBar.SetHomeButtonEnabled(true);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            // Synced again in OnPostCreate so the toolbar icon matches the drawer's state.
            mDrawerToggle.SyncState();

            // "DrawerState" is written by OnSaveInstanceState; a fresh start or "Closed" gets the
            // closeDrawer title.
            if (bundleParam != null)
            {
                if (bundleParam.GetString("DrawerState") == "Opened")
                {
                    SupportActionBar.SetTitle(Resource.String.openDrawer);
                }
                else
                {
                    SupportActionBar.SetTitle(Resource.String.closeDrawer);
                }
            }
            else
            {
                SupportActionBar.SetTitle(Resource.String.closeDrawer);
            }
        }

        private void listView_itemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // The drawer closes on every tap, the blank row included.
            mDrawerLayout.CloseDrawer(mLeftDrawer);
            switch (e.Position)
            {
                case 0:
                    // Content pages count toward the interstitial ad; settings, the blank row and
                    // exit do not.
                    MyHelperClass.interstitialAdIncrement(FragmentManager);
                    showFragmentNews();
                    break;
                case 1:
                    MyHelperClass.interstitialAdIncrement(FragmentManager);
                    showFragmentExchange();
                    break;
                case 2:
                    MyHelperClass.interstitialAdIncrement(FragmentManager);
                    showFragmentMonsterDB();
                    break;
                case 3:
                    MyHelperClass.interstitialAdIncrement(FragmentManager);
                    showFragmentTimer();
                    break;
                case 4:
                    MyHelperClass.interstitialAdIncrement(FragmentManager);
                    showFragmentExpCalculator();
                    break;
                case 5:
                    MyHelperClass.interstitialAdIncrement(FragmentManager);
                    showFragmentGuide();
                    break;
                case 6:
                    // Records the page on screen before settings opens. If settings is already
                    // showing, no check matches and the earlier value stays.
                    if (fragNews.IsVisible)
                    {
                        beforeSettings = "news";
                    }
                    if (fragTimer.IsVisible)
                    {
                        beforeSettings = "timer";
                    }
                    if (fragExchange.IsVisible)
                    {
                        beforeSettings = "exchange";
                    }
                    if (fragMonsterDB.IsVisible)
                    {
                        beforeSettings = "monsterdb";
                    }
                    if (fragExpCalculator.IsVisible)
                    {
                        beforeSettings = "expcalc";
                    }
                    if (fragGuide.IsVisible)
                    {
                        beforeSettings = "guide";
                    }
                    showFragmentSettings();
                    break;
                case 7:
                    break;
                case 8:
                    // Exit ends the activity at once, without the double-press prompt.
                    this.Finish();
                    break;
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case (Resource.Id.action_refresh):
                    MyHelperClass.msgBoxLong("Refreshing Page...");
                    fragmentRefresh();
                    break;
            }
            // Every menu item, refresh included, is also passed to the drawer toggle before the
            // base handling.
            mDrawerToggle.OnOptionsItemSelected(item);
            return base.OnOptionsItemSelected(item);
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.ToolbarMenu, menu);
            return base.OnCreateOptionsMenu(menu);
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            // The drawer is attached to the left edge; the stored string is read back by
            // createLeftDrawer when the activity is created again.
            if (mDrawerLayout.IsDrawerOpen((int)GravityFlags.Left))
            {
                outState.PutString("DrawerState", "Opened");
            }
            else
            {
                outState.PutString("DrawerState", "Closed");
            }

            base.OnSaveInstanceState(outState);
        }

        protected override void OnPostCreate(Bundle savedInstanceState)
        {
            base.OnPostCreate(savedInstanceState);
            // Runs after state restore so the toolbar icon reflects whether the drawer came back
            // open.
            mDrawerToggle.SyncState();
        }

        public override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            mDrawerToggle.OnConfigurationChanged(newConfig);
        }
        /// <summary>
        /// Page that back returns to from settings; set by drawer position 6 and starts as "timer".
        /// These strings must match the ones compared in OnBackPressed.
        /// </summary>
        string beforeSettings = "timer";
        public override void OnBackPressed()
        {
            // Checks run in order: leave settings, then close the guide's second layout, and only
            // then handle exiting.
            if (fragSettings.IsVisible)
            {
                if (beforeSettings == "news")
                {
                    showFragmentNews();
                }
                if (beforeSettings == "timer")
                {
                    showFragmentTimer();
                }
                if (beforeSettings == "exchange")
                {
                    showFragmentExchange();
                }
                if (beforeSettings == "monsterdb")
                {
                    showFragmentMonsterDB();
                }
                if (beforeSettings == "expcalc")
                {
                    showFragmentExpCalculator();
                }
                if (beforeSettings == "guide")
                {
                    showFragmentGuide();
                }
            }
            else if (fragGuide.IsVisible && fragGuide.lay1.Visibility == ViewStates.Gone)
            {
                // The guide's second layout is open, so back returns to its first layout instead
                // of leaving the page.
                fragGuide.lay1.Visibility = ViewStates.Visible;
                fragGuide.lay2.Visibility = ViewStates.Gone;
            }
            else if (MyHelperClass.doubleBackToExitPressedOnce)
            {
                // Second press inside the window: the base handling runs, then the activity is
                // finished.
                base.OnBackPressed();
                this.Finish();
            }
            else
            {
                // First press sets the shared flag and clears it after 2000 ms. Presses 1.5 s
                // apart exit; presses 2.5 s apart only show the prompt again.
                MyHelperClass.doubleBackToExitPressedOnce = true;
                MyHelperClass.msgBoxShort("Press back button again to exit");
                new Handler().PostDelayed(() =>
                {
                    MyHelperClass.doubleBackToExitPressedOnce = false;
                }, 2000);
            }
        }
    }
}
