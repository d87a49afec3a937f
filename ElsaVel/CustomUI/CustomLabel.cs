/*
 * Extends Label with LineSpacing and LineHeight doubles stored as plain, non-bindable properties.
 */
using Xamarin.Forms;

namespace ElsaVel.CustomUI
{
    public class CustomLabel : Label
    {
        public CustomLabel()
        {
        }

        public double LineSpacing { get; set; }
        public double LineHeight { get; set; }
    }
}
