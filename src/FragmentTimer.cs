/*
 * Timer screen that lets the user add, edit and delete countdown timers, each with a scheduled
 * notification. Timers are stored as a JSON list of TimerClass under the TimerList key of the
 * private MyTimer shared preferences. Every change goes through the same cycle: write the list to
 * preferences, then loadTimerList rereads it and reschedules timers not yet due, and updateList
 * re-sorts it and rebinds the ListView. The myTimerList field is replaced on each load, and its
 * order after updateList is the order the adapter shows, which lets row clicks index it by
 * position. The add and edit dialogs share myAlert so nested confirmation callbacks can close the
 * outer editor.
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
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Android.Text;

namespace ROMHelper
{
    public class FragmentTimer : Fragment
    {
        Button btnAdd;
        ListView myList;
        /// <summary>
        /// Replaced rather than mutated by loadTimerList and saveDateTimeSharedPref, so a reference
        /// held elsewhere goes stale; the adapter is handed the current instance each time
        /// updateList runs.
        /// </summary>
        List<TimerClass> myTimerList;
        TimerListViewAdapter myAdapter;
        /// <summary>
        /// The currently open add or edit dialog, overwritten each time one opens and cancelled
        /// from inside the confirmation callbacks to close the editor after a change.
        /// </summary>
        AlertDialog myAlert;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View v = inflater.Inflate(Resource.Layout.FragmentTimerLayout, container, false);

            btnAdd = v.FindViewById<Button>(Resource.Id.btnAddNewTimer);
            // One Add button serves the whole screen; editing is reached through row clicks on the
            // list instead.
            btnAdd.Click += BtnAdd_Click;

            myList = v.FindViewById<ListView>(Resource.Id.svTimerList);
            myList.ItemClick += MyList_ItemClick;

            // Overwritten straight away by loadTimerList, which reads preferences, reschedules
            // alarms and binds the adapter before the view is returned.
            myTimerList = new List<TimerClass>();
            loadTimerList();

            return v;
        }

        /// <summary>
        /// Clears every key in the MyTimer preferences file, saved timer list included; Commit
        /// writes synchronously before returning.
        /// </summary>
        private void clearSharedPref()
        {
            var pref = Application.Context.GetSharedPreferences("MyTimer", FileCreationMode.Private);
            var prefEditor = pref.Edit();
            prefEditor.Clear();
            prefEditor.Commit();
        }
        private void loadTimerList()
        {
            myTimerList = getTimerFromPreferences();

            // Calls showNotificationAlarm again for every stored timer whose trigger is now or
            // later, parsing its stored string ID back to an int; timers already past are left
            // alone.
            for (int i = myTimerList.Count - 1; i >= 0; i--)
            {
                if (myTimerList[i].TIMER_TIMETRIGGER >= DateTime.Now)
                {
                    NotificationHelperClass.showNotificationAlarm(Activity, Int32.Parse(myTimerList[i].TIMER_ID), myTimerList[i].TIMER_TIMETRIGGER, "ROM Helper Notification", myTimerList[i].TIMER_NAME);
                }
            }

            updateList();
        }

        /// <summary>
        /// Opens the add dialog. Saving validates in two steps: an empty name or time shows a
        /// message and keeps the dialog open, then the time must parse as a whole number. Only then
        /// is a confirmation shown, and the timer is created only from its Set Timer button.
        /// </summary>
        private void BtnAdd_Click(object sender, EventArgs e)
        {
            try
            {
                LayoutInflater li = LayoutInflater.From(Activity);
                // Inflated with no parent because the view becomes the content of a dialog rather
                // than part of this fragment's layout.
                View promptsView = li.Inflate(Resource.Layout.FragmentTimerSingleLayout, null);
                AlertDialog.Builder alertDialogBuilder = new AlertDialog.Builder(Activity);
                alertDialogBuilder.SetView(promptsView);

                TextView tvTimerTitle = promptsView.FindViewById<TextView>(Resource.Id.tvTimerTitle);
                EditText etTimerName = promptsView.FindViewById<EditText>(Resource.Id.etTimerName);
                EditText etTimerChannel = promptsView.FindViewById<EditText>(Resource.Id.etTimerChannel);
                EditText etTimerTimeLeft = promptsView.FindViewById<EditText>(Resource.Id.etTimerTimeLeft);
                Button btnSave = promptsView.FindViewById<Button>(Resource.Id.btnSave);
                Button btnDelete = promptsView.FindViewById<Button>(Resource.Id.btnDelete);
                Button btnCancel = promptsView.FindViewById<Button>(Resource.Id.btnCancel);

                tvTimerTitle.Text = "Add New Timer";
                // Delete is hidden because nothing is stored yet; the edit dialog reuses this
                // layout and shows it.
                btnDelete.Visibility = ViewStates.Gone;

                btnSave.Click += delegate (object senderItemData, EventArgs eItemData)
                {
                    if ((etTimerName.Text == "") || (etTimerTimeLeft.Text == ""))
                    {
                        MyHelperClass.msgBoxShort("Name and Time Left must not be empty");
                        return;
                    }

                    string MyMessage = "Set timer alarm time to " + etTimerTimeLeft.Text + " minutes from now?";
                    int minutes;
                    if (!int.TryParse(etTimerTimeLeft.Text, out minutes))
                    {
                        MyHelperClass.msgBoxShort("Time Left must be a whole number of minutes");
                        return;
                    }
                    try
                    {
                        AlertDialog.Builder alertDialog = new AlertDialog.Builder(Activity);
                        alertDialog.SetTitle("Set Timer");
                        alertDialog.SetMessage(MyMessage);
                        alertDialog.SetNegativeButton("Set Timer", delegate (object a, DialogClickEventArgs b)
                        {
                            MyHelperClass.interstitialAdIncrement(FragmentManager);
                            alertDialog.Dispose();

                            DateTime currentLocalDateTime = DateTime.Now;
                            // The notification ID is the time of day as HHmmssfff digits, which
                            // always fits an int: 14:05:09.123 gives 140509123, 09:05:09.123
                            // parses to 90509123, and the largest possible value is 235959999.
                            int myNotifyID = Int32.Parse(currentLocalDateTime.ToString("HHmmssfff"));

                            // A non-empty channel is added on a second line of the notification
                            // text; the stored name and channel stay separate fields.
                            if (etTimerChannel.Text != "")
                            {
                                NotificationHelperClass.showNotificationAlarm(Activity, myNotifyID, DateTime.Now.AddMinutes(minutes), "ROM Helper Notification", etTimerName.Text + "\n" + etTimerChannel.Text);
                            }
                            else
                            {
                                NotificationHelperClass.showNotificationAlarm(Activity, myNotifyID, DateTime.Now.AddMinutes(minutes), "ROM Helper Notification", etTimerName.Text);
                            }

                            // Saving appends to the list reread from preferences and then reloads,
                            // which reschedules alarms and rebinds the list; the ID is stored as a
                            // string and parsed back later.
                            saveDateTimeSharedPref(myNotifyID.ToString(), etTimerName.Text, etTimerChannel.Text, DateTime.Now.AddMinutes(minutes));
                            MyHelperClass.msgBoxLong("Timer added");
                            // Closes the outer editor; the confirmation dialog closes on its own
                            // after a button press.
                            myAlert.Cancel();

                        });
                        alertDialog.SetPositiveButton("Cancel", delegate (object a, DialogClickEventArgs b)
                        {
                            alertDialog.Dispose();
                        });

                        alertDialog.Show();
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                };

                // Cancel discards the inputs by closing the editor; nothing is written until a
                // confirmation is accepted.
                btnCancel.Click += delegate (object senderItemData, EventArgs eItemData)
                {
                    myAlert.Cancel();
                };

                myAlert = alertDialogBuilder.Create();
                myAlert.Show();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Opens the same dialog in edit mode for the tapped row. The position indexes myTimerList
        /// directly, which works because updateList hands that same list to the adapter in display
        /// order. The timer's fields are copied to locals so the callbacks keep the original ID
        /// even after the list changes.
        /// </summary>
        private void MyList_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            string tmrID = myTimerList[e.Position].TIMER_ID;
            string tmrName = myTimerList[e.Position].TIMER_NAME;
            string tmrChannel = myTimerList[e.Position].TIMER_CHANNEL;
            DateTime tmrTimerTrigger = myTimerList[e.Position].TIMER_TIMETRIGGER;

            try
            {
                LayoutInflater li = LayoutInflater.From(Activity);
                View promptsView = li.Inflate(Resource.Layout.FragmentTimerSingleLayout, null);
                AlertDialog.Builder alertDialogBuilder = new AlertDialog.Builder(Activity);
                alertDialogBuilder.SetView(promptsView);

                TextView tvTimerTitle = promptsView.FindViewById<TextView>(Resource.Id.tvTimerTitle);
                EditText etTimerName = promptsView.FindViewById<EditText>(Resource.Id.etTimerName);
                EditText etTimerChannel = promptsView.FindViewById<EditText>(Resource.Id.etTimerChannel);
                EditText etTimerTimeLeft = promptsView.FindViewById<EditText>(Resource.Id.etTimerTimeLeft);
                Button btnSave = promptsView.FindViewById<Button>(Resource.Id.btnSave);
                Button btnDelete = promptsView.FindViewById<Button>(Resource.Id.btnDelete);
                Button btnCancel = promptsView.FindViewById<Button>(Resource.Id.btnCancel);

                tvTimerTitle.Text = "Edit Timer";
                // Shown here because an existing timer has a stored entry and alarm that can be
                // removed.
                btnDelete.Visibility = ViewStates.Visible;

                etTimerName.Text = tmrName;
                etTimerChannel.Text = tmrChannel;

                // Remaining time is rounded to the nearest minute: a trigger 90.4 minutes away
                // shows 90, while one 20 seconds away rounds to 0 and leaves the field empty. An
                // expired or nearly due timer therefore needs a new time before it can be saved.
                TimeSpan deltaTime = tmrTimerTrigger.Subtract(DateTime.Now);
                int diffInMinutes = Convert.ToInt32(deltaTime.TotalMinutes);

                if (diffInMinutes > 0)
                {
                    etTimerTimeLeft.Text = diffInMinutes.ToString();
                }
                else
                {
                    etTimerTimeLeft.Text = "";
                }

                btnSave.Click += delegate (object senderItemData, EventArgs eItemData)
                {
                    if ((etTimerName.Text == "") || (etTimerTimeLeft.Text == ""))
                    {
                        MyHelperClass.msgBoxShort("Name and Time Left must not be empty");
                        return;
                    }

                    // Validation matches the add dialog, so a cleared time field or text that is
                    // not a whole number keeps the editor open.
                    string MyMessage = "Change the timer alarm time to " + etTimerTimeLeft.Text + " minutes from now?";
                    int minutes;
                    if (!int.TryParse(etTimerTimeLeft.Text, out minutes))
                    {
                        MyHelperClass.msgBoxShort("Time Left must be a whole number of minutes");
                        return;
                    }
                    try
                    {
                        AlertDialog.Builder alertDialog = new AlertDialog.Builder(Activity);
                        alertDialog.SetTitle("Change Timer");
                        alertDialog.SetMessage(MyMessage);
                        alertDialog.SetNegativeButton("Change Timer", delegate (object a, DialogClickEventArgs b)
                        {
                            MyHelperClass.interstitialAdIncrement(FragmentManager);
                            // The existing ID is reused, so the new alarm is scheduled under the
                            // same ID as before and the stored entry keeps its ID.
                            int currentID = Int32.Parse(tmrID);

                            if (etTimerChannel.Text != "")
                            {
                                NotificationHelperClass.showNotificationAlarm(Activity, currentID, DateTime.Now.AddMinutes(minutes), "ROM Helper Notification", etTimerName.Text + "\n" + etTimerChannel.Text);
                            }
                            else
                            {
                                NotificationHelperClass.showNotificationAlarm(Activity, currentID, DateTime.Now.AddMinutes(minutes), "ROM Helper Notification", etTimerName.Text);
                            }

                            //update the list
                            myTimerList[e.Position].TIMER_ID = currentID.ToString();
                            // The entry is changed in place at the captured position, which relies
                            // on myTimerList not having been reloaded since the row was tapped.
                            myTimerList[e.Position].TIMER_NAME = etTimerName.Text;
                            myTimerList[e.Position].TIMER_CHANNEL = etTimerChannel.Text;
                            myTimerList[e.Position].TIMER_TIMETRIGGER = DateTime.Now.AddMinutes(minutes);

                            // Rewrites preferences from the in-memory list and reloads; the
                            // re-sort moves the edited timer to its place by new trigger time.
                            reSaveDateTimeSharedPref();
                            alertDialog.Dispose();
                            myAlert.Cancel();
                            MyHelperClass.msgBoxLong("Timer changed");
                        });
                        alertDialog.SetPositiveButton("Cancel", delegate (object a, DialogClickEventArgs b)
                        {
                            alertDialog.Dispose();
                        });

                        alertDialog.Show();
                    }
                    catch (Exception) { }
                };

                // Deletion first removes the scheduled alarm by the stored ID, then drops the row
                // at the captured position and rewrites the whole list.
                btnDelete.Click += delegate (object senderItemData, EventArgs eItemData)
                {
                    string myMessage = "Are you sure? Timer cannot be recovered after deleted";
                    try
                    {
                        AlertDialog.Builder alertDialog = new AlertDialog.Builder(Activity);
                        alertDialog.SetTitle("Delete Timer");
                        alertDialog.SetMessage(myMessage);
                        alertDialog.SetNegativeButton("Delete", delegate (object a, DialogClickEventArgs b)
                        {
                            int currentID = Int32.Parse(tmrID);
                            NotificationHelperClass.removeNotificationAlarm(Activity, currentID);

                            myTimerList.RemoveAt(e.Position);
                            reSaveDateTimeSharedPref();

                            alertDialog.Dispose();
                            myAlert.Cancel();
                            MyHelperClass.msgBoxLong("Timer succesfully deleted");
                        });
                        alertDialog.SetPositiveButton("Cancel", delegate (object a, DialogClickEventArgs b)
                        {
                            alertDialog.Dispose();
                        });

                        alertDialog.Show();
                    }
                    catch (Exception) { }
                };

                btnCancel.Click += delegate (object senderItemData, EventArgs eItemData)
                {
                    myAlert.Cancel();
                };

                myAlert = alertDialogBuilder.Create();
                myAlert.Show();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Rereads the stored list instead of using myTimerList, so the new entry is appended to
        /// whatever is persisted. A missing key and a JSON null both start from an empty list.
        /// </summary>
        private void saveDateTimeSharedPref(string timerID, string timerName, string timerChannel, DateTime dateVal)
        {
            var prefs = Application.Context.GetSharedPreferences("MyTimer", FileCreationMode.Private);
            string jsonString = prefs.GetString("TimerList", null);

            if (jsonString != null)
            {
                myTimerList = JsonConvert.DeserializeObject<List<TimerClass>>(jsonString);

                if (myTimerList == null)
                {
                    myTimerList = new List<TimerClass>();
                }
            }
            else
            {
                myTimerList = new List<TimerClass>();
            }

            myTimerList.Add(
                new TimerClass
                {
                    TIMER_ID = timerID,
                    TIMER_NAME = timerName,
                    TIMER_CHANNEL = timerChannel,
                    TIMER_TIMETRIGGER = dateVal
                });

            string timerListString = JsonConvert.SerializeObject(myTimerList);
            var prefEditor = prefs.Edit();
            prefEditor.PutString("TimerList", timerListString);
            prefEditor.Commit();

            loadTimerList();
        }
        /// <summary>
        /// Persists myTimerList as it stands, replacing the stored list wholesale, then reloads.
        /// Callers must apply their edit to myTimerList first.
        /// </summary>
        private void reSaveDateTimeSharedPref()
        {
            var prefs = Application.Context.GetSharedPreferences("MyTimer", FileCreationMode.Private);
            string timerListString = JsonConvert.SerializeObject(myTimerList);

            var prefEditor = prefs.Edit();
            prefEditor.PutString("TimerList", timerListString);
            prefEditor.Commit();

            loadTimerList();
        }
        /// <summary>
        /// Returns the stored timers, or a new empty list when the key is absent or the JSON is the
        /// literal null, so callers never receive null.
        /// </summary>
        private List<TimerClass> getTimerFromPreferences()
        {
            var prefs = Application.Context.GetSharedPreferences("MyTimer", FileCreationMode.Private);
            string jsonString = prefs.GetString("TimerList", null);

            if (jsonString == null)
            {
                return new List<TimerClass>();
            }
            else
            {
                List<TimerClass> modelList = JsonConvert.DeserializeObject<List<TimerClass>>(jsonString);

                if (modelList == null)
                {
                    return new List<TimerClass>();
                }
                else
                {
                    return modelList;
                }
            }
        }
        /// <summary>
        /// Moves due timers to the end. A timer counts as due when its rounded remaining minutes
        /// are zero or less, so one 20 seconds away (0.33 minutes, rounds to 0) already moves.
        /// Walking backwards lets RemoveAt drop items without skipping unvisited ones. Timers still
        /// running are ordered by trigger time and due ones by name.
        /// </summary>
        private void updateList()
        {
            List<TimerClass> tempTimerList = new List<TimerClass>();

            for (int i = myTimerList.Count - 1; i >= 0; i--)
            {
                TimeSpan deltaTime = myTimerList[i].TIMER_TIMETRIGGER.Subtract(DateTime.Now);
                int diffInMinutes = Convert.ToInt32(deltaTime.TotalMinutes);

                if (diffInMinutes <= 0)
                {
                    tempTimerList.Add(
                        new TimerClass
                        {
                            TIMER_ID = myTimerList[i].TIMER_ID,
                            TIMER_NAME = myTimerList[i].TIMER_NAME,
                            TIMER_CHANNEL = myTimerList[i].TIMER_CHANNEL,
                            TIMER_TIMETRIGGER = myTimerList[i].TIMER_TIMETRIGGER
                        });

                    // The copy made above is kept, so removing the original from myTimerList does
                    // not lose the due timer.
                    myTimerList.RemoveAt(i);
                }
            }

            // sort expired timer listing
            tempTimerList.Sort(delegate (TimerClass a, TimerClass b)
            {
                return a.TIMER_NAME.CompareTo(b.TIMER_NAME);
            });

            // sort current timer listing
            myTimerList.Sort(delegate (TimerClass a, TimerClass b)
            {
                return a.TIMER_TIMETRIGGER.CompareTo(b.TIMER_TIMETRIGGER);
            });

            // combine the two lists
            myTimerList.AddRange(tempTimerList);

            // send the list over to adapter
            myAdapter = new TimerListViewAdapter(Application.Context, myTimerList);
            // A new adapter over the re-sorted list replaces the old one, so the ListView shows
            // the new order without a separate change notification.
            myList.Adapter = myAdapter;
        }
    }
}
