/*
 * Builds a check box from an image. A tap on ImageCheck calls Toggle, which flips _isChecked,
 * swaps the image between the active and inactive files, raises OnSelected or OnDeselected, and
 * then raises OnChanged. Deselect resets the box to unchecked without raising any event. IsChecked
 * is read-only, so outside code can clear the box but cannot check it except through a tap.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElsaVel.Views
{
    public partial class CheckBoxView : ContentView
    {
        bool _isChecked;

        public event EventHandler OnChanged;

        public event EventHandler OnSelected;

        public event EventHandler OnDeselected;

        public bool IsChecked => _isChecked;
        public CheckBoxView()
        {
            InitializeComponent();

            ImageCheck.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    Toggle();
                })
            });
        }

        void Toggle()
        {
            _isChecked = !_isChecked;

            if (_isChecked)
            {
                ImageCheck.Source = "formcheckboxactive.png";

                // The selected or deselected event fires before OnChanged, so both see _isChecked
                // already updated.
                OnSelected?.Invoke(this, new EventArgs());
            }
            else
            {
                ImageCheck.Source = "formcheckboxinactive.png";

                OnDeselected?.Invoke(this, new EventArgs());
            }

            OnChanged?.Invoke(this, new EventArgs());
        }

        public void Deselect()
        {
            // Raises none of the events, so subscribers are not told of this change.
            _isChecked = false;
            ImageCheck.Source = "formcheckboxinactive.png";
        }
    }
}
