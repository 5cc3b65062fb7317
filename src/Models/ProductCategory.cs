/*
 * A product category; view models fill ImageSource from ImageName and match labels to it by Id or
 * Name.
 */
using Xamarin.Forms;

namespace EcoLabelIntern.Models
{
  public class ProductCategory
  {
    public string Id { get; set; }
    public string Name { get; set; }
    public bool IsDefault { get; set; }
    public string ImageName { get; set; }
    public ImageSource ImageSource { get; set; }
  }
}
