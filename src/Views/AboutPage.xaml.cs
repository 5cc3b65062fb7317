/*
 * An about screen that, each time it appears, sets up toolbars, sends an opening trace event and
 * reports an analytics event, then routes taps to pushed pages, a licence popup, or a data
 * refresh. Tapping the version label downloads data only when the device reports internet access;
 * offline, the tap does nothing and shows no message.
 */
using System;
using EcoLabelIntern.Services;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using YandexMetricaPCL;


namespace EcoLabelIntern.Views
{
    
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutPage : ContentPage
    {
        public AboutPage()
        {
            InitializeComponent();
            Title = Resx.AppResources.AboutPageTitle;
        }
        protected override void OnAppearing()
        {
            // Runs on every appearance, including a return from pages pushed here, so both events
            // are sent again each time.
            base.OnAppearing();
            this.SetToolBars();
            this.SendOpeningTraceEvent("");
            YandexMetrica.Implementation.ReportEvent("About page started.");
        }
        async void OnGuideTapped(object sender, EventArgs args)
        {
            await Navigation.PushAsync(new GuidePage());
        }
        async void OnHowToTapped(object sender, EventArgs args)
        {
            await Navigation.PushAsync(new HowToUsePage());
        }
        async void OnMethodTapped(object sender, EventArgs args)
        {
            await Navigation.PushAsync(new MethodologyPage());
        }
        async void OnContactTapped(object sender, EventArgs args)
        {
            await Navigation.PushAsync(new ContactPage());
        }
        async void btnLA_Tapped(object sender, EventArgs e)
        {
            LicAggrPage laPage = new LicAggrPage();
            // Shown as a popup above this page, not pushed onto the navigation stack.
            await Navigation.PushPopupAsync(laPage);
        }
        async void lblVersn_Tapped(object sender, EventArgs e)
        {
            UpdatesLoader _updLoader = new UpdatesLoader();
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                IDataStore _dataStore = DependencyService.Get<IDataStore>();
                
                await _updLoader.Download(_dataStore);
                // Reached only after Download completes without throwing.
                await DisplayAlert("Done!", "Last version of info has been downloaded", "OK");
            }
        }
    }
}
