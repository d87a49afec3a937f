/*
 * Makes a tap on a label, image or stack layout move focus to a linked input. Each Link overload
 * replaces the view's gesture recognizers with a single tap recognizer whose command focuses the
 * target. Clearing first means that relinking the same view drops the old target, but it also
 * removes any other recognizer already attached to that view.
 */
using ElsaVel.CustomUI;
using ElsaVel.Views;
using Xamarin.Forms;

namespace ElsaVel.Utils
{
    public class FocusLinker
    {
        public static void Link(Label label, Entry entry)
        {
            // Clear the recognizers to remove the previously registerd ones with the wrong entry
            label.GestureRecognizers.Clear();
            label.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    // The lambda captures entry, so the entry stays reachable for as long as the
                    // label keeps this recognizer.
                    entry.Focus();
                })
            });
        }

        public static void Link(Label label, CustomEntryView entry)
        {
            // Clear the recognizers to remove the previously registerd ones with the wrong entry
            label.GestureRecognizers.Clear();
            label.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    // CustomEntryView is focused through its own SetFocus method instead of Focus.
                    entry.SetFocus();
                })
            });
        }

        public static void Link(Image image, CustomPicker picker)
        {
            image.GestureRecognizers.Clear();
            image.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    // Calling Focus on a Picker opens its selection UI, so a tap on the image acts
                    // like a tap on the picker.
                    picker.Focus();
                })
            });
        }

        public static void Link(StackLayout stack, CustomPicker picker)
        {
            // Same clear-then-add pattern, applied to a whole StackLayout, so a tap on its area
            // reaches the picker.
            stack.GestureRecognizers.Clear();
            stack.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    picker.Focus();
                })
            });
        }
    }
}
