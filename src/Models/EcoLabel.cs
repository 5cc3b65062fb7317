/*
 * Holds one eco-label's data: its text, images, recommendation flag and tag, and the ids that view
 * models resolve to product categories and a quality group.
 */
namespace EcoLabelIntern.Models
{
  public class EcoLabel
  {
    public string Name { get; set; }
    public string Description { get; set; }
    public string Provider { get; set; }
    public string SiteUrl { get; set; }
    public string SmallImageFileName { get; set; }
    public string Id { get; set; }
    public string[] ImageNames { get; set; }
    public string RecTag { get; set; }
    public bool IsRecommended { get; set; }
    public string[] ProductCatIds { get; set; }
    public string QualityGroupId { get; set; }
    public string Country { get; set; }
    public bool IsHidden { get; set; }

  }
}
