/*
 * Pairs one Dashboard summary with a list of TeamRank entries.
 */
using System.Collections.Generic;

namespace ElsaVel.UIModel
{
    public class Leaderboard
    {
        public Leaderboard()
        {
        }

        public Dashboard Dashboard { get; set; }

        public List<TeamRank> TeamRanks { get; set; }
    }
}
