// The phone console: prints what the app shows and takes typed commands (see README.md).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Android.App;
using Android.Gms.Ads;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Microcharts.Droid;

namespace AndroidHost
{
    internal static class Program
    {
        const string Prompt = "phone>";

        static int Main(string[] args)
        {
            string dataDir = Path.Combine(Path.GetTempPath(), "romhelper-phone");
            for (int i = 0; i < args.Length - 1; i++)
            {
                if (args[i] == "--data")
                {
                    dataDir = args[i + 1];
                }
            }

            Device.Start(dataDir);
            Print(Prompt);

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line == "quit")
                {
                    break;
                }
                if (line.Length > 0)
                {
                    Execute(line);
                }
                Print(Prompt);
            }
            return 0;
        }

        static void Print(string text)
        {
            lock (Device.OutputLock)
            {
                Console.WriteLine(text);
            }
        }

        static void Execute(string line)
        {
            var parts = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            string verb = parts[0], arg = parts.Length > 1 ? parts[1] : null, rest = parts.Length > 2 ? parts[2] : null;
            string afterVerb = line.Substring(verb.Length).Trim();

            if (verb == "wait")
            {
                int seconds = arg == null ? 10 : int.Parse(arg);
                if (!Application.MainLooper.WaitIdle(TimeSpan.FromSeconds(seconds), true))
                {
                    Print("wait: still busy after " + seconds + " s");
                }
                return;
            }

            Device.Run(() =>
            {
                switch (verb)
                {
                    case "screen":
                        Print(Screen());
                        break;
                    case "tap":
                        var view = Find<View>(arg);
                        if (!view.Enabled)
                        {
                            throw new CommandException(arg + " is disabled");
                        }
                        view.PerformClick();
                        break;
                    case "type":
                        var edit = Find<EditText>(arg);
                        if (!edit.Enabled)
                        {
                            throw new CommandException(arg + " is disabled");
                        }
                        edit.Text = rest ?? "";
                        Activity.mFocus = edit;
                        break;
                    case "item":
                        var list = Find<ListView>(arg, true);
                        int row = Index(rest, list.Adapter?.Count ?? 0);
                        list.PerformItemClick(row);
                        break;
                    case "select":
                        var spinner = Find<Spinner>(arg);
                        spinner.SetSelection(Index(rest, spinner.Adapter?.Count ?? 0));
                        break;
                    case "button":
                        var dialog = Application.Dialogs.LastOrDefault() ?? throw new CommandException("no dialog is shown");
                        if (!dialog.mButtons.Any(b => b.text == afterVerb))
                        {
                            throw new CommandException("the dialog has no button " + afterVerb);
                        }
                        dialog.Press(afterVerb);
                        break;
                    case "menu":
                        var activity = Application.CurrentActivity;
                        IMenuItem item = arg == "home"
                            ? new Android.Views.MenuItem { ItemId = Android.Resource.Id.Home }
                            : activity.mMenu.FirstOrDefault(m => Application.ResourceName("Id", m.ItemId) == arg) ?? throw new CommandException("no menu item " + arg);
                        activity.OnOptionsItemSelected(item);
                        break;
                    case "back":
                        var top = Application.Dialogs.LastOrDefault();
                        if (top == null)
                        {
                            Application.CurrentActivity.OnBackPressed();
                        }
                        else if (top.mCancelable)
                        {
                            top.Cancel();
                        }
                        break;
                    case "ad":
                        if (arg != "close" || InterstitialAd.Showing == null)
                        {
                            throw new CommandException("no interstitial ad is shown");
                        }
                        InterstitialAd.Close();
                        break;
                    case "notifications":
                        foreach (var n in NotificationManager.Shade)
                        {
                            Print(n.Value.Line(n.Key));
                        }
                        Print(NotificationManager.Shade.Count + " notification(s)");
                        break;
                    case "notification":
                        if (!int.TryParse(arg, out int id) || !NotificationManager.Shade.ContainsKey(id))
                        {
                            throw new CommandException("no notification " + arg);
                        }
                        NotificationManager.Tap(id);
                        break;
                    case "alarms":
                        foreach (var a in AlarmManager.Alarms.OrderBy(a => a.Value.at))
                        {
                            Print("alarm " + a.Key.Item2 + " " + a.Key.Item1.Name + " at " +
                                  DateTimeOffset.FromUnixTimeMilliseconds(a.Value.at).LocalDateTime.ToString("yyyy-MM-dd HH:mm:ss"));
                        }
                        Print(AlarmManager.Alarms.Count + " alarm(s)");
                        break;
                    case "network":
                        Application.Online = arg == "on" ? true : arg == "off" ? false : throw new CommandException("network on|off");
                        Print("network: " + (Application.Online ? "on" : "off"));
                        break;
                    case "recreate":
                        Device.Recreate();
                        break;
                    default:
                        throw new CommandException("unknown command " + verb);
                }
            });
        }

        static int Index(string text, int count)
        {
            if (!int.TryParse(text, out int n) || n < 0 || n >= count)
            {
                throw new CommandException("no entry " + text + " (there are " + count + ")");
            }
            return n;
        }

        /// <summary>A shown view with that id: in the top dialog first, else on the page.</summary>
        static T Find<T>(string name, bool drawerToo = false) where T : View
        {
            if (name == null)
            {
                throw new CommandException("an id is needed");
            }
            var roots = new List<View>();
            var dialog = Application.Dialogs.LastOrDefault();
            if (dialog?.mView != null)
            {
                roots.Add(dialog.mView);
            }
            roots.Add(Application.CurrentActivity.mContent);
            foreach (var root in roots)
            {
                var found = Shown(root, drawerToo).OfType<T>().FirstOrDefault(v => Application.ResourceName("Id", v.Id) == name);
                if (found != null)
                {
                    return found;
                }
            }
            throw new CommandException("no " + typeof(T).Name + " " + name + " is shown");
        }

        static IEnumerable<View> Shown(View view, bool drawerToo)
        {
            if (view.Visibility != ViewStates.Visible)
            {
                yield break;
            }
            yield return view;
            if (view is ViewGroup group)
            {
                var children = group.mChildren.ToList();
                if (view is DrawerLayout drawer && !drawer.mOpen && !drawerToo)
                {
                    children = children.Take(1).ToList();
                }
                foreach (var child in children)
                {
                    foreach (var v in Shown(child, drawerToo))
                    {
                        yield return v;
                    }
                }
            }
        }

        static string Screen()
        {
            var sb = new StringBuilder();
            var content = Application.CurrentActivity.mContent;
            sb.AppendLine("title: " + content.Descendants().OfType<Toolbar>().First().mTitle);
            var drawer = content.Descendants().OfType<DrawerLayout>().First();
            sb.AppendLine("drawer: " + (drawer.mOpen ? "open" : "closed"));
            if (drawer.mOpen)
            {
                Render(drawer.Drawer, sb, "  ");
            }
            sb.AppendLine("page:");
            Render(drawer.mChildren[0], sb, "  ");
            foreach (var dialog in Application.Dialogs)
            {
                sb.AppendLine("dialog:");
                if (dialog.mTitle != null)
                {
                    sb.AppendLine("  title: " + Flat(dialog.mTitle));
                }
                if (dialog.mMessage != null)
                {
                    sb.AppendLine("  message: " + Flat(dialog.mMessage));
                }
                if (dialog.mView != null)
                {
                    Render(dialog.mView, sb, "  ");
                }
                if (dialog.mButtons.Count > 0)
                {
                    sb.AppendLine("  buttons: " + string.Join(" ", dialog.mButtons.OrderBy(b => b.which).Select(b => "[" + b.text + "]")));
                }
            }
            return sb.ToString().TrimEnd();
        }

        static string Flat(string text)
        {
            return (text ?? "").Replace("\r", "").Replace("\n", "\\n");
        }

        static void Render(View view, StringBuilder sb, string indent)
        {
            if (view.Visibility != ViewStates.Visible)
            {
                return;
            }
            string name = (Application.ResourceName("Id", view.Id) ?? "-") + " " + view.GetType().Name;
            string state = view.Enabled ? "" : " (disabled)";
            switch (view)
            {
                case Toolbar _:
                    return;
                case AdView ad:
                    sb.AppendLine(indent + "banner: " + (ad.mLoaded ? "test ad" : "empty"));
                    return;
                case ListView list:
                    int count = list.Adapter?.Count ?? 0;
                    sb.AppendLine(indent + name + ": " + count + " row(s)" + state);
                    for (int i = 0; i < count; i++)
                    {
                        sb.AppendLine(indent + "  [" + i + "] " + string.Join(" | ", Texts(list.RowView(i))));
                    }
                    return;
                case Spinner spinner:
                    var entries = new List<string>();
                    for (int i = 0; i < (spinner.Adapter?.Count ?? 0); i++)
                    {
                        string text = string.Join(" ", Texts(spinner.Adapter.GetView(i, null, spinner)));
                        entries.Add(i == spinner.SelectedItemPosition ? "[" + text + "]" : text);
                    }
                    sb.AppendLine(indent + name + ": " + string.Join(", ", entries) + state);
                    return;
                case WebView web:
                    sb.AppendLine(indent + name + ": page " + (web.mUrl ?? "(none)"));
                    return;
                case ChartView chart:
                    var points = chart.Chart?.Entries.Select(e => e.Label + " " + e.ValueLabel).ToList() ?? new List<string>();
                    sb.AppendLine(indent + name + ": " + points.Count + " point(s)" + (points.Count > 0 ? ": " + string.Join("; ", points) : ""));
                    return;
                case ImageView image:
                    sb.AppendLine(indent + name + ": image " + (image.mImage ?? "(none)"));
                    return;
                case ProgressBar _:
                    sb.AppendLine(indent + name + ": loading");
                    return;
                case TextView text:
                    if (view.Id != 0 || text.Text != "")
                    {
                        sb.AppendLine(indent + name + ": \"" + Flat(text.Text) + "\"" + state);
                    }
                    return;
                case ViewGroup group:
                    foreach (var child in group.mChildren.ToList())
                    {
                        Render(child, sb, indent);
                    }
                    return;
            }
        }

        static IEnumerable<string> Texts(View row)
        {
            foreach (var v in Shown(row, false))
            {
                if (v is TextView t && t.Text != "")
                {
                    yield return Flat(t.Text.Trim());
                }
                else if (v is ImageView i)
                {
                    yield return "image " + (i.mImage ?? "(none)");
                }
            }
        }
    }
}
