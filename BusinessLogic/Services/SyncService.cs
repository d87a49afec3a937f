/*
 * Syncs and caches the app's two feeds. The public match feed is fetched as JSON from storage, and
 * its team and question-choice images are downloaded to the device. The signed-in player's
 * personal data is requested from the API. Both feeds are stored as JSON strings in Xamarin.Forms
 * application properties, and the Get methods read them back, returning null until something is
 * stored. Each sync waits while a static flag shows a sync of the same feed running, then skips
 * the network if that feed synced under 60 seconds ago. Per-feed timestamps plus one shared
 * timestamp are kept, and IsDataOutOfDate compares the shared one with result publication dates.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using ElsaVel.BusinessLogic.Enums;
using ElsaVel.BusinessLogic.Http.Interfaces;
using ElsaVel.BusinessLogic.Models;
using ElsaVel.BusinessLogic.Models.Request;
using ElsaVel.BusinessLogic.Models.Response;
using ElsaVel.BusinessLogic.Setup;
using Newtonsoft.Json;
using Xamarin.Forms;
using App = Xamarin.Forms.Application;

namespace ElsaVel.BusinessLogic.Services
{
    public class SyncService : ISyncService
    {
        private readonly IReachability _reachability;
        private readonly IHttpCaller _httpCaller;
        private readonly IUserService _userService;
        /// <summary>
        /// Within this many seconds of a feed's last sync, another sync of it returns the stored
        /// data without any network call.
        /// </summary>
        public const int ApiCallSpamPreventionSeconds = 60;
        /// <summary>
        /// These flags are static, so they are shared by every SyncService instance rather than
        /// kept per object.
        /// </summary>
        private static bool IsPersonSyncing = false;
        private static bool IsPublicSyncing = false;

        public SyncService()
        {
            using (var scope = AppContainer.Container.BeginLifetimeScope())
            {
                _reachability = scope.Resolve<IReachability>();
                _httpCaller = scope.Resolve<IHttpCaller>();
                _userService = scope.Resolve<IUserService>();
            }
        }

        public async Task<AppModel> SyncPublicAppData()
        {
            //while we pull in the data from the API
            //other pages might be trying to sync it as well
            //cannot have more than 1 at a time apparently
            while (IsPublicSyncing)
            {
                await Task.Delay(1000);
            }

            var lastSync = GetLastSyncDate(FeedTypes.Public);
            if (lastSync != null)
            {
                // Synced 45 seconds ago returns the stored copy, while 61 seconds ago goes on to
                // fetch.
                if ((DateTime.UtcNow - lastSync.Value).TotalSeconds < ApiCallSpamPreventionSeconds)
                {
                    return GetPublicAppData();
                }
            }

            IsPublicSyncing = true;
            try
            {
                //reset all lastsync date
                await SetLastSyncDate(null);

                // Both timestamps are written before the fetch. So even when the host is
                // unreachable or the download throws, further calls within 60 seconds return
                // stored data.
                await SetLastSyncDate(FeedTypes.Public);

                // When the host is unreachable nothing is written, and the previously stored model
                // (possibly null) is returned.
                if (_reachability.IsHostReachable(null))
                {
                    var webAppUri = "https://tipping-storage.example/feed/match.json";
 
                    var json = await _httpCaller.Call(webAppUri);

                    var model = JsonConvert.DeserializeObject<AppModel>(json);

                    if (!string.IsNullOrEmpty(model.DashboardImageUrl))
                    {
                        model.DashboardImageUrlOnDevice = await _httpCaller.Download(model.DashboardImageUrl);
                    }

                    foreach (var team in model.Teams)
                    {

                        // The model is freshly deserialized, so only teams whose feed JSON carries
                        // no device path get an image downloaded, from TeamImage_<id>.png.
                        if (string.IsNullOrEmpty(team.TitleImagePathOnDevice))
                        {
                            team.TitleImagePathOnDevice = await _httpCaller.Download("https://tipping-storage.example/feed/" + "TeamImage_" + team.Id + ".png");
                        }
                    }

                    // Each round gets two choice images, named with suffixes _A and _B after the
                    // round id.
                    foreach (var round in model.MatchRounds)
                    {
                        if (string.IsNullOrEmpty(round.ZallanexQuestionChoice1OnDevice))
                        {
                            round.ZallanexQuestionChoice1OnDevice = await _httpCaller.Download("https://tipping-storage.example/feed/" + "QuestionChoice_" + round.Id + "_A.png");
                        }

                        if (string.IsNullOrEmpty(round.ZallanexQuestionChoice2OnDevice))
                        {
                            round.ZallanexQuestionChoice2OnDevice = await _httpCaller.Download("https://tipping-storage.example/feed/" + "QuestionChoice_" + round.Id + "_B.png");
                        }
                    }

                    // The whole model, including device image paths, replaces the previous copy
                    // under AppModelKey.
                    App.Current.Properties["AppModelKey"] = JsonConvert.SerializeObject(model);
                    await App.Current.SavePropertiesAsync();
                }
            }
            finally
            {
                // Cleared in finally so that waiting callers are released even when the fetch
                // throws.
                IsPublicSyncing = false;
            }
            // The result is re-read from storage, so callers get a fresh copy rather than the
            // model built above.
            return GetPublicAppData();
        }

        public AppModel GetPublicAppData()
        {
            AppModel appData = null;
            if (App.Current.Properties.ContainsKey("AppModelKey"))
            {
                appData = JsonConvert.DeserializeObject<AppModel>(App.Current.Properties["AppModelKey"].ToString());
            }

            return appData;
        }

        public async Task<PersonalInfo> SyncPersonalAppData(string roundId, bool disableCache = false)
        {
            //while we pull in the data from the API
            //other pages might be trying to sync it as well
            //cannot have more than 1 at a time apparently
            while (IsPersonSyncing)
            {
                await Task.Delay(100);
            }

            var lastSync = GetLastSyncDate(FeedTypes.Private);
            // disableCache only skips the 60-second check; the call still waits for a running
            // sync.
            if (!disableCache && lastSync != null)
            {
                if ((DateTime.UtcNow - lastSync.Value).TotalSeconds < ApiCallSpamPreventionSeconds)
                {
                    return GetPersonalAppData();
                }
            }

            IsPersonSyncing = true;
            try
            {
                //reset all lastsync date
                await SetLastSyncDate(null);

                await SetLastSyncDate(FeedTypes.Private);

                if (_reachability.IsHostReachable(null))
                {
                    var picksUri = "https://tipping-api.example/api/player/getdata";
                    var req = new PickListRequest()
                    {
                        RoundId = null
                    };

                    var response = await _httpCaller.Post(picksUri, req, _userService.GetLoginResponse()?.Data);
                    // On success the response message itself is stored as the personal data JSON.
                    // A failed or missing response logs the user out and falls through to return
                    // whatever was stored before.
                    if (response?.Success == true)
                    {
                        App.Current.Properties["PicksKey"] = response.Message;
                        await App.Current.SavePropertiesAsync();
                        return GetPersonalAppData();
                    }
                    else
                    {
                        _userService.Logout();
                    }
                }
            }
            finally
            {
                IsPersonSyncing = false;
            }

            return GetPersonalAppData();
        }

        public PersonalInfo GetPersonalAppData()
        {
            PersonalInfo appData = null;
            if (App.Current.Properties.ContainsKey("PicksKey"))
            {
                appData = JsonConvert.DeserializeObject<PersonalInfo>(App.Current.Properties["PicksKey"].ToString());
            }

            return appData;
        }

        public DateTime? GetLastSyncDate(FeedTypes? feedType)
        {
            if (App.Current.Properties.ContainsKey(getKeyFromFeedType(feedType)))
            {
                // The cast holds because SetLastSyncDate only ever stores DateTime values under
                // these keys.
                return (DateTime)App.Current.Properties[getKeyFromFeedType(feedType)];
            }

            return null;
        }

        private async Task SetLastSyncDate(FeedTypes? feedType)
        {
            App.Current.Properties[getKeyFromFeedType(feedType)] = DateTime.UtcNow;
            await App.Current.SavePropertiesAsync();
        }

        private string getKeyFromFeedType(FeedTypes? feedType)
        {
            if (null == feedType)
            {
                return "LastSyncDate";
            }

            // FeedTypes.Public gives "LastSyncDatePublic"; null gives the shared key
            // "LastSyncDate".
            return "LastSyncDate" + feedType.ToString();
        }

        /// <summary>
        /// Determines whether the data has become out of date
        /// </summary>
        /// <returns>bool</returns>
        public bool IsDataOutOfDate(AppModel appModel)
        {
            // Uses the shared timestamp, which every sync of either feed rewrites.
            var lastSyncDate = GetLastSyncDate(null);
            // Finds the most recent result publication date that is already in the past.
            var lastResultDate = appModel?.MatchRounds?.Where(a => a.ResultPublicationDate < DateTime.UtcNow)?.OrderByDescending(a => a.ResultPublicationDate)?.FirstOrDefault()?.ResultPublicationDate;

            //have synced already and the last match rounds has passed
            //compare the sync date with the publish date
            //if sync date < publish date -> we have new results
            //else its still the same
            if (lastSyncDate != null && lastResultDate != null)
            {
                // Synced two hours before the latest published results gives true, because those
                // results arrived after the sync.
                if (DateTime.UtcNow > lastResultDate && lastSyncDate < lastResultDate)
                {
                    return true;
                }
                return false;
            }
            // True also when nothing has been synced yet, when appModel is null, or when no round
            // has published results.
            return true;
        }

        public async Task ClearLastSyncDate(FeedTypes? feedType)
        {
            if (feedType == null)
            {
                App.Current.Properties.Remove("LastSyncDate");
            }
            else
            {
                App.Current.Properties.Remove(getKeyFromFeedType(feedType));
            }

            await App.Current.SavePropertiesAsync();
        }
    }
}
