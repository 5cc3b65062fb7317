/*
 * Loads all labels into a master list and shows a filtered view of it in Items. Loading asks the
 * data store for quality groups, categories and labels, builds one EcoLabViewItem per label and
 * keeps only those whose group is not hidden. FillItems then applies the search text, the
 * recommended flag and the product category filter, in that order, each narrowing the result of
 * the one before. ResetItems and FilterItems rebuild Items from the master list as well, so a load
 * has to finish before any of them shows anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using EcoLabelIntern.Models;
using T = EcoLabelIntern.Resx.AppResources;

namespace EcoLabelIntern.ViewModels
{
  public class EcoLabelsViewModel : BaseViewModel
  {
    public ObservableCollection<EcoLabViewItem> Items { get; set; }
    public static readonly string constAllCategories = T.AllCategories;
    public static readonly string constProductCategory = T.ProductCategory;

    public string SearchString { get; set; }
    public Command LoadItemsCommand { get; set; }
    public bool RecommendedOnly { get; set; }
    private string _productCategory = constProductCategory;
    public string ProductCategory
    {
      get { return _productCategory; }
      set
      {
        _productCategory = value;
        OnPropertyChanged(nameof(ProductCategory));
      }
    }

    public EcoLabelsViewModel()
    {
      Title = T.ApplicationTitle;
      Items = new ObservableCollection<EcoLabViewItem>();

      // The lambda wraps the async load so the command can start it; exceptions inside the load
      // are caught and reported there.
      LoadItemsCommand = new Command(async () => await ExecuteLoadItemsCommand());
    }


    // all items
    private List<EcoLabViewItem> allItems = new List<EcoLabViewItem>();


    async Task ExecuteLoadItemsCommand()
    {
      // A second call while a load is still running returns at once, so two loads never clear and
      // fill the lists together.
      if (IsBusy)
      {
        return;
      }

      IsBusy = true;

      try
      {
        Items.Clear();
        allItems.Clear();

        // initialize all items ...
        var grps = DataStore.GetQualityGroups();
        var prodCats = DataStore.GetProductCategories();
        IEnumerable<EcoLabel> items = await DataStore.GetEcoLabelsAsync();
        foreach (EcoLabel item in items)
        {
          EcoLabViewItem vmi = new EcoLabViewItem(item, grps, prodCats);
          // IsHidden comes from the label's quality group, so every label in a hidden group is
          // dropped here.
          if (!vmi.IsHidden)
          {
            allItems.Add(vmi);
          }
        }

        // update displayed items
        FillItems();

      }
      catch (Exception e)
      {
        // A failed load is reported and leaves Items and allItems as far as they got; IsBusy is
        // still reset by finally.
        Microsoft.AppCenter.Crashes.Crashes.TrackError(e, new Dictionary<String, String> { { "location", "Load eco-labels" } });
        return;
      }
      finally
      {
        IsBusy = false;
      }
    }

    public void ResetItems()
    {
      Items.Clear();
      Items.AddRange(allItems);
    }

    /// <summary>
    /// With no filter set, all loaded items are shown. Example: SearchString "eco" with
    /// RecommendedOnly true keeps only recommended items whose name contains "eco" in any letter
    /// case.
    /// </summary>
    public void FillItems()
    {
      List<EcoLabViewItem> filt = allItems;

      if (!string.IsNullOrWhiteSpace(SearchString))
        filt = allItems.FindAll(it => it.Name.ToLower().Contains(SearchString.ToLower()));

      if (RecommendedOnly)
        filt = filt.FindAll(it => it.IsRecommended);

      // The two placeholder texts count as no choice, so picking all categories or leaving the
      // default text shows items of every category; otherwise an item must have a category whose
      // Name equals the chosen text.
      if (!string.IsNullOrWhiteSpace(ProductCategory) && ProductCategory != constAllCategories && ProductCategory != constProductCategory)
        filt = filt.FindAll(it => IsInProdCategory(it.ProductCategories, ProductCategory));

      Items.Clear();

      Items.AddRange(filt);
    }

    private bool IsInProdCategory(IEnumerable<ProductCategory> categors, string prodCatName)
    {
      if (categors.FirstOrDefault(pc => pc.Name == prodCatName) == null)
        return false;
      return true;
    }

    /// <summary>
    /// Setting the placeholder text and showing every loaded item clears the category filter and
    /// also ignores any search text and the recommended flag.
    /// </summary>
    internal void SetDefaultCategory()
    {
      ProductCategory = constProductCategory;
      ResetItems();
    }

    /// <summary>
    /// Matches names only, ignoring RecommendedOnly and ProductCategory, and does not store
    /// nameFilter in SearchString.
    /// </summary>
    public void FilterItems(string nameFilter)
    {
      var filtered = allItems.FindAll(it => it.Name.ToLower().Contains(nameFilter.ToLower()));

      Items.Clear();
      Items.AddRange(filtered);

    }




  }
}
