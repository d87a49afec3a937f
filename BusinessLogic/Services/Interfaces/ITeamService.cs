/*
 * Looks up a single team by its integer id.
 */
using ElsaVel.BusinessLogic.Models;

namespace ElsaVel.BusinessLogic.Services
{
    public interface ITeamService
    {
        Team GetTeamById(int teamId);
    }
}
