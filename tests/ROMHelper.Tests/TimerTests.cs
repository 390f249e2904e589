/*
 * Exercises the Timer page through Phone: adding, validating, ordering, editing and deleting
 * timers, plus the alarms and notifications they schedule. Tests that need existing timers build
 * them with Timers. Its returned action is handed to Phone.Ready and writes a MyTimer preferences
 * entry into the directory it receives. Times are taken from DateTime.Now before the phone starts.
 * Alarm times read back from the alarms command are then compared against them, with about a
 * minute of slack either way.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Xunit;

namespace ROMHelper.Tests
{
    public class TimerTests
    {
        /// <summary>Stores timers (id, name, channel, trigger) as the Timer page keeps them.</summary>
        static Action<string> Timers(params (string id, string name, string channel, DateTime trigger)[] timers)
        {
            var list = new List<Dictionary<string, object>>();
            foreach (var t in timers)
            {
                // The trigger stays a DateTime, so JSON.NET writes it in its own date format.
                list.Add(new Dictionary<string, object> { ["TIMER_ID"] = t.id, ["TIMER_NAME"] = t.name, ["TIMER_CHANNEL"] = t.channel, ["TIMER_TIMETRIGGER"] = t.trigger });
            }
            // The list is serialized first and then nested as a string, so TimerList holds JSON
            // text rather than a JSON array.
            return dir => Phone.Prefs(dir, "MyTimer", JsonConvert.SerializeObject(new { TimerList = JsonConvert.SerializeObject(list) }));
        }

        [Fact]
        public void AddedTimerIsListedWithItsAlarm()
        {
            using var phone = Phone.Ready();
            var screen = phone.Do("item drawerlistLeft 3", "tap btnAddNewTimer", "screen");
            Assert.Contains("tvTimerTitle TextView: \"Add New Timer\"", screen);
            // A new timer has no Delete button, while the edit form below does.
            Assert.DoesNotContain("btnDelete", screen);
            // Saving opens a confirmation dialog, and its Set Timer button adds the timer.
            var output = phone.Do("type etTimerName Boss", "type etTimerChannel Ch 5", "type etTimerTimeLeft 30", "tap btnSave", "button Set Timer");
            Assert.Contains("toast: Timer added", output);
            screen = phone.Do("screen");
            Assert.Contains("[0] Boss | Ch 5 | ", screen);
            Assert.Contains("(30 minutes left)", screen);
            Assert.DoesNotContain("dialog:", screen);
            // The alarms listing gives each alarm's id and trigger time. A 30-minute timer set now
            // must fire 29 to 31 minutes from now, which allows for the time the test takes to
            // run.
            var alarm = Regex.Match(phone.Do("alarms"), "alarm (\\d+) AlarmReceiver at (.*)");
            Assert.True(alarm.Success);
            Assert.InRange((DateTime.Parse(alarm.Groups[2].Value) - DateTime.Now).TotalMinutes, 29, 31);
        }

        [Fact]
        public void EmptyNameOrTimeIsRefused()
        {
            using var phone = Phone.Ready();
            phone.Do("item drawerlistLeft 3", "tap btnAddNewTimer");
            Assert.Contains("toast: Name and Time Left must not be empty", phone.Do("type etTimerTimeLeft 5", "tap btnSave"));
            // Clearing Time Left and filling only the name is refused the same way. A value of 1.5
            // then gets a separate message, because the time must be whole minutes.
            Assert.Contains("toast: Name and Time Left must not be empty", phone.Do("type etTimerTimeLeft", "type etTimerName Boss", "tap btnSave"));
            Assert.Contains("toast: Time Left must be a whole number of minutes", phone.Do("type etTimerTimeLeft 1.5", "tap btnSave"));
            // None of the refused saves may schedule an alarm.
            Assert.Contains("0 alarm(s)", phone.Do("alarms"));
        }

        [Fact]
        public void UpcomingTimersComeFirstSoonestFirstThenExpiredByName()
        {
            var now = DateTime.Now;
            using var phone = Phone.Ready(Timers(("1", "Zeta", "", now.AddMinutes(-50)), ("2", "Late", "", now.AddMinutes(90)),
                ("3", "Alpha", "", now.AddMinutes(-5)), ("4", "Soon", "", now.AddMinutes(20))));
            var screen = phone.Do("item drawerlistLeft 3", "screen");
            // Upcoming timers come first by time left, so 20 comes before 90 minutes. Expired
            // timers follow by name, so Alpha comes before Zeta even though Zeta expired earlier.
            Assert.Matches("\\[0\\] Soon .*\\(20 minutes left\\)[\\s\\S]*\\[1\\] Late [\\s\\S]*\\[2\\] Alpha .*\\(Expired\\)[\\s\\S]*\\[3\\] Zeta ", screen);
            // Only the future timers are scheduled again.
            var alarms = phone.Do("alarms");
            // Alarm ids are the timer ids, here 2 and 4.
            Assert.Contains("alarm 2 AlarmReceiver", alarms);
            Assert.Contains("alarm 4 AlarmReceiver", alarms);
            Assert.Contains("2 alarm(s)", alarms);
        }

        [Fact]
        public void EditKeepsTheIdAndMovesTheAlarmAndDeleteCancelsIt()
        {
            var now = DateTime.Now;
            using var phone = Phone.Ready(Timers(("11", "Boss", "Ch 1", now.AddMinutes(40)), ("12", "MVP", "", now.AddMinutes(60))));
            var screen = phone.Do("item drawerlistLeft 3", "item svTimerList 0", "screen");
            Assert.Contains("tvTimerTitle TextView: \"Edit Timer\"", screen);
            Assert.Contains("etTimerChannel EditText: \"Ch 1\"", screen);
            Assert.Contains("etTimerTimeLeft EditText: \"40\"", screen);

            // A value this large is refused with the whole-number message, just like a fraction.
            Assert.Contains("toast: Time Left must be a whole number of minutes", phone.Do("type etTimerTimeLeft 99999999999", "tap btnSave"));
            Assert.Contains("toast: Timer changed", phone.Do("type etTimerTimeLeft 90", "tap btnSave", "button Change Timer"));
            // At 90 minutes, Boss now sorts after MVP at 60.
            Assert.Matches("\\[0\\] MVP [\\s\\S]*\\[1\\] Boss .*\\(90 minutes left\\)", phone.Do("screen"));
            // The alarm keeps id 11 but moves to about 90 minutes after the start of the test.
            var alarm = Regex.Match(phone.Do("alarms"), "alarm 11 AlarmReceiver at (.*)");
            Assert.InRange((DateTime.Parse(alarm.Groups[1].Value) - now).TotalMinutes, 89, 91);

            // After the reorder, item 0 is MVP. Deleting it cancels alarm 12 and leaves only
            // Boss's alarm 11.
            Assert.Contains("toast: Timer succesfully deleted", phone.Do("item svTimerList 0", "tap btnDelete", "button Delete"));
            var alarms = phone.Do("alarms");
            Assert.DoesNotContain("alarm 12 ", alarms);
            Assert.Contains("1 alarm(s)", alarms);
            Assert.DoesNotContain("MVP", phone.Do("screen"));
        }

        [Fact]
        public void DueAlarmPostsTheNotificationThatOpensTheApp()
        {
            // Eight seconds leaves time for the page to schedule the alarm before it fires.
            var due = DateTime.Now.AddSeconds(8);
            using var phone = Phone.Ready(Timers(("21", "Boss", "Ch 2", due)));
            Assert.Contains("alarm 21 AlarmReceiver", phone.Do("item drawerlistLeft 3", "alarms"));
            Assert.DoesNotContain("notification 21", phone.Do("notifications"));
            // The test sleeps until one second past the trigger time.
            Thread.Sleep(due.AddSeconds(1) - DateTime.Now);
            Assert.Contains("notification 21: ROM Helper Notification - Boss", phone.Do("notifications"));
            // Opening the notification brings MainActivity forward and removes the notification.
            Assert.Contains("activity: MainActivity brought to front", phone.Do("notification 21"));
            Assert.Contains("0 notification(s)", phone.Do("notifications"));
        }
    }
}
