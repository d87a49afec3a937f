using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Autofac;
using ElsaVel.BusinessLogic.Enums;
using ElsaVel.BusinessLogic.Http;
using ElsaVel.BusinessLogic.Http.Interfaces;
using ElsaVel.BusinessLogic.Models.Response;
using ElsaVel.BusinessLogic.Services;
using ElsaVel.BusinessLogic.Setup;
using ElsaVel.Droid.Services;
using ElsaVel.Droid.Setup;
using Xunit;
using App = Xamarin.Forms.Application;

namespace ElsaVel.Tests
{
    public class SyncServiceTests : AppTests
    {
        public SyncServiceTests(ServerFixture server) : base(server)
        {
        }

        /// <summary>
        /// Round 3 is found through RoundIds[2]; Single throws if the synced data has no entry for
        /// it.
        /// </summary>
        private int PicksOfRound3(PersonalInfo info) => info.Data.RoundPicks.Single(r => r.RoundId == RoundIds[2]).Picks.Count;

        [Fact]
        public async Task PersonalData_IsCachedForAMinuteUnlessTheCacheIsDisabled()
        {
            await LogInNewPlayer();
            var sync = Resolve<ISyncService>();
            // An unforced sync fills the cache with zero round-3 picks.
            Assert.Equal(0, PicksOfRound3(await sync.SyncPersonalAppData(null)));
            var match = Round(3).Matches[0];
            Assert.True((await Resolve<IRoundService>().SavePick(match.Id.ToString(), match.Team1, MarginRange.MarginLeft2)).Success);

            // Within the minute the unforced sync still returns the cached 0, while the forced
            // sync fetches the saved pick.
            Assert.Equal(0, PicksOfRound3(await sync.SyncPersonalAppData(null)));
            Assert.Equal(1, PicksOfRound3(await sync.SyncPersonalAppData(null, true)));

            await Resolve<IRoundService>().SavePick(Round(3).Matches[1].Id.ToString(), Round(3).Matches[1].Team1, MarginRange.MarginLeft2);
            // Backdating the private sync time by 61 seconds makes the cache older than a minute,
            // so the plain sync fetches again and sees both picks.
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
            // Logs in directly through the HTTP caller rather than IUserService, so the server
            // issues a new token while the app keeps its old one.
            var other = await HttpCaller.PostJson<LoginResponse>("https://tipping-api.example/api/account/login", new { Email = email, Password }, null);
            Assert.True(other.Successful);

            // The forced sync with the old token returns null. It also logs the player out and
            // drops the cached personal data.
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
            // Points the app at a server that does not answer. The forced sync below then returns
            // the data fetched above, instead of returning null or logging out.
            Environment.SetEnvironmentVariable("ELSAVEL_SERVER", DeadServer());

            Assert.Equal(email, (await sync.SyncPersonalAppData(null, true)).Data.Player.Email);
            Assert.True(Resolve<IUserService>().IsLogin());
        }

        // A caller whose connection drops half-way, as a plain HttpClient throws.
        class DroppedCaller : IHttpCaller
        {
            /// <summary>
            /// Each member throws at once, so any sync that uses this caller fails before any
            /// response is read.
            /// </summary>
            public Task<string> Call(string url) => throw new HttpRequestException("connection reset");

            public Task<GenericResponse> Post<T>(string url, T obj, string token) => throw new HttpRequestException("connection reset");

            public Task<string> Download(string url) => throw new HttpRequestException("connection reset");
        }

        // A sync that throws must not stay marked running: every later sync would wait for it for ever.
        [Fact]
        public async Task FailedSync_DoesNotBlockLaterSyncs()
        {
            await LogInNewPlayer();
            // The container holds only reachability, the user service and the dropping caller, so
            // a SyncService made now is built against the caller that throws.
            var builder = new ContainerBuilder();
            builder.RegisterType<Reachability>().As<IReachability>();
            builder.RegisterType<UserService>().As<IUserService>();
            builder.RegisterType<DroppedCaller>().As<IHttpCaller>();
            AppContainer.Container = builder.Build();
            var dropped = new SyncService();
            // Restores the normal app setup before the syncs run; the asserts below expect dropped
            // to keep failing after this.
            AppSetup.Setup();
            // The HttpRequestException is expected to reach the caller of both syncs rather than
            // being caught inside them.
            await Assert.ThrowsAsync<HttpRequestException>(() => dropped.SyncPublicAppData());
            await Assert.ThrowsAsync<HttpRequestException>(() => dropped.SyncPersonalAppData(null, true));

            var sync = Resolve<ISyncService>();
            var publicSync = sync.SyncPublicAppData();
            // A fresh sync must finish within ten seconds. Assert.Same fails if the delay task
            // wins, which would mean the sync is waiting on one left marked running.
            Assert.Same(publicSync, await Task.WhenAny(publicSync, Task.Delay(10000)));
            var personalSync = sync.SyncPersonalAppData(null, true);
            Assert.Same(personalSync, await Task.WhenAny(personalSync, Task.Delay(10000)));
            Assert.NotNull(await personalSync);
        }

        // Round 2's result was published 72 hours before the server started.
        [Fact]
        public async Task DataIsOutOfDate_UntilSyncedAfterTheLastResultPublication()
        {
            var sync = Resolve<ISyncService>();
            var model = await sync.SyncPublicAppData();
            // Straight after a public sync the data is current.
            Assert.False(sync.IsDataOutOfDate(model));

            // With no recorded sync time the data counts as out of date.
            App.Current.Properties.Remove("LastSyncDate");
            Assert.True(sync.IsDataOutOfDate(model));

            // A sync time one minute before round 2's result publication is older than that
            // publication, so the data is still out of date.
            App.Current.Properties["LastSyncDate"] = Server.Store.ResultPublication(Round(2)).AddMinutes(-1);
            Assert.True(sync.IsDataOutOfDate(model));
        }
    }
}
