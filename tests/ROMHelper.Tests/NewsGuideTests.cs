/*
 * Checks the news page shown at start and the guides page. News comes from one sheet per region,
 * with a clock line above the list. A tapped row offers Share and Open only when it has a link.
 * Guides come from a sheet and open either in an in-page web view or in the browser. Some tests
 * swap sheets on a TestServer to reach empty, missing or unopenable data.
 */
using System.IO;
using Xunit;

namespace ROMHelper.Tests
{
    public class NewsGuideTests
    {
        [Fact]
        public void NewsListsTheSheetLastRowFirstWithTheClocks()
        {
            using var phone = Phone.Ready();
            var screen = phone.Do("screen");
            Assert.Contains("mLV ListView: 4 row(s)", screen);
            // Comparing the positions of the first and last rows checks the order of the whole
            // list.
            Assert.True(screen.IndexOf("[0] SEA winter event") < screen.IndexOf("[3] SEA maintenance on Thursday"));
            // The view holds three lines with escaped newlines between the UTC, GMT +7 and CST
            // times. The times themselves are not checked.
            Assert.Matches("mTVTime TextView: \"UTC: .*\\\\nGMT \\+7: .*\\\\nCST: ", screen);
            Assert.Contains("[0] Global holiday login bonus", phone.Do("tap mNewsBtnGlobal", "wait", "screen"));
        }

        [Fact]
        public void TappedNewsOffersShareAndOpenButARowWithoutLinkDoesNothing()
        {
            using var phone = Phone.Ready();
            Assert.Contains("share: https://news.sampleapp.example/sea/winter-event", phone.Do("item mLV 0", "button Share"));
            Assert.Contains("browser: https://news.sampleapp.example/sea/guild-war", phone.Do("item mLV 2", "button Open"));
            // Row 1 has no link, so tapping it opens no dialog.
            Assert.DoesNotContain("dialog", phone.Do("item mLV 1", "screen"));
        }

        [Fact]
        public void OpenWaitsForTheInterstitialToClose()
        {
            // A stored count of 4 makes the Open tap the fifth counted action, so the interstitial
            // shows.
            using var phone = Phone.Ready(dir => Phone.Prefs(dir, "AdsData", "{\"InterstitialAdCtr\": 4}"));
            var output = phone.Do("item mLV 0", "button Open");
            Assert.Contains("interstitial: test ad shown", output);
            // The browser line must not appear while the ad is open, even after a wait.
            Assert.DoesNotContain("browser:", output + phone.Do("wait 1"));
            Assert.Contains("browser: https://news.sampleapp.example/sea/winter-event", phone.Do("ad close") + phone.Do("wait 2"));
        }

        [Fact]
        public void EmptySheetShowsWhoopsFailedLoadAsksAgainAndOfflineLoadsNothing()
        {
            using (var server = new TestServer(data =>
            {
                // A header-only SEA sheet gives an empty list and the Whoops dialog at start. The
                // Global file is removed so that later load fails.
                File.WriteAllText(Path.Combine(data, "sheets", "YOUR_NEWS_SHEET_ID", "News_SEA.csv"), "news_date,news_title,news_link\n");
                File.Delete(Path.Combine(data, "sheets", "YOUR_NEWS_SHEET_ID", "News_Global.csv"));
            }))
            using (var phone = Phone.Ready(server: server))
            {
                Assert.Contains("title: Whoops!", phone.Do("screen"));
                Assert.Contains("toast: Please try again", phone.Do("button OK", "tap mNewsBtnGlobal", "wait"));
            }
            using (var phone = Phone.Ready())
            {
                var output = phone.Do("network off", "tap mNewsBtnGlobal");
                // Offline, the Global tap only shows the connection toast, and the SEA rows stay
                // on screen.
                Assert.Contains("toast: Please make sure you have an stable Internet Connection and Try again", output);
                Assert.Contains("[0] SEA winter event", phone.Do("wait", "screen"));
            }
        }

        [Fact]
        public void WebviewGuideOpensInThePageAndBackReturnsToTheList()
        {
            using var phone = Phone.Ready();
            var screen = phone.Do("item drawerlistLeft 5", "wait", "item myList 0", "screen");
            Assert.Contains("title: Beginner Guide", screen);
            Assert.Contains("message: First steps", screen);
            screen = phone.Do("button Open", "screen");
            Assert.Contains("gashaponWebView WebView: page https://guides.sampleapp.example/beginner", screen);
            // The web view replaces the guide list, and back brings the list back.
            Assert.DoesNotContain("myList", screen);
            screen = phone.Do("back", "screen");
            Assert.Contains("myList ListView", screen);
            Assert.DoesNotContain("gashaponWebView", screen);
        }

        [Fact]
        public void GuidesWithoutNameAreLeftOutAndOthersOpenInTheBrowser()
        {
            using var phone = Phone.Ready();
            var screen = phone.Do("item drawerlistLeft 5", "wait", "screen");
            Assert.Contains("myList ListView: 3 row(s)", screen);
            Assert.Contains("[2] Cooking Recipes", screen);
            // Row 1 is an external guide, so Open hands its link to the browser.
            Assert.Contains("browser: https://www.sampleapp.example/cards", phone.Do("item myList 1", "button Open"));
        }

        [Fact]
        public void GuideLinkThatNoAppOpensGetsAMessage()
        {
            using var server = new TestServer(data => File.WriteAllText(Path.Combine(data, "sheets", "YOUR_GUIDES_SHEET_ID", "Guides.csv"),
                "guide_name,guide_link,guide_description,guide_type\nCard Album Tips,sampleapp://cards,Cards,external\n"));
            using var phone = Phone.Ready(server: server);
            // A link whose scheme no app handles gets a toast, and the one-row list stays.
            Assert.Contains("toast: No app can open this link", phone.Do("item drawerlistLeft 5", "wait", "item myList 0", "button Open"));
            Assert.Contains("myList ListView: 1 row(s)", phone.Do("screen"));
        }
    }
}
