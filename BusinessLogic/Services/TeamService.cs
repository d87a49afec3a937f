/*
 * Looks up a team by id in the public app data that the sync service has stored, returning null
 * when no team matches. The stored data is re-read on every call, so teams from the latest sync
 * are seen.
 */
using System.Linq;
using Autofac;
using ElsaVel.BusinessLogic.Models;
using ElsaVel.BusinessLogic.Setup;

namespace ElsaVel.BusinessLogic.Services
{
    public class TeamService : ITeamService
    {
        private readonly ISyncService _syncService;

        public TeamService()
        {
            using (var scope = AppContainer.Container.BeginLifetimeScope())
            {
                _syncService = scope.Resolve<ISyncService>();
            }
        }

        public Team GetTeamById(int teamId)
        {
            return _syncService.GetPublicAppData().Teams.FirstOrDefault(team => team.Id == teamId);
        }
    }
}
