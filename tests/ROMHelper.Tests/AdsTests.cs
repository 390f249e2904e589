/*
 * Checks the interstitial counter kept in the AdsData preferences. Each tap on the left drawer
 * list counts as one action. The fifth action shows the ad and writes the count back as zero. A
 * shown ad is only loaded again after it is closed.
 */
using Xunit;

namespace ROMHelper.Tests
{
    public class AdsTests
    {
        const string Shown = "interstitial: test ad shown";

        [Fact]
        public void FifthCountedActionShowsTheInterstitialAndCloseReloadsIt()
        {
            using var phone = Phone.Ready();
            foreach (var entry in new[] { "1", "2", "3", "4" })
            {
                Assert.DoesNotContain(Shown, phone.Do("item drawerlistLeft " + entry));
            }
            Assert.Contains(Shown, phone.Do("item drawerlistLeft 5"));
            Assert.Contains("\"InterstitialAdCtr\":0", phone.PrefsFile("AdsData"));
            Assert.Contains("interstitial: closed", phone.Do("ad close"));
            // The wait gives the reload after close time to finish. The count restarted at zero,
            // so the next two actions stay well below five.
            phone.Do("wait 1");
            Assert.DoesNotContain(Shown, phone.Do("item drawerlistLeft 6", "item drawerlistLeft 0"));
        }

        [Fact]
        public void CountIsHeldAtFiveWhileNoAdIsLoaded()
        {
            using var phone = Phone.Ready(dir => Phone.Prefs(dir, "AdsData", "{\"InterstitialAdCtr\": 4}"));
            Assert.Contains(Shown, phone.Do("item drawerlistLeft 1"));
            // The shown ad is not loaded again until it is closed.
            var output = phone.Do("item drawerlistLeft 2", "item drawerlistLeft 3", "item drawerlistLeft 4", "item drawerlistLeft 5");
            Assert.DoesNotContain(Shown, output);
            Assert.DoesNotContain(Shown, phone.Do("item drawerlistLeft 0"));
            Assert.Contains("\"InterstitialAdCtr\":5", phone.PrefsFile("AdsData"));
            phone.Do("ad close", "wait 1");
            Assert.Contains(Shown, phone.Do("item drawerlistLeft 1"));
        }

        [Fact]
        public void NegativeStoredCountCountsFromZero()
        {
            // A stored -3 is expected to count as zero. Four actions stay quiet and the fifth
            // shows the ad, not the eighth.
            using var phone = Phone.Ready(dir => Phone.Prefs(dir, "AdsData", "{\"InterstitialAdCtr\": -3}"));
            Assert.DoesNotContain(Shown, phone.Do("item drawerlistLeft 1", "item drawerlistLeft 2", "item drawerlistLeft 3", "item drawerlistLeft 4"));
            Assert.Contains(Shown, phone.Do("item drawerlistLeft 5"));
        }
    }
}
