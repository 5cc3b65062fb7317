/*
 * A Xamarin.Forms page that binds a new HowToUseViewModel when built and, each time it appears,
 * sets its toolbars, sends an opening trace event and reports an analytics event.
 */
using EcoLabelIntern.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using YandexMetricaPCL;
namespace EcoLabelIntern.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HowToUsePage : ContentPage
    {
        HowToUseViewModel viewModel;

        public HowToUsePage()
        {
            InitializeComponent();
            // The view model is kept in a field as well as being the binding context.
            BindingContext = viewModel = new EcoLabelIntern.ViewModels.HowToUseViewModel();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            this.SetToolBars();
            this.SendOpeningTraceEvent("");
            // This runs on every appearance, so returning to the page counts again.
            YandexMetrica.Implementation.ReportEvent("HowToUse page opened");
        }
    }
}
