/*
 * Drives the app's main activity through a Phone, sending text commands with Do and asserting on
 * the text it returns. The tests cover the first screen, the navigation drawer and its nine
 * entries, refresh, back handling and activity recreation. Each test disposes its own Phone. The
 * first test builds a bare Phone to check the first launch itself, while the others start from
 * Phone.Ready.
 */
using System.Threading;
using Xunit;

namespace ROMHelper.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartShowsNewsPageTitleBannerAndDrawer()
        {
            using var phone = new Phone();
            var screen = phone.Do("screen");
            Assert.Contains("title: ROM Helper", screen);
            Assert.Contains("mNewsBtnSEA Button", screen);
            Assert.Contains("banner: test ad", screen);
            // After this first start, the AskToReview preferences hold an askCtr of 1.
            Assert.Contains("\"askCtr\":1", phone.PrefsFile("AskToReview"));

            // The home button opens the drawer and switches the title to Menu. A second press
            // below closes the drawer and restores the app title.
            screen = phone.Do("menu home", "screen");
            Assert.Contains("title: Menu", screen);
            // Entry 7 has an empty label, so only its index prefix is checked.
            foreach (var entry in new[] { "[0] News", "[1] Exchange", "[2] Monster Database", "[3] Timer", "[4] EXP Calculator", "[5] Other", "[6] Settings", "[7] ", "[8] Exit" })
            {
                Assert.Contains(entry, screen);
            }
            Assert.Contains("title: ROM Helper", phone.Do("menu home", "screen"));
        }

        [Fact]
        public void EachDrawerEntryShowsItsPageAndExitEnds()
        {
            using var phone = Phone.Ready();
            var pages = new[] { "mNewsBtnSEA", "btnExchangeSearch", "mBtnFilter", "btnAddNewTimer", "createTopic_submitBtn", "myList", "btnRateUs" };
            // Walking from the last entry down means the very first selection already leaves the
            // starting News page. That way every step proves a page change.
            for (int i = pages.Length - 1; i >= 0; i--)
            {
                var screen = phone.Do("item drawerlistLeft " + i, "wait", "screen");
                for (int j = 0; j < pages.Length; j++)
                {
                    // Only the chosen page's marker may be on screen. The trailing space matches
                    // the marker as a whole id followed by its type, as in "mNewsBtnSEA Button".
                    Assert.Equal(i == j, screen.Contains(pages[j] + " "));
                }
            }
            // Entry 7 opens the News page again, and picking an entry closes the drawer.
            Assert.Contains("mNewsBtnSEA", phone.Do("menu home", "item drawerlistLeft 7", "screen"));
            Assert.Contains("drawer: closed", phone.Do("screen"));
            Assert.Contains("app: MainActivity finished", phone.Do("item drawerlistLeft 8"));
            Assert.True(phone.Exited);
        }

        [Fact]
        public void RefreshReplacesOnlyTheVisiblePage()
        {
            using var phone = Phone.Ready();
            // This leaves typed text on the Exchange page and switches News to its Global tab
            // before the refresh.
            phone.Do("item drawerlistLeft 1", "type edittextExchangeSearch abc", "item drawerlistLeft 0", "tap mNewsBtnGlobal", "wait");
            Assert.Contains("Global holiday login bonus", phone.Do("screen"));

            Assert.Contains("toast: Refreshing Page...", phone.Do("menu action_refresh"));
            // Refresh rebuilds only News, which falls back to its SEA content, while the hidden
            // Exchange page keeps its typed text.
            var screen = phone.Do("wait", "screen");
            Assert.Contains("SEA winter event", screen);
            Assert.DoesNotContain("btnExchangeSearch", screen);
            Assert.Contains("edittextExchangeSearch EditText: \"abc\"", phone.Do("item drawerlistLeft 1", "screen"));
        }

        [Fact]
        public void BackFromSettingsReturnsToTheRecordedPage()
        {
            using var phone = Phone.Ready();
            // Settings is reached from page 4 and shows no ad banner. Back returns to page 4, and
            // the banner is shown again.
            var screen = phone.Do("item drawerlistLeft 4", "item drawerlistLeft 6", "screen");
            Assert.Contains("btnRateUs", screen);
            Assert.DoesNotContain("banner:", screen);
            screen = phone.Do("back", "screen");
            Assert.Contains("createTopic_submitBtn", screen);
            Assert.Contains("banner: test ad", screen);
        }

        [Fact]
        public void DoubleBackExitsOnlyWithinTwoSeconds()
        {
            using var phone = Phone.Ready();
            Assert.Contains("toast: Press back button again to exit", phone.Do("back"));
            // 2.5 seconds is past the two-second window, so this press starts a new window instead
            // of exiting.
            Thread.Sleep(2500);
            Assert.Contains("toast: Press back button again to exit", phone.Do("back"));
            Assert.Contains("app: MainActivity finished", phone.Do("back"));
            Assert.True(phone.Exited);
        }

        [Fact]
        public void DrawerTitleSurvivesRecreate()
        {
            using var phone = Phone.Ready();
            // Recreating with the drawer open keeps the Menu title and the open drawer. After the
            // drawer is closed, recreating keeps the app title.
            var screen = phone.Do("menu home", "recreate", "screen");
            Assert.Contains("title: Menu", screen);
            Assert.Contains("drawer: open", screen);
            Assert.Contains("title: ROM Helper", phone.Do("menu home", "screen"));
            Assert.Contains("title: ROM Helper", phone.Do("recreate", "screen"));
        }
    }
}
