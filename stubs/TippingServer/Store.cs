// Stand-in of the game's server: the season file's shape and the in-memory store of players, picks and answers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace TippingServer
{
    public class Season
    {
        public int ScoreRange1 { get; set; }
        public int ScoreRange2 { get; set; }
        public int ScoreRange3 { get; set; }
        public string DashboardImageUrl { get; set; }
        public string DashboardImageLinkUrl { get; set; }
        public string DashboardImageCaption { get; set; }
        public string PrizesUrl { get; set; }
        public string TermsAndConditions { get; set; }
        public string PrivacyPolicy { get; set; }
        public List<SeasonTeam> Teams { get; set; } = new List<SeasonTeam>();
        public List<SeasonRound> Rounds { get; set; } = new List<SeasonRound>();
        public List<SeasonPlayer> Players { get; set; } = new List<SeasonPlayer>();
    }

    public class SeasonTeam
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Colour { get; set; }
    }

    public class SeasonRound
    {
        public Guid Id { get; set; }
        // Hours after the server's start (negative: before it).
        public double PickEndHours { get; set; }
        public double ResultPublicationHours { get; set; }
        public string ZallanexQuestion { get; set; }
        public string ZallanexQuestionChoice1 { get; set; }
        public string ZallanexQuestionChoice2 { get; set; }
        public List<SeasonMatch> Matches { get; set; } = new List<SeasonMatch>();
    }

    public class SeasonMatch
    {
        public Guid Id { get; set; }
        public int Team1 { get; set; }
        public int Team2 { get; set; }
        public int? Team1Score { get; set; }
        public int? Team2Score { get; set; }
    }

    public class Player
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public string PhoneNumber { get; set; }
        public string CompanyName { get; set; }
        public string ClubLorsalixNumber { get; set; }
        public string StateStr { get; set; }
        public string UserTypeStr { get; set; }
        public int CountryCode { get; set; }
        public bool? IsMember { get; set; }
        public bool? JoinMember { get; set; }
        // Rounds whose pick end is after this get auto picks for the matches left unpicked.
        public DateTime JoinedAt { get; set; }
        public string Token { get; set; }
    }

    public class SeasonPlayer : Player
    {
        public List<Pick> Picks { get; set; } = new List<Pick>();
    }

    public class Pick
    {
        public Guid PlayerId { get; set; }
        public Guid MatchId { get; set; }
        public int TeamId { get; set; }
        public int PointMargin { get; set; }
        public DateTime SavedAt { get; set; }
    }

    public class CustomAnswer
    {
        public Guid PlayerId { get; set; }
        public Guid RoundId { get; set; }
        public int Selection { get; set; }
    }

    public class Store
    {
        public static readonly JsonSerializerOptions Json = new JsonSerializerOptions
        {
            PropertyNamingPolicy = null,
            PropertyNameCaseInsensitive = true,
            ReadCommentHandling = JsonCommentHandling.Skip,
            AllowTrailingCommas = true,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };

        public readonly object Gate = new object();
        public Season Season { get; }
        public DateTime Start { get; }
        public Func<DateTime> Clock { get; set; } = () => DateTime.UtcNow;
        public List<Player> Players { get; } = new List<Player>();
        public List<Pick> Picks { get; } = new List<Pick>();
        public List<CustomAnswer> CustomAnswers { get; } = new List<CustomAnswer>();

        public Store(Season season, DateTime start)
        {
            Season = season;
            Start = DateTime.SpecifyKind(start, DateTimeKind.Utc);
            foreach (var p in season.Players)
            {
                Players.Add(p);
                Picks.AddRange(p.Picks.Select(k => new Pick { PlayerId = p.Id, MatchId = k.MatchId, TeamId = k.TeamId, PointMargin = k.PointMargin, SavedAt = DateTime.MinValue }));
            }
        }

        public static Season LoadSeason(string path = null)
        {
            path = path ?? Path.Combine(Path.GetDirectoryName(typeof(Store).Assembly.Location), "season.json");
            return JsonSerializer.Deserialize<Season>(File.ReadAllText(path), Json);
        }

        public DateTime PickEnd(SeasonRound r) => Start.AddHours(r.PickEndHours);

        public DateTime ResultPublication(SeasonRound r) => Start.AddHours(r.ResultPublicationHours);

        public IEnumerable<SeasonRound> OrderedRounds => Season.Rounds.OrderBy(r => r.ResultPublicationHours);

        public Player ByToken(string token) => string.IsNullOrEmpty(token) ? null : Players.FirstOrDefault(p => p.Token == token);

        public Player ByEmail(string email) => Players.FirstOrDefault(p => string.Equals(p.Email, email?.Trim(), StringComparison.OrdinalIgnoreCase));
    }
}
