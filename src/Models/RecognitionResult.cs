namespace EcoLabelIntern.Models
{
  /// <summary>
  /// One match from a label photo scan, linked to label data through EcoLabelId.
  /// </summary>
  public class RecognitionResult
  {
    /// <summary>
    /// EcoLabel tag in EcoLabel Data
    /// </summary>
    public string Tag { get; set; }

    /// <summary>
    /// EcoLabel Id, from EcoLabel Data
    /// </summary>
    public string EcoLabelId { get; set; }

    /// <summary>
    /// EcoLabel Name, from EcoLabel Data
    /// </summary>
    public string EcoLabelName { get; set; }

    /// <summary>
    /// Recognition percent.
    /// </summary>
    public double RecognPercent { get; set; }

    /// <summary>
    /// True, if succsessfully found in UPC code list data.
    /// </summary>
    public bool IsUPCCode { get; set; }

    /// <summary>
    /// True, if succsessfully found in EAC code list data.
    /// </summary>
    public bool IsEACCode { get; set; }
  }
}
