/*
 * Shows a caller-supplied list in TeamWrapper and scrolls back to its first entry, with animation,
 * each time the source is replaced. The constructor loads the XAML, sets a fresh binding context,
 * resolves the round service and subscribes to TeamWrapper's property changes.
 */
using ElsaVel.BusinessLogic.Services;
using ElsaVel.Constants;
using System;
using System.Linq;
using System.Collections;
using System.ComponentModel;
using Autofac;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ElsaVel.BusinessLogic.Setup;

namespace ElsaVel.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PicksResultCurrentPublic : ContentView
    {
        private readonly IRoundService _roundService;

	    #region CONSTRUCTORS

        public PicksResultCurrentPublic ()
		{
			InitializeComponent ();
		    BindingContext = new BindableProperties();

		    using (var scope = AppContainer.Container.BeginLifetimeScope())
		    {
                _roundService = scope.Resolve<IRoundService>();
		    }

		    TeamWrapper.PropertyChanged += TeamWrapper_PropertyChanged;

        }

	    private void TeamWrapper_PropertyChanged(object sender, PropertyChangedEventArgs e)
	    {
            // Only ItemsSource changes trigger the scroll, and setting the source to null is
            // ignored.
            if (e.PropertyName == ListView.ItemsSourceProperty.PropertyName && TeamWrapper.ItemsSource != null)
	        {
	            // For an empty list, FirstOrDefault gives null as the scroll target.
	            TeamWrapper.ScrollTo(TeamWrapper.ItemsSource.Cast<object>().FirstOrDefault(), ScrollToPosition.Start, true);
	        }
	    }


        #endregion

        public void SetListViewSource(IEnumerable list)
        {
            // This assignment raises PropertyChanged, which runs the scroll-to-top handler.
            TeamWrapper.ItemsSource = list;
        }
    }
}
