/*
 * Shows a list whose items are passed in through SetListViewSource, and scrolls back to the first
 * item whenever a non-null item source is assigned.
 */
using ElsaVel.Constants;
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;

namespace ElsaVel.Views
{
    public partial class PicksResultHistory : ContentView
    {
        public PicksResultHistory()
        {
            InitializeComponent();
            this.BindingContext = new BindableProperties();
            TeamWrapper.PropertyChanged += TeamWrapper_PropertyChanged;
        }

        private void TeamWrapper_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
             // Only changes to ItemsSource matter here; when the source is set to null, the list
             // does not scroll.
             if (e.PropertyName == ListView.ItemsSourceProperty.PropertyName && TeamWrapper.ItemsSource != null)
            {
                TeamWrapper.ScrollTo(TeamWrapper.ItemsSource.Cast<object>().FirstOrDefault(), ScrollToPosition.Start, true);
            }
        }

        public void SetListViewSource(IEnumerable list)
        {
            // Setting the source here fires the handler above, which scrolls the list to the top.
            TeamWrapper.ItemsSource = list;
        }
    }
}
