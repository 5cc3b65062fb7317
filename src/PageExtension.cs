/*
 * Page helpers: one styles the app's navigation bar, the other reports a page-opening analytics
 * event named after the page's runtime type.
 */
using Xamarin.Forms;
using YandexMetricaPCL;

namespace EcoLabelIntern
{
    public static class PageExtension
    {
        public static void SetToolBars(this ContentPage page)
        {
            // Requires MainPage to be a NavigationPage; otherwise navPage is null and the next
            // line throws.
            var navPage = Application.Current.MainPage as NavigationPage;
            navPage.BarBackgroundColor = Color.Transparent;
            navPage.BarTextColor = Color.FromHex("#333333");
        }

        public static void SendOpeningTraceEvent(this ContentPage page, string info = "")
        {
            // A page of type FooPage reports "FooPage opening". Info is attached as a parameter
            // only when it is not blank.
            string eventName = page.GetType().Name + " opening";

            if (!string.IsNullOrWhiteSpace(info))
            {
                YandexMetrica.Implementation.ReportEvent(eventName,
                        new System.Collections.Generic.Dictionary<string, string>
                        {
                                                { "Info", info }
                        });
            }
            else
                YandexMetrica.Implementation.ReportEvent(eventName);
        }
    }
}
