/*
 * Pairs a match to edit with the round number to return to.
 */
namespace ElsaVel.BusinessLogic.Models
{
    public class EditMatchRequest
    {
        public Match Match { get; set; }
        public int returnRoundNumber { get; set; }
    }
}
