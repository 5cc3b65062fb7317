/*
 * Gives view models labels, quality groups and product categories, looks up a label by id or
 * recognition tag, and can be reset to an uninitialized state.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using EcoLabelIntern.Models;

namespace EcoLabelIntern.Services
{
  /// <summary>
  /// Date interface providing data for Application.
  /// </summary>
  public interface IDataStore
  {
    EcoLabel GetEcoLabel(string id);
    Task<IEnumerable<EcoLabel>> GetEcoLabelsAsync();

    IEnumerable<QualityGroup> GetQualityGroups();

    IEnumerable<ProductCategory> GetProductCategories();

    EcoLabel GetByRecTag(string recTag);

    void SetUninitialized();


  }
}
