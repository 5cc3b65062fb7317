/*
 * Displays a recognized image and its results through a RecognitionResultVM built from the image
 * bytes and result list, and opens a detail page when one of four result slots is tapped. The view
 * model is both the XAML binding context and the source the tap handlers read Item1 to Item4 from.
 * Each appearance recolors the navigation bar and reports the opening to tracing and
 * YandexMetrica. Toolbar handlers push the label list or a scanner page.
 */
using System;
using System.Collections.Generic;

using EcoLabelIntern.Models;
using EcoLabelIntern.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;
using YandexMetricaPCL;

namespace EcoLabelIntern.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DisplayRecognitionResult : ContentPage
    {
        private RecognitionResultVM viewModel;

        public DisplayRecognitionResult(byte[] imageSource, List<RecognitionResult> recognitionResults)
        {
            InitializeComponent();
            // The field holds the same instance as BindingContext, so taps act on the items shown
            // on screen.
            BindingContext = viewModel = new RecognitionResultVM(imageSource, recognitionResults);
            this.SetToolBars();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            ((Xamarin.Forms.Application.Current.MainPage) as Xamarin.Forms.NavigationPage).BarBackgroundColor = Xamarin.Forms.Color.DarkGray;
            this.SendOpeningTraceEvent("");
            YandexMetrica.Implementation.ReportEvent("DisplayRecognitionResult page started.");
        }

        private async void OnItem1Tapped(object sender, EventArgs e)
        {
            await OpenElDetailPage(viewModel.Item1);
        }

        private async void OnItem2Tapped(object sender, EventArgs e)
        {
            await OpenElDetailPage(viewModel.Item2);
        }

        private async void OnItem3Tapped(object sender, EventArgs e)
        {
            await OpenElDetailPage(viewModel.Item3);
        }

        private async void OnItem4Tapped(object sender, EventArgs e)
        {
            await OpenElDetailPage(viewModel.Item4);
        }

        private async Task OpenElDetailPage(EcoLabViewItem item)
        {
            // A null item or a Source that is not an EcoLabel opens nothing.
            if (item?.Source is EcoLabel el)
            {
                // Hidden items go to NonEcoLabelDetailPage; both branches wrap the same label in a
                // new ItemDetailViewModel.
                if (item.IsHidden)
                {
                    await Navigation.PushAsync(new NonEcoLabelDetailPage(new ItemDetailViewModel(el)));
                }
                else
                {
                    await Navigation.PushAsync(new EcoLabelDetailPage(new ItemDetailViewModel(el)));
                }
            }
        }

        private async void AllEcolabels_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new EcoLabelsPage());
        }

        async void RunScaner_Activated(object sender, System.EventArgs e)
        {
            // Pushes a new MainPage on top of the stack instead of popping back to an earlier one.
            await Navigation.PushAsync(new MainPage(true));
        }
    }
}
