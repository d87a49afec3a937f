/*
 * These tests check which rounds the round service reports as current, previous and next, and the
 * date range of a round. RoundsWithPickEnd syncs the feed and shifts every round's dates by one
 * amount, so one round's pick end lands a set time from now while the gaps between rounds stay. It
 * then writes the shifted model back under "AppModelKey", where the service reads it. The range
 * test uses the unshifted feed and compares against the server's result publication dates.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using ElsaVel.BusinessLogic.Services;
using Newtonsoft.Json;
using Xunit;

namespace ElsaVel.Tests
{
    // Which round the dashboard, the picks and the history show: the round whose pick end comes next.
    public class RoundServiceTests : AppTests
    {
        public RoundServiceTests(ServerFixture server) : base(server)
        {
        }

        // Syncs the feed, then moves all its dates so that round `number`'s pick end is `offset` from now.
        private async Task<IRoundService> RoundsWithPickEnd(int number, TimeSpan offset)
        {
            var model = await Resolve<ISyncService>().SyncPublicAppData();
            var round = model.MatchRounds.Single(r => r.Id == RoundIds[number - 1]);
            // Example: if round 3's pick end is ten days off and the offset is one minute, every
            // round moves by the difference between the two.
            var shift = DateTime.UtcNow + offset - round.PickEndDate;
            foreach (var r in model.MatchRounds)
            {
                r.PickEndDate += shift;
                r.ResultPublicationDate += shift;
            }
            // The shifted model is stored back as JSON in the application's properties, so the
            // service resolved next works from the moved dates.
            Xamarin.Forms.Application.Current.Properties["AppModelKey"] = JsonConvert.SerializeObject(model);
            return Resolve<IRoundService>();
        }

        [Fact]
        public async Task CurrentRound_MovesOnWhenItsPickEndPasses()
        {
            var rounds = await RoundsWithPickEnd(3, TimeSpan.FromMinutes(1));
            Assert.Equal(RoundIds[2], rounds.GetCurrentRound().Id);
            Assert.Equal(RoundIds[1], rounds.GetPreviousRound().Id);
            Assert.Equal(RoundIds[3], rounds.GetNextRound().Id);

            // Once round 3's pick end has passed by a minute, round 4 becomes current and rounds 3
            // and 5 become previous and next.
            rounds = await RoundsWithPickEnd(3, TimeSpan.FromMinutes(-1));
            Assert.Equal(RoundIds[3], rounds.GetCurrentRound().Id);
            Assert.Equal(RoundIds[2], rounds.GetPreviousRound().Id);
            Assert.Equal(RoundIds[4], rounds.GetNextRound().Id);
        }

        [Fact]
        public async Task CurrentRound_IsTheFirstBeforeTheSeasonAndTheLastAfterIt()
        {
            // Before the first pick end there is no previous round. After the last pick end, round
            // 5 stays current and there is no next round.
            var rounds = await RoundsWithPickEnd(1, TimeSpan.FromMinutes(1));
            Assert.Equal(RoundIds[0], rounds.GetCurrentRound().Id);
            Assert.Null(rounds.GetPreviousRound());

            rounds = await RoundsWithPickEnd(5, TimeSpan.FromMinutes(-1));
            Assert.Equal(RoundIds[4], rounds.GetCurrentRound().Id);
            Assert.Null(rounds.GetNextRound());
        }

        // The range runs from the previous round's result publication (a year back for the first round) to the round's own.
        [Fact]
        public async Task RoundRange_RunsBetweenResultPublications()
        {
            await Resolve<ISyncService>().SyncPublicAppData();
            var rounds = Resolve<IRoundService>();
            // These are the server's result publication times for rounds 1 to 3, taken from the
            // fixture's store, not from the app.
            var published = Enumerable.Range(1, 3).Select(n => Server.Store.ResultPublication(Round(n))).ToArray();

            rounds.GetRoundRange(RoundIds[0], out var start, out var end);
            Assert.Equal(published[0].AddYears(-1), start);
            Assert.Equal(published[0], end);

            rounds.GetRoundRange(RoundIds[2], out start, out end);
            Assert.Equal(published[1], start);
            Assert.Equal(published[2], end);
        }
    }
}
