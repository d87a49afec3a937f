/*
 * Handles account calls and keeps the login answer in application properties. Every call goes
 * through Send, which posts JSON to the account address plus an action name and always returns a
 * LoginResponse. Login stores the answer only when it succeeds. IsLogin then needs a stored,
 * successful answer with a non-empty token, and UpdatePassword sends that token as the bearer.
 * Logout removes the stored answer together with the picks and private-sync keys.
 */
using System.Threading.Tasks;
using ElsaVel.BusinessLogic.Http;
using ElsaVel.BusinessLogic.Models.Request;
using ElsaVel.BusinessLogic.Models.Response;
using Newtonsoft.Json;
using App = Xamarin.Forms.Application;

namespace ElsaVel.BusinessLogic.Services
{
    public class UserService : IUserService
    {
        private const string LoginResponseKey = "LoginResponseKey";
        private const string AccountUri = "https://tipping-api.example/api/account/";

        public bool IsLogin()
        {
            var login = GetLoginResponse();
            // A stored answer that was successful but has an empty token still counts as logged
            // out.
            return login != null && login.Successful && !string.IsNullOrEmpty(login.Data);
        }

        public async Task<LoginResponse> Login(string email, string password)
        {
            var response = await Send("login", new { Email = email, Password = password }, null);
            if (response.Successful)
            {
                App.Current.Properties[LoginResponseKey] = JsonConvert.SerializeObject(response);
                await App.Current.SavePropertiesAsync();
            }

            return response;
        }

        public void Logout()
        {
            App.Current.Properties.Remove(LoginResponseKey);
            App.Current.Properties.Remove("PicksKey");
            App.Current.Properties.Remove("LastSyncDatePrivate");
            App.Current.SavePropertiesAsync();
        }

        public LoginResponse GetLoginResponse()
        {
            if (App.Current.Properties.ContainsKey(LoginResponseKey))
            {
                return JsonConvert.DeserializeObject<LoginResponse>(App.Current.Properties[LoginResponseKey].ToString());
            }

            return null;
        }

        public Task<LoginResponse> Register(RegisterRequest request)
        {
            return Send("register", request, null);
        }

        public Task<LoginResponse> RegisterNZ(RegisterRequest request)
        {
            return Send("registernz", request, null);
        }

        public Task<LoginResponse> ResetPassword(string email)
        {
            // The email is trimmed before sending; a null email is sent as null.
            return Send("resetpassword", new { Email = email?.Trim() }, null);
        }

        public Task<LoginResponse> UpdatePassword(UpdatePasswordRequest request)
        {
            // When no answer is stored the token is null, and the request goes without an
            // Authorization header.
            return Send("updatepassword", request, GetLoginResponse()?.Data);
        }

        private static async Task<LoginResponse> Send(string action, object request, string token)
        {
            // PostJson gives null after a network, timeout or parse failure; that becomes an
            // unsuccessful response here.
            var response = await HttpCaller.PostJson<LoginResponse>(AccountUri + action, request, token)
                           ?? new LoginResponse { Successful = false };
            // A failure that carries the server's own message keeps it; only failures without a
            // message get this text.
            if (!response.Successful && string.IsNullOrEmpty(response.Message))
            {
                response.Message = "Unable to reach the server. Please try again.";
            }

            return response;
        }
    }
}
