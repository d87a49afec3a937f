using ElsaVel.BusinessLogic.Enums;
using ElsaVel.BusinessLogic.Models;
using System.Threading.Tasks;

namespace ElsaVel.BusinessLogic.Services
{
    public interface ITrophyService
    {
        Task<TrophiesStatus> GetTrophyStatus();
        Task SaveTrophySttatus(TrophiesStatus status);
        Task<TrophyType> CheckUnopenedTrophy();
    }
}
