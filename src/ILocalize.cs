/*
 * Lets callers read and set the culture used for localized text.
 */
namespace EcoLabelIntern
{
  public interface ILocalize
  {
    System.Globalization.CultureInfo GetCurrentCultureInfo();
    void SetLocale(System.Globalization.CultureInfo ci);
  }
}
