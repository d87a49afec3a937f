// Leaderboard, profile, change password, MainPage's frame.
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using ElsaVel.BusinessLogic.Services;
using ElsaVel.BusinessLogic.Setup;
using ElsaVel.CustomUI;
using ElsaVel.Views;
using Xamarin.Forms;
using Xunit;

namespace ElsaVel.Tests
{
    /// <summary>
    /// Uses the server's own players, such as noah and olivia with "password1", and players made by
    /// NewPlayer, whose initials default to "AL".
    /// </summary>
    public class JobsMain : JobTests
    {
        public JobsMain(ServerFixture server) : base(server)
        {
        }

        [Fact]
        public void Leaderboard_RanksWithTiesHighlightsThePlayer_PrizesPage()
        {
            LogIn("noah@example.com", "password1");
            Tap("LeaderboardLayout");
            var screen = Screen;
            // Noah shares second place, so the position reads "2" with the unit "ND", next to his
            // 21 points and initials NS.
            foreach (var shown in new[] { "LabelPosition \"2\"", "LabelPositionUnit \"ND\"", "LabelPoints \"21\"", "LabelShortName \"NS\"" })
            {
                Assert.Contains(shown, screen);
            }
            // The first row is the list's spacer under the header (opacity 0).
            Assert.Equal(new[] { "1 Olivia Brown 50", "2 Noah Smith 21 *", "2 Ava Wilson 21", "4 Liam Nguyen 20" }, Rows(screen).Skip(1));

            Tap("PRIZES");
            Assert.Contains("[web html: Prizes The player on top", Screen);
        }

        [Fact]
        public void Profile_TrophiesPagesEditAndSignOut()
        {
            LogIn("olivia@example.com", "password1");
            Tap("ShortNameLabel");
            Assert.Contains("LabelName \"OLIVIA BROWN\"", Screen);
            Assert.Contains("LabelShortName \"OB\"", Screen);
            var titles = new[] { "YOU'RE PURE GOLD", "BREAKING THE LEADERBOARD!", "CONGRATULATIONS", "HOMEWORK IS DONE!", "YOU'RE OUTER SPACE!", "WHERE ARE YOU HIDING PAUL?" };
            // One trophy image is expected per title, six in all, matched by the "image trophy_"
            // text of each image.
            Assert.Equal(titles.Length, Regex.Matches(Screen, @"image trophy_").Count);
            for (var i = 0; i < titles.Length; i++)
            {
                // Each trophy opens a popup with its title. Tapping the mask closes it and returns
                // to the profile, so the next trophy can be tapped.
                TapTrophy(i);
                Assert.Contains($"TitleLabel \"{titles[i]}\"", Screen);
                Tap("MaskView");
                Assert.Equal("ProfileView", View);
            }

            Tap("TermWrapper");
            Assert.Contains("[web html: Terms & conditions Pick N Go is free to play.", Screen);
            Tap("BackButtonImageWrapper");
            Tap("PolicyWrapper");
            Assert.Contains("[web html: How to play Pick the winner", Screen);
            Tap("BackButtonImageWrapper");
            // back on the profile, each of its rows opens its page once
            MainLoop.Invoke(() => Assert.Single(All(Top).OfType<ProfileView>().Single().FindByName<StackLayout>("TermWrapper").GestureRecognizers));
            Tap("EDIT");
            Assert.Equal("ProfileEditView", View);

            Tap("BackButtonImageWrapper");
            Tap("SIGN OUT");
            Assert.IsType<LoginPage>(Top);
            // Signing out clears the log-in state held by the user service in AppContainer, not
            // only the page shown.
            Assert.False(AppContainer.Container.Resolve<IUserService>().IsLogin());
        }

        [Fact]
        public void ChangePassword_AlertsThenChangesIt()
        {
            var email = NewPlayer();
            LogIn(email);
            Tap("ShortNameLabel");
            Tap("EDIT");
            // Fields keep their text between steps, so each alert is the first check still
            // failing. "wrong1" passes the local checks and is refused by the server. The trailing
            // spaces are trimmed: the stored password is "newpass1".
            var steps = new[]
            {
                ("EntryCurrentPassword", "", "[Oops...] Please enter your current password"),
                ("EntryCurrentPassword", "wrong1", "[Oops...] Please enter your new password"),
                ("EntryNewPassword", "abc", "[Oops...] Please enter a password that contains at least 6 characters"),
                ("EntryNewPassword", "newpass1 ", "[Oops...] Please re-type your new password"),
                ("EntryConfirmNewPassword", "newpass2", "[Oops...] Passwords don't match"),
                ("EntryConfirmNewPassword", "newpass1 ", "[Oops...] The current password is incorrect."),
                ("EntryCurrentPassword", Password + " ", "[Success] Password has been changed")
            };
            foreach (var (entry, text, alert) in steps)
            {
                Type(entry, text);
                Tap("SAVE");
                // StartsWith matches the alert's bracketed title followed by its message.
                Assert.StartsWith(alert, Alerts);
            }
            Assert.Equal("newpass1", Server.Store.ByEmail(email).Password);
        }

        [Fact]
        public async Task MainPageFrame_TabsHeaderInitialsBackAndSpinner()
        {
            LogIn(NewPlayer());
            // Each tab shows its view and switches its own image to the "_active" one. Only one
            // "_active" image is on screen at a time.
            foreach (var (tab, view, image) in new[] { ("PicksLayout", "PicksResult", "ImagePicks [image picks_active"), ("LeaderboardLayout", "LeaderboardView", "ImageLeaderboard [image leaderboard_active"), ("HeaderImage", "DashboardView", "ImageDashboard [image dashboard_active") })
            {
                Tap(tab);
                Assert.Equal(view, View);
                Assert.Contains(image, Screen);
                Assert.Single(Regex.Matches(Screen, @"_active\b"));
            }
            Assert.Contains("ShortNameLabel \"AL\"", Screen);
            Tap("ShortNameLabel");
            Assert.Equal("ProfileView", View);
            Tap("TermWrapper");
            Assert.Equal("ExternalPageView", View);
            Tap("BackButtonImageWrapper");
            Assert.Equal("ProfileView", View);

            // The dashboard waits for the server (held here) behind the spinner.
            var clock = Server.Store.Clock;
            // The wrapped Clock blocks every server call that reads it until the gate is set. This
            // holds the dashboard's request open.
            var gate = new ManualResetEventSlim();
            Server.Store.Clock = () => { gate.Wait(); return clock(); };
            try
            {
                // The tap runs on another task so the test can watch the screen while the request
                // waits. SpinUntil gives the overlay up to 10 seconds to show.
                var tap = Task.Run(() => Tap("DashboardLayout"));
                Assert.True(SpinWait.SpinUntil(() => Screen.Contains("LoadingOverlay"), 10000));
                gate.Set();
                await tap;
                Assert.DoesNotContain("LoadingOverlay", Screen);
            }
            finally
            {
                // Opening the gate again here releases any held server calls if an assertion
                // failed. Restoring the clock keeps the shared fixture's store as other tests
                // expect it.
                gate.Set();
                Server.Store.Clock = clock;
            }
        }

        // The view MainPage shows.
        string View => Regex.Match(Screen, @"ViewWrapper\r?\n\s+(\w+)").Groups[1].Value;

        // The leaderboard's rows: "rank name points", " *" when highlighted as the player's.
        static IEnumerable<string> Rows(string screen)
        {
            // The text before the first CustomViewCell is dropped, and each cell is cut at its
            // first BoxView. The cell's label texts are joined with spaces, leaving out "POINTS".
            // Example: labels "2", "Noah Smith", "21" and a green_position_bg image give "2 Noah
            // Smith 21 *".
            return screen.Split("CustomViewCell").Skip(1).Select(row => row.Split("BoxView")[0]).Select(cell =>
                string.Join(" ", Regex.Matches(cell, "Label(?: \\w+)? \"([^\"]*)\"").Select(m => m.Groups[1].Value).Where(t => t != "POINTS"))
                + (cell.Contains("green_position_bg") ? " *" : ""));
        }

        // The profile's trophy images have no name or text: tap the N-th.
        void TapTrophy(int n)
        {
            // The page is read first. The element walk and the tap run inside MainLoop.Invoke on
            // the app's loop, and the test then waits for that loop to go idle.
            var page = Top;
            MainLoop.Invoke(() =>
            {
                // Only images with gesture recognizers count, taken in tree order, so n picks the
                // n-th tappable image.
                var image = All(page).OfType<CustomImage>().Where(i => i.GestureRecognizers.Any()).ElementAt(n);
                image.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(image);
            });
            Assert.True(MainLoop.WaitIdle(DeviceHost.Phone.IdleTimeout));
        }
    }
}
