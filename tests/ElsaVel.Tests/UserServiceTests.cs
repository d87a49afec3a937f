using System;
using System.Threading.Tasks;
using ElsaVel.BusinessLogic.Models.Request;
using ElsaVel.BusinessLogic.Services;
using Xunit;

namespace ElsaVel.Tests
{
    public class UserServiceTests : AppTests
    {
        public UserServiceTests(ServerFixture server) : base(server)
        {
        }

        [Fact]
        public async Task Login_IsKeptOnlyWhenTheServerAcceptsIt_UntilLogout()
        {
            var email = Guid.NewGuid().ToString("N") + "@test.example";
            var users = Resolve<IUserService>();
            Assert.True((await users.Register(new RegisterRequest { FirstName = "Ann", Email = email, Password = Password })).Successful);
            // Registering succeeds but does not log the player in.
            Assert.False(users.IsLogin());

            var refused = await users.Login(email, "wrong");
            Assert.False(refused.Successful);
            // A wrong password is refused with the server's message and leaves no login behind.
            Assert.Equal("The password is incorrect.", refused.Message);
            Assert.False(users.IsLogin());

            Assert.True((await users.Login(email, Password)).Successful);
            Assert.True(users.IsLogin());
            // Syncing right after login returns the new player's own data, which shows the stored
            // token is used.
            var info = await Resolve<ISyncService>().SyncPersonalAppData(null);
            Assert.Equal(email, info.Data.Player.Email);

            users.Logout();
            Assert.False(users.IsLogin());
            // Logout also drops the cached personal data.
            Assert.Null(Resolve<ISyncService>().GetPersonalAppData());
        }

        [Fact]
        public async Task Login_ServerDown_FailsWithAMessage()
        {
            // With the server unreachable, Login returns a failed response with a message instead
            // of throwing.
            Environment.SetEnvironmentVariable("ELSAVEL_SERVER", DeadServer());
            var response = await Resolve<IUserService>().Login("olivia@example.com", "password1");
            Assert.False(response.Successful);
            Assert.False(string.IsNullOrEmpty(response.Message));
            Assert.False(Resolve<IUserService>().IsLogin());
        }

        [Fact]
        public async Task Accounts_TakenEmailAndUnknownEmailAtReset_AreRefused()
        {
            var users = Resolve<IUserService>();
            // This email already has an account, as the successful reset below also shows, so
            // registering it again fails and returns no Data.
            var taken = await users.Register(new RegisterRequest { FirstName = "Ann", Email = "olivia@example.com", Password = Password });
            Assert.False(taken.Successful);
            Assert.Null(taken.Data);
            // A reset is refused for an email that has no account.
            Assert.False((await users.ResetPassword("nobody@test.example")).Successful);
            Assert.True((await users.ResetPassword("olivia@example.com")).Successful);
        }

        [Fact]
        public async Task UpdatePassword_NeedsTheCurrentPassword()
        {
            var email = await LogInNewPlayer();
            var users = Resolve<IUserService>();
            Assert.False((await users.UpdatePassword(new UpdatePasswordRequest { Email = email, Password = "wrong", NewPassword = "new1" })).Successful);
            // Only the current password allows the change; after it, the new password logs in.
            Assert.True((await users.UpdatePassword(new UpdatePasswordRequest { Email = email, Password = Password, NewPassword = "new1" })).Successful);
            Assert.True((await users.Login(email, "new1")).Successful);
        }
    }
}
