/*
 * Settings screen fragment. Inflating its layout wires four buttons and five image views to click
 * handlers. Most handlers either call a shared helper to rate or share the app, or open a fixed
 * web address through a view intent. The fields are assigned only in OnCreateView, so the handlers
 * rely on that having run first, and none of them keeps state between clicks.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json.Linq;
using Android.Gms.Ads;
using Android.Net;

namespace ROMHelper
{
    /// <summary>
    /// Holds the inflated views only so their Click events can be subscribed; the handlers
    /// themselves work through the fragment's Activity and StartActivity.
    /// </summary>
    public class FragmentSettings : Fragment
    {
        Button btnRateUs, btnShare, btnRemoveAds, btnPrivacyPolicy;
        ImageView ivFacebook, ivTwitter, ivInstagram, ivPayPal, ivPatreon;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // attachToRoot is false because the fragment framework adds the returned view to the
            // container itself; attaching here as well would add it twice.
            View v = inflater.Inflate(Resource.Layout.FragmentSettingsLayout, container, false);

            btnRateUs = v.FindViewById<Button>(Resource.Id.btnRateUs);
            btnShare = v.FindViewById<Button>(Resource.Id.btnShare);
            btnRemoveAds = v.FindViewById<Button>(Resource.Id.btnRemoveAds);
            btnPrivacyPolicy = v.FindViewById<Button>(Resource.Id.btnPrivacyPolicy);

            ivFacebook = v.FindViewById<ImageView>(Resource.Id.ivFacebook);
            ivTwitter = v.FindViewById<ImageView>(Resource.Id.ivTwitter);
            ivInstagram = v.FindViewById<ImageView>(Resource.Id.ivInstagram);
            ivPayPal = v.FindViewById<ImageView>(Resource.Id.ivPayPal);
            ivPatreon = v.FindViewById<ImageView>(Resource.Id.ivPatreon);

            // Handlers are subscribed each time the view is created, but each call inflates new
            // widget objects, so subscriptions do not pile up on the same widget.
            btnRateUs.Click += BtnRateUs_Click;
            btnShare.Click += BtnShare_Click;
            btnRemoveAds.Click += BtnRemoveAds_Click;
            btnPrivacyPolicy.Click += BtnPrivacyPolicy_Click;

            ivFacebook.Click += IvFacebook_Click;
            ivTwitter.Click += IvTwitter_Click;
            ivInstagram.Click += IvInstagram_Click;
            ivPayPal.Click += IvPayPal_Click;
            ivPatreon.Click += IvPatreon_Click;

            return v;
        }
        private void BtnRateUs_Click(object sender, EventArgs e)
        {
            MyHelperClass.rateTheApp();
        }
        private void BtnShare_Click(object sender, EventArgs e)
        {
            // Passes the hosting Activity as the context and an empty string as the second
            // argument, whose meaning is defined by the helper.
            MyHelperClass.shareApp(Activity, "");
        }
        private void BtnRemoveAds_Click(object sender, EventArgs e)
        {
        }
        private void BtnPrivacyPolicy_Click(object sender, EventArgs e)
        {
            // ActionView with an http(s) Uri lets the system choose a browser or a matching app to
            // open the address; if no activity can handle the intent, StartActivity throws.
            Android.Net.Uri uri = Android.Net.Uri.Parse("https://privacy.sampleapp.example/");
            Intent intent = new Intent(Intent.ActionView, uri);
            StartActivity(intent);
        }
        /// <summary>
        /// The five image handlers below follow the same parse, build intent and start steps as the
        /// privacy button, differing only in the address they open.
        /// </summary>
        private void IvFacebook_Click(object sender, EventArgs e)
        {
            Android.Net.Uri uri = Android.Net.Uri.Parse("https://www.facebook.com/sampleapp/");
            Intent intent = new Intent(Intent.ActionView, uri);
            StartActivity(intent);
        }
        private void IvTwitter_Click(object sender, EventArgs e)
        {
            Android.Net.Uri uri = Android.Net.Uri.Parse("https://twitter.com/SampleApp");
            Intent intent = new Intent(Intent.ActionView, uri);
            StartActivity(intent);
        }
        private void IvInstagram_Click(object sender, EventArgs e)
        {
            Android.Net.Uri uri = Android.Net.Uri.Parse("https://www.instagram.com/sample.app/");
            Intent intent = new Intent(Intent.ActionView, uri);
            StartActivity(intent);
        }
        private void IvPayPal_Click(object sender, EventArgs e)
        {
            Android.Net.Uri uri = Android.Net.Uri.Parse("https://www.paypal.me/SampleApp");
            Intent intent = new Intent(Intent.ActionView, uri);
            StartActivity(intent);
        }
        private void IvPatreon_Click(object sender, EventArgs e)
        {
            Android.Net.Uri uri = Android.Net.Uri.Parse("https://www.patreon.com/sampleapp");
            Intent intent = new Intent(Intent.ActionView, uri);
            StartActivity(intent);
        }
    }
}
