/*
 * Extends Button with two bindable string properties, RoundNumber and MatchId, so each button can
 * carry a round and a match identifier through bindings, plus a plain ButtonType value.
 */
using Xamarin.Forms;

namespace ElsaVel.CustomUI
{
    public class CustomButton : Button
    {
        public CustomButton()
        {
        }

        public enum ButtonTypeEnum
        {
            Normal,
            Round,
            RoundWithGreenBorder
        }

        #region Properties

        #region Round Number

        public string RoundNumber
        {
            get => (string)GetValue(RoundNumberProperty);
            set => SetValue(RoundNumberProperty, value);
        }

        /// <summary>
        /// The registered name "RoundNumber" must match the CLR property so that XAML and bindings
        /// resolve to this BindableProperty.
        /// </summary>
        public static readonly BindableProperty RoundNumberProperty =
            BindableProperty.Create("RoundNumber", typeof(string), typeof(CustomButton));

        #endregion

        #region Match ID

        public string MatchId
        {
            get => (string)GetValue(MatchIdProperty);
            set => SetValue(MatchIdProperty, value);
        }

        public static readonly BindableProperty MatchIdProperty =
            BindableProperty.Create("MatchId", typeof(string), typeof(CustomButton));

        #endregion

        #region ButtonType

        /// <summary>
        /// Plain CLR property, not bindable: XAML can set it as a literal, but it cannot be a
        /// binding target and raises no change notification.
        /// </summary>
        public ButtonTypeEnum ButtonType { get; set; }

        #endregion

        #endregion
    }
}
