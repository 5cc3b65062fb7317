/*
 * Shows the detail page of a non-ecolabel item from an ItemDetailViewModel, reports each opening
 * to analytics with the item name, and lets the user push the ecolabels page onto the navigation
 * stack.
 */
using System;

using EcoLabelIntern.Models;
using EcoLabelIntern.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using YandexMetricaPCL;

namespace EcoLabelIntern.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NonEcoLabelDetailPage : ContentPage
    {
        ItemDetailViewModel viewModel;

        public NonEcoLabelDetailPage(ItemDetailViewModel viewModel)
        {
            InitializeComponent();

            PageExtension.SetToolBars(this);
            // The field and BindingContext hold the same view model, so the XAML bindings and the
            // code read one object.
            BindingContext = this.viewModel = viewModel;

            //Отправка информации открытии страницы в Яндекс Метрику, Аппцентер
            PageExtension.SendOpeningTraceEvent(this, $"Non ecolabel: {viewModel.Item.Name}");
            YandexMetrica.Implementation.ReportEvent($"Non ecolabel page started. Non ecolabel: {viewModel.Item.Name}");
        }

        /// <summary>
        /// Builds only the UI; no binding context, toolbars or analytics events are set.
        /// </summary>
        public NonEcoLabelDetailPage()
        {
            InitializeComponent();
        }

        //переход на страницу EcoLabelsPage при нажатии на кнопку
        private async void AllEcolabels_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new EcoLabelsPage());
        }
    }
}
