/*
 * Models the player's own data: a Player with profile, score, rank and trophy flags, plus the
 * picks made in each round. Each Pick names a match by string id and the team chosen, and holds a
 * MarginRange bucket that Json.NET reads from its number. TrophyService maps the seven nullable
 * trophy flags to TrophyType values and counts only true as earned, so null and false both mean
 * not earned.
 */
using System.Collections.Generic;
using ElsaVel.BusinessLogic.Enums;

namespace ElsaVel.BusinessLogic.Models.Response
{
    // The player's own data: the Message of getdata
    public class PersonalInfo
    {
        public PersonalData Data { get; set; }
    }

    public class PersonalData
    {
        public Player Player { get; set; }
        public List<RoundPick> RoundPicks { get; set; }
    }

    public class RoundPick
    {
        public string RoundId { get; set; }
        public List<Pick> Picks { get; set; }
    }

    public class Pick
    {
        public string MatchId { get; set; }
        public int TeamId { get; set; }
        public MarginRange PointMargin { get; set; }
        public bool IsAutoPick { get; set; }
        public string CalculatedScore { get; set; }
    }

    public class Player
    {
        public string Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string ShortName { get; set; }
        public string UserTypeStr { get; set; }
        public int? Score { get; set; }
        public int? Rank { get; set; }
        public bool? TrophyLeader10 { get; set; }
        public bool? TrophyLeader50 { get; set; }
        public bool? TrophyLeader100 { get; set; }
        public bool? TrophyPoints150 { get; set; }
        public bool? TrophyMadePicks { get; set; }
        public bool? TrophyConsectiveWin2 { get; set; }
        public bool? TrophyConsectiveWin3 { get; set; }
    }
}
