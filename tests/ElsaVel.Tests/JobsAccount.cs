// Start, log in, fixtures without an account, forgot password.
using System;
using System.Linq;
using ElsaVel.Views;
using Xunit;

namespace ElsaVel.Tests
{
    /// <summary>
    /// Each test gets a new phone started on the log-in page by the base constructor, so these
    /// tests begin with no account logged in.
    /// </summary>
    public class JobsAccount : JobTests
    {
        public JobsAccount(ServerFixture server) : base(server)
        {
        }

        [Fact]
        public void StartOpensTheLogInPage()
        {
            Assert.IsType<LoginPage>(Top);
            Assert.Contains("LOG IN", Screen);
        }

        [Fact]
        public void LogIn_AlertsThenOpensTheDashboard()
        {
            var email = NewPlayer("Zoe", "Park");

            // Tapping log in with both fields empty gives the local alert, before any request is
            // sent.
            Tap("ButtonLogin");
            Assert.Contains("Please fill all fields", Alerts);

            // With a wrong password the server refuses, and the app stays on the log-in page.
            LogIn(email, "wrong-password");
            Assert.Contains("[Oops...]", Alerts);
            Assert.IsType<LoginPage>(Top);

            // Nothing listens on loopback port 1. The fields still hold the email and the wrong
            // password, so the tap sends a filled form that cannot reach the server. The server
            // address is set back before the real log-in.
            Environment.SetEnvironmentVariable("ELSAVEL_SERVER", "http://127.0.0.1:1");
            Tap("ButtonLogin");
            Assert.Contains("Unable to connect to the internet", Alerts);
            Environment.SetEnvironmentVariable("ELSAVEL_SERVER", Server.Url);

            LogIn(email);
            Assert.IsType<MainPage>(Top);
            Assert.Contains("DashboardView", Screen);
            // The dashboard shows the first name in capitals: "Zoe" becomes "ZOE".
            Assert.Contains("\"ZOE\"", Screen);
        }

        [Fact]
        public void FixturesShowRoundsAndScores_BackReturnsToLogIn()
        {
            Tap("ButtonFixtures");
            Assert.IsType<MainPublicPage>(Top);
            var current = Screen;
            Assert.Contains("PicksResultPublic", current);
            Assert.Contains("\"5\"", current);

            // After two taps back from the current round, the screen should show the season's
            // first round. Its first match's higher score, the winner's, is expected among the
            // labels.
            Tap("ImageLeftArrow");
            Tap("ImageLeftArrow");
            var past = Screen;
            var first = Server.Store.OrderedRounds.First().Matches[0];
            Assert.NotEqual(current, past);
            Assert.Contains($"\"{Math.Max(first.Team1Score.Value, first.Team2Score.Value)}\"", past);

            Tap("BackButtonImageWrapper");
            Assert.IsType<LoginPage>(Top);
        }

        [Fact]
        public void ForgotPassword_InvalidEmailAlerts_KnownEmailThanks()
        {
            var email = NewPlayer();
            Tap("LabelForgot");
            Assert.IsType<ForgotPasswordPage>(Top);

            // A malformed address gets the local alert and the page stays put; the known email
            // then leads to the thanks page.
            Type("EntryEmail", "not-an-email");
            Tap("ButtonForgot");
            Assert.Contains("Please enter a valid Email", Alerts);

            Type("EntryEmail", email);
            Tap("ButtonForgot");
            Assert.IsType<ThanksPage>(Top);
        }
    }
}
