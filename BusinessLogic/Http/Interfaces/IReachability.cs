/*
 * Reports whether a host can be reached; host is optional and defaults to null.
 */
namespace ElsaVel.BusinessLogic.Http.Interfaces
{
    public interface IReachability
    {
		bool IsHostReachable(string host = null);
    }
}
