/*
 * Answers questions about match rounds from the public app data the sync service has stored. It
 * also keeps per-round pick progress and one pending match edit as JSON in Xamarin.Forms
 * application properties, and posts picks and custom answers to the tipping API. Round numbers are
 * 1-based positions in the rounds sorted by ResultPublicationDate. Each lookup re-reads and
 * re-sorts the stored data, so numbering follows whatever was last synced. The current, previous
 * and next rounds come from comparing the clock with pick deadlines and then stepping through that
 * numbering.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Autofac;
using ElsaVel.BusinessLogic.Enums;
using ElsaVel.BusinessLogic.Http.Interfaces;
using ElsaVel.BusinessLogic.Models;
using ElsaVel.BusinessLogic.Models.Feed;
using ElsaVel.BusinessLogic.Models.Request;
using ElsaVel.BusinessLogic.Models.Response;
using ElsaVel.BusinessLogic.Setup;
using Newtonsoft.Json;
using Xamarin.Forms;
using App = Xamarin.Forms.Application;

namespace ElsaVel.BusinessLogic.Services
{
    public class RoundService : IRoundService
    {
        private readonly ISyncService _syncService;
        private readonly IHttpCaller _httpCaller;
        private readonly IUserService _userService;

        public RoundService()
        {
            using (var scope = AppContainer.Container.BeginLifetimeScope())
            {
                _syncService = scope.Resolve<ISyncService>();
                _httpCaller = scope.Resolve<IHttpCaller>();
                _userService = scope.Resolve<IUserService>();
            }
        }

        /// <summary>
        /// The window ends at this round's result publication and starts at the previous round's.
        /// An unknown id throws in GetRoundById before the round number is looked up.
        /// </summary>
        public void GetRoundRange(string roundId, out DateTime roundStart, out DateTime roundEnd)
        {
            var round = GetRoundById(roundId);
            roundEnd = round.ResultPublicationDate;
            var currRoundNumber = GetRoundNumberById(roundId);
            var prevRound = GetRoundByNumber(currRoundNumber - 1);
            if (null == prevRound)
            {
                // The first round has no predecessor, so its window starts exactly one year before
                // its end.
                roundStart = roundEnd.AddYears(-1);
            }
            else
            {
                roundStart = prevRound.ResultPublicationDate;
            }
        }

        public MatchRound GetCurrentRound()
        {
            var appData = _syncService.GetPublicAppData();
            MatchRound currentRound = null;
            // First throws when no rounds are stored.
            var orderedList = appData.MatchRounds.OrderBy(m => m.ResultPublicationDate).ToList();
            // Before the first deadline the first round is current. Otherwise the current round is
            // the one whose own deadline is still ahead while the previous deadline has passed.
            // For deadlines A < B < C and a time between A and B, that is round 2. After the last
            // deadline the last round stays current.
            if (DateTime.UtcNow < orderedList.First().PickEndDate)
            {
                currentRound = orderedList.First();
            }
            else 
            {
                for (int i = 1; i < orderedList.Count(); i++)
                {
                    // Both comparisons are strict, so a time exactly equal to a deadline matches
                    // no pair and falls back to the last round.
                    if (DateTime.UtcNow > orderedList[i - 1].PickEndDate && DateTime.UtcNow < orderedList[i].PickEndDate)
                    {
                        currentRound = orderedList[i];
                        break;
                    }
                }
                if (null == currentRound)
                {
                    currentRound = orderedList.Last();
                }
            }

            return currentRound;
            
        }

        public MatchRound GetPreviousRound()
        {
            var currRound = GetCurrentRound();
            if (null == currRound)
            {
                return null;
            }

            var currNumber = GetRoundNumberById(currRound.Id);
            // GetRoundByNumber returns null for 0 or for one past the count, so the first round
            // has no previous round and the last has no next.
            return GetRoundByNumber(currNumber - 1);
        }

        public MatchRound GetNextRound()
        {
            var currRound = GetCurrentRound();
            if (null == currRound)
            {
                return null;
            }

            var currNumber = GetRoundNumberById(currRound.Id);
            return GetRoundByNumber(currNumber + 1);
        }

        public int GetRoundNumberById(string roundId)
        {
            var allRounds = _syncService.GetPublicAppData().MatchRounds.OrderBy(m => m.ResultPublicationDate).ToList();
            for (int i = 0; i < allRounds.Count(); i++)
            {
                if (allRounds[i].Id == roundId)
                {
                    return i + 1;
                }
            }

            // An id that isn't found is reported as round 1, which callers can't tell apart from
            // the real first round.
            return 1;
        }

        public MatchRound GetRoundByNumber(int roundNumber)
        {
            var allRounds = _syncService.GetPublicAppData().MatchRounds.OrderBy(m => m.ResultPublicationDate).ToList();
            // Only 1 through Count are valid; with 5 rounds, both 0 and 6 return null.
            if (roundNumber- 1 >= allRounds.Count || roundNumber - 1 < 0)
            {
                return null;
            }

            return allRounds[roundNumber - 1];
        }

        public MatchRound GetRoundById(string roundId)
        {
            // Throws InvalidOperationException when no round has this id.
            return _syncService.GetPublicAppData().MatchRounds.First(round => round.Id == roundId);
        }

        public RoundStatus GetLocalRoundStatus(string roundId)
        {
            // Each round's status is stored as a JSON string under the round id itself as the key.
            if (Application.Current.Properties.ContainsKey(roundId))
            {
                return JsonConvert.DeserializeObject<RoundStatus>(Application.Current.Properties[roundId].ToString());
            }

            // When nothing is stored yet, a fresh status with every match unpicked is built and
            // persisted.
            return InitRoundStatus(roundId);
        }

        public RoundStatus InitRoundStatus(string roundId)
        {
            var newStatus = new RoundStatus
            {
                Id = roundId,
                IsPicked = false
            };

            newStatus.MatchStatuses = new List<MatchStatus>();

            var round = GetRoundById(roundId);
            foreach (var match in round.Matches)
            {
                newStatus.MatchStatuses.Add(new MatchStatus
                {
                    Id = match.Id,
                    IsPicked = false
                });
            }

            var status = JsonConvert.SerializeObject(newStatus);
            Application.Current.Properties[roundId] = status;
            // The save is not awaited. The value is already in Properties in memory, but writing
            // it to storage may finish after this method returns.
            Application.Current.SavePropertiesAsync();

            return newStatus;
        }

        /// <summary>
        /// Being async void, callers cannot await this or catch its exceptions.
        /// </summary>
        public async void SaveRoundStatus(RoundStatus status)
        {
            var json = JsonConvert.SerializeObject(status);
            Application.Current.Properties[status.Id] = json;
            await Application.Current.SavePropertiesAsync();
        }

        /// <summary>
        /// matchId must be a Guid string, or Guid.Parse throws FormatException. The margin is sent
        /// as the enum's integer value, and with no login the request goes out with null
        /// credentials.
        /// </summary>
        public async Task<GenericResponse> SavePick(string matchId, int teamId, MarginRange margin)
        {
            var url = "https://tipping-api.example/api/pick/savepick";
            var req = new PickSaveRequest
            {
                MatchId = Guid.Parse(matchId),
                TeamId = teamId,
                PointMargin = (int) margin
            };

            var login = _userService.GetLoginResponse();
            return await _httpCaller.Post(url, req, login?.Data);
        }

        public Match GetMatchById(string matchId)
        {
            // If no public data is stored, the null-conditional makes the sequence null and First
            // throws. It also throws when no match has this id.
            return (_syncService.GetPublicAppData()?.MatchRounds.SelectMany(a => a.Matches))
                .First(m => m.Id == matchId);
        }

        public EditMatchRequest GetEditMatch()
        {
            // Only one pending edit exists at a time, under a fixed key, and null means none is
            // saved.
            if (Application.Current.Properties.ContainsKey("EditMatchKey"))
            {
                return JsonConvert.DeserializeObject<EditMatchRequest>(Application.Current.Properties["EditMatchKey"].ToString());
            }

            return null;
        }

        public async Task SaveEditMatch(Match match, int returnRoundNumber)
        {
            var req = new EditMatchRequest()
            {
                Match = match,
                returnRoundNumber = returnRoundNumber
            };
            var json = JsonConvert.SerializeObject(req);
            // Overwrites any earlier pending edit.
            Application.Current.Properties["EditMatchKey"] = json;
            await Application.Current.SavePropertiesAsync();
        }

        public void RemoveEditMatchRequest()
        {
            Application.Current.Properties.Remove("EditMatchKey");
            // The removal is persisted without awaiting.
            Application.Current.SavePropertiesAsync();
        }

        public string GetRoundIdByMatchId(string matchId)
        {
            try
            {
                var rounds = _syncService.GetPublicAppData().MatchRounds;
                foreach (var round in rounds)
                {
                    foreach (var match in round.Matches)
                    {
                        if (match.Id == matchId)
                        {
                            return round.Id;
                        }
                    }
                }

                // Rounds are scanned in stored order, and the empty string means no round contains
                // the match.
                return "";
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public MatchRound GetRoundByMatchId(string matchId)
        {
            var rounds = _syncService.GetPublicAppData().MatchRounds;
            foreach (var round in rounds)
            {
                foreach (var match in round.Matches)
                {
                    if (match.Id == matchId)
                    {
                        return round;
                    }
                }
            }

            // Same scan as above, but it returns the round itself, or null when the match is not
            // found.
            return null;
        }

        public async Task<GenericResponse> SaveCustomAnswer(string roundId, int id)
        {
            var url = "https://tipping-api.example/api/pick/savecustomanswer";
            var req = new SaveCustomAnswerRequest()
            {
                RoundId = Guid.Parse(roundId),
                Selection = id
            };

            var login = _userService.GetLoginResponse();
            return await _httpCaller.Post(url, req, login?.Data);
        }
    }
}
