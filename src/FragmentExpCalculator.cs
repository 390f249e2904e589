/*
 * Estimates the base and job experience needed between two levels, and the large potions that
 * covers, from an experience table downloaded as JSON. OnCreateView binds the views, fills the
 * job-type spinner and disables every input, then loadExpList starts the download only when the
 * device is online. The completion handler splits each table row into three parallel lists and
 * only then enables the inputs. BtnCalculate_Click reads those lists to check the level caps and
 * sum experience, so it depends on the download having finished first.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;

using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;

namespace ROMHelper {

    public class FragmentExpCalculator : Fragment {

        Button btnCalculate;

        ProgressBar pbAPI;

        TextView tvSeparatorBase;
        TextView tvSeparatorJob;

        EditText etBaseLevel;
        EditText etJobLevel;
        EditText etBaseLevelTarget;
        EditText etJobLevelTarget;

        Spinner spJobClass;

        Uri mUrl;
        WebClient clientData;

        /// <summary>
        /// Filled together, so index i in each list describes the same table row: its type, level
        /// and experience. Type 0 marks base rows, and job rows are matched by spinner position
        /// plus one.
        /// </summary>
        List<int> expTypeList;
        List<int> expLevelList;
        List<int> expExpList;

        public override void OnCreate(Bundle savedInstanceState) {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {

            var view = inflater.Inflate(Resource.Layout.fragmentExp, container, false);

            pbAPI = view.FindViewById<ProgressBar>(Resource.Id.pbAPI);

            btnCalculate = view.FindViewById<Button>(Resource.Id.createTopic_submitBtn);
            btnCalculate.Click += BtnCalculate_Click;

            tvSeparatorBase = view.FindViewById<TextView>(Resource.Id.tvSeparatorBase);
            tvSeparatorJob = view.FindViewById<TextView>(Resource.Id.tvSeparatorJob);

            etBaseLevel = view.FindViewById<EditText>(Resource.Id.etBaseLevel);
            etBaseLevelTarget = view.FindViewById<EditText>(Resource.Id.etBaseLevelTarget);
            etJobLevel = view.FindViewById<EditText>(Resource.Id.etJobLevel);
            etJobLevelTarget = view.FindViewById<EditText>(Resource.Id.etJobLevelTarget);

            spJobClass = view.FindViewById<Spinner>(Resource.Id.spinner1);
            // Entries map to table types by position: position 0 selects type 1, and position 4
            // selects type 5.
            spJobClass.Adapter = new ArrayAdapter<string>(Activity, Android.Resource.Layout.SimpleSpinnerDropDownItem, getClassType());

            // Inputs stay disabled until the table arrives, so a click can never read lists that
            // are still null. When offline, no download starts and they stay disabled.
            btnCalculate.Enabled = false;

            etBaseLevel.Enabled = false;
            etBaseLevelTarget.Enabled = false;
            etJobLevel.Enabled = false;
            etJobLevelTarget.Enabled = false;

            loadExpList();

            return view;

        }

        private void loadExpList() {

            if (MyHelperClass.isOnline()) {

                pbAPI.Visibility = ViewStates.Visible;

                clientData = new WebClient();

                mUrl = new Uri("https://script.google.com/macros/s/YOUR_SCRIPT_ID/exec?sheetID=YOUR_EXP_SHEET_ID&sheetName=exp_table");
                // The download runs in the background, and ClientData_DownloadDataCompleted
                // receives the bytes.
                clientData.DownloadDataAsync(mUrl);
                clientData.DownloadDataCompleted += ClientData_DownloadDataCompleted;
            }

        }

        void ClientData_DownloadDataCompleted(object sender, DownloadDataCompletedEventArgs e) {

            try {

                // e.Result throws when the download failed. The catch then shows the exception
                // text in a dialog, and the inputs stay disabled.
                string jsonStr = Encoding.UTF8.GetString(e.Result);

                sheetToJSONClass SheetJSON = JsonConvert.DeserializeObject<sheetToJSONClass>(jsonStr);

                // New lists are made on each completion, so a repeat download replaces the table
                // rather than appending to it.
                expTypeList = new List<int>();
                expLevelList = new List<int>();
                expExpList = new List<int>();

                foreach (Row r in SheetJSON.rows) {

                    expTypeList.Add(r.exp_type);
                    expLevelList.Add(r.exp_level);
                    expExpList.Add(r.exp_exp);


                }



                pbAPI.Visibility = ViewStates.Gone;

                btnCalculate.Enabled = true;

                etBaseLevel.Enabled = true;
                etBaseLevelTarget.Enabled = true;
                etJobLevel.Enabled = true;
                etJobLevelTarget.Enabled = true;

            } catch (Exception exx) {

                MyHelperClass.alertDialogShow("a", exx.ToString(), Activity);

            }
        }

        private void BtnCalculate_Click(object sender, EventArgs e) {

            try {

                // Empty fields get defaults written back into the box: 0 for a current level and 1
                // for a target. With both fields of a pair empty, only the level 1 row of that
                // type is summed.
                if (etBaseLevel.Text == "") {
                    etBaseLevel.Text = "0";
                }

                if (etBaseLevelTarget.Text == "") {
                    etBaseLevelTarget.Text = "1";
                }

                if (etJobLevel.Text == "") {
                    etJobLevel.Text = "0";
                }

                if (etJobLevelTarget.Text == "") {
                    etJobLevelTarget.Text = "1";
                }


                // int.Parse throws on text that is not a number. The catch at the end then asks
                // for valid levels.
                int baseLevelNow = int.Parse(etBaseLevel.Text);
                int baseLevelTarget = int.Parse(etBaseLevelTarget.Text);

                int jobLevelNow = int.Parse(etJobLevel.Text);
                int jobLevelTarget = int.Parse(etJobLevelTarget.Text);

                // Equal levels are refused as well as reversed ones, so every accepted range
                // covers at least one level.
                if (baseLevelNow >= baseLevelTarget) {
                    MyHelperClass.msgBoxShort("Current base level must be lower than target base level");
                    return;
                }

                if (jobLevelNow >= jobLevelTarget) {
                    MyHelperClass.msgBoxShort("Current job level must be lower than target job level");
                    return;
                }

                // Base rows are those with exp_type 0, and the last such row is taken as the base
                // level cap. If the table has no type 0 row, LastIndexOf returns -1 and indexing
                // throws; the catch below then shows a message.
                int maxBaseLevel = expLevelList[expTypeList.LastIndexOf(0)];

                // The job cap uses the same last-row rule for the type that matches the spinner.
                // For example, position 2 reads the last type 3 row.
                int maxJobLevel = expLevelList[expTypeList.LastIndexOf(spJobClass.SelectedItemPosition + 1)];

                if (baseLevelTarget > maxBaseLevel) {
                    MyHelperClass.msgBoxShort("Maximum base level is " + maxBaseLevel);
                    return;
                }

                if (jobLevelTarget > maxJobLevel) {
                    MyHelperClass.msgBoxShort("Maximum job level for job type " + (spJobClass.SelectedItemPosition + 1) + " is " + maxJobLevel);
                    return;
                }

                // Each row's experience is an int, but the sums are long, so totals above the int
                // range don't overflow.
                long baseExpResult = 0;
                long jobExpResult = 0;

                // One pass fills both sums. A row counts when its level is above the current level
                // and at most the target, so going from 10 to 12 adds the rows for levels 11 and
                // 12.
                for (int i = 0; i < expTypeList.Count; i++) {

                    if (expTypeList[i] == 0) {

                        if (expLevelList[i] > baseLevelNow && expLevelList[i] <= baseLevelTarget) {

                            baseExpResult = baseExpResult + expExpList[i];
                        }
                    }

                    if (expTypeList[i] == (spJobClass.SelectedItemPosition + 1)) {


                        if (expLevelList[i] > jobLevelNow && expLevelList[i] <= jobLevelTarget) {

                            jobExpResult = jobExpResult + expExpList[i];
                        }
                    }
                }

                // Decimal division keeps the remainder. For example, 1,234,567 / 500000 gives
                // 2.47.
                decimal potionCountBaseExp = (decimal)baseExpResult / 500000;
                // The job divisor is a tenth of the base divisor. For example, 120,000 job exp
                // gives 2.4, which shows as 3 potions.
                decimal potionCountJobExp = (decimal)jobExpResult / 50000;

                // Counts only calculations that pass every check, because the earlier returns and
                // the catch skip this line.
                MyHelperClass.interstitialAdIncrement(FragmentManager);

                // Ceiling rounds up to whole potions. For example, 1,234,567 base exp shows about
                // 3 potions, and an exact multiple, such as 1,000,000, shows 2.
                string finalResult = "Base Exp Needed:\n" + MyHelperClass.moneyFormatorLong(baseExpResult) + "\n(About " + (Math.Ceiling(potionCountBaseExp)) + " Base EXP (L) potion)\n\nJob Exp Needed:\n" + MyHelperClass.moneyFormatorLong(jobExpResult) + "\n(About " + (Math.Ceiling(potionCountJobExp)) + " Job EXP (L) potion)";


                MyHelperClass.closeAllKeyboard(Activity);
                MyHelperClass.alertDialogShow("Result", finalResult, Activity);



            } catch (Exception) {
                // Every exception in the block lands here and shows this same message, and no
                // result dialog appears.
                MyHelperClass.msgBoxShort("Please enter valid levels");
            }

        }

        /// <summary>
        /// Each label starts with its type number, so the user can match the entry to the number
        /// shown in the job level cap message.
        /// </summary>
        private List<string> getClassType() {

            List<string> classTypeList = new List<string>();

            classTypeList.Add("1 - Novice");
            classTypeList.Add("2 - E.g. Swordman");
            classTypeList.Add("3 - E.g. Knight");
            classTypeList.Add("4 - E.g. Lord Knight");
            classTypeList.Add("5 - E.g. Rune Knight");

            return classTypeList;

        }

    }
}
