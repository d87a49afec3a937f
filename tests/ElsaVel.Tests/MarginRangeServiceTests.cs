using System.Threading.Tasks;
using ElsaVel.BusinessLogic.Enums;
using ElsaVel.BusinessLogic.Services;
using Xunit;

namespace ElsaVel.Tests
{
    // The margin names shown on the picks slider and in the picks history, from the feed's ScoreRange1-3 (12, 24, 36).
    public class MarginRangeServiceTests : AppTests
    {
        public MarginRangeServiceTests(ServerFixture server) : base(server)
        {
        }

        private static async Task<IMarginRangeService> Service()
        {
            // The ranges exist only after this sync, so resolving the service before it would name
            // buckets without them.
            await Resolve<ISyncService>().SyncPublicAppData();
            return Resolve<IMarginRangeService>();
        }

        [Fact]
        public async Task BucketNames_FollowTheFeedsScoreRanges()
        {
            var margins = await Service();
            Assert.Equal("DRAW", margins.GetMarginRangeName(MarginRange.MarginLeft1, false));
            Assert.Equal("1-12", margins.GetMarginRangeName(MarginRange.MarginLeft2, false));
            Assert.Equal("13-24", margins.GetMarginRangeName(MarginRange.MarginLeft3, false));
            Assert.Equal("25-36", margins.GetMarginRangeName(MarginRange.MarginLeft4, false));
            Assert.Equal("37+", margins.GetMarginRangeName(MarginRange.MarginLeft5, false));
        }

        [Fact]
        public async Task ScoreDifferences_AreNamedByTheirBucket_UpToEachRangesTopEdge()
        {
            var margins = await Service();
            Assert.Equal("DRAW", margins.GetMarginRangeName(0, false));
            // Each range includes its top edge: 12 is "1-12", 24 is "13-24" and 36 is "25-36",
            // while 37 falls into "37+" and 0 is a draw.
            Assert.Equal("1-12", margins.GetMarginRangeName(12, false));
            Assert.Equal("13-24", margins.GetMarginRangeName(24, false));
            Assert.Equal("25-36", margins.GetMarginRangeName(36, false));
            Assert.Equal("37+", margins.GetMarginRangeName(37, false));
        }

        // The server's auto pick takes the first winning bucket, whatever margin the pick carries.
        [Fact]
        public async Task AutoPicks_AreNamedAsTheFirstWinningBucket()
        {
            var margins = await Service();
            // With the flag set, the fourth bucket and a difference of 30 both give "1-12".
            Assert.Equal("1-12", margins.GetMarginRangeName(MarginRange.MarginLeft4, true));
            Assert.Equal("1-12", margins.GetMarginRangeName(30, true));
        }
    }
}
