/*
 * A popup lists categories from CategoriesViewModel and passes the chosen category's name to the
 * Closed delegate when dismissed. The back button, a background tap, the close button and item
 * selection all go through ClosePopup, which calls Closed only when a category is selected and
 * then pops the popup.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using EcoLabelIntern.ViewModels;
using Rg.Plugins.Popup.Extensions;
using YandexMetricaPCL;

namespace EcoLabelIntern.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CategoriesPage : PopupPage
    {
		public delegate void PageClosed(string category);

        /// <summary>
        /// Kept as a field so ClosePopup can read the current selection.
        /// </summary>
        private CategoriesViewModel viewModel;
		public PageClosed Closed;

		public CategoriesPage()
		{
			InitializeComponent();
			BindingContext = viewModel = new CategoriesViewModel();
            PageExtension.SendOpeningTraceEvent(this, "");
            YandexMetrica.Implementation.ReportEvent("Categories page started.");
		}

		protected override bool OnBackButtonPressed()
		{
			ClosePopup();
			// Returning true keeps the popup library from popping again after ClosePopup has
			// started popping.
			return true;
		}

		async void ClosePopup()
		{
			// With no selection, the popup closes without notifying.
			if (viewModel.SelectedCategory != null)
			{
				Closed(viewModel.SelectedCategory.Name);
			}
			await Navigation.PopPopupAsync();
		}

		protected override bool OnBackgroundClicked()
		{
			ClosePopup();
			// Returning false leaves the dismissal to ClosePopup alone.
			return false;
		}

		private void close_Clicked(object sender, EventArgs e)
		{
			ClosePopup();
		}

		/// <summary>
		/// Any item selection closes the popup at once.
		/// </summary>
		private void Categories_ItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			ClosePopup();
		}
	}
}
