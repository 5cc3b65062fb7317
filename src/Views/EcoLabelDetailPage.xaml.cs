/*
 * Shows one eco-label's details bound to an ItemDetailViewModel and logs each opening through
 * SendOpeningTraceEvent and Yandex Metrica. Taps lead onward: the site link opens in the browser,
 * a product category opens EcoLabelsPage for that category's name, and the qualification group
 * opens MethodologyPage.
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
    public partial class EcoLabelDetailPage : ContentPage
    {
        #region Fields
        private ItemDetailViewModel viewModel;
        #endregion

        #region Constructors
        public EcoLabelDetailPage(ItemDetailViewModel viewModel)
        {
            InitializeComponent();
            this.SetToolBars();
            // The view model is also kept in a field because OnLinkTapped reads its item's URL.
            BindingContext = this.viewModel = viewModel;
            this.SendOpeningTraceEvent($"Ecolabel: {viewModel.Item.Name}");
            YandexMetrica.Implementation.ReportEvent($"Ecolabel page started. Ecolabel: {viewModel.Item.Name}");
        }

        public EcoLabelDetailPage()
        {
            InitializeComponent();
        }
        #endregion

        #region Methods
        void OnLinkTapped(object sender, EventArgs args)
        {
            string uri = viewModel.Item?.SiteUrl;
            // A missing or blank URL makes the tap do nothing.
            if (!string.IsNullOrWhiteSpace(uri))
                Device.OpenUri(new Uri(uri));
        }

        async void OnCategorySelected(object sender, SelectedItemChangedEventArgs args)
        {
            // A null selection, such as when the selection is cleared, is ignored.
            if (args.SelectedItem is null)
                return;

            // Selected items that are not ProductCategory are ignored.
            if (args.SelectedItem is ProductCategory)
                await Navigation.PushAsync(new EcoLabelsPage((args.SelectedItem as ProductCategory).Name));
        }

        async void QualGroup_Tapped(object sender, EventArgs args)
        {
            await Navigation.PushAsync(new MethodologyPage());
        }
        #endregion
    }
}
