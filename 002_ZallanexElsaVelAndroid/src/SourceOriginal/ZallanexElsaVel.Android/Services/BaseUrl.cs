using System;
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
            return Path.Combine(AppContext.BaseDirectory, "Assets") + Path.DirectorySeparatorChar;
        }

        public string GetTemplate(string fileName)
        {
            return File.ReadAllText(Path.Combine(Get(), fileName));
        }
    }
}
