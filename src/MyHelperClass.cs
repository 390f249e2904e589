/*
 * Gathers static helpers used across the app: toasts and dialogs, connectivity checks, share and
 * store-page intents, number formatting, and wrappers that reach an ad fragment through a
 * FragmentManager. Static fields hold state for the whole process. askUpdate and showMessage let
 * the remote update and message checks run until each has shown or ruled out its dialog, and
 * firstOpen with the counter fields drives the review prompt. appUpdaterChecker and
 * appMessageChecker download a JSON sheet asynchronously and show dialogs from the completion
 * handler. Read messages and the review counter persist in the AppMessage and AskToReview shared
 * preferences. The review flow runs askToReviewIncrementCtr, then askToReview, then askToReviewYes
 * or askToReviewNo, whose buttons reset the stored counter and rated flag.
 */
using System.Net;
using Android.App;
using Android.Views;
using Android.Widget;
using Android.Net;
using System.Threading.Tasks;
using System;

namespace ROMHelper
{
    public class MyHelperClass
    {
        public static ProgressDialog loadingProgress;
        public static Boolean doubleBackToExitPressedOnce = false;

        /// <summary>
        /// Read once, when the class is first used, from the installed package; getVersionNameXY
        /// and getVersionNameX split it on dots.
        /// </summary>
        public static string curVerName =
            Application.Context.ApplicationContext.PackageManager.GetPackageInfo(Application.Context.ApplicationContext.PackageName, 0).VersionName;

        /// <summary>
        /// Installed version code, compared with version_number rows in appUpdaterChecker and with
        /// message_version_num in appMessageChecker.
        /// </summary>
        public static int curVerNumber =
            Application.Context.ApplicationContext.PackageManager.GetPackageInfo(Application.Context.ApplicationContext.PackageName, 0).VersionCode;

        /// <summary>
        /// Per-process gates: each starts true and is cleared once its remote check has shown or
        /// ruled out its dialog, so later calls skip the download.
        /// </summary>
        public static bool askUpdate = true, showMessage = true;
        /// <summary>
        /// askReviewMaxCtr is the launch count at which askToReview is shown; askReviewCurrentCtr
        /// follows the stored counter as last read or set by the review helpers below.
        /// </summary>
        public static int askReviewMaxCtr = 10, askReviewCurrentCtr = 0;
        /// <summary>
        /// Lets askToReviewIncrementCtr add one to the stored counter only on its first call in a
        /// process, so the counter counts launches rather than calls.
        /// </summary>
        public static Boolean firstOpen = true;

        /// <summary>
        /// Filled by refreshGameTime; each holds the default DateTime until that runs.
        /// </summary>
        public static DateTime utcTime, gmt7Time, cstTime;

        /// <summary>
        /// Uses the application context, so no activity is needed to show the toast.
        /// </summary>
        public static void msgBoxShort(string myText)
        {
            Toast toast = Toast.MakeText(Application.Context, myText, ToastLength.Short);
            toast.Show();
        }

        public static void msgBoxLong(string myText)
        {
            Toast toast = Toast.MakeText(Application.Context, myText, ToastLength.Long);
            toast.Show();
        }

        /// <summary>
        /// Opens the store listing of this package. The market: link needs a store app; when no
        /// activity handles it, ActivityNotFoundException leads to the https page, which a browser
        /// can open. NewTask is set because the application context is not an activity, and
        /// starting an activity from such a context without that flag throws.
        /// </summary>
        public static void rateTheApp()
        {
            Android.Content.Intent intent;

            try
            {
                intent = new Android.Content.Intent(Android.Content.Intent.ActionView,
                    Android.Net.Uri.Parse("market://details?id=" + Application.Context.PackageName));
                intent.AddFlags(Android.Content.ActivityFlags.NewTask);
                Application.Context.StartActivity(intent);
            }
            catch (Android.Content.ActivityNotFoundException)
            {
                intent = new Android.Content.Intent(Android.Content.Intent.ActionView,
                    Android.Net.Uri.Parse("http://play.google.com/store/apps/details?id=" +
                                          Application.Context.PackageName));
                intent.AddFlags(Android.Content.ActivityFlags.NewTask);
                Application.Context.StartActivity(intent);
            }
        }

        /// <summary>
        /// Lets the user pick a sharing app for message, followed by a blank line and the store
        /// link of this package; the chooser is started from the given context rather than the
        /// application context.
        /// </summary>
        public static void shareApp(Android.Content.Context appContext, string message)
        {
            Android.Content.Intent shareIntent = new Android.Content.Intent(Android.Content.Intent.ActionSend);
            shareIntent.SetType("text/plain");
            shareIntent.PutExtra(Android.Content.Intent.ExtraSubject, "Share");
            shareIntent.PutExtra(Android.Content.Intent.ExtraText,
                message +
                "\n\nhttps://play.google.com/store/apps/details?id=" + Application.Context.PackageName);
            shareIntent.PutExtra(Android.Content.Intent.ExtraTitle, "Share");
            appContext.StartActivity(Android.Content.Intent.CreateChooser(shareIntent, "Share Option"));
        }

        /// <summary>
        /// Same chooser as shareApp, but sends content as is, with no store link appended.
        /// </summary>
        public static void shareContent(Android.Content.Context appContext, string content)
        {
            Android.Content.Intent shareIntent = new Android.Content.Intent(Android.Content.Intent.ActionSend);
            shareIntent.SetType("text/plain");
            shareIntent.PutExtra(Android.Content.Intent.ExtraSubject, "Share");
            shareIntent.PutExtra(Android.Content.Intent.ExtraText, content);
            shareIntent.PutExtra(Android.Content.Intent.ExtraTitle, "Share");
            appContext.StartActivity(Android.Content.Intent.CreateChooser(shareIntent, "Share Option"));
        }

        /// <summary>
        /// Reports whether the active network is connected, and tells the user with a long toast
        /// when it is not. ActiveNetworkInfo is null when there is no active network, which counts
        /// as offline.
        /// </summary>
        public static bool isOnline()
        {
            Boolean isOnline = false;
            var connectivityManager = (ConnectivityManager)Application.Context.GetSystemService("connectivity");
            NetworkInfo activeConnection = connectivityManager.ActiveNetworkInfo;

            if (activeConnection != null)
            {
                isOnline = activeConnection.IsConnected;
            }

            if (!isOnline)
            {
                msgBoxLong("Please make sure you have an stable Internet Connection and Try again");
            }

            return isOnline;
        }

        /// <summary>
        /// Same check as isOnline without the toast, for background callers such as
        /// appUpdaterChecker and appMessageChecker.
        /// </summary>
        public static bool isOnlineNoNotif()
        {
            Boolean isOnline = false;
            var connectivityManager = (ConnectivityManager)Application.Context.GetSystemService("connectivity");
            NetworkInfo activeConnection = connectivityManager.ActiveNetworkInfo;

            if (activeConnection != null)
            {
                isOnline = activeConnection.IsConnected;
            }

            return isOnline;
        }

        /// <summary>
        /// Shows a dialog with a single OK button; if building or showing it throws, the message
        /// still reaches the user as a long toast.
        /// </summary>
        public static void alertDialogShow(string title, string msg, Android.Content.Context appContext)
        {
            try
            {
                Android.App.AlertDialog.Builder alertDialog = new Android.App.AlertDialog.Builder(appContext);
                alertDialog.SetTitle(title);
                alertDialog.SetMessage(msg);
                // Setting OK Button
                alertDialog.SetNeutralButton("OK", delegate(object sender, Android.Content.DialogClickEventArgs e)
                {
                    // Only the builder is disposed here; clicking the button dismisses the dialog
                    // itself.
                    alertDialog.Dispose();
                });

                // Showing Alert Message
                alertDialog.Show();
            }
            catch (Exception)
            {
                msgBoxLong(msg);
            }
        }

        public static void closeAllKeyboard(Android.App.Activity act)
        {
            Android.Views.InputMethods.InputMethodManager inputMethodManager =
                (Android.Views.InputMethods.InputMethodManager)Application.Context.GetSystemService(Android.Content
                    .Context.InputMethodService);
            // CurrentFocus is null when no view has focus; then no keyboard is open to hide.
            if (act.CurrentFocus != null)
            {
                inputMethodManager.HideSoftInputFromWindow(act.CurrentFocus.WindowToken, 0);
            }
        }

        /// <summary>
        /// N0 inserts the current culture's group separators and no decimals: 1234567 gives
        /// 1,234,567 under en-US.
        /// </summary>
        public static string moneyFormator(int num)
        {
            return string.Format("{0:N0}", num);
        }

        /// <summary>
        /// Same format for long values, which can exceed the int limit of 2,147,483,647.
        /// </summary>
        public static string moneyFormatorLong(long num)
        {
            return string.Format("{0:N0}", num);
        }

        /// <summary>
        /// Stores the current time at three fixed offsets, UTC, UTC+7 and UTC−5, with no daylight
        /// saving: at 20:00 UTC, gmt7Time is 03:00 the next day and cstTime is 15:00. Each field
        /// reads the clock separately, so the three can differ by the few ticks between reads, and
        /// all keep DateTimeKind.Utc.
        /// </summary>
        public static void refreshGameTime()
        {
            utcTime = System.DateTime.UtcNow;
            gmt7Time = System.DateTime.UtcNow.AddHours(7);
            cstTime = System.DateTime.UtcNow.AddHours(-5);
        }

        public static void showProgressBar(ProgressBar pb)
        {
            pb.Visibility = Android.Views.ViewStates.Visible;
        }

        public static void hideProgressBar(ProgressBar pb)
        {
            // Gone also frees the bar's layout space, unlike Invisible.
            pb.Visibility = Android.Views.ViewStates.Gone;
        }

        /// <summary>
        /// Checks once per process for a newer build. It runs only when online and while askUpdate
        /// is still set, downloads the update sheet, deserializes it to sheetToJSONClass and
        /// compares each row with curVerNumber.
        /// </summary>
        public static void appUpdaterChecker(Android.Content.Context appContext)
        {
            if (isOnlineNoNotif() && askUpdate)
            {
                try
                {
                    var client = new WebClient();
                    System.Uri uri = new System.Uri(
                        "https://script.google.com/macros/s/YOUR_SCRIPT_ID/exec" +
                        "?sheetID=YOUR_UPDATE_SHEET_ID&sheetName=UpdateSheet");

                    // Returns at once; the rows are handled later in the completion handler below.
                    client.DownloadDataAsync(uri);
                    client.DownloadDataCompleted += (sender, e) =>
                    {
                        try
                        {
                            // e.Result throws when the download failed or was cancelled. The empty
                            // catch then drops this check without clearing askUpdate, so a later
                            // call tries again.
                            var html = System.Text.Encoding.UTF8.GetString(e.Result);
                            sheetToJSONClass sheetJSON =
                                Newtonsoft.Json.JsonConvert.DeserializeObject<sheetToJSONClass>(html);

                            // Every row newer than the installed version shows its own dialog, and
                            // any row that is not newer clears askUpdate.
                            foreach (var row in sheetJSON.rows)
                            {
                                if (MyHelperClass.curVerNumber < row.version_number)
                                {
                                    try
                                    {
                                        Android.App.AlertDialog.Builder alertDialog =
                                            new Android.App.AlertDialog.Builder(appContext);
                                        alertDialog.SetTitle("Update");

                                        string feature = row.update_feature;
                                        // Non-empty notes go below the prompt after a blank line;
                                        // a null note also passes this test and adds only the two
                                        // line breaks.
                                        if (feature != "")
                                        {
                                            feature = "\n\n" + feature;
                                        }

                                        // 0 is an optional update: its Not Now button stops
                                        // further checks in this process. 1 is a forced update
                                        // with only the Update button. Both are non-cancelable, so
                                        // back and outside taps cannot close them.
                                        if (row.force_update == 0)
                                        {
                                            alertDialog.SetMessage(
                                                "There are new version for this app.\nDo you want to update now?" +
                                                feature);
                                            alertDialog.SetNegativeButton("Not Now", delegate(object sender2,
                                                Android.Content.DialogClickEventArgs e2)
                                            {
                                                askUpdate = false;
                                                alertDialog.Dispose();
                                            });
                                        }
                                        else if (row.force_update == 1)
                                        {
                                            alertDialog.SetMessage(
                                                "There are important update for this app.\nPlease Update the App." +
                                                feature);
                                        }

                                        // Setting Update Button
                                        alertDialog.SetNeutralButton("Update", delegate(object sender2,
                                            Android.Content.DialogClickEventArgs e2)
                                        {
                                            // Sends the user to the store listing; askUpdate stays
                                            // set, so the next call checks again.
                                            MyHelperClass.rateTheApp();
                                        });

                                        alertDialog.SetCancelable(false);

                                        // Showing Alert Message
                                        alertDialog.Show();
                                    }
                                    catch (Exception)
                                    {
                                        // If the dialog cannot be shown, a long toast still
                                        // announces the update.
                                        msgBoxLong("New Version for this app is available at Playstore");
                                    }
                                }
                                else
                                {
                                    askUpdate = false;
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                    };
                }
                catch (System.Exception)
                {
                    // A failure to start the download ends update checks for this process.
                    askUpdate = false;
                }
            }
        }

        /// <summary>
        /// Shows remote announcements once each. It runs only when online and while showMessage is
        /// set, downloads the message sheet, and shows each row whose message is non-empty, not yet
        /// marked read, and meant for this version.
        /// </summary>
        public static void appMessageChecker(Android.Content.Context appContext)
        {
            if (isOnlineNoNotif() && showMessage)
            {
                try
                {
                    var client = new WebClient();
                    System.Uri uri = new System.Uri(
                        "https://script.google.com/macros/s/YOUR_SCRIPT_ID/exec" +
                        "?sheetID=YOUR_MESSAGE_SHEET_ID&sheetName=MessageSheet");

                    client.DownloadDataAsync(uri);
                    client.DownloadDataCompleted += (sender, e) =>
                    {
                        try
                        {
                            var html = System.Text.Encoding.UTF8.GetString(e.Result);
                            sheetToJSONClass sheetJSON =
                                Newtonsoft.Json.JsonConvert.DeserializeObject<sheetToJSONClass>(html);

                            foreach (Row row in sheetJSON.rows)
                            {
                                bool versionCheck = false;
                                // A message_version_num of 0 targets every version; otherwise the
                                // installed code must reach it. With 15, an install at 14 skips
                                // the row and an install at 15 shows it.
                                if (row.message_version_num == 0 ||
                                    MyHelperClass.curVerNumber >= row.message_version_num)
                                {
                                    versionCheck = true;
                                }

                                // Each qualifying row opens its own non-cancelable dialog, so
                                // several dialogs can stack.
                                if (row.message != "" && !isMessageReaded(row.message_name) && versionCheck)
                                {
                                    try
                                    {
                                        Android.App.AlertDialog.Builder alertDialog =
                                            new Android.App.AlertDialog.Builder(appContext);
                                        alertDialog.SetTitle("Message");
                                        alertDialog.SetMessage(row.message);
                                        // Setting Ok Button
                                        alertDialog.SetNeutralButton("Ok", delegate(object sender2,
                                            Android.Content.DialogClickEventArgs e2)
                                        {
                                            showMessage = false;
                                            // Only Ok marks the message read, under its
                                            // message_name. A message shown by the toast fallback
                                            // stays unread and is shown again in a later process.
                                            appMessageSaveSet(row.message_name, 1);
                                            alertDialog.Dispose();
                                        });

                                        alertDialog.SetCancelable(false);

                                        // Showing Alert Message
                                        alertDialog.Show();
                                    }
                                    catch (Exception)
                                    {
                                        showMessage = false;
                                        msgBoxLong(row.message);
                                    }
                                }
                            }

                            // Cleared after every row has been handled, so the sheet is fetched
                            // only once per process even when there is nothing to show; a failed
                            // download leaves the flag set.
                            showMessage = false;
                        }
                        catch (Exception)
                        {
                        }
                    };
                }
                catch (Exception)
                {
                    showMessage = false;
                }
            }
        }

        /// <summary>
        /// Clears showMessage when messageName is stored as read, so appMessageChecker then skips
        /// the whole download.
        /// </summary>
        public static void appMessageSaveCheck(String messageName)
        {
            if (showMessage)
            {
                Android.Content.ISharedPreferences pref =
                    Application.Context.GetSharedPreferences("AppMessage", Android.Content.FileCreationMode.Private);
                int message_pref = pref.GetInt("msg_" + messageName, 0);

                if (message_pref == 1)
                {
                    showMessage = false;
                }
            }
        }

        /// <summary>
        /// True only when the stored value is exactly 1; a missing key reads as 0, so unknown names
        /// count as unread.
        /// </summary>
        public static bool isMessageReaded(String messageName)
        {
            Android.Content.ISharedPreferences pref =
                Application.Context.GetSharedPreferences("AppMessage", Android.Content.FileCreationMode.Private);
            int message_pref = pref.GetInt("msg_" + messageName, 0);

            if (message_pref == 1)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Commit writes synchronously, so isMessageReaded sees the new value at once.
        /// </summary>
        public static void appMessageSaveSet(String messageName, int value)
        {
            Android.Content.ISharedPreferences pref =
                Application.Context.GetSharedPreferences("AppMessage", Android.Content.FileCreationMode.Private);
            Android.Content.ISharedPreferencesEditor editor = pref.Edit();
            editor.PutInt("msg_" + messageName, value);
            editor.Commit();
        }

        /// <summary>
        /// Counts app launches toward the review prompt. Once per process the stored count rises by
        /// one. When it reaches askReviewMaxCtr the prompt is shown and the count is not written,
        /// so it stays one below the limit until a dialog button resets it. Example: stored 9,
        /// first call, ctr becomes 10, askToReview runs and 9 stays stored; a later call in the
        /// same process writes 9 again. After the user has rated, the count is kept at 0.
        /// </summary>
        public static void askToReviewIncrementCtr(Android.Content.Context appContext)
        {
            Android.Content.ISharedPreferences pref =
                Application.Context.GetSharedPreferences("AskToReview", Android.Content.FileCreationMode.Private);
            Android.Content.ISharedPreferencesEditor editor = pref.Edit();
            int ctr = pref.GetInt("askCtr", 0);

            int userRated = pref.GetInt("userRated", 0);

            // Set from the stored value before the rated check, so it reads one more than the
            // stored count even on later calls.
            askReviewCurrentCtr = ctr + 1;
            if (userRated == 0)
            {
                if (firstOpen)
                {
                    ctr++;
                    firstOpen = false;
                }

                if (ctr >= askReviewMaxCtr)
                {
                    askToReview(appContext);
                }
                else
                {
                    editor.PutInt("askCtr", ctr);
                }
            }
            else
            {
                ctr = 0;
                editor.PutInt("askCtr", ctr);
            }

            editor.Commit();
        }

        /// <summary>
        /// Writes the stored count and keeps askReviewCurrentCtr equal to it.
        /// </summary>
        public static void askToReviewSetCtr(int value)
        {
            Android.Content.ISharedPreferences pref =
                Application.Context.GetSharedPreferences("AskToReview", Android.Content.FileCreationMode.Private);
            Android.Content.ISharedPreferencesEditor editor = pref.Edit();
            editor.PutInt("askCtr", value);
            askReviewCurrentCtr = value;
            editor.Commit();
        }

        /// <summary>
        /// A value of 1 stops askToReviewIncrementCtr from counting; 0 lets it count again.
        /// </summary>
        public static void askToReviewSetUserRated(int value)
        {
            Android.Content.ISharedPreferences pref =
                Application.Context.GetSharedPreferences("AskToReview", Android.Content.FileCreationMode.Private);
            Android.Content.ISharedPreferencesEditor editor = pref.Edit();
            editor.PutInt("userRated", value);
            editor.Commit();
        }

        /// <summary>
        /// Non-cancelable, so the user must answer, and each answer opens a follow-up dialog.
        /// Failures are ignored and leave the stored count unchanged.
        /// </summary>
        public static void askToReview(Android.Content.Context appContext)
        {
            try
            {
                Android.App.AlertDialog.Builder alertDialog = new Android.App.AlertDialog.Builder(appContext);
                alertDialog.SetMessage("Are you enjoy using this ROM Helper app?");
                alertDialog.SetPositiveButton("Yes!", delegate(object sender2, Android.Content.DialogClickEventArgs e2)
                {
                    askToReviewYes(appContext);
                    alertDialog.Dispose();
                });
                alertDialog.SetNegativeButton("Not really", delegate(object sender2, Android.Content.DialogClickEventArgs e2)
                {
                    askToReviewNo(appContext);
                    alertDialog.Dispose();
                });

                alertDialog.SetCancelable(false);

                // Showing Alert Message
                alertDialog.Show();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Both buttons reset the count to 0. Ok, sure marks the user as rated, which stops future
        /// prompts, and opens the store listing; Not now leaves the rated flag at 0, so the prompt
        /// returns after askReviewMaxCtr more launches.
        /// </summary>
        public static void askToReviewYes(Android.Content.Context appContext)
        {
            try
            {
                Android.App.AlertDialog.Builder alertDialog = new Android.App.AlertDialog.Builder(appContext);
                alertDialog.SetMessage("Yay!\nHow about a rating on PlayStore then? :)");
                alertDialog.SetPositiveButton("Ok, sure", delegate(object sender2, Android.Content.DialogClickEventArgs e2)
                {
                    askToReviewSetCtr(0);
                    askToReviewSetUserRated(1);
                    rateTheApp();
                    alertDialog.Dispose();
                });
                alertDialog.SetNegativeButton("Not now", delegate(object sender2, Android.Content.DialogClickEventArgs e2)
                {
                    askToReviewSetCtr(0);
                    askToReviewSetUserRated(0);
                    alertDialog.Dispose();
                });

                alertDialog.SetCancelable(false);

                // Showing Alert Message
                alertDialog.Show();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Buttons act as in askToReviewYes: Ok, sure also marks the user as rated and opens the
        /// store listing.
        /// </summary>
        public static void askToReviewNo(Android.Content.Context appContext)
        {
            try
            {
                Android.App.AlertDialog.Builder alertDialog = new Android.App.AlertDialog.Builder(appContext);
                alertDialog.SetMessage("Sorry.. :(\nWould you mind giving us some feedback?");
                alertDialog.SetPositiveButton("Ok, sure", delegate(object sender2, Android.Content.DialogClickEventArgs e2)
                {
                    askToReviewSetCtr(0);
                    askToReviewSetUserRated(1);
                    rateTheApp();
                    alertDialog.Dispose();
                });
                alertDialog.SetNegativeButton("Not now", delegate(object sender2, Android.Content.DialogClickEventArgs e2)
                {
                    askToReviewSetCtr(0);
                    askToReviewSetUserRated(0);
                    alertDialog.Dispose();
                });

                alertDialog.SetCancelable(false);

                // Showing Alert Message
                alertDialog.Show();
            }
            catch (Exception)
            {
            }
        }

        public static string getVersionNameXY()
        {
            //Pattern X.Y.Z
            //This Function Return X.Y
            string[] stringSplit = curVerName.Split('.');
            // "1.4.2" gives "1.4"; a name with no dot has no second part, and indexing it throws
            // IndexOutOfRangeException.
            return stringSplit[0] + "." + stringSplit[1];
        }

        public static string getVersionNameX()
        {
            //Pattern X.Y.Z
            //This Function Return X
            string[] stringSplit = curVerName.Split('.');
            // "1.4.2" gives "1"; a name with no dot is returned whole.
            return stringSplit[0];
        }

        #region Interstitial Ad Helper

        /// <summary>
        /// Every helper in this region finds the ad fragment by the tag FragmentAdMob, and does
        /// nothing or returns a fallback when no fragment carries that tag.
        /// </summary>
        public static void interstitialAdIncrement(Android.App.FragmentManager fm)
        {
            FragmentAdMob fragmentAdMob = (FragmentAdMob)fm.FindFragmentByTag("FragmentAdMob");

            if (fragmentAdMob != null)
            {
                fragmentAdMob.incrementInterstitialAdCounter();
            }
        }

        public static void interstitialAdIncrementCtr(Android.App.FragmentManager fm, int ctr)
        {
            FragmentAdMob fragmentAdMob = (FragmentAdMob)fm.FindFragmentByTag("FragmentAdMob");

            if (fragmentAdMob != null)
            {
                fragmentAdMob.incrementInterstitialAdCounterCtr(ctr);
            }
        }

        public static void setBannerAdVisibility(Android.App.FragmentManager fm, ViewStates v)
        {
            FragmentAdMob fragmentAdMob = (FragmentAdMob)fm.FindFragmentByTag("FragmentAdMob");

            if (fragmentAdMob != null)
            {
                fragmentAdMob.setBannerVisibility(v);
            }
        }

        public static int getMaxInterstitialAdCtr(Android.App.FragmentManager fm)
        {
            FragmentAdMob fragmentAdMob = (FragmentAdMob)fm.FindFragmentByTag("FragmentAdMob");

            if (fragmentAdMob != null)
            {
                return fragmentAdMob.getMaxInterstitialAdCtr();
            }

            // Without the fragment, falls back to the static FragmentAdMob.maxInterstitialAdCtr.
            return FragmentAdMob.maxInterstitialAdCtr;
        }

        public static int getInterstitialAdCtr(Android.App.FragmentManager fm)
        {
            FragmentAdMob fragmentAdMob = (FragmentAdMob)fm.FindFragmentByTag("FragmentAdMob");

            if (fragmentAdMob != null)
            {
                return fragmentAdMob.getInterstitialAdCtr();
            }

            // Without the fragment the counter reads as 0.
            return 0;
        }

        public static bool getIsInterstitialAdClosed(Android.App.FragmentManager fm)
        {
            FragmentAdMob fragmentAdMob = (FragmentAdMob)fm.FindFragmentByTag("FragmentAdMob");

            // A missing fragment counts as closed, so waiters do not block on it.
            if (fragmentAdMob == null || fragmentAdMob.getIsInterstitialAdClosed())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Polls every 50 ms while the counter has reached the maximum and the interstitial is
        /// still open, repeating the fragment lookup on each poll. With no fragment it returns at
        /// once, because a missing fragment reads as closed. Once the ad is closed, or the counter
        /// drops below the maximum, the awaiting caller continues.
        /// </summary>
        public static async Task waitInterstititalAdsFinished(Android.App.FragmentManager fm)
        {
            while (getInterstitialAdCtr(fm) >= getMaxInterstitialAdCtr(fm) &&
                   !getIsInterstitialAdClosed(fm))
            {
                await Task.Delay(50);
            }
        }

        #endregion
    }
}
