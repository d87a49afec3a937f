/*
 * A horizontally draggable container that slides under a pan gesture, kept between 0 and
 * App.ScreenWidth minus 70, and reports which of five position bands it sits in. It finds its
 * slider image and label inside the StackLayout child captured by OnChildAdded, so that child must
 * be added before any gesture arrives. Panning highlights the slider, moves TranslationX, raises
 * OnXChanged and, when the band changes, OnMarginChanged. A tap highlights the slider if it lacks
 * SliderButtonColor; otherwise it disables the button and raises OnSliderConfirmed.
 */
using System;
using ElsaVel.BusinessLogic.Enums;
using Xamarin.Forms;

namespace ElsaVel.Views
{
   public class PanContainer : ContentView
    {
       public MarginRange CurrentMarginRange { get; set; }
       public Color SliderButtonColor { get; set; } = Color.Red;
       /// <summary>
       /// Committed horizontal offset. On Android it grows by e.TotalX at every accepted Running
       /// update; on iOS it changes only on Completed, by adding MovedX.
       /// </summary>
       public double PanX { get; set; }
       /// <summary>
       /// Latest accepted TotalX of the current gesture, read by OnXChanged handlers and committed
       /// into PanX on iOS.
       /// </summary>
       public double MovedX { get; set; }

        public event EventHandler OnXChanged;
        public event EventHandler OnMarginChanged;
        public event EventHandler OnSliderConfirmed;


        /// <summary>
        /// Null until a StackLayout child is added; GetSliderButton and GetSliderLabel dereference
        /// it without a check.
        /// </summary>
        private StackLayout _child;



        public PanContainer()
        {
            CurrentMarginRange = MarginRange.MarginLeft1;
            var panGesture = new PanGestureRecognizer();
            panGesture.PanUpdated += OnPanUpdated;
            var tapGesture = new TapGestureRecognizer();
            tapGesture.Tapped += TapGesture_Tapped;
            GestureRecognizers.Add(panGesture);
            GestureRecognizers.Add(tapGesture);
        }

        /// <summary>
        /// Acts as a two-step confirm: the first tap only colours the slider, and a tap on an
        /// already coloured slider confirms it.
        /// </summary>
        private void TapGesture_Tapped(object sender, EventArgs e)
        {
            if (GetSliderButton().BackgroundColor != SliderButtonColor)
            {
                GetSliderButton().BackgroundColor = SliderButtonColor;
                GetSliderLabel().BackgroundColor = SliderButtonColor;
                GetSliderLabel().IsVisible = true;
            }
            else
            {
                GetSliderButton().IsEnabled = false;
                // Handlers receive null EventArgs here, as with the other events.
                OnSliderConfirmed?.Invoke(this, null);
               
            }
        }

      
        protected override void OnChildAdded(Element child)
        {
            base.OnChildAdded(child);
            if (child is StackLayout)
            {
                // If several StackLayouts are added, the last one becomes the searched child.
                _child = child as StackLayout;
            }
        }

        private async void OnPanUpdated(object sender, PanUpdatedEventArgs e)
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                switch (e.StatusType)
                {
                    case GestureStatus.Started:
                        GetSliderButton().BackgroundColor = SliderButtonColor;
                        GetSliderLabel().BackgroundColor = SliderButtonColor;
                        GetSliderLabel().IsVisible = true;
                        break;

                    case GestureStatus.Running:
                        {
                            // Updates that would leave the track are ignored, not clamped: with
                            // ScreenWidth 430 the limit is 360, so PanX 300 plus TotalX 80 gives
                            // 380 and nothing moves.
                            if (PanX + e.TotalX >= 0 && PanX + e.TotalX <= App.ScreenWidth - 70)
                            {
                                PanX += e.TotalX;
                                MovedX = e.TotalX;
                                OnXChanged?.Invoke(this, null);
                                SetMargin(PanX);
                                TranslationX = PanX;
                            }
                            break;
                        }
                }
            }

            if (Device.RuntimePlatform == Device.iOS)
            {
                switch (e.StatusType)
                {
                    case GestureStatus.Started:
                        GetSliderButton().BackgroundColor = SliderButtonColor;
                        GetSliderLabel().BackgroundColor = SliderButtonColor;
                        GetSliderLabel().IsVisible = true;
                        break;

                    
                    case GestureStatus.Running:
                        {
                            // During an iOS drag the position is PanX plus TotalX, and PanX itself
                            // stays fixed until the gesture completes.
                            if (PanX + e.TotalX >= 0 && PanX + e.TotalX <= App.ScreenWidth - 70)
                            {
                                MovedX = e.TotalX;
                                OnXChanged?.Invoke(this, null);                                
                                TranslationX = PanX + e.TotalX;
                                SetMargin(PanX + e.TotalX);
                            }
                            break;
                        }

                    case GestureStatus.Completed:
                        {
                            // Commits only the last accepted movement, so updates rejected by the
                            // range check leave the slider where it last stopped.
                            PanX += MovedX;
                            break;
                        }

                }
            }

            


        }

        /// <summary>
        /// Picks the first child whose Height is exactly 50; the result is null if none matches or
        /// that child is not an Image, and callers use it unchecked.
        /// </summary>
        private Image GetSliderButton()
        {
            foreach (var element in _child.Children)
            {
                if (element.Height == 50)
                {
                    return element as Image;
                }
            }
            return null;
        }

        private Label GetSliderLabel()
        {
            foreach (var element in _child.Children)
            {
                if (element is Label)
                {
                    return element as Label;
                }
            }
            return null;
        }

        /// <summary>
        /// Splits the track into eight intervals and maps them to five bands. With ScreenWidth 430
        /// the interval is 45: up to 45 gives MarginLeft1, 45–135 MarginLeft2, 135–225 MarginLeft3,
        /// 225–315 MarginLeft4, and 315 onward MarginLeft5.
        /// </summary>
        private void SetMargin(double currentX)
        {
            var intervalWidth = (App.ScreenWidth - 70) / 8;

            if (currentX <= intervalWidth)
            {
                // The event fires only on a change of band, so repeated updates within one band
                // stay silent.
                if (CurrentMarginRange != MarginRange.MarginLeft1)
                {
                    CurrentMarginRange = MarginRange.MarginLeft1;
                    OnMarginChanged?.Invoke(this, null);
                }
            }

            // At exactly intervalWidth both this check and the previous one match, and since this
            // one runs later, the result is MarginLeft2.
            if (currentX >= intervalWidth && currentX < intervalWidth * 3)
            {
                if (CurrentMarginRange != MarginRange.MarginLeft2)
                {
                    CurrentMarginRange = MarginRange.MarginLeft2;
                    OnMarginChanged?.Invoke(this, null);
                }
            }

            if (currentX >= intervalWidth * 3 && currentX < intervalWidth * 5)
            {
                if (CurrentMarginRange != MarginRange.MarginLeft3)
                {
                    CurrentMarginRange = MarginRange.MarginLeft3;
                    OnMarginChanged?.Invoke(this, null);
                }
            }

            if (currentX >= intervalWidth * 5 && currentX < intervalWidth * 7)
            {
                if (CurrentMarginRange != MarginRange.MarginLeft4)
                {
                    CurrentMarginRange = MarginRange.MarginLeft4;
                    OnMarginChanged?.Invoke(this, null);
                }
            }

            if (currentX >= intervalWidth * 7)
            {
                if (CurrentMarginRange != MarginRange.MarginLeft5)
                {
                    CurrentMarginRange = MarginRange.MarginLeft5;
                    OnMarginChanged?.Invoke(this, null);
                }
            }
          
        }

        
       

      
    }
}
