// Create an account (AU and NZ), and the registration form's validations.
using System;
using System.Linq;
using ElsaVel.Views;
using Xunit;

namespace ElsaVel.Tests
{
    /// <summary>
    /// Each test fills the create-account form. Fill uses a fresh email, so these registrations
    /// never clash with each other.
    /// </summary>
    public class JobsRegister : JobTests
    {
        public JobsRegister(ServerFixture server) : base(server)
        {
        }

        [Fact]
        public void CreateAccountAU_TermsRegisterLogInThankYouBegin()
        {
            Tap("LabelCreateAccount");
            Assert.IsType<AccountDetailsPage>(Top);
            Tap("ImageTCLabel");
            Assert.IsType<TermsConditionsPage>(Top);
            Assert.Contains("free to play", Screen);
            Tap("BackButtonImage");
            Assert.IsType<AccountDetailsPage>(Top);

            // Picking the type after the member answer leaves that answer unset, as the alert
            // after the next tap shows.
            var email = Fill("Mia", "Builders", "VIC");
            Pick("PickerIsMember", "No");
            Pick("PickerType", "Staff");
            Tap("ButtonCreate");
            Assert.Contains("Please indicate if you are a lorsalix member", Alerts);
            Pick("PickerIsMember", "No");
            Pick("PickerJoinMember", "Yes");
            // Switching the member picker to Yes and back to No clears the join answer, so the
            // next tap asks for it again.
            Pick("PickerIsMember", "Yes");
            Pick("PickerIsMember", "No");
            Tap("ButtonCreate");
            Assert.Contains("Please indicate if you are interested in joining the club", Alerts);
            Pick("PickerJoinMember", "Yes");
            Tap("ButtonCreate");
            Assert.IsType<ThankYouPage>(Top);
            var player = Server.Store.Players.Single(p => p.Email == email);
            // The player is stored as Staff in VIC with country code 1, not a member, wanting to
            // join.
            Assert.Equal(("Staff", "VIC", 1, false, true), (player.UserTypeStr, player.StateStr, player.CountryCode, player.IsMember, player.JoinMember));

            Tap("ButtonBegin");
            Assert.IsType<MainPage>(Top);
            Assert.Contains("\"MIA\"", Screen);
        }

        [Fact]
        public void CreateAccountNZ_RegistersWithCountryCode2()
        {
            // ELSAVEL_COUNTRY set to NZ opens the NZ form. Fill is called without a state, so no
            // state is picked. Environment variables are process-wide, so the finally block resets
            // this one for later tests.
            Environment.SetEnvironmentVariable("ELSAVEL_COUNTRY", "NZ");
            try
            {
                Tap("LabelCreateAccount");
                Assert.IsType<AccountDetailsNZPage>(Top);
                var email = Fill("Kiri", "Staff");
                Tap("ButtonCreate");
                Assert.IsType<ThankYouPage>(Top);
                var player = Server.Store.Players.Single(p => p.Email == email);
                Assert.Equal(("Staff", 2), (player.UserTypeStr, player.CountryCode));
                Tap("ButtonBegin");
                Assert.Contains("\"KIRI\"", Screen);
            }
            finally
            {
                Environment.SetEnvironmentVariable("ELSAVEL_COUNTRY", null);
            }
        }

        // Each field filled in the form's order lifts its alert and shows the next one; a taken email gets the server's alert.
        [Fact]
        public void RegistrationValidations()
        {
            var taken = NewPlayer();
            Tap("LabelCreateAccount");
            // The steps follow the order of the form's checks, and every input stays in place, so
            // each tap shows the next missing or wrong field. "12345" has 5 characters, one short
            // of 6. The last step passes all local checks, and the server refuses the email
            // NewPlayer already registered, leaving the form open.
            var steps = new (Action Input, string Alert)[]
            {
                (() => { }, "Please enter your email address"),
                (() => Type("EntryEmail", "not-an-email"), "Please enter a valid email address"),
                (() => Type("EntryEmail", taken), "Please re-type your email address"),
                (() => Type("EntryConfirmEmail", "x" + taken), "Email addresses do not match"),
                (() => Type("EntryConfirmEmail", taken), "Please enter your new password"),
                (() => Type("EntryPassword", "12345"), "at least 6 characters"),
                (() => Type("EntryPassword", Password), "Please enter your first name"),
                (() => Type("EntryFirstName", "Eve"), "Please enter your last name"),
                (() => Type("EntryLastName", "Ray"), "Please enter your phone number"),
                (() => Type("EntryPhoneNumber", "0400 000 000"), "Please select your state"),
                (() => Pick("PickerState", "QLD"), "Please select your type"),
                (() => Pick("PickerType", "Staff"), "Please indicate if you are a lorsalix member"),
                (() => Pick("PickerIsMember", "No"), "Please indicate if you are interested in joining the club"),
                (() => Pick("PickerJoinMember", "No"), "Please enter your company name"),
                (() => Type("EntryCompanyName", "Acme"), "Please read and agree to the terms and conditions"),
                (() => Tap("CheckTC"), "You need to be at least 18"),
                (() => Tap("CheckAge"), "An account already exists"),
            };
            foreach (var step in steps)
            {
                step.Input();
                Tap("ButtonCreate");
                Assert.Contains(step.Alert, Alerts);
            }
            Assert.IsType<AccountDetailsPage>(Top);
        }

        // Fills the create-account form with a new email, as a person would; returns the email.
        string Fill(string firstName, string userType, string state = null)
        {
            // The first 12 hex digits of a new Guid make the address unique to this call.
            var email = Guid.NewGuid().ToString("N").Substring(0, 12) + "@elsavel.test";
            Type("EntryEmail", email);
            Type("EntryConfirmEmail", email);
            // a trailing space, as the log-in page trims it
            Type("EntryPassword", Password + " ");
            Type("EntryFirstName", firstName);
            Type("EntryLastName", "Lee");
            Type("EntryPhoneNumber", "0400 000 000");
            // A null state skips the state picker.
            if (state != null)
            {
                Pick("PickerState", state);
            }
            Pick("PickerType", userType);
            Type("EntryCompanyName", "Acme");
            Tap("CheckTC");
            Tap("CheckAge");
            return email;
        }
    }
}
