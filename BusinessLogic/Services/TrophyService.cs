/*
 * Picks the next earned trophy to reveal and remembers, in application properties, which trophies
 * this device has already shown. CheckUnopenedTrophy reads the player from the sync service's
 * personal data and loads the saved status, starting fresh when the status belongs to another
 * player. It then walks the trophy flags in a fixed order. The first true flag not yet opened is
 * marked opened, saved and returned. Each call returns at most one trophy, so a later call returns
 * the next one.
 */
using System;
using System.Threading.Tasks;
using Autofac;
using ElsaVel.BusinessLogic.Enums;
using ElsaVel.BusinessLogic.Models;
using ElsaVel.BusinessLogic.Models.Response;
using ElsaVel.BusinessLogic.Setup;
using Newtonsoft.Json;
using App = Xamarin.Forms.Application;

namespace ElsaVel.BusinessLogic.Services
{
    public class TrophyService : ITrophyService
    {
        private const string TrophiesStatusKey = "TrophiesStatusKey";
        private readonly ISyncService _syncService;

        /// <summary>
        /// The sync service is resolved once and kept after its lifetime scope is disposed.
        /// </summary>
        public TrophyService()
        {
            using (var scope = AppContainer.Container.BeginLifetimeScope())
            {
                _syncService = scope.Resolve<ISyncService>();
            }
        }

        public Task<TrophiesStatus> GetTrophyStatus()
        {
            var status = App.Current.Properties.ContainsKey(TrophiesStatusKey)
                ? JsonConvert.DeserializeObject<TrophiesStatus>(App.Current.Properties[TrophiesStatusKey].ToString())
                : null;
            // When nothing is saved, or the stored JSON is "null", the result is an empty status
            // with an empty Opened list.
            return Task.FromResult(status ?? new TrophiesStatus());
        }

        public async Task SaveTrophyStatus(TrophiesStatus status)
        {
            App.Current.Properties[TrophiesStatusKey] = JsonConvert.SerializeObject(status);
            await App.Current.SavePropertiesAsync();
        }

        public async Task<TrophyType> CheckUnopenedTrophy()
        {
            var player = _syncService.GetPersonalAppData()?.Data?.Player;
            if (player == null)
            {
                return TrophyType.Empty;
            }

            var status = await GetTrophyStatus();
            // A status saved for a different player, or with no PlayerId, is replaced only in
            // memory; storage is overwritten only when a trophy is returned.
            if (status.PlayerId != player.Id)
            {
                status = new TrophiesStatus { PlayerId = player.Id };
            }

            var earned = new Tuple<bool?, TrophyType>[]
            {
                Tuple.Create(player.TrophyLeader10, TrophyType.Club10),
                Tuple.Create(player.TrophyLeader50, TrophyType.Club50),
                Tuple.Create(player.TrophyLeader100, TrophyType.Club100),
                Tuple.Create(player.TrophyConsectiveWin2, TrophyType.Astronant),
                Tuple.Create(player.TrophyConsectiveWin3, TrophyType.Octorus),
                Tuple.Create(player.TrophyMadePicks, TrophyType.Homework),
                Tuple.Create(player.TrophyPoints150, TrophyType.Unstoppable)
            };

            foreach (var trophy in earned)
            {
                // Comparing with true skips both null and false flags; for example, Club50 is
                // checked only after Club10 is already open or not earned.
                if (trophy.Item1 == true && !status.Opened.Contains(trophy.Item2))
                {
                    status.Opened.Add(trophy.Item2);
                    // Saved before returning, so the next call skips this trophy.
                    await SaveTrophyStatus(status);
                    return trophy.Item2;
                }
            }

            return TrophyType.Empty;
        }
    }
}
