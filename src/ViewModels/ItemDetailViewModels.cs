/*
 * Prepares one label for its detail screen. The constructor builds an ImageInfo for each image
 * name, each holding a link back to this view model, then looks up the label's quality group to
 * take its image and IsHidden flag. It then resolves each product category id through the data
 * store, fills that category's image and adds it to Categories.
 */
using System.Collections.Generic;
using System.Linq;
using EcoLabelIntern.Models;

using Xamarin.Forms;

namespace EcoLabelIntern.ViewModels
{
  public class ItemDetailViewModel : BaseViewModel
  {
    public EcoLabel Item { get; set; }

    public IEnumerable<ImageInfo> Images { get; }

    public ImageSource MainImage { get; }

    public ImageSource QualGroupImageSource { get; set; }

    public bool IsHidden { get; set; }

    public bool HasManyImages { get; set; }


    public List<ProductCategory> Categories { get; set; } = new List<ProductCategory>();

    public ItemDetailViewModel(EcoLabel item)
    {
      Title = item.Name;
      Item = item;

      Images = InitImages(item.ImageNames);

      // qual group
      if (!string.IsNullOrWhiteSpace(item.QualityGroupId))
      {
        // Group data is filled only when the label names a group id that the store returns.
        var qualGrp = DataStore.GetQualityGroups().FirstOrDefault(qg => qg.Id == item.QualityGroupId);
        if (qualGrp != null)
        {
          IsHidden = qualGrp.IsHidden;
          QualGroupImageSource = EcoLabelIntern.Utils.GetImageSource(qualGrp.ImageName);
        }
      }

      // product categories
      var prodCats = DataStore.GetProductCategories();
      foreach (string pcId in item.ProductCatIds)
      {
        var ci = prodCats.FirstOrDefault(pc => pc.Id == pcId);

        // The image is set on the category object returned by the store, not on a copy made here.
        ci.ImageSource = EcoLabelIntern.Utils.GetImageSource(ci.ImageName);

        Categories.Add(ci);
      }

      // True when the label has at least two images, e.g. two names give true and one gives false.
      HasManyImages = item.ImageNames.Length > 1;

    }

    private IEnumerable<ImageInfo> InitImages(string[] imageNames)
    {
      var res = new List<ImageInfo>();

      foreach (string imgName in imageNames)
      {
        res.Add(new ImageInfo(this) { ImgName = imgName, ImageSource = EcoLabelIntern.Utils.GetImageSource(imgName, true) });
      }

      return res;
    }
  }


  public class ImageInfo
  {
    public ImageInfo(ItemDetailViewModel parent)
    {
      ParentModel = parent;
    }

    public ItemDetailViewModel ParentModel { get; set; }

    public string ImgName { get; set; }
    public ImageSource ImageSource { get; set; }
  }
}
