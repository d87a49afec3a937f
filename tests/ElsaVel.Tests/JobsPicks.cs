// The dashboard with its popups, making picks, my picks.
using System.Linq;
using System.Text.RegularExpressions;
using ElsaVel.UIModel;
using ElsaVel.Views;
using TippingServer;
using Xamarin.Forms;
using Xunit;

namespace ElsaVel.Tests
{
    /// <summary>
    /// Picks saved directly with Save stand in for picks made earlier. PicksOf reads back round 3,
    /// the round the app offers as current in these tests.
    /// </summary>
    public class JobsPicks : JobTests
    {
        public JobsPicks(ServerFixture server) : base(server)
        {
        }

        // A pick saved on the server for the player: match (1-3) of round (1-5).
        void Save(string email, int round, int match, int team, int margin)
        {
            // The store is shared with the server running in this process, so the pick is added
            // under the store's Gate lock.
            lock (Server.Store.Gate)
            {
                Server.Store.Picks.Add(new TippingServer.Pick { PlayerId = Server.Store.ByEmail(email).Id, MatchId = Server.Store.OrderedRounds.ElementAt(round - 1).Matches[match - 1].Id, TeamId = team, PointMargin = margin });
            }
        }

        (int, int)[] PicksOf(string email)
        {
            var id = Server.Store.ByEmail(email).Id;
            // This returns one (team, margin) per round-3 match, in match order. The last saved
            // pick wins, so an edit that adds (4, 3) after (1, 1) reads back as (4, 3). A match
            // with no pick gives (0, 0).
            return Server.Store.OrderedRounds.ElementAt(2).Matches.Select(m => Server.Store.Picks.Where(p => p.PlayerId == id && p.MatchId == m.Id).Select(p => (p.TeamId, p.PointMargin)).LastOrDefault()).ToArray();
        }

        // Taps through the trophy popups shown; returns what they showed.
        string Trophies()
        {
            var shown = "";
            // Screens are captured and popups dismissed until no TrophyView is left, so several
            // trophies earned at once are all cleared.
            while (Screen.Contains("TrophyView"))
            {
                shown += Screen;
                Tap("MaskView");
            }
            return shown;
        }

        [Fact]
        public void Dashboard_PointsPositionBanner_ResultAndTrophyPopupsOnce()
        {
            var email = NewPlayer("Ivy", "Hart");
            // The player picks for round 3's three matches: team 1 by margin 1, team 2 by margin 3
            // and team 3 by margin 0.
            Save(email, 3, 1, 1, 1);
            Save(email, 3, 2, 2, 3);
            Save(email, 3, 3, 3, 0);
            var clock = Server.Store.Clock;
            // The server's clock is set an hour past round 3's result publication so the results
            // count. The finally block restores the clock.
            var after = Server.Store.ResultPublication(Server.Store.OrderedRounds.ElementAt(2)).AddHours(1);
            Server.Store.Clock = () => after;
            try
            {
                LogIn(email);
                Assert.Contains("ResultView", Screen);
                Assert.Matches("RoundLabel \"ROUND 2\"(.|\\n)*LabelPoints \"26\"(.|\\n)*LabelPosition \"\\d+\"", Screen);
                Tap("SEE YOUR RESULTS");
                Assert.Contains("LeaderboardView", Screen);

                Tap("DashboardLayout");
                Assert.Contains("WHERE ARE YOU HIDING PAUL?", Trophies());
                // The expected rank comes from Scoring.Standings on the same store and clock, so
                // the suffix check follows the same data the app shows.
                var rank = Scoring.Standings(Server.Store, after).Single(s => s.Player.Email == email).Rank;
                Assert.Matches($"LabelPoints \"26\"(.|\\n)*LabelPosition \"{rank}(ST|ND|RD|TH)\"(.|\\n)*\"ROUND 3 : PICK N GO!\"(.|\\n)*\"DISCOVER ELBEVIA\"", Screen);
                Tap("ImageDashboard");
                Assert.Contains("ExternalPageView", Screen);
                Assert.Contains("web https://tipping-storage.example/discover", Screen);

                Tap("LeaderboardLayout");
                Tap("DashboardLayout");
                // The second visit shows neither the result nor the trophy popups, since each is
                // shown once.
                Assert.DoesNotMatch("ResultView|TrophyView", Screen);
                Assert.Contains("LabelPoints \"26\"", Screen);
            }
            finally
            {
                Server.Store.Clock = clock;
            }
        }

        [Fact]
        public void Dashboard_RankSuffixes()
        {
            // The teens take TH: 11, 12 and 13 do, and so do 111, 112 and 113. Other numbers
            // follow their last digit: 21 takes ST.
            foreach (var (rank, unit) in new[] { (1, "ST"), (2, "ND"), (3, "RD"), (11, "TH"), (12, "TH"), (13, "TH"), (21, "ST"), (111, "TH"), (112, "TH"), (113, "TH") })
            {
                Assert.Equal(unit, new Dashboard { Rank = rank }.RankUnit);
            }
        }

        [Fact]
        public void MakePicks_EachMatchTheQuestionThenFinish_PicksReachTheServer()
        {
            var email = NewPlayer("Max", "Ryan");
            LogIn(email);
            Assert.Matches("\"WELCOME\"(.|\\n)*\"MAX\"", Screen);
            Tap("ROUND 3 : PICK N GO!");
            Assert.Contains("LabelRound \"ROUND 3\"", Screen);

            // Each side is chosen with ViewTop or ViewBottom, the margin is set by panning, and
            // the pick is confirmed by tapping PanContainer. A pan of 100 shows "1-12".
            Tap("ViewTop");
            Pan("PanContainer", 100);
            Assert.Contains("LabelPoints \"1-12\"", Screen);
            Tap("PanContainer");
            Tap("ViewBottom");
            Pan("PanContainer", 200);
            Tap("PanContainer");
            Assert.Contains("Will the Tigers score more than 100 points?", Screen);
            Tap("ViewBottom");
            Tap("ViewTop");
            Tap("PanContainer");
            Tap("PanContainer");
            // The last match is confirmed without a pan, so it keeps margin 0.
            Assert.Contains("FinishView", Screen);

            Tap("SEE YOUR PICKS");
            Assert.Contains("PicksResultCurrent", Screen);
            Assert.Equal(new[] { (1, 1), (2, 3), (3, 0) }, PicksOf(email));
            var id = Server.Store.ByEmail(email).Id;
            // Single checks that exactly one answer to the custom question is stored, with the
            // second choice.
            Assert.Equal(2, Server.Store.CustomAnswers.Single(a => a.PlayerId == id).Selection);
        }

        [Fact]
        public void MyPicks_PickAndEditCurrentRound_HistoryWithPoints()
        {
            var email = NewPlayer("Finn", "Doyle");
            // A round-1 pick, saved before logging in, gives the history page something to score.
            Save(email, 1, 1, 1, 2);
            LogIn(email);
            Tap("PicksLayout");
            Assert.Contains("PicksResultCurrent", Screen);
            Assert.Matches("RoundWrapper\\s+Label \"1\"\\s+Label \"2\"\\s+Label \"3\"\\s+Label \"4\"\\s+Label \"5\"", Screen);
            // Three "PICK" buttons stand for round 3's three matches, none of them picked yet.
            Assert.Equal(3, Regex.Matches(Screen, "\"PICK\"").Count);

            // Scrolled down, the rows stay put when the list's size changes; new rows start at the top.
            var page = Top;
            MainLoop.Invoke(() =>
            {
                var rows = All(page).OfType<PicksResultCurrent>().Single().FindByName<ListView>("TeamWrapper");
                var items = rows.ItemsSource.Cast<object>().ToList();
                // All list changes run inside MainLoop.Invoke. The height change keeps the
                // scrolled-to last row, while a new ItemsSource scrolls back to the first row.
                rows.ScrollTo(items.Last(), ScrollToPosition.End, false);
                rows.HeightRequest = 300;
                Assert.Same(items.Last(), rows.ScrolledToItem);
                rows.ItemsSource = items.ToList();
                Assert.Same(items.First(), rows.ScrolledToItem);
            });

            Tap("PICK");
            Assert.Contains("LabelRound \"ROUND 3\"", Screen);
            Tap("ViewTop");
            Pan("PanContainer", 100);
            Tap("PanContainer");
            Trophies();
            // After one pick, two buttons remain, and the server holds (1, 1) for the first match.
            Assert.Equal(2, Regex.Matches(Screen, "\"PICK\"").Count);
            Assert.Equal((1, 1), PicksOf(email)[0]);

            // Editing the first match to the bottom side with a 200 pan stores (4, 3), replacing
            // (1, 1).
            Tap("EDIT");
            Tap("ViewBottom");
            Pan("PanContainer", 200);
            Tap("PanContainer");
            Trophies();
            Assert.Equal((4, 3), PicksOf(email)[0]);

            // The round tab "1" opens the history, and the saved round-1 pick shows its points.
            Tap("1");
            Assert.Contains("PicksResultHistory", Screen);
            Assert.Matches("\"8\"(.|\\n)*\"POINTS\"", Screen);
        }
    }
}
