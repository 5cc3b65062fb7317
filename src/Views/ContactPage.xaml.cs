/*
 * Contact page code-behind: sets a localized title, opens a mailto link from a tapped label's
 * text, and sets toolbars and reports analytics each time the page appears.
 */
using EcoLabelIntern.Resx;
using YandexMetricaPCL;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Label = Xamarin.Forms.Label;

namespace EcoLabelIntern.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactPage : ContentPage
    {
        public ContactPage()
        {
            InitializeComponent();

            Title = AppResources.ContactUsTitle;
        }

        private void OnMailLinkTapped(object sender, System.EventArgs args)
        {
            // A non-Label sender or blank text yields no address, so nothing is opened.
            string? email = (sender as Label)?.Text;
            if (!string.IsNullOrWhiteSpace(email))
            {
                Device.OpenUri(new System.Uri("mailto:" + email));
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            PageExtension.SetToolBars(this);
            PageExtension.SendOpeningTraceEvent(this, "");
            // This runs on every appearance, not only the first.
            YandexMetrica.Implementation.ReportEvent("Contact page started.");
        }
    }
}
