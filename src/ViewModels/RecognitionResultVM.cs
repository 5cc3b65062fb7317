using EcoLabelIntern.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using T = EcoLabelIntern.Resx.AppResources;

using Xamarin.Forms;
using Xamarin.Essentials;
using System.IO;

namespace EcoLabelIntern.ViewModels
{
  /// <summary>
  /// Shows the scanned photo beside up to four matching labels.
  /// </summary>
  public class RecognitionResultVM : BaseViewModel
  {
    private Byte[] _imageBytes;

    public ImageSource PhotoSource { get; set; }
    public EcoLabViewItem Item1 { get; set; }
    public EcoLabViewItem Item2 { get; set; }
    public EcoLabViewItem Item3 { get; set; }
    public EcoLabViewItem Item4 { get; set; }


    public RecognitionResultVM(Byte[] imageBytes, List<RecognitionResult> recognitionResults)
    {
      _imageBytes = imageBytes;

      Title = T.Scanner;

      // Each stream request gets a new MemoryStream over the same bytes, so the image can be
      // loaded more than once.
      PhotoSource = ImageSource.FromStream(() => new MemoryStream(imageBytes));

      var items = new List<EcoLabViewItem>();

      // Only the first four results are shown, in the order given; more are ignored, and the
      // slots of missing ones stay empty.
      // qual group
      var qualGrps = DataStore.GetQualityGroups();

      // Results should come best match first, since Item1 to Item4 follow the list order.
      foreach (RecognitionResult recognitionResult in recognitionResults.Take(4))
      {
        EcoLabel ecoLabel = DataStore.GetEcoLabel(recognitionResult.EcoLabelId);
        var item = new EcoLabViewItem(ecoLabel, qualGrps);
        // Overwrites with the full-size image taken from ImageNames[0] by the constructor.
        item.ImageSource = EcoLabelIntern.Utils.GetImageSource(item.ImageName, true);
        items.Add(item);
      }
      Item1 = items.ElementAtOrDefault(0);
      Item2 = items.ElementAtOrDefault(1);
      Item3 = items.ElementAtOrDefault(2);
      Item4 = items.ElementAtOrDefault(3);
    }


  }
}
