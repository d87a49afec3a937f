/*
 * Contract supplying a base URL string, and a template string by file name.
 */
namespace ElsaVel.Interfaces
{
    public interface IBaseUrl
    {
        string Get();
        string GetTemplate(string fileName);
    }
}
