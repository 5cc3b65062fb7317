/*
 * Loads the quality groups for the method screen, fills each group's image from its image name,
 * and exposes five of them by fixed id.
 */
using System.Linq;

using Xamarin.Essentials;
using T = EcoLabelIntern.Resx.AppResources;
using EcoLabelIntern.Models;
using System.Collections.Generic;

namespace EcoLabelIntern.ViewModels
{
  public class MethodViewModel : BaseViewModel
  {

    public QualityGroup QgEcolType1 { get; set; }
    public QualityGroup QgEcolType1Like { get; set; }
    public QualityGroup QgSocLab { get; set; }
    public QualityGroup QgInfLab { get; set; }
    public QualityGroup QgNonEcoLab { get; set; }


    public MethodViewModel()
    {
      Title = T.MethodPageTitle;

      IEnumerable<QualityGroup> qgs = DataStore.GetQualityGroups();
      foreach (QualityGroup qg in qgs)
      {
        qg.ImageSource = EcoLabelIntern.Utils.GetImageSource(qg.ImageName);
      }

      // Groups are picked by id "1" to "5"; when the store has no group with one of these ids,
      // that property is null.
      QgEcolType1 = qgs.FirstOrDefault(qg => qg.Id == "1");
      QgEcolType1Like = qgs.FirstOrDefault(qg => qg.Id == "2");
      QgSocLab = qgs.FirstOrDefault(qg => qg.Id == "3");
      QgInfLab = qgs.FirstOrDefault(qg => qg.Id == "4");
      QgNonEcoLab = qgs.FirstOrDefault(qg => qg.Id == "5");
    }


  }
}
