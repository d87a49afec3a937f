/*
 * Holds the same pick data as PickResult, a header with Id and PickEndDate plus one Match per
 * game, but with nullable int scores. Its Match lights teams from the scores instead of the pick
 * flags, treats only "0" as zero for IsCaculatedScoreZero, and has no visibility properties.
 */
using System;
using System.Collections.Generic;
using ElsaVel.BusinessLogic.Models;
using ElsaVel.Constants;
using Xamarin.Forms;

namespace ElsaVel.UIModel
{
    public class PickResultPublic
    {
        public string Id { get; set; }
        public DateTime PickEndDate { get; set; }

        public IList<Match> MatchList { get; set; }

        public class Match
        {
            public string Id { get; set; }
            public int RoundNumber { get; set; }
            public bool IsPicked { get; set; }
            public bool IsAutoPick { get; set; }
            public string Team1PickedMargin { get; set; }
            public string Team2PickedMargin { get; set; }
            public bool IsTeam1Picked { get; set; }
            public bool IsTeam2Picked { get; set; }
            public Team Team1 { get; set; }
            public Team Team2 { get; set; }
            /// <summary>
            /// When either score is null, both team opacities below stay 0.
            /// </summary>
            public int? Team1Score { get; set; }
            public int? Team2Score { get; set; }

            public bool ShowButton { get; set; }
            public string ButtonText { get; set; }

            public string CaculatedScore { get; set; }
            public string WinLabel { get; set; }


            public string WinLabelColor => IsAutoPick ? "#929292" : "#00A94F";
            public string CaculatedScoreColor => IsAutoPick ? Colors.WHITE : "#00A94F";
            public string PointsColor => IsAutoPick ? Colors.WHITE : "#00A94F";
            public string FiveWinnerColor => IsAutoPick ? Colors.WHITE : "#00A94F";
            public string ThreeMarginColor => IsAutoPick ? Colors.WHITE : "#00A94F";
            public double AutoPickOpacity => IsAutoPick ? 1 : 0;
            /// <summary>
            /// Both scores must be present. The higher scorer gets 1, and a tie gives 1 to both, so
            /// 2–2 lights both teams and 3–1 lights Team1 only.
            /// </summary>
            public double Team1Opacity => Team1Score != null && Team2Score != null && (Team1Score > Team2Score || Team1Score == Team2Score) ? 1 : 0;
            public double Team2Opacity => Team2Score != null && Team1Score != null && (Team2Score > Team1Score || Team1Score == Team2Score) ? 1 : 0;
            /// <summary>
            /// Here "10" gives 1, unlike in PickResult, where "10" gives 0.
            /// </summary>
            public double IsCaculatedScoreZero => CaculatedScore == "0" ? 0 : 1;
            public double FiveWinnerOpacity => CaculatedScore == "5" || CaculatedScore == "8" ? 1 : 0;
            public double ThreeMarginOpacity => CaculatedScore == "8" ? 1 : 0;
            public double DrawOpacity => CaculatedScore == "10" ? 1 : 0;



        }
    }
}
