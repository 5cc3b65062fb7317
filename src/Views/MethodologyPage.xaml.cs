/*
 * Shows a methodology page bound to a new MethodViewModel; each time it appears it sets up
 * toolbars and reports the visit, and a button opens EcoLabelsPage on the navigation stack.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using YandexMetricaPCL;
using YandexMetricaPCL.Models;
using EcoLabelIntern.ViewModels;

namespace EcoLabelIntern.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MethodologyPage : ContentPage
    {
        MethodViewModel viewModel;
        public MethodologyPage()
        {
            InitializeComponent();

            // The same instance is kept in the field and used as BindingContext, so XAML bindings
            // read it.
            BindingContext = viewModel = new MethodViewModel(  );
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            this.SetToolBars();
            // Runs on every appearance, including returns from pushed pages, so each visit is
            // reported.
            this.SendOpeningTraceEvent("");
            YandexMetrica.Implementation.ReportEvent("Methodology page started");
        }

        async void RecomEcolabels_Clicked(object sender, System.EventArgs e)
        {
            // Pushed rather than replaced, so Back returns here.
            await Navigation.PushAsync ( new EcoLabelsPage ( true ));
        }


    }
}
