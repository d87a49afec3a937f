/*
 * Content view that, once placed inside MainPage, sets that page's navigation colors with footer
 * None, and hands its picks button tap back to MainPage.
 */
using ElsaVel.BusinessLogic.Enums;
using ElsaVel.Constants;
using ElsaVel.Utils;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElsaVel.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class FinishView : ContentView
	{
		public FinishView ()
		{
			InitializeComponent ();
			BindingContext = new BindableProperties ();
		}
		protected override void OnParentSet()
		{
			base.OnParentSet();
			// OnParentSet also runs on removal, when Parent is null; returning then skips the
			// MainPage lookup for a detached view.
			if (Parent == null)
				return;
			this.FindParentElement<MainPage>().SetNavigation (false, Color.FromHex("#fa685f"), Color.White, Color.FromHex("#fa685f"), MainPageFooter.None);
		}

		private void ButtonSeePicks_Clicked(object sender, EventArgs e)
		{
			// Delegates to the enclosing MainPage.
			this.FindParentElement<MainPage>().PicksClicked ();
		}
	}
}
