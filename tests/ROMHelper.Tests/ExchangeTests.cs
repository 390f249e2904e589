/*
 * Checks the exchange price search and its chart page through the console. Search opens the
 * exchange page from the left drawer, types the text, taps search, and joins the output of the
 * tap, a wait and a screen dump. Points pulls one chart's plotted points out of a screen dump.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace ROMHelper.Tests
{
    public class ExchangeTests
    {
        static string Search(Phone phone, string text)
        {
            // The three outputs are joined because Phone.Do with several commands keeps only the
            // last one's output. Joining them keeps a toast from the tap or the load along with
            // the list.
            return phone.Do("item drawerlistLeft 1", "type edittextExchangeSearch " + text, "tap btnExchangeSearch") + phone.Do("wait") + phone.Do("screen");
        }

        [Fact]
        public void SearchListsMatchingItemsByNameWithBothRegions()
        {
            using var phone = Phone.Ready();
            var screen = Search(phone, "elunium");
            Assert.Contains("textViewExchangeSource TextView: \"Powered by romexchange.com", screen);
            Assert.Contains("lvExchange ListView: 2 row(s)", screen);
            Assert.Contains("[0] Elunium | SEA\\n+16.45% | 63,700 Z\\n(10 Dec 2026 06:00) | Snap | Global\\n-10.14% | 53,200 Z\\n(10 Dec 2026 06:00)\n", screen.Replace("\r", ""));
            Assert.Contains("[1] Enriched Elunium | SEA\\n+14.93% | 577,500 Z\\n(10 Dec 2026 06:00) | Global\\n0.00% | 505,000 Z\\n(10 Dec 2026 06:00) | Snap", screen);
        }

        [Fact]
        public void EmptyBoxAndNoMatchAreRefused()
        {
            using var phone = Phone.Ready();
            Assert.Contains("toast: Search box cannot be empty", phone.Do("item drawerlistLeft 1", "tap btnExchangeSearch"));
            Assert.Contains("toast: No data found", Search(phone, "nothing like this"));
        }

        [Fact]
        public void RegionWithoutHistoryIsNotFound()
        {
            using var phone = Phone.Ready();
            // A region without price history is expected to show 0 Z and 0.00%, with Not Found in
            // place of a time.
            Assert.Contains("[0] Blue Herb | SEA\\n+8.13% | 1,995 Z\\n(10 Dec 2026 06:00) | Global\\n0.00% | 0 Z\\n(Not Found)", Search(phone, "herb"));
        }

        [Fact]
        public void ChartShowsTheWeekAndEveryNthPointOfTheMonth()
        {
            using var phone = Phone.Ready();
            Search(phone, "oridecon");
            var screen = phone.Do("item lvExchange 0", "screen");
            Assert.Contains("tvChartTitle TextView: \"Oridecon\"", screen);
            Assert.Contains("spChartTime Spinner: [Week], Month", screen);
            Assert.Contains("chartviewChartSEA ChartView: 7 point(s): Dec 4 ", screen);
            var week = Points(screen, "chartviewChartGlobal");
            Assert.Equal(7, week.Length);

            screen = phone.Do("select spChartTime 1", "screen");
            // The month list holds 31 points, so every 31 / 7 = 4th one after Nov 10 is plotted.
            var month = Points(screen, "chartviewChartGlobal");
            // Each point ends with a space and its value, so cutting at the last space leaves only
            // the date.
            Assert.Equal(new[] { "Nov 11", "Nov 15", "Nov 19", "Nov 23", "Nov 27", "Dec 1", "Dec 5", "Dec 9" }, month.Select(p => p.Substring(0, p.LastIndexOf(' '))).ToArray());
            // The Dec 5 month point must equal that day's point in the week chart, so both views
            // plot the same data.
            Assert.Contains(month[6], week);
        }

        static string[] Points(string screen, string id)
        {
            // Group 1 is everything after the point count up to the end of the line, split on ";
            // ". A chart missing from the dump gives a single empty string.
            return Regex.Match(screen, id + " ChartView: \\d+ point\\(s\\): ([^\\r\\n]*)").Groups[1].Value.Split("; ");
        }
    }
}
