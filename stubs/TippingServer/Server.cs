// Stand-in of the game's server and sign-in service: the routes the app calls (feed, images, account, player, pick).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;

namespace TippingServer
{
    public class AccountRequest
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public string NewPassword { get; set; }
        public string PhoneNumber { get; set; }
        public string CompanyName { get; set; }
        public string ClubLorsalixNumber { get; set; }
        public string StateStr { get; set; }
        public string UserTypeStr { get; set; }
        public int CountryCode { get; set; }
        public bool? IsMember { get; set; }
        public bool? JoinMember { get; set; }
    }

    public class PickSaveRequest
    {
        public Guid MatchId { get; set; }
        public int TeamId { get; set; }
        public int PointMargin { get; set; }
    }

    public class SaveCustomAnswerRequest
    {
        public Guid RoundId { get; set; }
        public int Selection { get; set; }
    }

    public static class Server
    {
        public const string DefaultUrl = "http://127.0.0.1:5080";
        public const string SessionEnded = "Your session has ended: you are logged in on another device. Please log in again.";
        public static readonly byte[] BlankPng = MakePng();

        // start: the moment the season's relative times count from (default: now).
        public static WebApplication Build(string[] args, DateTime? start = null, Season season = null)
        {
            var builder = WebApplication.CreateBuilder(args);
            if (string.IsNullOrEmpty(builder.Configuration["urls"]))
            {
                builder.WebHost.UseUrls(DefaultUrl);
            }
            var now = DateTime.UtcNow;
            var store = new Store(season ?? Store.LoadSeason(), start ?? now.AddTicks(-(now.Ticks % TimeSpan.TicksPerSecond)));
            builder.Services.AddSingleton(store);
            var app = builder.Build();

            app.MapGet("/feed/match.json", () => Reply(store, () => Feed(store, store.Clock())));
            app.MapGet("/feed/{name}.png", (string name) => Results.File(BlankPng, "image/png"));
            app.MapPost("/api/account/{action}", async (string action, HttpRequest request) =>
            {
                var body = await Body<AccountRequest>(request);
                return Reply(store, () => Account(store, action.ToLowerInvariant(), body, Token(request)));
            });
            app.MapPost("/api/player/getdata", (HttpRequest request) => Reply(store, () =>
            {
                var player = store.ByToken(Token(request));
                return player == null ? Generic(false, SessionEnded) : Generic(true, JsonSerializer.Serialize(PersonalInfo(store, player, store.Clock()), Store.Json));
            }));
            app.MapPost("/api/pick/savepick", async (HttpRequest request) =>
            {
                var body = await Body<PickSaveRequest>(request);
                return Reply(store, () => SavePick(store, store.ByToken(Token(request)), body, store.Clock()));
            });
            app.MapPost("/api/pick/savecustomanswer", async (HttpRequest request) =>
            {
                var body = await Body<SaveCustomAnswerRequest>(request);
                return Reply(store, () => SaveCustomAnswer(store, store.ByToken(Token(request)), body, store.Clock()));
            });
            return app;
        }

        public static Store StoreOf(WebApplication app) => app.Services.GetRequiredService<Store>();

        private static IResult Reply(Store store, Func<object> make)
        {
            lock (store.Gate)
            {
                return Results.Json(make(), Store.Json);
            }
        }

        private static string Token(HttpRequest request)
        {
            var header = request.Headers.Authorization.ToString().Trim();
            return header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? header.Substring(7).Trim() : header;
        }

        private static async Task<T> Body<T>(HttpRequest request) where T : class, new()
        {
            var text = await new StreamReader(request.Body).ReadToEndAsync();
            try
            {
                return string.IsNullOrWhiteSpace(text) ? new T() : JsonSerializer.Deserialize<T>(text, Store.Json);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static object Generic(bool success, string message) => new { Success = success, Message = message };

        private static object Login(bool success, string message, string token = null) => new { Successful = success, Message = message, Data = token };

        public static object Feed(Store store, DateTime now)
        {
            var s = store.Season;
            return new
            {
                s.ScoreRange1, s.ScoreRange2, s.ScoreRange3,
                s.DashboardImageUrl, s.DashboardImageLinkUrl, s.DashboardImageCaption,
                s.PrizesUrl, s.TermsAndConditions, s.PrivacyPolicy,
                s.Teams,
                MatchRounds = store.OrderedRounds.Select(r =>
                {
                    var published = now >= store.ResultPublication(r);
                    return new
                    {
                        Id = r.Id.ToString(),
                        PickEndDate = store.PickEnd(r),
                        ResultPublicationDate = store.ResultPublication(r),
                        r.ZallanexQuestion, r.ZallanexQuestionChoice1, r.ZallanexQuestionChoice2,
                        Matches = r.Matches.Select(m => new
                        {
                            Id = m.Id.ToString(), m.Team1, m.Team2,
                            Team1Score = published ? m.Team1Score : null,
                            Team2Score = published ? m.Team2Score : null
                        })
                    };
                }),
                Leaderboard = Scoring.Standings(store, now).Where(p => p.Score != null).OrderBy(p => p.Rank).ThenBy(p => p.Player.LastName).Take(100)
                    .Select(p => new { Id = p.Player.Id.ToString(), p.Player.FirstName, p.Player.LastName, p.Score, p.Rank })
            };
        }

        public static object PersonalInfo(Store store, Player player, DateTime now)
        {
            var s = Scoring.Standings(store, now).First(o => o.Player == player);
            var shortName = string.Concat(new[] { player.FirstName, player.LastName }.Where(n => !string.IsNullOrEmpty(n)).Select(n => n.Substring(0, 1))).ToUpperInvariant();
            return new
            {
                Data = new
                {
                    Player = new
                    {
                        Id = player.Id.ToString(), player.FirstName, player.LastName, player.Email, ShortName = shortName, player.UserTypeStr,
                        s.Score, s.Rank,
                        TrophyLeader10 = s.Rank <= 10, TrophyLeader50 = s.Rank <= 50, TrophyLeader100 = s.Rank <= 100,
                        TrophyPoints150 = s.Score > 150, TrophyMadePicks = s.MadePicks,
                        TrophyConsectiveWin2 = s.BestStreak >= 2, TrophyConsectiveWin3 = s.BestStreak >= 3
                    },
                    RoundPicks = store.OrderedRounds.Select(r => new
                    {
                        RoundId = r.Id.ToString(),
                        Picks = s.Picks.Where(p => p.Round == r).Select(p => new
                        {
                            MatchId = p.Match.Id.ToString(), p.TeamId, p.PointMargin, p.IsAutoPick,
                            CalculatedScore = p.Points?.ToString()
                        })
                    })
                }
            };
        }

        private static object Account(Store store, string action, AccountRequest r, string token)
        {
            if (r == null)
            {
                return Login(false, "The request could not be read.");
            }
            var player = store.ByEmail(r.Email);
            switch (action)
            {
                case "login":
                    if (player == null)
                    {
                        return Login(false, "No account exists for this email address.");
                    }
                    if (player.Password != r.Password)
                    {
                        return Login(false, "The password is incorrect.");
                    }
                    player.Token = Guid.NewGuid().ToString("N");
                    return Login(true, "Logged in.", player.Token);
                case "register":
                case "registernz":
                    if (string.IsNullOrWhiteSpace(r.FirstName) || string.IsNullOrWhiteSpace(r.Email) || !r.Email.Contains('@') || string.IsNullOrEmpty(r.Password))
                    {
                        return Login(false, "Please enter your name, a valid email address and a password.");
                    }
                    if (player != null)
                    {
                        return Login(false, "An account already exists for this email address.");
                    }
                    player = new Player
                    {
                        FirstName = r.FirstName.Trim(), LastName = r.LastName?.Trim() ?? "", Email = r.Email.Trim(), Password = r.Password,
                        PhoneNumber = r.PhoneNumber, CompanyName = r.CompanyName, ClubLorsalixNumber = r.ClubLorsalixNumber, StateStr = r.StateStr,
                        UserTypeStr = r.UserTypeStr, CountryCode = action == "registernz" ? 2 : r.CountryCode == 0 ? 1 : r.CountryCode,
                        IsMember = r.IsMember, JoinMember = r.JoinMember, JoinedAt = store.Clock(), Token = Guid.NewGuid().ToString("N")
                    };
                    store.Players.Add(player);
                    return Login(true, "Registered.", player.Token);
                case "resetpassword":
                    return player == null ? Login(false, "No account exists for this email address.") : Login(true, "We have sent you an email to reset your password.");
                case "updatepassword":
                    var me = store.ByToken(token);
                    if (me == null)
                    {
                        return Login(false, SessionEnded);
                    }
                    if (!string.IsNullOrWhiteSpace(r.Email) && player != me)
                    {
                        return Login(false, "The email address is not the one of your account.");
                    }
                    if (me.Password != r.Password)
                    {
                        return Login(false, "The current password is incorrect.");
                    }
                    if (string.IsNullOrEmpty(r.NewPassword))
                    {
                        return Login(false, "Please enter a new password.");
                    }
                    me.Password = r.NewPassword;
                    return Login(true, "Password has been changed.");
                default:
                    return Login(false, "Unknown action.");
            }
        }

        private static object SavePick(Store store, Player player, PickSaveRequest r, DateTime now)
        {
            if (player == null || r == null)
            {
                return Generic(false, player == null ? SessionEnded : "The request could not be read.");
            }
            var round = store.Season.Rounds.FirstOrDefault(o => o.Matches.Any(m => m.Id == r.MatchId));
            var match = round?.Matches.First(m => m.Id == r.MatchId);
            if (match == null)
            {
                return Generic(false, "Unknown match.");
            }
            if (r.TeamId != match.Team1 && r.TeamId != match.Team2)
            {
                return Generic(false, "That team does not play in this match.");
            }
            if (r.PointMargin < 0 || r.PointMargin > 4)
            {
                return Generic(false, "Unknown margin.");
            }
            if (now >= store.PickEnd(round))
            {
                return Generic(false, "Picks for this round have closed.");
            }
            store.Picks.RemoveAll(p => p.PlayerId == player.Id && p.MatchId == match.Id);
            store.Picks.Add(new Pick { PlayerId = player.Id, MatchId = match.Id, TeamId = r.TeamId, PointMargin = r.PointMargin, SavedAt = now });
            return Generic(true, "Pick saved.");
        }

        private static object SaveCustomAnswer(Store store, Player player, SaveCustomAnswerRequest r, DateTime now)
        {
            if (player == null || r == null)
            {
                return Generic(false, player == null ? SessionEnded : "The request could not be read.");
            }
            var round = store.Season.Rounds.FirstOrDefault(o => o.Id == r.RoundId);
            if (round == null || (r.Selection != 1 && r.Selection != 2))
            {
                return Generic(false, "Unknown round or choice.");
            }
            if (now >= store.PickEnd(round))
            {
                return Generic(false, "Answers for this round have closed.");
            }
            store.CustomAnswers.RemoveAll(a => a.PlayerId == player.Id && a.RoundId == round.Id);
            store.CustomAnswers.Add(new CustomAnswer { PlayerId = player.Id, RoundId = round.Id, Selection = r.Selection });
            return Generic(true, "Answer saved.");
        }

        // A valid 1x1 white PNG.
        private static byte[] MakePng()
        {
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            void Chunk(string type, byte[] data)
            {
                var body = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
                uint crc = 0xFFFFFFFF;
                foreach (var b in body)
                {
                    crc ^= b;
                    for (var k = 0; k < 8; k++)
                    {
                        crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                    }
                }
                png.Write(BigEndian((uint)data.Length));
                png.Write(body);
                png.Write(BigEndian(~crc));
            }
            var pixels = new MemoryStream();
            using (var z = new ZLibStream(pixels, CompressionLevel.Optimal, true))
            {
                z.Write(new byte[] { 0, 255, 255, 255 });
            }
            Chunk("IHDR", BigEndian(1).Concat(BigEndian(1)).Concat(new byte[] { 8, 2, 0, 0, 0 }).ToArray());
            Chunk("IDAT", pixels.ToArray());
            Chunk("IEND", new byte[0]);
            return png.ToArray();
        }

        private static byte[] BigEndian(uint v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };
    }
}
