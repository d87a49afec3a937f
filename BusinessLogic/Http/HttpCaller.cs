/*
 * Sends the app's HTTP requests through one shared client. Every address first passes through
 * Redirect, so ELSAVEL_SERVER can send known server hosts elsewhere. PostJson returns null on any
 * exception, and Post turns that null into an unsuccessful GenericResponse. Call returns the body
 * text, or falls back to the stored feed copy or a built-in empty feed. Download saves the bytes
 * through the container's storage provider and returns the stored file name.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Autofac;
using ElsaVel.BusinessLogic.Http.Interfaces;
using ElsaVel.BusinessLogic.Models.Response;
using ElsaVel.BusinessLogic.Setup;
using ElsaVel.BusinessLogic.Storage.Interfaces;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace ElsaVel.BusinessLogic.Http
{
    // Calls the server; a failed call never throws, its caller gets an unsuccessful answer
    public class HttpCaller : IHttpCaller
    {
        /// <summary>
        /// One static client is reused by every call and instance; a request that exceeds the
        /// 30-second timeout throws, and the catch blocks below absorb it.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        private static readonly string[] Hosts = { "https://tipping-api.example", "https://tipping-storage.example" };

        // With ELSAVEL_SERVER set (e.g. http://127.0.0.1:5080) the server's addresses go there instead
        public static string Redirect(string url)
        {
            var server = Environment.GetEnvironmentVariable("ELSAVEL_SERVER");
            if (string.IsNullOrEmpty(server) || url == null)
            {
                return url;
            }

            foreach (var host in Hosts)
            {
                if (url.StartsWith(host, StringComparison.OrdinalIgnoreCase))
                {
                    // A trailing '/' on the server is trimmed because the rest of the URL after
                    // the host starts with '/'; without the trim the result would contain '//'.
                    return server.TrimEnd('/') + url.Substring(host.Length);
                }
            }

            return url;
        }

        // POSTs obj as JSON (token as bearer) and reads the answer as TResult; null when the call fails
        public static async Task<TResult> PostJson<TResult>(string url, object obj, string token) where TResult : class
        {
            try
            {
                var request = new HttpRequestMessage(HttpMethod.Post, Redirect(url))
                {
                    Content = new StringContent(JsonConvert.SerializeObject(obj), Encoding.UTF8, "application/json")
                };
                // With a null or empty token, as the account calls send before login, the request
                // carries no Authorization header.
                if (!string.IsNullOrEmpty(token))
                {
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
                }

                using (var response = await Client.SendAsync(request))
                {
                    // The body is deserialized whatever the status code; an empty body gives null.
                    return JsonConvert.DeserializeObject<TResult>(await response.Content.ReadAsStringAsync());
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task<string> Call(string url)
        {
            try
            {
                using (var response = await Client.GetAsync(Redirect(url)))
                {
                    var body = await response.Content.ReadAsStringAsync();
                    // A success status is not enough: a body of "null" or an empty body
                    // deserializes to null and also counts as failure, and invalid JSON throws
                    // into the catch.
                    if (response.IsSuccessStatusCode && JsonConvert.DeserializeObject(body) != null)
                    {
                        return body;
                    }
                }
            }
            catch (Exception)
            {
            }

            // the only caller reads the feed: give it the copy kept on the device, else an empty feed
            var properties = Application.Current?.Properties;
            // With no running application or nothing under AppModelKey, the result is the built-in
            // JSON whose three lists are empty.
            return properties != null && properties.ContainsKey("AppModelKey")
                ? properties["AppModelKey"].ToString()
                : "{\"MatchRounds\":[],\"Teams\":[],\"Leaderboard\":[]}";
        }

        public async Task<GenericResponse> Post<T>(string url, T obj, string token)
        {
            // A null from PostJson, caused by an exception or an empty body, becomes an
            // unsuccessful response with a message, so callers never get null.
            return await PostJson<GenericResponse>(url, obj, token)
                   ?? new GenericResponse { Success = false, Message = "Unable to reach the server." };
        }

        public async Task<string> Download(string url)
        {
            try
            {
                using (var response = await Client.GetAsync(Redirect(url)))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        return null;
                    }

                    var bytes = await response.Content.ReadAsByteArrayAsync();
                    // The storage provider comes from a new lifetime scope that is disposed after
                    // the write.
                    using (var scope = AppContainer.Container.BeginLifetimeScope())
                    {
                        var storageProvider = scope.Resolve<IStorageProvider>();
                        // The name is taken from the URL as passed in, not the redirected one, so
                        // two URLs that end in the same file name overwrite each other.
                        var fileName = storageProvider.GetFileNameFromUrl(url);
                        storageProvider.StoreBytes(bytes, fileName);
                        return fileName;
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
