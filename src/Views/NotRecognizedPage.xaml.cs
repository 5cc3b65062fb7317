/*
 * Page offering three ways onward, each a button or toolbar handler that pushes a new page onto
 * the navigation stack. The constructor sets the localized title and toolbars. Each time the page
 * appears, it recolors the app's navigation bar and reports two visit events.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using EcoLabelIntern.Resx;
using YandexMetricaPCL;

namespace EcoLabelIntern.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotRecognizedPage : ContentPage
    {
        public NotRecognizedPage()
        {
            InitializeComponent();
            Title = AppResources.Scanner;

            this.SetToolBars();
        }


        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Assumes the application's main page is a NavigationPage; with any other main page
            // the as-cast gives null and setting the color throws.
            Xamarin.Forms.NavigationPage navigationPage = Xamarin.Forms.Application.Current.MainPage as Xamarin.Forms.NavigationPage;
            navigationPage.BarBackgroundColor = Xamarin.Forms.Color.DarkGray;

            this.SendOpeningTraceEvent("");
            YandexMetrica.Implementation.ReportEvent("Not recognized page");
        }

        private async void AllEcolabels_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new EcoLabelsPage());
        }

        private async void ContactUs_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new ContactPage());
        }

        private async void RunScaner_Activated(object sender, EventArgs e)
        {
            // Each activation pushes a fresh page instance, so Back returns to this page.
            await Navigation.PushAsync(new MainPage(true));
        }
    }
}
