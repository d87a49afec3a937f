using System;
using System.Linq;
using System.Threading.Tasks;
using ElsaVel.BusinessLogic.Enums;
using ElsaVel.BusinessLogic.Services;
using TippingServer;
using Xunit;

namespace ElsaVel.Tests
{
    // The server stand-in's scoring and refusals, as the app sees them.
    public class ServerTests : AppTests
    {
        public ServerTests(ServerFixture server) : base(server)
        {
        }

        // Margins: 0 = DRAW, 1 = 1-12, 2 = 13-24, 3 = 25-36, 4 = 37+.
        [Fact]
        public void Points_DrawTen_WinnerAndMarginEight_WinnerFive_ElseZero()
        {
            // With ranges 12/24/36, team 2's 88-75 win has a difference of 13, so it falls in
            // margin 2 (13-24). The 64-64 draw falls in margin 0.
            var season = new Season { ScoreRange1 = 12, ScoreRange2 = 24, ScoreRange3 = 36 };
            var draw = new SeasonMatch { Team1 = 1, Team2 = 2, Team1Score = 64, Team2Score = 64 };
            var won = new SeasonMatch { Team1 = 1, Team2 = 2, Team1Score = 75, Team2Score = 88 };
            // A draw is worth 10 only with margin 0; picking team 1 with margin 1 on a draw scores
            // nothing.
            Assert.Equal(10, Scoring.Points(season, draw, 1, 0));
            Assert.Equal(0, Scoring.Points(season, draw, 1, 1));
            // The right winner with the right margin gives 8 and the right winner with the wrong
            // margin gives 5. The loser, or the draw margin on a decided match, gives 0.
            Assert.Equal(8, Scoring.Points(season, won, 2, 2));
            Assert.Equal(5, Scoring.Points(season, won, 2, 1));
            Assert.Equal(0, Scoring.Points(season, won, 1, 2));
            Assert.Equal(0, Scoring.Points(season, won, 2, 0));
        }

        // Round 3: Tigers (1) 90-81 Lions, Swans 60-86 Hawks (2), Eagles 71-71 Magpies.
        [Fact]
        public async Task UnpickedMatches_GetAutoPicksWhenTheRoundCloses_ScoredOnPublication()
        {
            var round = Round(3);
            var sync = Resolve<ISyncService>();
            try
            {
                await LogInNewPlayer();
                // The player picks only the middle match by hand, which leaves the first and third
                // for auto-picks.
                Assert.True((await Resolve<IRoundService>().SavePick(round.Matches[1].Id.ToString(), 2, MarginRange.MarginLeft4)).Success);
                // Passing true skips the personal-data cache, so the fresh pick is seen; before
                // pick end only that one pick exists.
                Assert.Single((await sync.SyncPersonalAppData(null, true)).Data.RoundPicks.Single(r => r.RoundId == RoundIds[2]).Picks);

                // One minute past pick end the round is closed. The next sync returns three picks:
                // the hand pick plus two auto-picks with margin MarginLeft2.
                Server.Store.Clock = () => Server.Store.PickEnd(round).AddMinutes(1);
                var picks = (await sync.SyncPersonalAppData(null, true)).Data.RoundPicks.Single(r => r.RoundId == RoundIds[2]).Picks;
                Assert.Equal(new[] { true, false, true }, picks.Select(p => p.IsAutoPick));
                Assert.All(picks.Where(p => p.IsAutoPick), p => Assert.Equal(MarginRange.MarginLeft2, p.PointMargin));
                Assert.Equal(new[] { 1, 2, 3 }, picks.Select(p => p.TeamId));
                // No score is shown before the result is published, even though the match scores
                // exist.
                Assert.All(picks, p => Assert.Null(p.CalculatedScore));

                Server.Store.Clock = () => Server.Store.ResultPublication(round).AddMinutes(1);
                var info = await sync.SyncPersonalAppData(null, true);
                picks = info.Data.RoundPicks.Single(r => r.RoundId == RoundIds[2]).Picks;
                // The auto-pick on the Tigers' 9-point win and the hand pick on the Hawks'
                // 26-point win both score 8. The auto-pick on the drawn match scores 0, so the
                // player's total is 8 + 8 + 0 = 16 and a rank is given.
                Assert.Equal(new[] { "8", "8", "0" }, picks.Select(p => p.CalculatedScore));
                Assert.Equal(16, info.Data.Player.Score);
                Assert.NotNull(info.Data.Player.Rank);
            }
            finally
            {
                // Restores real time even when an assertion fails, because the store and its clock
                // are shared with the other tests.
                Server.Store.Clock = () => DateTime.UtcNow;
            }
        }

        [Fact]
        public async Task PicksAndAnswers_AreRefusedAfterPickEndOrWithoutALogin()
        {
            var round = Round(3);
            var match = round.Matches[0].Id.ToString();
            var rounds = Resolve<IRoundService>();
            await LogInNewPlayer();
            try
            {
                // The clock is set exactly to pick end, so these refusals show that the boundary
                // instant already counts as closed.
                Server.Store.Clock = () => Server.Store.PickEnd(round);
                Assert.False((await rounds.SavePick(match, 1, MarginRange.MarginLeft2)).Success);
                Assert.False((await rounds.SaveCustomAnswer(RoundIds[2], 1)).Success);
            }
            finally
            {
                Server.Store.Clock = () => DateTime.UtcNow;
            }
            // Back at real time the same pick and answer are accepted, so the refusals above came
            // from the clock and not from the input.
            Assert.True((await rounds.SavePick(match, 1, MarginRange.MarginLeft2)).Success);
            Assert.True((await rounds.SaveCustomAnswer(RoundIds[2], 1)).Success);

            // After logout the same writes are refused again, this time because there is no login.
            Resolve<IUserService>().Logout();
            Assert.False((await rounds.SavePick(match, 1, MarginRange.MarginLeft2)).Success);
            Assert.False((await rounds.SaveCustomAnswer(RoundIds[2], 1)).Success);
        }
    }
}
