/*
 * Subclasses Picker without adding members, which gives it a distinct type.
 */
using Plugin.GoogleAnalytics;
using Xamarin.Forms;

namespace ElsaVel.CustomUI
{
    public class CustomPicker : Picker
    {
        public CustomPicker()
        {
        }
    }
}
