/*
 * Holds a user's dashboard data, including points, rank, round and image details. It derives
 * display text from FullName and Rank: upper-cased first and last names, two-letter initials, and
 * an English ordinal suffix. The derived values are recomputed on every read and are not stored.
 */
using System;
using System.Linq;

namespace ElsaVel.UIModel
{
    public class Dashboard
    {
        public Dashboard()
        { }

        //user info
        public string FullName { get; set; }
        public string FirstName
        {
            get
            {
                // Trims the name and splits it on single spaces, so "ann lee" gives "ANN", and a
                // one-word name gives the same word for FirstName and LastName. A null FullName
                // throws here.
                string firstName = FullName.Trim().Split(' ').First().ToUpper();

                // Splitting an empty or all-space name yields one empty string, so the fallback
                // returns a single space instead.
                if (firstName.Length > 0)
                    return firstName;
                else
                    return " ";
            }
        }
        public string LastName
        {
            get
            {
                string lastName = FullName.Trim().Split(' ').Last().ToUpper();
                if (lastName.Length > 0)
                    return lastName;
                else
                    return " ";
            }
        }

        public string ShortName
        {
            get
            {
                // Takes the first letter of each name, so "ANN LEE" gives "AL". The single-space
                // fallbacks keep First() from running on an empty array, so an empty name yields
                // two spaces.
                return FirstName?.ToCharArray()?.First().ToString() + LastName?.ToCharArray()?.First().ToString();
            }
        }

        public int? Points { get; set; }

        public int? Rank { get; set; }

        public string RankUnit
        {
            get
            {
                if (Rank == null)
                    return "";

                var rankUnit = "TH";
                // The % 100 checks keep 11, 12 and 13 on TH. For example, 1 gives ST, 22 gives ND,
                // 113 gives TH and 103 gives RD, while a null Rank returned "" above.
                if (Rank % 10 == 1 && Rank % 100 != 11)
                    rankUnit = "ST";

                if (Rank % 10 == 2 && Rank % 100 != 12)
                    rankUnit = "ND";

                if (Rank % 10 == 3 && Rank % 100 != 13)
                    rankUnit = "RD";

                return rankUnit;
            }
        }

        //game info
        public int? Round { get; set; }

        //dashboard image link
        public string DashboardImageUrl { get; set; }
        public string DashboardImageUrlOnDevice { get; set; }
        public string DashboardImageLinkUrl { get; set; }
        public string DashboardImageCaption { get; set; }
    }
}
