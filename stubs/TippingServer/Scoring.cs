// Stand-in of the game's server: picks (with auto picks), points, ranks and trophies, computed from the store at a given time.
using System;
using System.Collections.Generic;
using System.Linq;

namespace TippingServer
{
    public class ScoredPick
    {
        public SeasonRound Round { get; set; }
        public SeasonMatch Match { get; set; }
        public int TeamId { get; set; }
        public int PointMargin { get; set; }
        public bool IsAutoPick { get; set; }
        // null until the round's result is published.
        public int? Points { get; set; }
    }

    public class Standing
    {
        public Player Player { get; set; }
        public List<ScoredPick> Picks { get; set; }
        public int? Score { get; set; }
        public int? Rank { get; set; }
        public bool MadePicks { get; set; }
        public int BestStreak { get; set; }
    }

    public static class Scoring
    {
        public const int AutoPickMargin = 1;

        // MarginRange values: 0 = DRAW, 1 = 1..R1, 2 = R1+1..R2, 3 = R2+1..R3, 4 = R3+1 and more.
        public static int Bucket(Season s, int difference)
        {
            var d = Math.Abs(difference);
            return d == 0 ? 0 : d <= s.ScoreRange1 ? 1 : d <= s.ScoreRange2 ? 2 : d <= s.ScoreRange3 ? 3 : 4;
        }

        public static int Points(Season s, SeasonMatch m, int teamId, int margin)
        {
            if (m.Team1Score == null || m.Team2Score == null)
            {
                return 0;
            }
            var difference = m.Team1Score.Value - m.Team2Score.Value;
            if (difference == 0)
            {
                return margin == 0 ? 10 : 0;
            }
            var winner = difference > 0 ? m.Team1 : m.Team2;
            if (margin == 0 || teamId != winner)
            {
                return 0;
            }
            return Bucket(s, difference) == margin ? 8 : 5;
        }

        // The player's picks of every round in round order and match order: the saved ones, and an auto pick
        // (home team, first margin bucket) for each match left unpicked once the pick end of a round of theirs passed.
        public static List<ScoredPick> PicksOf(Store store, Player player, DateTime now)
        {
            var result = new List<ScoredPick>();
            foreach (var round in store.OrderedRounds)
            {
                var saved = round.Matches.Select(m => store.Picks.FirstOrDefault(p => p.PlayerId == player.Id && p.MatchId == m.Id)).ToList();
                var theirs = store.PickEnd(round) > player.JoinedAt || saved.Any(p => p != null);
                var closed = now > store.PickEnd(round);
                var published = now >= store.ResultPublication(round);
                for (var i = 0; i < round.Matches.Count; i++)
                {
                    var match = round.Matches[i];
                    var pick = saved[i] != null
                        ? new ScoredPick { TeamId = saved[i].TeamId, PointMargin = saved[i].PointMargin }
                        : closed && theirs ? new ScoredPick { TeamId = match.Team1, PointMargin = AutoPickMargin, IsAutoPick = true } : null;
                    if (pick == null)
                    {
                        continue;
                    }
                    pick.Round = round;
                    pick.Match = match;
                    pick.Points = published ? Points(store.Season, match, pick.TeamId, pick.PointMargin) : (int?)null;
                    result.Add(pick);
                }
            }
            return result;
        }

        public static List<Standing> Standings(Store store, DateTime now)
        {
            var standings = store.Players.Select(p => Stand(store, p, now)).ToList();
            foreach (var s in standings.Where(s => s.Score != null))
            {
                s.Rank = 1 + standings.Count(o => o.Score > s.Score);
            }
            return standings;
        }

        private static Standing Stand(Store store, Player player, DateTime now)
        {
            var picks = PicksOf(store, player, now);
            var scored = picks.Where(p => p.Points != null).ToList();
            var closedRounds = store.OrderedRounds.Where(r => now > store.PickEnd(r) && picks.Any(p => p.Round == r)).ToList();
            int streak = 0, best = 0;
            foreach (var p in scored)
            {
                streak = !p.IsAutoPick && p.Points > 0 ? streak + 1 : 0;
                best = Math.Max(best, streak);
            }
            return new Standing
            {
                Player = player,
                Picks = picks,
                Score = scored.Count == 0 ? (int?)null : scored.Sum(p => p.Points.Value),
                MadePicks = closedRounds.Count > 0 && closedRounds.All(r => picks.Count(p => p.Round == r && !p.IsAutoPick) == r.Matches.Count),
                BestStreak = best
            };
        }
    }
}
