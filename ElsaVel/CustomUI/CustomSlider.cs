/*
 * Extends Slider with two color strings, SliderBarColor and SliderButtonColor, stored as plain
 * properties.
 */
using Xamarin.Forms;

namespace ElsaVel.CustomUI
{
    public class CustomSlider : Slider
    {
        public CustomSlider()
        {
        }

        public string SliderBarColor { get; set; }
        public string SliderButtonColor { get; set; }
    }
}
