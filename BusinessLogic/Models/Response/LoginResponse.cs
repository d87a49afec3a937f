/*
 * Answer to account calls; UserService stores it and reads Data as the bearer token.
 */
namespace ElsaVel.BusinessLogic.Models.Response
{
    public class LoginResponse
    {
        public bool Successful { get; set; }
        public string Message { get; set; }
        // the auth token
        public string Data { get; set; }
    }
}
