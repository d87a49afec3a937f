/*
 * Asynchronously reads and saves trophy status, and checks for an unopened trophy, returned as a
 * TrophyType.
 */
using ElsaVel.BusinessLogic.Enums;
using ElsaVel.BusinessLogic.Models;
using System.Threading.Tasks;

namespace ElsaVel.BusinessLogic.Services
{
    public interface ITrophyService
    {
        Task<TrophiesStatus> GetTrophyStatus();
        Task SaveTrophyStatus(TrophiesStatus status);
        Task<TrophyType> CheckUnopenedTrophy();
    }
}
