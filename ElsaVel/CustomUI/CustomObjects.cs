/*
 * Defines CustomBoxView, a BoxView that carries RenderlHeight and RenderWidth doubles as plain
 * properties.
 */
using Xamarin.Forms;

namespace ElsaVel.CustomUI
{
    public class CustomBoxView : BoxView
    {
        public CustomBoxView()
        { }

        public double RenderlHeight { get; set; }
        public double RenderWidth { get; set; }
    }
}
