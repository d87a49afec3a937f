/*
 * Shows a list bound to TeamWrapper and lets the user edit a match from it. Callers fill the list
 * through SetListViewSource, and each new items source makes the list scroll back to its first
 * item. An edit button passes its match id and round number to the round service, then the
 * enclosing MainPage switches to a PicksView.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using Autofac;
using ElsaVel.BusinessLogic;
using ElsaVel.BusinessLogic.Services;
using ElsaVel.BusinessLogic.Setup;
using ElsaVel.Constants;
using ElsaVel.CustomUI;
using ElsaVel.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElsaVel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PicksResultCurrent : ContentView
    {
        private readonly IRoundService _roundService;

        public PicksResultCurrent()
        {
            InitializeComponent();
            BindingContext = new BindableProperties();

            using (var scope = AppContainer.Container.BeginLifetimeScope())
            {
                _roundService = scope.Resolve<IRoundService>();
            }

            // TeamWrapper only exists after InitializeComponent, so the handler is attached last.
            TeamWrapper.PropertyChanged += TeamWrapper_PropertyChanged;
        }

        void TeamWrapper_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // PropertyChanged fires for every property, so only ItemsSource changes that leave a
            // non-null source trigger the scroll.
            if (e.PropertyName == ListView.ItemsSourceProperty.PropertyName && TeamWrapper.ItemsSource != null)
            {
                TeamWrapper.ScrollTo(TeamWrapper.ItemsSource.Cast<object>().FirstOrDefault(), ScrollToPosition.Start, true);
            }
        }

        public void SetListViewSource(IEnumerable list)
        {
            TeamWrapper.ItemsSource = list;
        }

        private async void ButtonEdit_Clicked(object sender, EventArgs e)
        {
            var btn = sender as CustomButton;
            var matchId = btn.MatchId.ToString();
            // Convert.ToInt16 throws if RoundNumber cannot be converted or lies outside the short
            // range.
            var round = Convert.ToInt16(btn.RoundNumber);

            var match = _roundService.GetMatchById(matchId);
            // The save is awaited so that PicksView opens only after it has finished.
            await _roundService.SaveEditMatch(match, round);

            var mainPage = this.FindParentElement<MainPage>();
            mainPage.OpenView(new PicksView());
        }
    }
}
