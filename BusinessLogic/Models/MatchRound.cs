/*
 * Describes one feed round: its matches, the pick deadline, the result publication time, and a
 * question with two choices, each also held in an *OnDevice field. A Match names its two teams by
 * integer id and has nullable scores, so a match without scores deserializes with null.
 */
using System;
using System.Collections.Generic;

namespace ElsaVel.BusinessLogic.Models
{
    public class MatchRound
    {
        public string Id { get; set; }
        public List<Match> Matches { get; set; }
        public DateTime PickEndDate { get; set; }
        public DateTime ResultPublicationDate { get; set; }
        public string ZallanexQuestion { get; set; }
        public string ZallanexQuestionChoice1 { get; set; }
        public string ZallanexQuestionChoice2 { get; set; }
        public string ZallanexQuestionChoice1OnDevice { get; set; }
        public string ZallanexQuestionChoice2OnDevice { get; set; }
    }

    public class Match
    {
        public string Id { get; set; }
        public int Team1 { get; set; }
        public int Team2 { get; set; }
        public int? Team1Score { get; set; }
        public int? Team2Score { get; set; }
    }
}
