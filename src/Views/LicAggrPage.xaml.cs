/*
 * Shows the license agreement as a popup that reports its opening to analytics and pops itself,
 * animated, on the close button, hardware back button or a background tap.
 */
using System;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EcoLabelIntern.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LicAggrPage : PopupPage
    {
        public LicAggrPage()
        {
            InitializeComponent();
            this.SendOpeningTraceEvent("");
            YandexMetricaPCL.YandexMetrica.Implementation.ReportEvent("License agreement page opened");
        }

        private void close_Clicked(object sender, EventArgs e)
        {
            ClosePopup();
        }

        protected override bool OnBackButtonPressed()
        {
            ClosePopup();
            // Returning true marks the back press as handled, so default back navigation does not
            // also run.
            return true;
        }

        async void ClosePopup()
        {
            await Navigation.PopPopupAsync(true);
        }

        protected override bool OnBackgroundClicked()
        {
            ClosePopup();
            // Returning false leaves closing to ClosePopup alone.
            return false;
        }
    }
}
