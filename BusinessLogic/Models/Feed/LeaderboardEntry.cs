/*
 * One leaderboard row; Score and Rank are nullable, so an absent value deserializes as null rather
 * than zero.
 */
using System;

namespace ElsaVel.BusinessLogic.Models.Feed
{
    public class LeaderboardEntry
    {
        public Guid Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public int? Score { get; set; }
        public int? Rank { get; set; }
    }
}
