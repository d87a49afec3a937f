using System.Collections.Generic;
using ElsaVel.BusinessLogic.Enums;

namespace ElsaVel.BusinessLogic.Models
{
    // Trophies already shown to the player on this device
    public class TrophiesStatus
    {
        public string PlayerId { get; set; }
        /// <summary>
        /// Starts empty, so a new status can be checked and added to at once.
        /// </summary>
        public List<TrophyType> Opened { get; set; } = new List<TrophyType>();
    }
}
