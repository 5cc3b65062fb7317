/*
 * Tests how DataStore parses the catalogue XML. Most tests write a small catalogue with the one
 * quality group in Group into Phone.LocalFolder under the default file name, then read it through
 * a new DataStore. They cover a missing required element, defaults for optional ones, case in rec
 * tags and the culture-dependent file name.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using EcoLabelsPro.Services;
using Xamarin.Forms;
using Xunit;

namespace EcoLabelIntern.Tests
{
    public class DataStoreTests
    {
        const string Group = "<Group Id='1'><Name>G</Name><Description>D</Description><Image>g.png</Image></Group>";

        static void WriteLocalCatalogue(string fileName, string ecolabels)
            => File.WriteAllText(Path.Combine(Phone.LocalFolder, fileName), $"<Info><QualityGroups>{Group}</QualityGroups><Ecolabels>{ecolabels}</Ecolabels></Info>");

        [Fact]
        public async System.Threading.Tasks.Task AMissingRequiredElementThrowsAndTheNextReadParsesAgain()
        {
            Phone.Start();
            var store = new DataStore();
            WriteLocalCatalogue(Utils.strDefaultResourceFileName, "<Ecolabel Id='1'><Descr>D</Descr><SiteUrl>u</SiteUrl></Ecolabel>");

            // A label without Name fails with NullReferenceException. The same store then reads
            // the corrected file, so a failed parse leaves the store able to parse again.
            await Assert.ThrowsAsync<NullReferenceException>(() => store.GetEcoLabelsAsync());

            WriteLocalCatalogue(Utils.strDefaultResourceFileName, "<Ecolabel Id='1'><Name>N</Name><Descr>D</Descr><SiteUrl>u</SiteUrl></Ecolabel>");
            Assert.Equal("N", store.GetEcoLabel("1").Name);
        }

        [Fact]
        public void OptionalElementsDefault()
        {
            Phone.Start();
            WriteLocalCatalogue(Utils.strDefaultResourceFileName, "<Ecolabel Id='7'><Name>N</Name><Descr>D</Descr><SiteUrl>u</SiteUrl></Ecolabel>");
            var store = new DataStore();

            // Label 7 carries only Name, Descr and SiteUrl, so every optional field takes its
            // default: null texts, false flags and empty lists; with no rec tags, no lookup
            // matches.
            var label = store.GetEcoLabel("7");

            Assert.Null(label.Provider);
            Assert.Null(label.RecTag);
            Assert.Null(label.QualityGroupId);
            Assert.False(label.IsRecommended);
            Assert.False(label.IsHidden);
            Assert.Empty(label.ProductCatIds);
            Assert.Empty(label.ImageNames);
            Assert.False(store.GetQualityGroups().Single().IsHidden);
            Assert.Null(store.GetByRecTag("anything"));
        }

        [Fact]
        public void GetByRecTagIgnoresCase()
        {
            Phone.Start();
            var store = new DataStore();
            // Same checks that both spellings return the one loaded instance, not an equal copy.
            var label = store.GetEcoLabelsAsync().Result.First(l => l.RecTag != null);

            Assert.Same(label, store.GetByRecTag(label.RecTag.ToUpperInvariant()));
            Assert.Same(label, store.GetByRecTag(label.RecTag.ToLowerInvariant()));
        }

        [Fact]
        public void ACultureWithoutItsOwnCatalogueReadsTheDefaultOne()
        {
            Phone.Start();
            var localize = DependencyService.Get<ILocalize>();
            var culture = CultureInfo.CurrentUICulture;
            try
            {
                // en-GB maps to the default file name and de-DE to the _de one; a DataStore built
                // under de-DE must still return categories.
                localize.SetLocale(new CultureInfo("en-GB"));
                Assert.Equal("EcolabelsResource.xml", Utils.GetFileNameWithLocale());
                localize.SetLocale(new CultureInfo("de-DE"));
                Assert.Equal("EcolabelsResource_de.xml", Utils.GetFileNameWithLocale());

                Assert.NotEmpty(new DataStore().GetProductCategories());
            }
            finally
            {
                // HostLocalize.SetLocale also sets DefaultThreadCurrentUICulture, a process-wide
                // default, so the old culture is restored even when an assertion fails, keeping
                // other tests on it.
                localize.SetLocale(culture);
            }
        }
    }
}
