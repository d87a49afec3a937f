// Shared by the rule tests: one in-process server stand-in per test class, and a fresh app pointed at it per test.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Autofac;
using ElsaVel.BusinessLogic.Models.Request;
using ElsaVel.BusinessLogic.Services;
using ElsaVel.BusinessLogic.Setup;
using ElsaVel.Droid.Setup;
using Microsoft.AspNetCore.Builder;
using TippingServer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ElsaVel.Tests
{
    /// <summary>
    /// The server is built to listen on loopback port 0, which lets the system choose a free port,
    /// with logging at Warning. It is started in the constructor, after which App.Urls holds the
    /// real address. Store gives tests direct access to the server's data, and Dispose stops the
    /// server.
    /// </summary>
    public class ServerFixture : IDisposable
    {
        public readonly WebApplication App = Server.Build(new[] { "--urls", "http://127.0.0.1:0", "--Logging:LogLevel:Default", "Warning" });
        public readonly Store Store;
        public readonly string Url;

        public ServerFixture()
        {
            // Url can only be read after the start, since port 0 is resolved to a real port then.
            App.StartAsync().GetAwaiter().GetResult();
            Url = App.Urls.First();
            Store = Server.StoreOf(App);
        }

        public void Dispose() => App.StopAsync().GetAwaiter().GetResult();
    }

    /// <summary>
    /// xUnit creates a new instance for each test, so every test gets a new Xamarin.Forms
    /// Application and a fresh AppSetup container pointed at the fixture's server.
    /// </summary>
    public abstract class AppTests : IClassFixture<ServerFixture>
    {
        protected const string Password = "secret1";
        protected readonly ServerFixture Server;

        protected AppTests(ServerFixture server)
        {
            Server = server;
            Environment.SetEnvironmentVariable("ELSAVEL_SERVER", server.Url);
            Environment.SetEnvironmentVariable("ELSAVEL_HOME", Path.Combine(Path.GetTempPath(), "ElsaVel.Tests"));
            // Constructing it makes it Application.Current, whose Properties RoundServiceTests
            // writes the app model into.
            new Xamarin.Forms.Application();
            AppSetup.Setup();
        }

        protected static T Resolve<T>() => AppContainer.Container.Resolve<T>();

        // The season's round ids in round order.
        protected string[] RoundIds => Server.Store.OrderedRounds.Select(r => r.Id.ToString()).ToArray();

        protected SeasonRound Round(int number) => Server.Store.OrderedRounds.ElementAt(number - 1);

        // Registers a new player through the app and logs them in; returns their email.
        protected static async Task<string> LogInNewPlayer()
        {
            // A full Guid makes the email unique, so the register call never meets an account that
            // already exists.
            var email = Guid.NewGuid().ToString("N") + "@test.example";
            var users = Resolve<IUserService>();
            Assert.True((await users.Register(new RegisterRequest { FirstName = "Test", LastName = "Player", Email = email, Password = Password })).Successful);
            Assert.True((await users.Login(email, Password)).Successful);
            return email;
        }

        // An address where no server listens.
        protected static string DeadServer()
        {
            // Port 0 takes a free port from the system. Stopping the listener leaves that port
            // with nothing listening, so a request to it cannot connect.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return "http://127.0.0.1:" + port;
        }
    }
}
