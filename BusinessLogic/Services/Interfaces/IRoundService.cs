/*
 * Match rounds: finding rounds by current position, id, number or match, reading and saving
 * per-round status, and saving picks and custom answers asynchronously.
 */
using System;
using ElsaVel.BusinessLogic.Enums;
using ElsaVel.BusinessLogic.Models;
using System.Threading.Tasks;
using ElsaVel.BusinessLogic.Models.Response;

namespace ElsaVel.BusinessLogic.Services
{
    public interface IRoundService
    {
        MatchRound GetCurrentRound();

        MatchRound GetPreviousRound();

        MatchRound GetNextRound();

        MatchRound GetRoundById(string roundId);

        RoundStatus GetLocalRoundStatus(string roundId);

        RoundStatus InitRoundStatus(string roundId);

        void SaveRoundStatus(RoundStatus status);

        Task<GenericResponse> SavePick(string matchId, int teamId, MarginRange margin);
        /// <summary>
        /// Returns both bounds of the round through out parameters.
        /// </summary>
        void GetRoundRange(string roundId, out DateTime roundStart,out DateTime roundEnd);

        int GetRoundNumberById(string roundId);

        MatchRound GetRoundByNumber(int roundNumber);

        Match GetMatchById(string matchId);

        /// <summary>
        /// GetEditMatch, SaveEditMatch and RemoveEditMatchRequest take no request id, so together
        /// they act on a single pending edit-match request.
        /// </summary>
        EditMatchRequest GetEditMatch();

        /// <summary>
        /// Takes the round number to return to alongside the edited match.
        /// </summary>
        Task SaveEditMatch(Match match, int returnRoundNumber);

        void RemoveEditMatchRequest();

        string GetRoundIdByMatchId(string matchId);

        MatchRound GetRoundByMatchId(string matchId);

        Task<GenericResponse> SaveCustomAnswer(string roundId, int id);
    }
}
