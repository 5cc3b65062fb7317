/*
 * Shows the guide page: it sets a localized title, and on each appearance sets toolbars, sends an
 * opening trace and reports a metrics event; a button pushes the eco labels page.
 */
using System;
using YandexMetricaPCL;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using EcoLabelIntern.Resx;

namespace EcoLabelIntern.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GuidePage : ContentPage
    {
        public GuidePage()
        {
            InitializeComponent();
            // Set after InitializeComponent, so it replaces any title the XAML gives.
            Title = AppResources.GuideTitle;
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            this.SetToolBars();
            this.SendOpeningTraceEvent("");
            YandexMetrica.Implementation.ReportEvent("Guide page opened");
        }
        async void RecomEcolabels_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new EcoLabelsPage(true));
        }
    }
}
