/*
 * Subclasses ViewCell without adding members, so it is a distinct type.
 */
using Xamarin.Forms;

namespace ElsaVel.CustomUI
{
    public class CustomViewCell : ViewCell
    {
        public CustomViewCell()
        {
        }
    }
}
