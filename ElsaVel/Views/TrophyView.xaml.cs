/*
 * Shows a full-screen trophy award picked by a TrophyType, then goes back to a given view when
 * tapped. The constructor only stores the type and the return view. Setup waits until OnParentSet
 * sees a parent, because both SetupTrophy and the tap handler look up the enclosing MainPage.
 * SetupTrophy gives the MainPage navigation and this view's wrapper one shared color and fills in
 * the title, animation file and description. A tap on MaskView asks MainPage to open the stored
 * return view.
 */
using System;
using ElsaVel.BusinessLogic.Enums;
using ElsaVel.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElsaVel.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TrophyView : ContentView
    {
        /// <summary>
        /// Reopened when the mask is tapped, and also handed to MainPage's navigation setup as the
        /// back target.
        /// </summary>
        private readonly View _returnView;
        private readonly TrophyType _trophyType;

        public TrophyView(TrophyType type, View returnView)
        {
			InitializeComponent();
            BindingContext = new Constants.BindableProperties();
            _trophyType = type;
            _returnView = returnView;
        }

        /// <summary>
        /// Parent becomes null when the view is removed, so the check skips setup then and runs it
        /// only when the view is attached.
        /// </summary>
        protected override void OnParentSet()
        {
            base.OnParentSet();

            if (Parent == null)
                return;

            InitPage();
            SetupEvents();
        }

        private void InitPage()
        {
            // A type with no case here sets nothing, leaving the labels, animation and MainPage
            // navigation as they were.
            switch (_trophyType)
            {
                case TrophyType.Club10:
                    SetupTrophy("#ffde0f","animation_top10.json", "YOU'RE PURE GOLD", "YOU'RE IN THE TOP TEN PLAYERS.");
                    break;
                case TrophyType.Club50:
                    SetupTrophy("#c1cdd8", "animation_top50.json", "BREAKING THE LEADERBOARD!", "YOU'RE IN THE TOP FIFTY PLAYERS.");
                    break;
                case TrophyType.Club100:
                    SetupTrophy("#fb9e72","animation_top100.json", "CONGRATULATIONS", "YOU'RE IN THE ONE HUNDRED BEST PLAYERS.");
                    break;
                case TrophyType.Astronant:
                    SetupTrophy("#283a5d", "animation_astronaut.json", "YOU'RE OUTER SPACE!", "YOU MUST COME FROM ANOTHER PLACE. YOU GOT TWO PREDICTIONS RIGHT IN A ROW.");
                    break;
                case TrophyType.Homework:
					SetupTrophy("#4a8bdb","animation_autopicks.json", "HOMEWORK IS DONE!", "EVERY WEEK YOU'VE MADE YOUR PICKS!");
                    break;
                case TrophyType.Octorus:
                    SetupTrophy("#4ec2e7", "animation_octopus.json", "WHERE ARE YOU HIDING PAUL?", "WE KNOW THAT PAUL THE OCTOPUS IS HELPING YOU OUT, BUT STILL YOU GOT THREE PREDICTIONS RIGHT IN A ROW.");
                    break;
                case TrophyType.Unstoppable:
                    SetupTrophy("#2f2854", "animation_comet.json", "YOU'RE UNSTOPPABLE", "YOU GOT MORE THAN 150 POINTS IN TOTAL");
                    break;
            }   
        }

        private void SetupEvents()
        {
            var tapGesture = new TapGestureRecognizer();
            tapGesture.Tapped += MaskView_Tapped;
            MaskView.GestureRecognizers.Add(tapGesture);

        }

        private void MaskView_Tapped(object sender, EventArgs e)
        {
            this.FindParentElement<MainPage>().OpenView(_returnView);
        }

        private void SetupTrophy(string background, string animationJson, string title, string description)
        {
			// The same parsed color goes to the navigation bar arguments and to ContentWrapper, so
			// the screen and bar match.
			Color backgroundColor = Color.FromHex(background);
            
            // Relies on this view already sitting under a MainPage, which the parent check in
            // OnParentSet makes likely.
            this.FindParentElement<MainPage>().SetNavigation(true, backgroundColor, Color.White, backgroundColor, MainPageFooter.Hide, _returnView, BackButtonType.Back, true);
			ContentWrapper.BackgroundColor = backgroundColor;
            TitleLabel.Text = title;
            AnimationView.Animation = animationJson;
            DescriptionLabel.Text = description;
        }
    }
}
