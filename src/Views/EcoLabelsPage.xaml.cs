/*
 * Shows the eco label list and turns user gestures into filter changes on an EcoLabelsViewModel,
 * which the parameterless constructor creates and the other two constructors reach by chaining.
 * Search text, the category popup and the recommended/all toggle each set a filter property on the
 * view model and then call FillItems to rebuild the list. Picking an entry that wraps an EcoLabel
 * pushes its detail page. The popup's Closed event is subscribed when the popup opens and
 * unsubscribed when the page disappears.
 */
using System;
using System.Collections.Generic;
using EcoLabelIntern.ViewModels;
using EcoLabelIntern.Models;
using YandexMetricaPCL;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Extensions;

namespace EcoLabelIntern.Views
{
    /// <summary>
    /// List of eco labes page
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EcoLabelsPage : ContentPage
    {
        EcoLabelsViewModel viewModel;
        /// <summary>
        /// With zero, any non-empty search text, even a single character, starts filtering.
        /// </summary>
        const int filterStartSymbCount = 0;
        CategoriesPage _catPage;

        public EcoLabelsPage(bool recommendOnly = false)
            : this ()
        { 
            // The chained constructor has already created viewModel, so the recommended filter
            // applies before the page first appears.
            if (recommendOnly)
            {
                this.SetRecommended();
            }
        }

        public EcoLabelsPage(string catName)
			:this()
        {
            viewModel.ProductCategory = catName;
            viewModel.FillItems();
        }

        public EcoLabelsPage()
        {
            InitializeComponent();
            BindingContext = viewModel = new EcoLabelsViewModel();
        }

        async void OnItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
            // Clearing the selection in OnAppearing raises this handler again with no item, which
            // this check skips.
            if (ItemsListView.SelectedItem != null)
            {
                EcoLabViewItem selectedItem = ItemsListView.SelectedItem as EcoLabViewItem;
                // Entries whose Source is not an EcoLabel open nothing.
                if (selectedItem.Source is EcoLabel)
                {
                    await Navigation.PushAsync(new EcoLabelDetailPage(new ItemDetailViewModel(selectedItem.Source as EcoLabel)));
                }
            }
        }

        #region Page events

        protected override void OnAppearing()
        {
            base.OnAppearing();

			this.SetToolBars();
            // Clearing the selection lets the same entry be tapped again after coming back from
            // its detail page.
            ItemsListView.SelectedItem = null;
            // Loading only into an empty list keeps the current filtered list when returning from
            // another page.
            if (viewModel.Items.Count == 0)
            {
                viewModel.LoadItemsCommand.Execute(null);
            }

            this.SendOpeningTraceEvent("");
        }

        void searchTxt_TextChanged(object sender, TextChangedEventArgs e)
        {
            var sTxt = e.NewTextValue;
            if (sTxt == null)
            {
                return;
            }

            if (sTxt.Length > filterStartSymbCount)
            {
                viewModel.SearchString = sTxt;
                viewModel.FillItems();
            }

            var prevTxt = e.OldTextValue;
            // Going from text such as "ab" to empty skips the filter above, so the search is reset
            // here instead.
            if ((prevTxt != null) && (prevTxt.Length > 0) && (sTxt.Length <= 0))
            {
                viewModel.SearchString = "";
                viewModel.ResetItems();
            }
        }

        async void ProdCat_Tapped(object sender, EventArgs e)
        {
            _catPage = new CategoriesPage();
            _catPage.Closed += OnCategoryPageClosed;
            await this.Navigation.PushPopupAsync(_catPage); 
        }

        public void OnCategoryPageClosed(string category)
        {
            // The all-categories value restores the default category rather than filtering by that
            // name.
            if (category == EcoLabelsViewModel.constAllCategories)
            {
                viewModel.SetDefaultCategory();
			}
			else
			{
				viewModel.ProductCategory = category;
			}
			viewModel.FillItems();
        }

        void ClearProdCat_Tapped(object sender, EventArgs e)
        {
            viewModel.SetDefaultCategory();
            viewModel.FillItems();
        }

        void Recommended_Tapped(object sender, EventArgs e)
        {
            this.SetRecommended();
            viewModel.FillItems();
        }

        void SetRecommended() 
        {
            viewModel.RecommendedOnly = true;
            // Green marks the active choice and gray the inactive one.
            txtRecommend.TextColor = Color.Green;
            txtAll.TextColor = Color.Gray;
            viewModel.FillItems();
            YandexMetrica.Implementation.ReportEvent("Recommended taped");
        }

        void All_Tapped(object sender, EventArgs e)
        {
            txtRecommend.TextColor = Color.Gray;
            txtAll.TextColor = Color.Green;
            viewModel.RecommendedOnly = false;
            viewModel.FillItems();
            YandexMetrica.Implementation.ReportEvent("All taped");
        }

        protected override void OnDisappearing()
        {
            if (_catPage != null)
            {
                // Detaching stops a popup created here from keeping this page as a handler target.
                _catPage.Closed -= OnCategoryPageClosed;
            }
        }
        #endregion

    }
}
