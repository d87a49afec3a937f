/*
 * Asynchronous HTTP access: fetching a URL as text, posting a typed object with a token, and
 * downloading.
 */
using System.Threading.Tasks;
using ElsaVel.BusinessLogic.Models.Response;

namespace ElsaVel.BusinessLogic.Http.Interfaces
{
    public interface IHttpCaller
    {
        Task<string> Call(string url);

        /// <summary>
        /// Generic over the body type, and returns a GenericResponse instead of raw text.
        /// </summary>
        Task<GenericResponse> Post<T>(string url, T obj, string token);

        Task<string> Download(string url);
    }
}
