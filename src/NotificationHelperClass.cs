/*
 * Posts local notifications at once or at a scheduled time. showNotificationBasic builds one
 * Notification.Builder and NotificationManager on first use and keeps them in static fields. Later
 * calls, including showNotificationRunActivity once the builder exists, change only the title,
 * text and tap action on that shared builder. On API 26 and above, both post paths register a
 * high-importance channel whose ID is the package name. showNotificationAlarm schedules an
 * AlarmManager broadcast to AlarmReceiver carrying title, message and ID; the receiver posts them
 * as a notification that opens MainActivity, and removeNotificationAlarm cancels the alarm by the
 * same ID.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.Net;
using Android.OS;
using Android.Support.V4.Content;

namespace ROMHelper
{
    public class NotificationHelperClass : Activity
    {
        private static Notification.Builder builder;
        private static NotificationManager notificationManager;

        public static void showNotificationBasic(Android.Content.Context appContext, int notificationID, string Title,
            string Message)
        {
            // The first call fixes defaults, icon and auto-cancel. Later calls replace only title
            // and text, so a content intent set earlier by showNotificationRunActivity stays on
            // the builder.
            if (builder == null)
            {
                builder = new Notification.Builder(appContext)
                    .SetContentTitle(Title)
                    .SetContentText(Message)
                    .SetDefaults(NotificationDefaults.Sound | NotificationDefaults.Lights)
                    .SetSmallIcon(Resource.Drawable.myIcon)
                    .SetAutoCancel(true);
                notificationManager = appContext.GetSystemService(Android.Content.Context.NotificationService) as
                    NotificationManager;
                // API 26 and above show no notification without a channel. The cached builder
                // keeps it, so showNotificationRunActivity can reuse the builder. The channel is
                // made as there, since the first creation fixes its settings.
                if ((int) Build.VERSION.SdkInt >= 26)
                {
                    var channel = new NotificationChannel(appContext.PackageName, "ROMHelper Urgent", NotificationImportance.High);
                    channel.EnableVibration(true);
                    channel.EnableLights(true);
                    channel.LockscreenVisibility = NotificationVisibility.Public;
                    channel.SetSound(RingtoneManager.GetDefaultUri(RingtoneType.Notification), new AudioAttributes.Builder().SetUsage(AudioUsageKind.Notification).Build());
                    notificationManager.CreateNotificationChannel(channel);
                    builder.SetChannelId(appContext.PackageName);
                }
            }
            else
            {
                builder.SetContentTitle(Title);
                builder.SetContentText(Message);
            }

            Notification notification = builder.Build();
            // Reusing a notificationID replaces the notification already shown under that ID
            // instead of adding another.
            notificationManager.Notify(notificationID, notification);
        }

        public static void showNotificationRunActivity(Android.Content.Context appContext, int notificationID,
            string Title, string Message, Android.Content.Intent intent)
        {
            // notificationID doubles as the request code, so different IDs get separate pending
            // intents; OneShot lets the tap fire only once.
            PendingIntent pendingIntent = PendingIntent.GetActivity(appContext, notificationID, intent,
                PendingIntentFlags.OneShot);

            Notification notification;

            //Building channel if API verion is 26 or above
            if (builder == null)
            {
                // The builder made in this branch is not stored, so builder stays null and every
                // call takes this branch until showNotificationBasic runs.
                if ((int) Build.VERSION.SdkInt < 26)
                {
                    // Prior to Xamarin 3.8, we had to wrap
                    // the call to Notification.Builder() in an ifdef because the
                    // constructor with a parameter wasn't available prior to
                    // API 26. However, with Xamarin 3.8, that constructor is always
                    // available, but it logs a warning when called on an older version.
                    notification = new Notification.Builder(appContext)
                        .SetContentIntent(pendingIntent)
                        .SetContentTitle(Title)
                        .SetContentText(Message)
                        .SetDefaults(NotificationDefaults.Sound | NotificationDefaults.Lights)
                        .SetSmallIcon(Resource.Drawable.myIcon)
                        .SetAutoCancel(true)
                        .Build();
                }
                else
                {
                    // Required for Android 8 (API 26) or higher.
                    var channelId = appContext.PackageName;
                    var channel = new NotificationChannel(channelId,
                        "ROMHelper Urgent", NotificationImportance.High);
                    channel.EnableVibration(true);
                    channel.EnableLights(true);
                    channel.LockscreenVisibility = NotificationVisibility.Public;
                    channel.SetSound(RingtoneManager.GetDefaultUri(RingtoneType.Notification), new AudioAttributes.Builder().SetUsage(AudioUsageKind.Notification).Build());
                    notificationManager = (NotificationManager) appContext.GetSystemService(Context.NotificationService);
                    notificationManager.CreateNotificationChannel(channel);
                    // No defaults are set here because on API 26 and above sound, lights and
                    // vibration come from the channel.
                    notification = new Notification.Builder(appContext)
                        .SetChannelId(channelId)
                        .SetContentTitle(Title)
                        .SetContentText(Message)
                        .SetAutoCancel(true)
                        .SetSmallIcon(Resource.Drawable.myIcon)
                        .SetContentIntent(pendingIntent)
                        .Build();
                }
                
                // Fetched on both paths so Notify below has a manager, including before API 26
                // where nothing above set it.
                notificationManager = appContext.GetSystemService(Android.Content.Context.NotificationService) as NotificationManager;
            }
            else
            {
                // The content intent stays on the shared builder and also applies to later
                // showNotificationBasic posts.
                builder.SetContentIntent(pendingIntent);
                builder.SetContentTitle(Title);
                builder.SetContentText(Message);
                notification = builder.Build();
            }

            notificationManager.Notify(notificationID, notification);
        }

        public static void showNotificationAlarm(Android.Content.Context appContext, int notificationID,
            System.DateTime dateTime, string Title, string Message)
        {
            Intent intent = new Intent(appContext, typeof(AlarmReceiver));
            intent.PutExtra("title", Title);
            intent.PutExtra("message", Message);
            intent.PutExtra("notificationID", notificationID);
            // With UpdateCurrent and notificationID as the request code, scheduling again with the
            // same ID updates the extras of the existing pending intent, and AlarmManager replaces
            // the earlier alarm for it.
            PendingIntent pendingIntent = PendingIntent.GetBroadcast(appContext, notificationID,
                intent, PendingIntentFlags.UpdateCurrent);

            AlarmManager mAlarmManager = (AlarmManager) appContext.GetSystemService(Context.AlarmService);

            // A Utc-kind value is kept as is; Local and Unspecified values are read as device
            // local time.
            System.DateTime convertedTime = System.TimeZoneInfo.ConvertTimeToUtc(dateTime);

            // Seconds from DateTime.MinValue to 1970-01-01, which is 62,135,596,800.
            double unixEpochSeconds = (new System.DateTime(1970, 1, 1) - System.DateTime.MinValue).TotalSeconds;

            // Subtracting that offset leaves ticks since the Unix epoch, and dividing by
            // TicksPerMillisecond (10,000) gives epoch milliseconds; for example, 1970-01-01
            // 00:00:02 UTC becomes 2,000.
            long unixTimestampMilliSec =
                convertedTime.AddSeconds(-unixEpochSeconds).Ticks / System.TimeSpan.TicksPerMillisecond;
            // RtcWakeup reads the trigger as wall-clock time and wakes the device to deliver it.
            mAlarmManager.Set(AlarmType.RtcWakeup, unixTimestampMilliSec, pendingIntent);
        }

        public static void removeNotificationAlarm(Android.Content.Context appContext, int notificationID)
        {
            AlarmManager mAlarmManager = (AlarmManager) appContext.GetSystemService(Context.AlarmService);
            Intent intent = new Intent(appContext, typeof(AlarmReceiver));
            intent.PutExtra("notificationID", notificationID);
            PendingIntent pendingIntent = PendingIntent.GetBroadcast(appContext, notificationID, intent,
                PendingIntentFlags.UpdateCurrent);
            // Pending intents match by component and request code, not by extras, so rebuilding
            // with the same notificationID finds the alarm set by showNotificationAlarm.
            mAlarmManager.Cancel(pendingIntent);
        }
    }

    [BroadcastReceiver(Enabled = true)]
    public class AlarmReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            string title = intent.GetStringExtra("title");
            string message = intent.GetStringExtra("message");
            // A missing ID falls back to 0.
            int notificationID = intent.GetIntExtra("notificationID", 0);

            Intent mIntent = new Intent(context, typeof(MainActivity));
            PendingIntent pIntent = PendingIntent.GetActivity(context, notificationID, mIntent,
                PendingIntentFlags.CancelCurrent);

            Android.Support.V4.App.NotificationManagerCompat notificationManager =
                Android.Support.V4.App.NotificationManagerCompat.From(context);
            // Posting through showNotificationRunActivity makes a tap open MainActivity; if this
            // process already holds the shared builder, that builder is used.
            NotificationHelperClass.showNotificationRunActivity(context, notificationID, title, message,
                new Intent(context, typeof(MainActivity)));
        }
    }
}
