/*
 * Drives the eco label list as a user would: opening it from the menu, searching, filtering by the
 * recommended switch and by a category chosen in a popup, refreshing it and opening details. Each
 * test checks the rows in the view model's Items against a snapshot taken before the change.
 * OpenList stores the started app in the static app field, which the detail tests then pass to
 * Phone.Top; tests that call Phone.Start themselves use a local app instead. Popups live on the
 * single PopupNavigation.Instance stack, so several tests check that the stack is empty again once
 * a popup closes.
 */
using System.Collections.Generic;
using System.Linq;
using EcoLabelIntern.Models;
using EcoLabelIntern.Resx;
using EcoLabelIntern.ViewModels;
using EcoLabelIntern.Views;
using Rg.Plugins.Popup;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;

namespace EcoLabelIntern.Tests
{
    public class BrowseTests
    {
        static App app;

        /// <summary>
        /// Taps the view holding the label named btnEcolabelsLabel, not the label itself. It then
        /// casts the page on top, so a tap that opens any other page fails here with an
        /// InvalidCastException.
        /// </summary>
        static EcoLabelsPage OpenList()
        {
            app = Phone.Start();
            Phone.Tap((View)Phone.Top(app).FindByName<Label>("btnEcolabelsLabel").Parent);
            return (EcoLabelsPage)Phone.Top(app);
        }

        /// <summary>
        /// Reads the rows from the view model rather than the ListView, and ToList copies them, so
        /// a list taken before a filter change keeps the old rows to compare with.
        /// </summary>
        static List<EcoLabViewItem> Shown(Page page) => ((EcoLabelsViewModel)page.BindingContext).Items.ToList();

        static List<string> Names(Page page) => Shown(page).Select(i => i.Name).ToList();

        /// <summary>
        /// The category caption is found by the text the view model holds, and Single fails unless
        /// exactly one popup is open after the tap.
        /// </summary>
        static CategoriesPage OpenCategories(EcoLabelsPage page)
        {
            Phone.Tap(Phone.Find(page, ((EcoLabelsViewModel)page.BindingContext).ProductCategory));
            return Assert.IsType<CategoriesPage>(PopupNavigation.Instance.PopupStack.Single());
        }

        [Fact]
        public void SearchNarrowsTheListByNameAndClearingRestoresIt()
        {
            var page = OpenList();
            var all = Names(page);
            var search = page.FindByName<Entry>("searchTxt");

            // The expected names keep the snapshot's order and are lowered before matching, so the
            // list must filter case-insensitively and in catalogue order; a name containing FS,
            // for example, must stay.
            search.Text = "fs";
            Assert.Equal(all.Where(n => n.ToLower().Contains("fs")), Names(page));
            // Guards against both sides being empty, which would let the equality pass without any
            // label matching.
            Assert.NotEmpty(Names(page));

            search.Text = "";
            Assert.Equal(all, Names(page));
        }

        [Fact]
        public void RecommendedShowsOnlyRecommendedLabelsAndAllShowsEveryOne()
        {
            var page = OpenList();
            var all = Shown(page);

            Phone.Tap(page, "txtRecommend");
            Assert.Equal(all.Where(i => i.IsRecommended), Shown(page));
            // Fails unless at least one label is not recommended, so the switch must visibly drop
            // rows.
            Assert.NotEqual(all.Count, Shown(page).Count);

            Phone.Tap(page, "txtAll");
            Assert.Equal(all, Shown(page));
        }

        [Fact]
        public void PickingACategoryFiltersTheListAndAllCategoriesResetsIt()
        {
            var page = OpenList();
            var all = Shown(page);
            var popup = OpenCategories(page);
            var categories = popup.FindByName<ListView>("Categories");
            var electronics = categories.ItemsSource.Cast<ProductCategory>().Single(c => c.Name == "Electronics");

            // Setting SelectedItem is what a tap on a row does; the popup must close itself and
            // the list keep only labels that list that same category object.
            categories.SelectedItem = electronics;

            Assert.Empty(PopupNavigation.Instance.PopupStack);
            Assert.Equal(all.Where(i => i.ProductCategories.Contains(electronics)), Shown(page));
            Assert.NotEqual(all.Count, Shown(page).Count);
            // The caption on the page now reads the chosen category's name.
            Phone.Find(page, "Electronics");

            categories = OpenCategories(page).FindByName<ListView>("Categories");
            // The first entry of the popup list stands for all categories: choosing it restores
            // every row and puts the ProductCategory text back in the caption.
            categories.SelectedItem = categories.ItemsSource.Cast<ProductCategory>().First();

            Assert.Equal(all, Shown(page));
            Phone.Find(page, AppResources.ProductCategory);
        }

        [Fact]
        public void TheCategoryPopupClosesByItsButtonBackAndATapOutside()
        {
            var page = OpenList();

            // The popup has exactly one Button, its close button; three ways of closing follow,
            // each on a freshly opened popup.
            Phone.All(OpenCategories(page)).OfType<Button>().Single().SendClicked();
            Assert.Empty(PopupNavigation.Instance.PopupStack);

            OpenCategories(page);
            // True means the popup took the back press instead of letting it reach the page below.
            Assert.True(Popup.SendBackPressed());
            Assert.Empty(PopupNavigation.Instance.PopupStack);

            OpenCategories(page).SendBackgroundClick();
            Assert.Empty(PopupNavigation.Instance.PopupStack);
        }

        [Fact]
        public void TheCloseIconBesideTheCaptionClearsTheCategory()
        {
            var app = Phone.Start();
            // Built with a category so the list starts filtered; the close.png image beside the
            // caption then clears it, which can only add rows.
            var page = new EcoLabelsPage("Electronics");
            app.MainPage.Navigation.PushAsync(page);
            var filtered = Shown(page).Count;

            Phone.Tap(Phone.All(page).OfType<Image>().First(i => (i.Source as FileImageSource)?.File == "close.png"));

            Assert.True(Shown(page).Count > filtered);
            Phone.Find(page, AppResources.ProductCategory);
        }

        [Fact]
        public void PullToRefreshReloadsTheCatalogue()
        {
            var page = OpenList();
            // Replaces the local catalogue with one label and marks the store uninitialized. The
            // refresh that a pull runs through RefreshCommand must then read the file again rather
            // than reuse loaded labels.
            System.IO.File.WriteAllText(System.IO.Path.Combine(Phone.LocalFolder, Utils.strDefaultResourceFileName),
                "<Info><Ecolabel Id='1'><Name>Only</Name><Descr>D</Descr><SiteUrl>u</SiteUrl></Ecolabel></Info>");
            DependencyService.Get<Services.IDataStore>().SetUninitialized();

            page.FindByName<ListView>("ItemsListView").RefreshCommand.Execute(null);

            Assert.Equal(new[] { "Only" }, Names(page));
        }

        [Fact]
        public void FiltersApplySearchThenRecommendedThenCategoryAndTheCaptionsMeanNoCategory()
        {
            var page = OpenList();
            var model = (EcoLabelsViewModel)page.BindingContext;
            var all = Shown(page);
            // Expected rows come from the snapshot: the search E matches names that contain e once
            // lowered, so search ignores case, and only recommended labels stay.
            IEnumerable<EcoLabViewItem> expected = all.Where(i => i.Name.ToLower().Contains("e") && i.IsRecommended);

            model.SearchString = "E";
            model.RecommendedOnly = true;
            // Each of these captions, the empty one included, must act as no category and leave
            // the search and recommended result unchanged.
            foreach (var caption in new[] { EcoLabelsViewModel.constAllCategories, EcoLabelsViewModel.constProductCategory, "" })
            {
                model.ProductCategory = caption;
                model.FillItems();
                Assert.Equal(expected, Shown(page));
            }

            // A real category narrows that result further; NotEmpty and NotEqual make sure it
            // keeps some rows and drops others.
            model.ProductCategory = "Electronics";
            model.FillItems();
            Assert.Equal(expected.Where(i => i.ProductCategories.Any(c => c.Name == "Electronics")), Shown(page));
            Assert.NotEmpty(Shown(page));
            Assert.NotEqual(expected.Count(), Shown(page).Count);
        }

        [Fact]
        public void TappingARowOpensThatLabelsDetails()
        {
            var page = OpenList();
            // The third row, so the list must hold at least three labels.
            var row = Shown(page)[2];

            page.FindByName<ListView>("ItemsListView").SelectedItem = row;

            var details = Assert.IsType<EcoLabelDetailPage>(Phone.Top(app));
            Assert.Equal(row.Name, details.Title);
        }

        [Fact]
        public void DetailsShowTheLabelAndOpenItsSiteItsCategoryAndTheMethodology()
        {
            var page = OpenList();
            // A label with more than one category, so its category list has several entries to
            // pick the last from.
            page.FindByName<ListView>("ItemsListView").SelectedItem = Shown(page).First(i => i.ProductCategories.Count > 1);
            var details = (EcoLabelDetailPage)Phone.Top(app);
            var label = ((ItemDetailViewModel)details.BindingContext).Item;
            Phone.Find(details, label.Country);
            Phone.Find(details, label.Description);
            Assert.Equal(label.ImageNames.Length, details.FindByName<CarouselView>("CarouselImages").ItemsSource.Cast<object>().Count());

            // Only images with a gesture recognizer are tappable; the first opens the site and the
            // second the methodology.
            var images = Phone.All(details).OfType<Image>().Where(i => i.GestureRecognizers.Any()).ToList();
            // Opening a link prints open and the URI through the host's OpenUriAction. The
            // expected text passes SiteUrl through Uri so it matches Uri's own formatting, which
            // may add a trailing slash to a bare host.
            Assert.Equal("open " + new System.Uri(label.SiteUrl) + "\n", Phone.Printed(() => Phone.Tap(images[0])));

            var categories = details.FindByName<ListView>("CategoriesListView");
            var category = categories.ItemsSource.Cast<ProductCategory>().Last();
            // Choosing a category on the details opens a fresh list in which every row includes
            // that category; back returns to the details before the methodology image is tapped.
            categories.SelectedItem = category;
            var list = Assert.IsType<EcoLabelsPage>(Phone.Top(app));
            Assert.All(Shown(list), i => Assert.Contains(category, i.ProductCategories));
            app.MainPage.SendBackButtonPressed();

            Phone.Tap(images[1]);
            Assert.IsType<MethodologyPage>(Phone.Top(app));
        }

        [Fact]
        public void ANonEcoLabelsFullListButtonOpensTheList()
        {
            var app = Phone.Start();
            var store = DependencyService.Get<Services.IDataStore>();
            // Finds a label whose quality group is hidden; Single requires each label's group id
            // to match exactly one group.
            var hidden = store.GetEcoLabelsAsync().Result.First(l => store.GetQualityGroups().Single(g => g.Id == l.QualityGroupId).IsHidden);
            var page = new NonEcoLabelDetailPage(new ItemDetailViewModel(hidden));
            app.MainPage.Navigation.PushAsync(page);

            // Clicks the button whose text is the FullListOfEcolabs resource.
            Phone.Click(page, AppResources.FullListOfEcolabs);

            Assert.IsType<EcoLabelsPage>(Phone.Top(app));
        }
    }
}
