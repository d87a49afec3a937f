using System;
using System.Collections.Generic;

using ElsaVel.PCL.Views;
using ElsaVel.ViewModel;
using Xamarin.Forms;
using Autofac;
using Plugin.GoogleAnalytics;
using ElsaVel.Abstractions;
using ElsaVel.BusinessLogic.Model.DataModels;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace ElsaVel.Views
{
    using BusinessLogic.BusinessLogic;
    using BusinessLogic.Model.DataModels.Results;
    using System.ComponentModel;

    public partial class DashboardView : ContentView
    {
        public DashboardView()
        {
            InitializeComponent();            
        }

        public void ButtonPicks_Clicked(object obj, EventArgs args)
        {
            ButtonPicks.Clicked -= ButtonPicks_Clicked;

            //Google analytics
            try
            {
                var tracker = CrossGoogleAnalytics.Current.Tracker;
                tracker.SendView("TapToEdit");
            }
            catch
            {

            }

            //iAd disable
            if (MessagingCenter.Instance != null)
            {
                MessagingCenter.Instance.Send<DashboardView>(this, Constants.Messages.HIDE_IAD);
            }

            ShowGames();

        }

        public void ShowGames()
        {
            if (MessagingCenter.Instance != null)
            {
                MessagingCenter.Instance.Send<DashboardView, LoadMyPicksStatistic>(this, Constants.Messages.LOAD_PICKS, LoadMyPicksStatistic.False);
            }


            MessagingCenter.Instance.Send<List<ButtonStatus>, string>(ButtonStatus.GetButtonlist(), "Week"
                , Constants.Messages.SHOW_GAMES);

            int season = 0;
            string league;
            bool hasSeasons;
            string timeZone;
            using (var scope = Classes.AutofacBase.Container.BeginLifetimeScope())
            {
                var uow = scope.Resolve<Classes.IUnitOfWork>();
                timeZone = uow.AdminRepository.GetTimeZone();
                league = uow.AdminRepository.GetDefaultLeague();
                hasSeasons = uow.AdminRepository.GetHasSeasons(league);
                if (hasSeasons)
                {
                    season = uow.AdminRepository.GetDefaultSeason(league);
                }

            }

            var bl = new BusinessLogic.SeasonWeekTeamBl(league, season.ToString());

            if (hasSeasons)
            {
                if (season != 0)
                {
                    var key = Constants.Messages.SHOW_GAMES + ElsaVel.Classes.ConstantStrings.Underscore + league + ElsaVel.Classes.ConstantStrings.Underscore + season;
                    MessagingCenter.Instance.Send(bl.Seasons[season], key);
                }
            }
            else
            {
                MessagingCenter.Instance.Send(bl.Seasons[0], Constants.Messages.SHOW_GAMES);
            }
        }
    }
}
