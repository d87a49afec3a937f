/*
 * Account handling: a login check, email and password login, logout, the stored login response,
 * two registration variants, password reset and password update.
 */
using ElsaVel.BusinessLogic.Models;
using System.Threading.Tasks;
using ElsaVel.BusinessLogic.Models.Response;
using ElsaVel.BusinessLogic.Models.Request;

namespace ElsaVel.BusinessLogic.Services
{
    public interface IUserService
    {
        bool IsLogin();

        Task<LoginResponse> Login(string email, string password);

        void Logout();

        LoginResponse GetLoginResponse();

        Task<LoginResponse> Register(RegisterRequest request);

        /// <summary>
        /// Takes the same RegisterRequest as Register and returns the same LoginResponse type.
        /// </summary>
        Task<LoginResponse> RegisterNZ(RegisterRequest request);

        Task<LoginResponse> ResetPassword(string email);

        Task<LoginResponse> UpdatePassword(UpdatePasswordRequest request);
    }
}
