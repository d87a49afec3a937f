/*
 * Holds one set of picks, identified by Id and closing at PickEndDate, with one Match entry per
 * game. Match keeps the raw pick and score data and exposes computed colors, opacities and
 * visibilities that a view can bind to. Its styling follows IsAutoPick, which team was picked, and
 * the CaculatedScore string.
 */
using System;
using System.Collections.Generic;
using ElsaVel.BusinessLogic.Models;
using ElsaVel.Constants;

namespace ElsaVel.UIModel
{
    public class PickResult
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
            public object Team1Score { get; set; }
            public object Team2Score { get; set; }
            public bool ShowButton { get; set; }
            public string ButtonText { get; set; }

            public string CaculatedScore { get; set; }
            public string WinLabel { get; set; }
            public bool IsNotAutoPick => !IsAutoPick;
            /// <summary>
            /// Auto picks get the first value, either a hex literal or Colors.WHITE, and manual
            /// picks get "#00A94F".
            /// </summary>
            public string WinLabelColor => IsAutoPick ? "#929292" : "#00A94F";
            public string CaculatedScoreColor => IsAutoPick ? Colors.WHITE : "#00A94F";
            public string PointsColor => IsAutoPick ? Colors.WHITE : "#00A94F";
            public string FiveWinnerColor => IsAutoPick ? Colors.WHITE : "#00A94F";
            public string ThreeMarginColor => IsAutoPick ? Colors.WHITE : "#00A94F";
            /// <summary>
            /// Returns 1 or 0 so a view can show or hide an element while it keeps its layout
            /// space.
            /// </summary>
            public double AutoPickOpacity => IsAutoPick ? 1 : 0;
            public double Team1Opacity => IsTeam1Picked ? 1 : 0;
            public double Team2Opacity => IsTeam2Picked ? 1 : 0;
            /// <summary>
            /// Is 0 when CaculatedScore is "0" or "10" and 1 for any other value, null included.
            /// </summary>
            public double IsCaculatedScoreZero => CaculatedScore == "0" || CaculatedScore == "10" ? 0 : 1;
            /// <summary>
            /// CaculatedScore is compared as text. "5" shows FiveWinner, "8" shows FiveWinner and
            /// ThreeMargin, "10" shows only the draw opacity and hides both margin rows, and any
            /// other value, such as "0", leaves all these opacities at 0.
            /// </summary>
            public double FiveWinnerOpacity => CaculatedScore == "5" || CaculatedScore == "8" ? 1 : 0;
            public bool FiveMarginVisible => CaculatedScore != "10";
            public double ThreeMarginOpacity => CaculatedScore == "8" ? 1 : 0;
            public bool ThreeMarginVisible => CaculatedScore != "10";
            public string DrawMarginColor => IsAutoPick ? Colors.WHITE : "#00A94F";
            public double DrawOpacity => CaculatedScore == "10" ? 1 : 0;
            public bool DrawMarginVisible => CaculatedScore == "10";
            /// <summary>
            /// An unpicked Team1 uses "#f9f9f9", while an unpicked Team2 uses Colors.WHITE; a
            /// picked side of either team uses Colors.BLACK.
            /// </summary>
            public string Team1PickedMarginColor => !IsTeam1Picked ? "#f9f9f9" : Colors.BLACK;
            public string Team2PickedMarginColor => !IsTeam2Picked ? Colors.WHITE : Colors.BLACK;
        }
    }
}
