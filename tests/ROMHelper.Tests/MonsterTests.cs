/*
 * Checks the monster list, its detail page and its filter dialog. Loaded opens the monster page
 * from the left drawer and waits for the list. Spinners are picked by index, and the screen dump
 * brackets the chosen entry. A tap on mBtnFilter opens the dialog, and a later tap on mBtnFilter
 * in the same command list applies it.
 */
using Xunit;

namespace ROMHelper.Tests
{
    public class MonsterTests
    {
        static Phone Loaded()
        {
            var phone = Phone.Ready();
            phone.Do("item drawerlistLeft 2", "wait");
            return phone;
        }

        [Fact]
        public void ListLoadsThenShowsDetailsOfATappedMonster()
        {
            using var phone = Phone.Ready();
            // With the network off nothing loads, so the filter button is absent until a refresh
            // with the network back on.
            Assert.DoesNotContain("mBtnFilter", phone.Do("network off", "item drawerlistLeft 2", "screen"));
            phone.Do("network on", "menu action_refresh");
            var screen = phone.Do("wait", "screen");
            Assert.Contains("mBtnFilter Button: \"Filter\"", screen);
            Assert.Contains("mLV ListView: 6 row(s)", screen);
            Assert.Contains("[0] image https://img.sampleapp.example/monster.png | Jelly Blob | Level: 3", screen);

            screen = phone.Do("item mLV 5", "wait", "screen");
            Assert.Contains("mMonStatus_Title TextView: \"Frost Dragon\"", screen);
            Assert.Contains("Type: MVP\\nRace: Dragon\\nElement: Water\\nSize: Large", screen);
            Assert.Contains("Atk Speed: 1\\nMove Speed: 150", screen);
            Assert.Contains("mMonStatus_Location TextView: \"Frozen Peak\"", screen);
            Assert.Contains("mMonStatus_Drop TextView: \"Dragon Scale, Frost Gem\"", screen);
            // This monster has a card image. The next test expects the icon left out when the
            // image is blank.
            Assert.Contains("mMonStatus_Icon ImageView: image https://img.sampleapp.example/card.png", screen);
        }

        [Fact]
        public void BlankCardImageIsHidden()
        {
            using var phone = Loaded();
            var screen = phone.Do("item mLV 1", "wait", "screen");
            Assert.Contains("mMonStatus_Title TextView: \"Horned Beetle\"", screen);
            // A blank card image leaves the icon view out of the dump entirely.
            Assert.DoesNotContain("mMonStatus_Icon", screen);
        }

        [Fact]
        public void FilterOffersTheDataInOrderAndKeepsTheLastChoices()
        {
            using var phone = Loaded();
            var screen = phone.Do("tap mBtnFilter", "screen");
            Assert.Contains("mFilterSpType Spinner: [All], Normal, MVP", screen);
            Assert.Contains("mFilterSpRace Spinner: [All], Plant, Insect, Brute, Demon, Formless, Dragon", screen);
            Assert.Contains("mFilterSpSortBy Spinner: [Level], HP, Base EXP, Job EXP", screen);
            // These settings are levels 10 to 50, size index 2 (Medium), sort index 1 (HP) and
            // order index 1 (Descending). They leave two rows: Flame Spirit at level 38 above
            // Forest Wolf at 25.
            phone.Do("type mFilterEtLevel1 10", "type mFilterEtLevel2 50", "select mFilterSpSize 2", "select mFilterSpSortBy 1", "select mFilterSpSortBy2 1", "tap mBtnFilter");
            screen = phone.Do("screen");
            Assert.Contains("mLV ListView: 2 row(s)", screen);
            Assert.Contains("[0] image https://img.sampleapp.example/monster.png | Flame Spirit | Level: 38", phone.Do("wait", "screen"));
            Assert.Contains("| Forest Wolf | Level: 25", screen);

            screen = phone.Do("tap mBtnFilter", "screen");
            Assert.Contains("mFilterEtLevel1 EditText: \"10\"", screen);
            Assert.Contains("mFilterSpSize Spinner: All, Small, [Medium], Large", screen);
            Assert.Contains("mFilterSpSortBy2 Spinner: Ascending, [Descending]", screen);
            // 99999999999 is larger than an int can hold and is refused as not a whole number,
            // while the typed text stays in the box.
            Assert.Contains("toast: Level must be a whole number", phone.Do("type mFilterEtLevel2 99999999999", "tap mBtnFilter"));
            Assert.Contains("mFilterEtLevel2 EditText: \"99999999999\"", phone.Do("screen"));
        }

        [Fact]
        public void TextFiltersMatchAnyCaseAndSortsGoBothWays()
        {
            using var phone = Loaded();
            // The location is typed in lower case. Sort index 2 is Base EXP, in the default
            // ascending order.
            var screen = phone.Do("tap mBtnFilter", "type mFilterEtLocation ember cave", "select mFilterSpSortBy 2", "tap mBtnFilter", "screen");
            Assert.Matches("\\[0\\].*Flame Spirit[\\s\\S]*\\[1\\].*Stone Golem", screen);
            // A type command with no text empties the location box. The upper-case HERB item
            // filter in descending order then leaves one row.
            screen = phone.Do("tap mBtnFilter", "type mFilterEtLocation", "type mFilterEtItem HERB", "select mFilterSpSortBy2 1", "tap mBtnFilter", "screen");
            Assert.Contains("mLV ListView: 1 row(s)", screen);
            Assert.Contains("Horned Beetle", screen);
            // Name L, element index 2 and sort index 3 (Job EXP) keep three monsters and leave
            // Jelly Blob out.
            screen = phone.Do("tap mBtnFilter", "type mFilterEtItem", "type mFilterEtName L", "select mFilterSpElement 2", "select mFilterSpSortBy 3", "tap mBtnFilter", "screen");
            Assert.Matches("\\[0\\].*Stone Golem[\\s\\S]*\\[1\\].*Forest Wolf[\\s\\S]*\\[2\\].*Horned Beetle", screen);
            Assert.DoesNotContain("Jelly Blob", screen);
        }

        [Fact]
        public void DetailAfterFilteringIsTheFilteredMonster()
        {
            using var phone = Loaded();
            phone.Do("tap mBtnFilter", "select mFilterSpType 2", "tap mBtnFilter");
            // Frost Dragon was row 5 before filtering. Opening it as row 0 of the MVP-only list
            // shows that the tap indexes the filtered list.
            Assert.Contains("mMonStatus_Title TextView: \"Frost Dragon\"", phone.Do("item mLV 0", "screen"));
        }
    }
}
