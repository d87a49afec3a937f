/*
 * One leaderboard row with name, points and rank. Its name and points text switch to Colors.WHITE
 * when IsCurrentUser is set.
 */
using ElsaVel.Constants;


namespace ElsaVel.UIModel
{
    public class TeamRank
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string NameColour => !IsCurrentUser ? Colors.BLACK : Colors.WHITE;


        public int Points { get; set; }
        public string PointsColour => !IsCurrentUser ? Colors.MAINGREEN : Colors.WHITE;


        public int Rank { get; set; }


        public bool IsCurrentUser { get; set; }

        /// <summary>
        /// Set directly by whoever builds the row, unlike the computed text colors.
        /// </summary>
        public string BackgroundColour { get; set; }
        public float Opacity { get; set; }
    }
}
