/*
 * Tracks per round whether the round, each match and the question were picked, and whether the
 * finish and result pages have popped.
 */
using System.Collections.Generic;

namespace ElsaVel.BusinessLogic.Models
{
    // Device-local progress of a round, kept under the round's id
    public class RoundStatus
    {
        public string Id { get; set; }
        public bool IsPicked { get; set; }
        public List<MatchStatus> MatchStatuses { get; set; }
        public bool IsQuestionPicked { get; set; }
        public bool IsFinishPagePopped { get; set; }
        public bool IsResultPagePopped { get; set; }
    }

    public class MatchStatus
    {
        public string Id { get; set; }
        public bool IsPicked { get; set; }
    }
}
