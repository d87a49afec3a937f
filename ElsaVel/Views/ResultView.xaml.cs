/*
 * Shows the player's score and rank for the previous round, then returns to the view given to the
 * constructor. When the view gets a parent, it looks up the previous round and the player's synced
 * data, fills the labels and attaches a tap handler to the mask. If there is no previous round,
 * nothing is filled or attached. If rank or points are missing, it navigates back instead.
 */
namespace ElsaVel.Views
{
    #region Using Directives

    using System;

    using ElsaVel.BusinessLogic.Enums;
    using ElsaVel.BusinessLogic.Models;
    using ElsaVel.BusinessLogic.Models.Response;
    using ElsaVel.BusinessLogic.Services;
    using ElsaVel.Constants;
    using ElsaVel.CustomUI;
    using ElsaVel.UIModel;
    using ElsaVel.Utils;

    using Autofac;

    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    #endregion

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResultView
    {
        #region Fields

        /// <summary>
        /// Both services are resolved once, in the constructor, and reused whenever the view is
        /// attached.
        /// </summary>
        private readonly IRoundService _roundService;
        private readonly ISyncService _syncService;
        private int _previousRoundNumber;

        private PersonalInfo _personal;
        private Player _player;
        private View _returnView;

        #endregion

        #region Constructors and Destructors

        public ResultView(View returnView)
        {
            this.InitializeComponent();
            this.BindingContext = new BindableProperties();
            using (var scope = ElsaVel.BusinessLogic.Setup.AppContainer.Container.BeginLifetimeScope())
            {
                _roundService = scope.Resolve<IRoundService>();
                _syncService = scope.Resolve<ISyncService>();
            }
            _returnView = returnView;
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            // OnParentSet also runs when the view is detached; a null parent means there is
            // nothing to show.
            if (this.Parent == null)
            {
                return;
            }
            var round = _roundService.GetPreviousRound();
            if (round == null)
            {
                return;
            }

            _previousRoundNumber = _roundService.GetRoundNumberById(round.Id);
            _personal = _syncService.GetPersonalAppData();
            // _player and _previousRoundNumber must be set here, before InitPage, because
            // BuildPageModel reads them.
            _player = _personal.Data.Player;

            this.InitPage();

            this.SetupEvents();
        }

        #endregion

        public void InitPage()
        {
            var mainPage = this.FindParentElement<MainPage>();
            mainPage.SetNavigation(true, Color.FromHex("#d94452"), Color.White, Color.FromHex("#d94452"), MainPageFooter.Default, _returnView, BackButtonType.Menu, false);
            var model = this.BuildPageModel();

            // Rather than show a partial result, the view returns to _returnView on the main
            // thread, and the early return leaves the labels unset.
            if (model.Points == null || model.Rank == null)
            {
                Device.BeginInvokeOnMainThread(() => mainPage.OpenView(_returnView));
                return;
            }

            // For example, a previous round number of 3 shows "ROUND 3".
            this.RoundLabel.Text = $"ROUND {model.Round}";
            this.LabelPoints.Text = model.Points?.ToString();
            this.LabelPosition.Text = model.Rank?.ToString();
            this.LabelPositionUnit.Text = model.RankUnit;
        }

        private void SetupEvents()
        {
            var gesture = new TapGestureRecognizer();
            gesture.Tapped += this.MaskView_Tapped;
            this.MaskView.GestureRecognizers.Add(gesture);
        }

        private void MaskView_Tapped(object sender, EventArgs e)
        {
            // Tapping the mask returns to the view passed to the constructor.
            this.FindParentElement<MainPage>().OpenView(_returnView);
        }

        /// <summary>
        /// Round comes from the stored round number; the name, rank and points come from the
        /// player's synced data.
        /// </summary>
        private Dashboard BuildPageModel()
        {
            return new Dashboard
            {
                FullName = $"{_player.FirstName} {_player.LastName}",
                Rank = _player.Rank,
                Round = _previousRoundNumber,
                Points = _player.Score
            };
        }

        #region Methods

        private void ButtonViewResult_Clicked(object sender, EventArgs e)
        {
            // Each click opens a new LeaderboardView instance.
            this.FindParentElement<MainPage>().OpenView(new LeaderboardView());
        }

        #endregion
    }
}
