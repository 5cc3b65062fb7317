/*
 * A quality group; its IsHidden flag keeps member labels out of the list, and view models fill
 * ImageSource from ImageName.
 */
using Xamarin.Forms;

namespace EcoLabelIntern.Models
{
  public class QualityGroup
  {
    public string Id { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public string ImageName { get; set; }
    public ImageSource ImageSource { get; set; }
    public bool IsHidden { get; set; }
  }
}
