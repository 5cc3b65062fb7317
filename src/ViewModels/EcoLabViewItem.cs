/*
 * Turns a label or label type into one entry for the label views. The constructor chosen sets what
 * is filled in: the three-argument one builds a full list entry with its product categories, the
 * two-argument one builds a recognition-result entry from the first image name, and the type
 * constructor makes an entry with IsType set. Quality group lookups copy the group's image and
 * IsHidden flag onto the entry.
 */
using EcoLabelIntern.Models;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace EcoLabelIntern.ViewModels
{
  /// <summary>
  /// Represents item in Item Tree
  /// </summary>
  public class EcoLabViewItem
  {
    public string Id { get; set; }
    public string Name { get; set; }
    public bool IsRecommended { get; set; }
    public List<ProductCategory> ProductCategories { get; set; } = new List<ProductCategory>();

    public bool IsType { get; set; }
    public bool IsItem { get { return !IsType; } }

    public object Source { get; set; }

    public string ImageName { get; set; }
    public ImageSource ImageSource { get; set; }

    public bool IsHidden { get; set; }
    public ImageSource GroupImageSource { get; set; }

    /// <summary>
    /// Builds a list entry; ProductCatIds must not be null, and each id's category is looked up by
    /// Id in the given categories and added in the order of the ids.
    /// </summary>
    public EcoLabViewItem(EcoLabel ecoLabel, IEnumerable<QualityGroup> qualityGroups, IEnumerable<ProductCategory> productCategories)
    {
      Id = ecoLabel.Id;
      Name = ecoLabel.Name;
      IsType = false;
      Source = ecoLabel;
      IsRecommended = ecoLabel.IsRecommended;
      ImageName = ecoLabel.SmallImageFileName;
      ImageSource = EcoLabelIntern.Utils.GetImageSource(ImageName, false);


      // GroupImageSource and IsHidden are set only when the label names a group and a group with
      // that Id exists; otherwise IsHidden stays false and the entry is shown.
      if (!string.IsNullOrWhiteSpace(ecoLabel.QualityGroupId))
      {
        var group = qualityGroups.FirstOrDefault(g => g.Id == ecoLabel.QualityGroupId);
        if (group != null)
        {
          GroupImageSource = EcoLabelIntern.Utils.GetImageSource(group.ImageName);
          IsHidden = group.IsHidden;
        }
      }

      foreach (string prCatId in ecoLabel.ProductCatIds)
      {
        var ci = productCategories.FirstOrDefault(pc => pc.Id == prCatId);
        ProductCategories.Add(ci);
      }
    }

    /// <summary>
    /// Leaves ImageSource unset for the caller to fill, and expects ImageNames to have at least one
    /// entry because the first one is used.
    /// </summary>
    public EcoLabViewItem(EcoLabel ecoLabel, IEnumerable<QualityGroup> qualityGroups)
    {
      Id = ecoLabel.Id;
      Name = ecoLabel.Name;

      ImageName = ecoLabel.ImageNames[0];
      Source = ecoLabel;

      if (!string.IsNullOrWhiteSpace(ecoLabel.QualityGroupId))
      {
        var group = qualityGroups.FirstOrDefault(g => g.Id == ecoLabel.QualityGroupId);
        if (group != null)
        {
          GroupImageSource = EcoLabelIntern.Utils.GetImageSource(group.ImageName);
          IsHidden = group.IsHidden;

        }
      }
    }

    /// <summary>
    /// Empty ImageName, as a type has no image of its own.
    /// </summary>
    public EcoLabViewItem(EcoLabelType ecoLabelType)
    {
      Id = ecoLabelType.Id;
      Name = ecoLabelType.Name;
      IsType = true;
      Source = ecoLabelType;

      ImageName = "";
    }
  }
}
