/*
 * A feed team; NameUpper and FontSize are derived for display, and JsonIgnore keeps them out of
 * JSON.
 */
using Newtonsoft.Json;

namespace ElsaVel.BusinessLogic.Models
{
    public class Team
    {
        public int Id { get; set; }
        public string Name { get; set; }
        // hex colour, without '#' in the feed
        public string Colour { get; set; }
        public string TitleImagePathOnDevice { get; set; }

        [JsonIgnore]
        public string NameUpper => Name?.ToUpper();

        /// <summary>
        /// Names longer than 12 characters get 11; the rest get 13, and so does a null name, whose
        /// length counts as 0.
        /// </summary>
        [JsonIgnore]
        public double FontSize => (Name?.Length ?? 0) > 12 ? 11 : 13;
    }
}
