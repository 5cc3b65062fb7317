/*
 * A label type's id and name, which EcoLabViewItem wraps as a type entry.
 */
namespace EcoLabelIntern.Models
{
  public class EcoLabelType
  {
    public string Name { get; set; }
    public string Id { get; set; }
  }
}
