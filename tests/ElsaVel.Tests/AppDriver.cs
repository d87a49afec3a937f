// The job tests' driver: the app started through MainActivity on the device stand-in, against the in-process server stand-in, used as a person would.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using DeviceHost;
using Xamarin.Forms;
using Xunit;

namespace ElsaVel.Tests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets its own Phone. The
    /// ServerFixture is shared by all tests of one class, so its store keeps what earlier tests
    /// left.
    /// </summary>
    public abstract class JobTests : IClassFixture<ServerFixture>, IDisposable
    {
        protected const string Password = "secret1";
        protected readonly ServerFixture Server;
        protected readonly Phone Phone = new Phone();

        protected JobTests(ServerFixture server)
        {
            Server = server;
            // Set before Phone.Start so the app starts with them. Setting ELSAVEL_COUNTRY to null
            // removes the variable, so a value left by another test does not carry over.
            Environment.SetEnvironmentVariable("ELSAVEL_SERVER", server.Url);
            Environment.SetEnvironmentVariable("ELSAVEL_HOME", Path.Combine(Path.GetTempPath(), "ElsaVel.Tests"));
            Environment.SetEnvironmentVariable("ELSAVEL_COUNTRY", null);
            Phone.Start();
        }

        protected string Screen => Phone.Screen();

        protected Page Top => Phone.TopPage;

        // The alerts shown since the last input, one a line.
        protected string Alerts => string.Join("\n", Phone.NewAlerts);

        protected void Tap(string target) => Phone.Tap(target);

        protected void Type(string target, string text) => Phone.Type(target, text);

        protected void Pick(string target, string item) => Phone.Pick(target, item);

        protected void Pan(string target, double dx) => Phone.Pan(target, dx);

        // A new player on the server, as another phone would register one; returns the email.
        protected string NewPlayer(string firstName = "Ann", string lastName = "Lee")
        {
            // Twelve hex characters of a new Guid keep each email unique, so tests on the shared
            // server never register the same player twice.
            var email = Guid.NewGuid().ToString("N").Substring(0, 12) + "@elsavel.test";
            var body = $"{{\"FirstName\":\"{firstName}\",\"LastName\":\"{lastName}\",\"Email\":\"{email}\",\"Password\":\"{Password}\"}}";
            using (var http = new HttpClient())
            {
                var answer = http.PostAsync(Server.Url + "/api/account/register", new StringContent(body, Encoding.UTF8, "application/json")).Result;
                // Checks the raw response text, so it depends on the server writing
                // "Successful":true with no spaces.
                Assert.Contains("\"Successful\":true", answer.Content.ReadAsStringAsync().Result);
            }
            return email;
        }

        protected void LogIn(string email, string password = Password)
        {
            Type("EntryEmail", email);
            Type("EntryPassword", password);
            Tap("ButtonLogin");
        }

        // The element and all inside it.
        protected static IEnumerable<Element> All(Element e) => new[] { e }.Concat(e.LogicalChildren.SelectMany(All));

        // Every test ends with no unhandled exception in the app's main loop.
        public void Dispose()
        {
            // Dispose runs after every test, so an exception thrown by a handler fails the test
            // whose input caused it.
            Assert.Empty(MainLoop.Errors);
        }
    }
}
