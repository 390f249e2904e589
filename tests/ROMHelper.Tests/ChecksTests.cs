/*
 * Starts the app with seeded preference files, or with a TestServer that serves altered sheets,
 * and reads the dialog shown at start. The review prompt depends on askCtr and userRated in
 * AskToReview. The update dialog depends on the update sheet's version and force flag. The start
 * message depends on the AppMessage file, which records messages already read.
 */
using System.IO;
using Xunit;

namespace ROMHelper.Tests
{
    /// <summary>The review prompt, the update check and the message check at start.</summary>
    public class ChecksTests
    {
        const string Store = "browser: http://play.google.com/store/apps/details?id=com.sampleapp.romhelper";

        [Fact]
        public void TenthOpenAsksForAReviewAndRatingStopsIt()
        {
            // A seed of 9 makes this start the tenth, since each process start adds one, so the
            // prompt is open at once.
            using var phone = Phone.Ready(dir => Phone.Prefs(dir, "AskToReview", "{\"askCtr\": 9}"));
            Assert.Contains("message: Are you enjoy using this ROM Helper app?", phone.Do("screen"));
            Assert.Contains("buttons: [Not now] [Ok, sure]", phone.Do("button Yes!", "screen"));
            Assert.Contains(Store, phone.Do("button Ok, sure"));
            Assert.Contains("\"userRated\":1", phone.PrefsFile("AskToReview"));
        }

        [Fact]
        public void ReviewCounterRisesOncePerProcessAndNotNowResetsIt()
        {
            using (var phone = Phone.Ready(dir => Phone.Prefs(dir, "AskToReview", "{\"askCtr\": 3}")))
            {
                // Two recreates in one process leave the count at 3 + 1 = 4, so only the process
                // start counts.
                phone.Do("recreate", "recreate");
                Assert.Contains("\"askCtr\":4", phone.PrefsFile("AskToReview"));
            }
            using (var phone = Phone.Ready(dir => Phone.Prefs(dir, "AskToReview", "{\"askCtr\": 10}")))
            {
                // A count of 10 opens the prompt at start. Not really leads to a second dialog,
                // and its Not now button resets the count.
                Assert.Contains("Sorry.. :(", phone.Do("button Not really", "screen"));
                phone.Do("button Not now");
                Assert.Contains("\"askCtr\":0", phone.PrefsFile("AskToReview"));
                Assert.DoesNotContain("dialog:", phone.Do("screen"));
            }
        }

        [Fact]
        public void RatedUserIsNeverAsked()
        {
            using var phone = Phone.Ready(dir => Phone.Prefs(dir, "AskToReview", "{\"askCtr\": 12, \"userRated\": 1}"));
            Assert.DoesNotContain("dialog:", phone.Do("screen"));
            // The prompt is skipped, and the count is still written back as zero.
            Assert.Contains("\"askCtr\":0", phone.PrefsFile("AskToReview"));
        }

        [Theory]
        [InlineData(0, "buttons: [Update] [Not Now]")]
        [InlineData(1, "buttons: [Update]\n")]
        public void NewerVersionInTheUpdateSheetAsksToUpdate(int forceUpdate, string buttons)
        {
            using var server = new TestServer(data => File.WriteAllText(Path.Combine(data, "sheets", "YOUR_UPDATE_SHEET_ID", "UpdateSheet.csv"),
                "version_number,force_update,update_feature\n2," + forceUpdate + ",Faster charts\n"));
            using var phone = Phone.Ready(server: server);
            // Carriage returns are dropped so the expected lines match whatever line endings the
            // output uses.
            var screen = phone.Do("screen").Replace("\r", "");
            Assert.Contains("title: Update", screen);
            Assert.Contains("Faster charts", screen);
            // The appended newline lets the single-button case match only when nothing follows
            // [Update] on its line, so a [Not Now] button fails it.
            Assert.Contains(buttons, screen + "\n");
            Assert.Contains(Store, phone.Do("button Update"));
        }

        [Fact]
        public void UnreadMessageShowsOnceAndOkMarksItRead()
        {
            // A plain Phone rather than Ready, so the welcome message is not marked read before
            // start.
            using var phone = new Phone();
            var screen = phone.Do("wait", "screen");
            Assert.Contains("message: Welcome to ROM Helper!", screen);
            Assert.DoesNotContain("title: Update", screen);
            phone.Do("button Ok");
            Assert.Contains("\"msg_welcome_1\":1", phone.PrefsFile("AppMessage"));

            // A second process seeded with the first one's AppMessage file must not show the
            // message again.
            using var again = new Phone(dir => Phone.Prefs(dir, "AppMessage", phone.PrefsFile("AppMessage")));
            Assert.DoesNotContain("dialog:", again.Do("wait", "screen"));
        }

        [Fact]
        public void MessageForANewerVersionIsLeftOut()
        {
            using var server = new TestServer(data => File.WriteAllText(Path.Combine(data, "sheets", "YOUR_MESSAGE_SHEET_ID", "MessageSheet.csv"),
                "message_name,message_version_num,message\nfuture,2,For version 2 only\n"));
            // The sheet holds only a message for version 2, and no dialog is expected at start.
            using var phone = new Phone(null, server);
            Assert.DoesNotContain("dialog:", phone.Do("wait", "screen"));
        }
    }
}
