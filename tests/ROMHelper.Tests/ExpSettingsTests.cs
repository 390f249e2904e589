/*
 * Checks the experience calculator and the settings page. Calculator opens the calculator from the
 * left drawer and waits for its level table. The fields stay disabled until that table arrives.
 * Tests type current and target levels, pick a job type by spinner index, tap Calculate, and read
 * the result dialog or the refusal toast.
 */
using Xunit;

namespace ROMHelper.Tests
{
    public class ExpSettingsTests
    {
        static Phone Calculator()
        {
            var phone = Phone.Ready();
            phone.Do("item drawerlistLeft 4", "wait");
            return phone;
        }

        [Fact]
        public void CalculatorSumsTheTableRowsAboveTheCurrentLevel()
        {
            using var phone = Calculator();
            // Spinner index 2 is the third entry, job type 3, whose rate the expected job total
            // uses.
            var screen = phone.Do("type etBaseLevel 1", "type etBaseLevelTarget 10", "type etJobLevel 2", "type etJobLevelTarget 5",
                "select spinner1 2", "tap createTopic_submitBtn", "screen");
            // Base: 150,000 x (2 + ... + 10); job type 3: 24,000 x (3 + 4 + 5).
            Assert.Contains("title: Result", screen);
            Assert.Contains("message: Base Exp Needed:\\n8,100,000\\n(About 17 Base EXP (L) potion)\\n\\nJob Exp Needed:\\n288,000\\n(About 6 Job EXP (L) potion)", screen);
        }

        [Fact]
        public void FieldsWaitForTheTable()
        {
            using var phone = Phone.Ready();
            // With the network off the table never loads. The fields and the button are expected
            // disabled, while the job type list still shows with its first entry picked.
            var screen = phone.Do("network off", "item drawerlistLeft 4", "screen");
            Assert.Contains("etBaseLevel EditText: \"\" (disabled)", screen);
            Assert.Contains("createTopic_submitBtn Button: \"Calculate\" (disabled)", screen);
            Assert.Contains("spinner1 Spinner: [1 - Novice], 2 - E.g. Swordman, 3 - E.g. Knight, 4 - E.g. Lord Knight, 5 - E.g. Rune Knight", screen);
        }

        [Fact]
        public void LevelRulesAreRefusedWithTheirMessages()
        {
            using var phone = Calculator();
            // Equal base levels of 5 and 5 are refused, since the current level must be strictly
            // lower. Each later step corrects the last refused value and breaks the next rule, so
            // only one toast applies at a time.
            phone.Do("type etBaseLevel 5", "type etBaseLevelTarget 5", "type etJobLevel 1", "type etJobLevelTarget 2");
            Assert.Contains("toast: Current base level must be lower than target base level", phone.Do("tap createTopic_submitBtn"));
            Assert.Contains("toast: Current job level must be lower than target job level", phone.Do("type etBaseLevel 4", "type etJobLevel 3", "tap createTopic_submitBtn"));
            Assert.Contains("toast: Maximum base level is 10", phone.Do("type etJobLevel 1", "type etBaseLevelTarget 11", "tap createTopic_submitBtn"));
            // Index 4 picks job type 5, whose job level cap the message names.
            Assert.Contains("toast: Maximum job level for job type 5 is 10", phone.Do("type etBaseLevelTarget 6", "type etJobLevelTarget 11", "select spinner1 4", "tap createTopic_submitBtn"));
            Assert.DoesNotContain("dialog:", phone.Do("screen"));
        }

        [Fact]
        public void EmptyFieldsTakeZeroAndOne()
        {
            using var phone = Calculator();
            // No field has focus yet.
            Assert.Contains("title: Result", phone.Do("tap createTopic_submitBtn", "screen"));
            // After OK closes the first result, a base target of 3 with the other fields empty
            // gives 150,000 x (1 + 2 + 3) = 900,000 base exp. It also gives 8,000 job exp for job
            // level 0 to 1 on the first job type. The empty fields are written back as 0, 0 and 1.
            var screen = phone.Do("button OK", "type etBaseLevelTarget 3", "tap createTopic_submitBtn", "screen");
            Assert.Contains("etBaseLevel EditText: \"0\"", screen);
            Assert.Contains("etJobLevel EditText: \"0\"", screen);
            Assert.Contains("etJobLevelTarget EditText: \"1\"", screen);
            Assert.Contains("Base Exp Needed:\\n900,000\\n(About 2 Base EXP (L) potion)\\n\\nJob Exp Needed:\\n8,000\\n", screen);
        }

        [Fact]
        public void SettingsHidesTheBannerAndOpensTheStoreShareAndLinks()
        {
            using var phone = Phone.Ready();
            // Opening settings hides the banner, so no banner line appears in the screen dump.
            Assert.DoesNotContain("banner:", phone.Do("item drawerlistLeft 6", "screen"));
            Assert.Contains("browser: http://play.google.com/store/apps/details?id=com.sampleapp.romhelper", phone.Do("tap btnRateUs"));
            // The shared text starts with two escaped newlines before the store link.
            Assert.Contains("share: \\n\\nhttps://play.google.com/store/apps/details?id=com.sampleapp.romhelper", phone.Do("tap btnShare"));
            Assert.Contains("browser: https://privacy.sampleapp.example/", phone.Do("tap btnPrivacyPolicy"));
            Assert.Contains("browser: https://www.facebook.com/sampleapp/", phone.Do("tap ivFacebook"));
            Assert.Contains("browser: https://twitter.com/SampleApp", phone.Do("tap ivTwitter"));
            Assert.Contains("browser: https://www.instagram.com/sample.app/", phone.Do("tap ivInstagram"));
            Assert.Contains("browser: https://www.paypal.me/SampleApp", phone.Do("tap ivPayPal"));
            Assert.Contains("browser: https://www.patreon.com/sampleapp", phone.Do("tap ivPatreon"));
        }
    }
}
