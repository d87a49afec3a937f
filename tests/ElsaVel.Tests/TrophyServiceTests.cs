/*
 * Checks that trophies earned by a round-3 winner are each shown once per player, including for a
 * second player on the same device. One helper logs in a fresh player and picks every round-3
 * match right while the round is open. It then moves the clock past the result publication and
 * forces a sync. A second helper drains ITrophyService until it reports Empty.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ElsaVel.BusinessLogic.Enums;
using ElsaVel.BusinessLogic.Services;
using TippingServer;
using Xunit;

namespace ElsaVel.Tests
{
    public class TrophyServiceTests : AppTests
    {
        public TrophyServiceTests(ServerFixture server) : base(server)
        {
        }

        // Logs in a new player who picks every match of round 3 right, once round 3's result is published:
        // top 10/50/100, two and three right in a row, every match picked by hand.
        private async Task LogInRound3Winner()
        {
            // Resets the clock first, because an earlier call leaves it after round 3's
            // publication, when picks are closed.
            Server.Store.Clock = () => System.DateTime.UtcNow;
            await LogInNewPlayer();
            foreach (var m in Round(3).Matches)
            {
                // A negative difference means team 2 won. A zero difference (the draw) picks team
                // 1, and its bucket is margin 0, which the draw scoring requires.
                var difference = m.Team1Score.Value - m.Team2Score.Value;
                var margin = (MarginRange)Scoring.Bucket(Server.Store.Season, difference);
                Assert.True((await Resolve<IRoundService>().SavePick(m.Id.ToString(), difference < 0 ? m.Team2 : m.Team1, margin)).Success);
            }
            Server.Store.Clock = () => Server.Store.ResultPublication(Round(3)).AddHours(1);
            await Resolve<ISyncService>().SyncPersonalAppData(null, true);
        }

        private static async Task<List<TrophyType>> ShownTrophies()
        {
            var shown = new List<TrophyType>();
            // Stops at Empty, or after ten trophies, so a service that keeps returning a trophy
            // cannot loop for ever.
            for (var t = await Resolve<ITrophyService>().CheckUnopenedTrophy(); t != TrophyType.Empty && shown.Count < 10; t = await Resolve<ITrophyService>().CheckUnopenedTrophy())
            {
                shown.Add(t);
            }
            return shown;
        }

        [Fact]
        public async Task EachEarnedTrophy_IsShownOncePerPlayer()
        {
            var earned = new[] { TrophyType.Astronant, TrophyType.Octorus, TrophyType.Homework, TrophyType.Club10, TrophyType.Club50, TrophyType.Club100 };
            try
            {
                await LogInRound3Winner();
                // OrderBy sorts by enum value, so earned must be listed in that order for the
                // comparison to hold.
                Assert.Equal(earned, (await ShownTrophies()).OrderBy(t => t));
                // A second drain finds nothing, so each trophy was marked opened when it was
                // shown.
                Assert.Empty(await ShownTrophies());

                // another player on the same device sees their own trophies
                await LogInRound3Winner();
                Assert.Equal(earned, (await ShownTrophies()).OrderBy(t => t));
            }
            finally
            {
                // Puts the clock back to real time for the tests that share the store.
                Server.Store.Clock = () => System.DateTime.UtcNow;
            }
        }
    }
}
