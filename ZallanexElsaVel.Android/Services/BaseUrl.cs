/*
 * Android implementation registered with the DependencyService. It returns the asset folder's file
 * address as the base and reads a named asset as text; Assets.Open throws when the asset is
 * missing.
 */
using System.IO;
using ElsaVel.Droid.Services;
using ElsaVel.Interfaces;
using Xamarin.Forms;

[assembly: Dependency(typeof(BaseUrl))]
namespace ElsaVel.Droid.Services
{
    public class BaseUrl : IBaseUrl
    {
        public string Get()
        {
            return "file:///android_asset/";
        }

        public string GetTemplate(string fileName)
        {
            using (var reader = new StreamReader(Android.App.Application.Context.Assets.Open(fileName)))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
