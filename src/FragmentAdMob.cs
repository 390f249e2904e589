/*
 * Hosts a banner ad and two interstitial ads, and limits how often the first interstitial is
 * shown. loadAd runs from OnCreateView: it binds the banner from the fragment_ad_stats layout and
 * creates both InterstitialAd objects. Neither interstitial is requested until OnResume or its
 * listener's OnAdClosed runs. A counter kept in the AdsData shared preferences counts calls, and
 * once it reaches maxInterstitialAdCtr the interstitial is shown if it is loaded and the counter
 * is reset. The closed flags and the current count are static, so every instance shares them.
 */
using Android.App;
using Android.Content;
using Android.Gms.Ads;
using Android.OS;
using Android.Views;

namespace ROMHelper
{
    public class FragmentAdMob : Fragment
    {
        /// <summary>
        /// Listener for mInterstitialAd. When the ad closes, it marks it closed and requests a
        /// fresh ad so a loaded one is ready for the next threshold hit.
        /// </summary>
        private class AdListener : Android.Gms.Ads.AdListener
        {
            FragmentAdMob that;

            public AdListener(FragmentAdMob t)
            {
                that = t;
            }

            public override void OnAdClosed()
            {
                isInterstitialAdClosed = true;
                that.RequestNewInterstitial();
            }
        }

        /// <summary>
        /// Same pattern for mRewardedAd, which is also an InterstitialAd. It sets its own flag and
        /// calls its own reload.
        /// </summary>
        private class RewardedAdListener : Android.Gms.Ads.AdListener
        {
            FragmentAdMob that;

            public RewardedAdListener(FragmentAdMob t)
            {
                that = t;
            }

            public override void OnAdClosed()
            {
                isRewardedAdClosed = true;
                that.RequestNewRewarded();
            }
        }

        protected AdView mAdView;
        protected InterstitialAd mInterstitialAd;
        protected InterstitialAd mRewardedAd;

        /// <summary>
        /// With 5, the fifth counted call reaches the threshold. Stored values 0 to 4 are
        /// incremented and saved; the one that reaches 5 triggers the show.
        /// </summary>
        public static int maxInterstitialAdCtr = 5;
        /// <summary>
        /// True means no ad of that kind is on screen. The show methods set it to false and the
        /// listeners set it back on close.
        /// </summary>
        public static bool isInterstitialAdClosed = true;
        public static int interstitialAdCurrentCtr = 0;

        public static bool isRewardedAdClosed = true;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflate the layout for this fragment
            View myView = inflater.Inflate(Resource.Layout.fragment_ad_stats, container, false);
            // loadAd needs the inflated view for the banner. It must run before OnResume, which
            // reads both interstitial objects.
            loadAd(myView);
            return myView;
        }

        void loadAd(View v)
        {
            mAdView = v.FindViewById<AdView>(Resource.Id.ad_view);
            AdRequest adRequest = new AdRequest.Builder().Build();
            mAdView.LoadAd(adRequest);
            // Both interstitials are built on the application context, so they are not tied to the
            // hosting activity's context.
            mInterstitialAd = new InterstitialAd(Application.Context);
            mInterstitialAd.AdUnitId = GetString(Resource.String.admob_interstitial_unit_id);
            mInterstitialAd.AdListener = new AdListener(this);
            mRewardedAd = new InterstitialAd(Application.Context);
            mRewardedAd.AdUnitId = GetString(Resource.String.admob_rewarded_unit_id);
            mRewardedAd.AdListener = new RewardedAdListener(this);
        }

        public void setBannerVisibility(ViewStates v)
        {
            mAdView.Visibility = v;
        }

        public void loadInterstitialAd()
        {
            // Cleared before Show so getIsInterstitialAdClosed reports the ad as open until
            // OnAdClosed fires.
            isInterstitialAdClosed = false;
            mInterstitialAd.Show();
        }

        public void incrementInterstitialAdCounter()
        {
            ISharedPreferences mPrefs = Application.Context.GetSharedPreferences("AdsData", FileCreationMode.Private);
            ISharedPreferencesEditor prefsEditor = mPrefs.Edit();

            // Reads the persisted count, defaulting to 0 when nothing is stored. A negative stored
            // value is treated as 0.
            int ctr = mPrefs.GetInt("InterstitialAdCtr", 0);

            if (ctr < 0)
            {
                ctr = 0;
            }

            ctr++;

            // Holds the incremented value before any reset. After a show at the threshold,
            // getInterstitialAdCtr still returns 5, not 0.
            interstitialAdCurrentCtr = ctr;

            // Example with max 5 and a stored value of 4: ctr becomes 5. If the ad is loaded, it
            // is shown and 0 is stored. If not, 5 is stored, so the next call reaches 6 and
            // retries until an ad has loaded.
            if (ctr >= maxInterstitialAdCtr)
            {
                if (mInterstitialAd.IsLoaded)
                {
                    loadInterstitialAd();
                    prefsEditor.PutInt("InterstitialAdCtr", 0);
                }
                else
                {
                    prefsEditor.PutInt("InterstitialAdCtr", maxInterstitialAdCtr);
                }
            }
            else
            {
                prefsEditor.PutInt("InterstitialAdCtr", ctr);

            }

            // Commit writes the preferences synchronously before the method returns.
            prefsEditor.Commit();
        }

        /// <summary>
        /// Same flow as incrementInterstitialAdCounter, but adds val instead of 1. A negative
        /// stored value starts at max minus 1 rather than 0, so with val 1 it reaches the threshold
        /// at once: -1 becomes 4, then 5.
        /// </summary>
        public void incrementInterstitialAdCounterCtr(int val)
        {
            ISharedPreferences mPrefs = Application.Context.GetSharedPreferences("AdsData", FileCreationMode.Private);
            ISharedPreferencesEditor prefsEditor = mPrefs.Edit();

            int ctr = mPrefs.GetInt("InterstitialAdCtr", 0);

            if (ctr < 0)
            {
                ctr = maxInterstitialAdCtr - 1;
            }

            ctr += val;

            interstitialAdCurrentCtr = ctr;

            if (ctr >= maxInterstitialAdCtr)
            {
                if (mInterstitialAd.IsLoaded)
                {
                    loadInterstitialAd();
                    prefsEditor.PutInt("InterstitialAdCtr", 0);
                }
                else
                {
                    prefsEditor.PutInt("InterstitialAdCtr", maxInterstitialAdCtr);
                }
            }
            else
            {
                prefsEditor.PutInt("InterstitialAdCtr", ctr);

            }

            prefsEditor.Commit();
        }

        public bool getIsInterstitialAdClosed()
        {
            return isInterstitialAdClosed;
        }

        public int getInterstitialAdCtr()
        {
            return interstitialAdCurrentCtr;
        }

        public int getMaxInterstitialAdCtr()
        {
            return maxInterstitialAdCtr;
        }

        /// <summary>
        /// Builds a default request and starts loading. The ad's IsLoaded turns true once the load
        /// finishes.
        /// </summary>
        protected void RequestNewInterstitial()
        {
            AdRequest adRequest = new AdRequest.Builder().Build();
            mInterstitialAd.LoadAd(adRequest);
        }

        public void loadRewardedAd()
        {
            isRewardedAdClosed = false;
            mRewardedAd.Show();
        }

        public bool getIsRewardedAdClosed()
        {
            return isRewardedAdClosed;
        }

        protected void RequestNewRewarded()
        {
            AdRequest adRequest = new AdRequest.Builder().Build();
            mRewardedAd.LoadAd(adRequest);
        }

        /// <summary>
        /// Forwards the fragment lifecycle to the banner. The null check covers the case where
        /// OnCreateView never ran.
        /// </summary>
        public override void OnPause()
        {
            if (mAdView != null)
            {
                mAdView.Pause();
            }
            base.OnPause();
        }

        public override void OnResume()
        {
            base.OnResume();

            if (mAdView != null)
            {
                mAdView.Resume();
            }

            //check for other ad reload if needed
            if (!mInterstitialAd.IsLoaded)
            {
                RequestNewInterstitial();
            }

            if (!mRewardedAd.IsLoaded)
            {
                RequestNewRewarded();
            }
        }

        public override void OnDestroy()
        {
            if (mAdView != null)
            {
                mAdView.Destroy();
            }
            base.OnDestroy();
        }

        /// <summary>
        /// Click listener that shows every interstitial already loaded, both if both are. It
        /// extends Java.Lang.Object so it can implement the Java listener interface.
        /// </summary>
        private class OnClickListener : Java.Lang.Object, View.IOnClickListener
        {
            FragmentAdMob that;

            public OnClickListener(FragmentAdMob t)
            {
                that = t;
            }
            public void OnClick(View v)
            {
                if (that.mInterstitialAd.IsLoaded)
                {
                    that.mInterstitialAd.Show();
                }

                if (that.mRewardedAd.IsLoaded)
                {
                    that.mRewardedAd.Show();
                }
            }
        }
    }
}
