using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FFImageLoading.Forms;

using ElsaVel.Interfaces;
using ElsaVel.CustomUI;
using ElsaVel.Utils;
using ElsaVel.BusinessLogic.Enums;
using System.Threading.Tasks;

namespace ElsaVel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashboardView : ContentView
    {
        public DashboardView()
        {
            InitializeComponent();
        }

        public void SetData()
        {
            var user = Helper.StorageProvider.User.Get();
            if (user == null) { return; }

            LabelLine1.Text = user.PowerUserNameLine1;
            LabelLine2.Text = user.PowerUserNameLine2;
            LabelPoints.Text = user.ApplicableLeaguePoints;
            LabelPosition.Text = user.Position;

            if (string.IsNullOrEmpty(LabelLine2.Text))
            {
                LabelLine1.Text += "!";
            }
            else
            {
                LabelLine2.Text += "!";
            }

            ImageDashboard.Source = ImageSource.FromUri(new System.Uri(user.BannerImage));
            ImageDashboard.CacheDuration = System.TimeSpan.FromDays(1);

            if (!string.IsNullOrEmpty(user.CommunicationContent))
            {
                LabelAltContent.IsVisible = false;
                (Parent as DashboardPage).SetImage(user.CommunicationContent);
            }
            else if (!string.IsNullOrEmpty(user.AlternativeContent))
            {
                LabelAltContent.IsVisible = true;
                LabelAltContent.Text = user.AlternativeContent;
            }
            else
            {
                LabelAltContent.IsVisible = false;
            }

            ImageDashboardCaptionLabel.Text = user.ImageCaption;
            ButtonPicks.Label = user.ButtonText;
            return;
        }

        async void Handle_Clicked(object sender, System.EventArgs e)
        {
            Task<bool> task;
            if (((Parent as DashboardPage).Parent as MainPage).GetVisibility(MainPageFooter.PicksModule, out task))
            {
                MessagingCenter.Send(((Parent as DashboardPage).Parent as MainPage), MainPage.CommandClearBilcked);
                MessagingCenter.Send(this, MainPage.CommandChageTabSelecation,
                        new Dictionary<string, object>() { { MainPage.ParametrTabSelecation, (int)MainPageFooter.PicksModule } });
            }
        }
    }
}
