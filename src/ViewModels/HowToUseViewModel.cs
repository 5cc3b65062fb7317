/*
 * Gives the how-to-use screen its title and three fixed pages, each holding a localized title and
 * text, an image loaded by file name, and its page number. The pages are added once in the
 * constructor, in the order they are numbered.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using T = EcoLabelIntern.Resx.AppResources;

namespace EcoLabelIntern.ViewModels
{
  public class HowToUseViewModel : BaseViewModel
  {
    public System.Collections.ObjectModel.ObservableCollection<HowToUsePageInfo> Pages { get; set; }

    public HowToUseViewModel()
    {
      Title = T.HowToUseTitle;

      Pages = new System.Collections.ObjectModel.ObservableCollection<HowToUsePageInfo>();
      // Number goes up with the position of each page: 1, 2, then 3.
      Pages.Add(new HowToUsePageInfo { Title = T.HowToUseP1Title, ImageSource = EcoLabelIntern.Utils.GetImageSource("HowToUseScan.png"), Text = T.HowToUseP1, Number = 1 });
      Pages.Add(new HowToUsePageInfo { Title = T.HowToUseP2Title, ImageSource = EcoLabelIntern.Utils.GetImageSource("HowToUseEcolab.png"), Text = T.HowToUseP2, Number = 2 });
      Pages.Add(new HowToUsePageInfo { Title = T.HowToUseP3Title, ImageSource = EcoLabelIntern.Utils.GetImageSource("HowToUseList.png"), Text = T.HowtoUseP3, Number = 3 });
    }

  }

  public class HowToUsePageInfo
  {
    public ImageSource ImageSource { get; set; }
    public string Text { get; set; }
    public string Title { get; set; }
    public int Number { get; set; }
  }

}
