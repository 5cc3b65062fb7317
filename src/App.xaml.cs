/*
 * Sets up the application: the constructor registers the data store with the dependency service
 * and shows the main page inside a navigation stack, then OnStart enables crash reporting and,
 * only with internet access, passes that registered store to an updates loader to check and
 * download.
 */
using EcoLabelIntern.Services;
using EcoLabelIntern.Views;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EcoLabelIntern
{
    public partial class App : Application
    {

        public App()
        {
            InitializeComponent();
            // This registration must come before any DependencyService.Get<IDataStore>, such as
            // the lookup in OnStart.
            DependencyService.Register<IDataStore, EcoLabelsPro.Services.DataStore>();

            MainPage = new NavigationPage(new MainPage(false));
        }

        protected override async void OnStart()
        {

            Microsoft.AppCenter.AppCenter.Start("android=<android-app-secret>;" +
                  "ios=<ios-app-secret>;",
                  typeof(Microsoft.AppCenter.Crashes.Crashes));
            UpdatesLoader appUpdator = new UpdatesLoader();
            // Without internet access the update check is skipped; OnResume is empty, so it is not
            // retried until the next start.
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                var db = DependencyService.Get<IDataStore>();
                await appUpdator.CheckAndDownload(db);
            }
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}
