using System.Collections.ObjectModel;
using EcoLabelIntern.Models;
using T = EcoLabelIntern.Resx.AppResources;

namespace EcoLabelIntern.ViewModels
{
  /// <summary>
  /// The categories to filter the label list by: "All categories" first, then the data store's.
  /// </summary>
  public class CategoriesViewModel : BaseViewModel
  {
    public ObservableCollection<ProductCategory> Items { get; } = new ObservableCollection<ProductCategory>();

    public ProductCategory SelectedCategory { get; set; }

    public CategoriesViewModel()
    {
      Title = T.CatPageTitle;
      Items.Add(new ProductCategory { Name = T.AllCategories, IsDefault = true });
      foreach (ProductCategory category in DataStore.GetProductCategories())
      {
        category.ImageSource = EcoLabelIntern.Utils.GetImageSource(category.ImageName);
        Items.Add(category);
      }
    }
  }
}
