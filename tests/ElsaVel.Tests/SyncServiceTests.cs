using System;
using System.Linq;
using System.Threading.Tasks;
using ElsaVel.BusinessLogic.Enums;
using ElsaVel.BusinessLogic.Http;
using ElsaVel.BusinessLogic.Models.Response;
using ElsaVel.BusinessLogic.Services;
using Xunit;
using App = Xamarin.Forms.Application;

namespace ElsaVel.Tests
{
    public class SyncServiceTests : AppTests
    {
        public SyncServiceTests(ServerFixture server) : base(server)
        {
        }

        private int PicksOfRound3(PersonalInfo info) => info.Data.RoundPicks.Single(r => r.RoundId == RoundIds[2]).Picks.Count;

        [Fact]
        public async Task PersonalData_IsCachedForAMinuteUnlessTheCacheIsDisabled()
        {
            await LogInNewPlayer();
            var sync = Resolve<ISyncService>();
            Assert.Equal(0, PicksOfRound3(await sync.SyncPersonalAppData(null)));
            var match = Round(3).Matches[0];
            Assert.True((await Resolve<IRoundService>().SavePick(match.Id.ToString(), match.Team1, MarginRange.MarginLeft2)).Success);

            Assert.Equal(0, PicksOfRound3(await sync.SyncPersonalAppData(null)));
            Assert.Equal(1, PicksOfRound3(await sync.SyncPersonalAppData(null, true)));

            await Resolve<IRoundService>().SavePick(Round(3).Matches[1].Id.ToString(), Round(3).Matches[1].Team1, MarginRange.MarginLeft2);
            App.Current.Properties["LastSyncDatePrivate"] = DateTime.UtcNow.AddSeconds(-61);
            Assert.Equal(2, PicksOfRound3(await sync.SyncPersonalAppData(null)));
        }

        // The player logged in on another device: the server refuses the old token, and the app logs out.
        [Fact]
        public async Task PersonalData_RefusedToken_LogsOut()
        {
            var email = await LogInNewPlayer();
            var sync = Resolve<ISyncService>();
            Assert.NotNull(await sync.SyncPersonalAppData(null));
            var other = await HttpCaller.PostJson<LoginResponse>("https://tipping-api.example/api/account/login", new { Email = email, Password }, null);
            Assert.True(other.Successful);

            Assert.Null(await sync.SyncPersonalAppData(null, true));
            Assert.False(Resolve<IUserService>().IsLogin());
            Assert.Null(sync.GetPersonalAppData());
        }

        [Fact]
        public async Task PersonalData_ServerDown_KeepsLoginAndEarlierData()
        {
            var email = await LogInNewPlayer();
            var sync = Resolve<ISyncService>();
            await sync.SyncPersonalAppData(null);
            Environment.SetEnvironmentVariable("ELSAVEL_SERVER", DeadServer());

            Assert.Equal(email, (await sync.SyncPersonalAppData(null, true)).Data.Player.Email);
            Assert.True(Resolve<IUserService>().IsLogin());
        }

        // Round 2's result was published 72 hours before the server started.
        [Fact]
        public async Task DataIsOutOfDate_UntilSyncedAfterTheLastResultPublication()
        {
            var sync = Resolve<ISyncService>();
            var model = await sync.SyncPublicAppData();
            Assert.False(sync.IsDataOutOfDate(model));

            App.Current.Properties.Remove("LastSyncDate");
            Assert.True(sync.IsDataOutOfDate(model));

            App.Current.Properties["LastSyncDate"] = Server.Store.ResultPublication(Round(2)).AddMinutes(-1);
            Assert.True(sync.IsDataOutOfDate(model));
        }
    }
}
