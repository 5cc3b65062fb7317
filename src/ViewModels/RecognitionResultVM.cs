using EcoLabelIntern.Models;
using System;
using System.Collections.Generic;
using T = EcoLabelIntern.Resx.AppResources;

using Xamarin.Forms;
using Xamarin.Essentials;
using System.IO;

namespace EcoLabelIntern.ViewModels
{
  /// <summary>
  /// Shows the scanned photo beside the top four matching labels.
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

      // Only the first four results are shown, in the order given; more are ignored, fewer throw
      // below.
      if (recognitionResults.Count >= 4)
      {
        // qual group
        var qualGrps = DataStore.GetQualityGroups();

        // Results should come best match first, since Item1 to Item4 follow the list order.
        EcoLabel ecoLabel = DataStore.GetEcoLabel(recognitionResults[0].EcoLabelId);
        Item1 = new EcoLabViewItem(ecoLabel, qualGrps);
        // Overwrites with the full-size image taken from ImageNames[0] by the constructor.
        Item1.ImageSource = EcoLabelIntern.Utils.GetImageSource(Item1.ImageName, true);

        ecoLabel = DataStore.GetEcoLabel(recognitionResults[1].EcoLabelId);
        Item2 = new EcoLabViewItem(ecoLabel, qualGrps);
        Item2.ImageSource = EcoLabelIntern.Utils.GetImageSource(Item2.ImageName, true);

        ecoLabel = DataStore.GetEcoLabel(recognitionResults[2].EcoLabelId);
        Item3 = new EcoLabViewItem(ecoLabel, qualGrps);
        Item3.ImageSource = EcoLabelIntern.Utils.GetImageSource(Item3.ImageName, true);

        ecoLabel = DataStore.GetEcoLabel(recognitionResults[3].EcoLabelId);
        Item4 = new EcoLabViewItem(ecoLabel, qualGrps);
        Item4.ImageSource = EcoLabelIntern.Utils.GetImageSource(Item4.ImageName, true);
      }
      else
      {
        throw new ArgumentException($"RecognitionResult has to recieve 4 results, but recieves {recognitionResults.Count}");
      }
    }


  }
}
