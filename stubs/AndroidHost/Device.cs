// The phone: sets up the Android stand-in for the app, launches its main activity and runs the
// main thread's looper.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.OS;

namespace AndroidHost
{
    internal static class Device
    {
        internal static readonly object OutputLock = new object();

        public static void Start(string dataDir)
        {
            Directory.CreateDirectory(dataDir);
            Application.Print = line =>
            {
                lock (OutputLock)
                {
                    Console.WriteLine(line);
                }
            };
            Application.AppDir = AppContext.BaseDirectory;
            Application.DataDir = dataDir;

            var app = Assembly.Load("ROMHelper");
            Application.ResourceClass = app.GetTypes().First(t => t.Name == "Resource" && t.GetNestedType("Layout") != null);
            Application.Context = new Application();
            Application.MainLooper = new Looper { Tick = AlarmManager.DeliverDue };
            Application.LaunchActivity = type => Launch(type, null);

            var main = app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            Run(() => Launch(main, null));
        }

        static void Launch(Type type, Bundle state)
        {
            Activity.mFocus = null;
            ((Activity)Activator.CreateInstance(type)).Create(state);
        }

        /// <summary>The activity saves its state and is created again from it.</summary>
        public static void Recreate()
        {
            var old = Application.CurrentActivity;
            var state = new Bundle();
            old.SaveState(state);
            old.Destroy();
            Launch(old.GetType(), state);
        }

        /// <summary>Runs the action on the main thread and returns once nothing more is due there.</summary>
        public static void Run(Action action)
        {
            Application.MainLooper.Enqueue(() =>
            {
                try
                {
                    action();
                }
                catch (CommandException e)
                {
                    Application.Print("error: " + e.Message);
                }
            });
            Application.MainLooper.WaitIdle(TimeSpan.FromSeconds(30), false);
        }
    }

    internal class CommandException : Exception
    {
        public CommandException(string message) : base(message)
        {
        }
    }
}
