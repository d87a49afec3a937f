/*
 * Extends Image with a TrophyType value held in a plain, non-bindable property.
 */
using ElsaVel.BusinessLogic.Enums;
using Xamarin.Forms;

namespace ElsaVel.CustomUI
{
    public class CustomImage : Image
    {
        public CustomImage()
        {
        }

        public TrophyType TrophyType { get; set; } 
    }
}
