/*
 * Holds the public feed as deserialized from JSON: rounds, teams, leaderboard, three score ranges,
 * and the dashboard, prizes and legal-text fields. The built-in empty feed in HttpCaller.Call
 * supplies only the three lists, so every other property stays at its default, zero or null.
 */
using System.Collections.Generic;
using ElsaVel.BusinessLogic.Models.Feed;

namespace ElsaVel.BusinessLogic.Models
{
    // The public feed (match.json); the *OnDevice fields are filled on the device
    public class AppModel
    {
        public List<MatchRound> MatchRounds { get; set; }
        public List<Team> Teams { get; set; }
        public List<LeaderboardEntry> Leaderboard { get; set; }
        public int ScoreRange1 { get; set; }
        public int ScoreRange2 { get; set; }
        public int ScoreRange3 { get; set; }
        public string DashboardImageUrl { get; set; }
        public string DashboardImageUrlOnDevice { get; set; }
        public string DashboardImageLinkUrl { get; set; }
        public string DashboardImageCaption { get; set; }
        public string PrizesUrl { get; set; }
        public string TermsAndConditions { get; set; }
        public string PrivacyPolicy { get; set; }
    }
}
