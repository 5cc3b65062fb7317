/*
 * Checks what the app shows at start: the menu inside a NavigationPage, and a label list holding
 * exactly the embedded catalogue's labels outside hidden groups, in catalogue order.
 */
using System.Linq;
using System.Xml.Linq;
using EcoLabelIntern.ViewModels;
using EcoLabelIntern.Views;
using Xamarin.Forms;
using Xunit;

namespace EcoLabelIntern.Tests
{
    public class BuildTests
    {
        [Fact]
        public void AppStartsOnTheMenuInsideANavigationPage()
        {
            var app = Phone.Start();

            var navigation = Assert.IsType<NavigationPage>(app.MainPage);
            Assert.IsType<MainPage>(navigation.CurrentPage);
        }

        [Fact]
        public void EcolabelsOpensTheListOfTheCataloguesVisibleLabels()
        {
            var app = Phone.Start();
            var menu = Phone.Top(app);

            Phone.Tap((View)menu.FindByName<Label>("btnEcolabelsLabel").Parent);

            var page = Assert.IsType<EcoLabelsPage>(Phone.Top(app));
            var shown = page.FindByName<ListView>("ItemsListView").ItemsSource.Cast<EcoLabViewItem>().Select(i => i.Name);
            // Reads the catalogue straight from the app assembly's embedded resource, building the
            // expected names without the data store.
            var catalogue = XDocument.Load(typeof(App).Assembly.GetManifestResourceStream("EcoLabelIntern.EcolabelsResource.xml"));
            // A group counts as hidden only where its IsHidden element reads exactly true; a
            // missing element casts to null and leaves the group visible.
            var hiddenGroups = catalogue.Descendants("Group").Where(g => (string)g.Element("IsHidden") == "true").Select(g => g.Attribute("Id").Value).ToList();
            var visible = catalogue.Descendants("Ecolabel").Where(l => !hiddenGroups.Contains(l.Element("QualityGroupId").Value)).Select(l => l.Element("Name").Value);
            // Without a hidden group the filter would go unchecked; Assert.Equal then compares
            // both names and order.
            Assert.NotEmpty(hiddenGroups);
            Assert.Equal(visible, shown);
        }
    }
}
