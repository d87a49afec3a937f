/*
 * Syncs public app data and per-round personal data asynchronously, with synchronous getters for
 * the synced data and per-feed last-sync dates.
 */
using System;
using ElsaVel.BusinessLogic.Models;
using ElsaVel.BusinessLogic.Models.Response;
using System.Threading.Tasks;
using ElsaVel.BusinessLogic.Enums;
using ElsaVel.BusinessLogic.Http;

namespace ElsaVel.BusinessLogic.Services
{
    public interface ISyncService
    {
        Task<AppModel> SyncPublicAppData();

        AppModel GetPublicAppData();

        /// <summary>
        /// disableCache defaults to false, so callers opt in explicitly.
        /// </summary>
        Task<PersonalInfo> SyncPersonalAppData(string roundId, bool disableCache = false);

        PersonalInfo GetPersonalAppData();

        /// <summary>
        /// Both the feed type and the returned date are nullable.
        /// </summary>
        DateTime? GetLastSyncDate(FeedTypes? feedType);

        bool IsDataOutOfDate(AppModel appModel);

        Task ClearLastSyncDate(FeedTypes? feedType);

    }
}
