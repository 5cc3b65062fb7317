/*
 * Drives the About screen of a freshly started app and checks where each of its entries leads: the
 * four info pages, the license popup, the recommended-label lists reached from Guide and
 * Methodology, the quality groups, the How-to-use steps and the contact mail link. Every test
 * begins with OpenAbout, which replaces the shared app field, so the pages found through Phone.Top
 * always belong to the app that test started.
 */
using System.Linq;
using EcoLabelIntern.Resx;
using EcoLabelIntern.ViewModels;
using EcoLabelIntern.Views;
using Rg.Plugins.Popup;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;

namespace EcoLabelIntern.Tests
{
    public class InfoPagesTests
    {
        /// <summary>
        /// Set by OpenAbout and read through Phone.Top, so it always refers to the most recently
        /// started app.
        /// </summary>
        static App app;

        static AboutPage OpenAbout()
        {
            app = Phone.Start();
            // The tap goes to the parent view of the found About text, not to the text element
            // itself.
            Phone.Tap(Phone.Find(Phone.Top(app), AppResources.About).Parent as View);
            return Assert.IsType<AboutPage>(Phone.Top(app));
        }

        [Fact]
        public void AboutOpensGuideHowToUseMethodologyAndContact()
        {
            var about = OpenAbout();
            var pages = new (string, System.Type)[]
            {
                (AppResources.GuideTitle, typeof(GuidePage)),
                (AppResources.HowToUseTitle, typeof(HowToUsePage)),
                (AppResources.MethodPageTitle, typeof(MethodologyPage)),
                (AppResources.ContactUsTitle, typeof(ContactPage)),
            };
            // After each page is checked, the back button returns to About, so every title is
            // looked up on the same about page object.
            foreach (var (text, type) in pages)
            {
                Phone.Tap(Phone.Find(about, text));
                Assert.IsType(type, Phone.Top(app));
                app.MainPage.SendBackButtonPressed();
            }
        }

        [Fact]
        public void TheLicenseAgreementPopupClosesByItsButtonBackAndATapOutside()
        {
            var about = OpenAbout();
            // A local helper used three times. Each call taps the entry again and requires exactly
            // one popup on the stack, which also proves that the previous close emptied it.
            LicAggrPage Open()
            {
                Phone.Tap(Phone.Find(about, AppResources.LicenseAgreement));
                return Assert.IsType<LicAggrPage>(PopupNavigation.Instance.PopupStack.Single());
            }

            Phone.All(Open()).OfType<Button>().Single().SendClicked();
            Assert.Empty(PopupNavigation.Instance.PopupStack);
            Open();
            // The back press must be reported as handled by the popup, and the stack must then be
            // empty.
            Assert.True(Popup.SendBackPressed());
            Assert.Empty(PopupNavigation.Instance.PopupStack);
            Open().SendBackgroundClick();
            Assert.Empty(PopupNavigation.Instance.PopupStack);
        }

        [Fact]
        public void GuideAndMethodologyOpenTheRecommendedLabels()
        {
            // OpenAbout runs inside the loop, so each title is checked on a new app rather than
            // after navigating back.
            foreach (var title in new[] { AppResources.GuideTitle, AppResources.MethodPageTitle })
            {
                Phone.Tap(Phone.Find(OpenAbout(), title));
                Phone.Click(Phone.Top(app), AppResources.RecommEcolabels);

                var items = ((EcoLabelsViewModel)Phone.Top(app).BindingContext).Items;
                Assert.NotEmpty(items);
                // An empty list would pass Assert.All trivially, which is why the NotEmpty check
                // comes first.
                Assert.All(items, i => Assert.True(i.IsRecommended));
            }
        }

        [Fact]
        public void MethodologyShowsTheFiveQualityGroups()
        {
            var about = OpenAbout();
            Phone.Tap(Phone.Find(about, AppResources.MethodPageTitle));
            var page = Phone.Top(app);

            var groups = DependencyService.Get<Services.IDataStore>().GetQualityGroups().ToList();
            Assert.Equal(5, groups.Count);
            // All five group descriptions are looked up on the page, but only the first two group
            // names are.
            Assert.All(groups, g => Phone.Find(page, g.Description));
            Phone.Find(page, groups[0].Name);
            Phone.Find(page, groups[1].Name);
        }

        [Fact]
        public void HowToUseShowsItsThreeStepsInOrder()
        {
            var about = OpenAbout();
            Phone.Tap(Phone.Find(about, AppResources.HowToUseTitle));

            // The steps are read from the ItemsSource of the carousel named CarouselHowTo, not
            // from rendered views.
            var steps = Phone.Top(app).FindByName<CarouselView>("CarouselHowTo").ItemsSource.Cast<HowToUsePageInfo>();

            // Sequence equality also fixes the order (step one, two, three) for both the titles
            // and the texts.
            Assert.Equal(new[] { AppResources.HowToUseP1Title, AppResources.HowToUseP2Title, AppResources.HowToUseP3Title }, steps.Select(s => s.Title));
            Assert.Equal(new[] { AppResources.HowToUseP1, AppResources.HowToUseP2, AppResources.HowtoUseP3 }, steps.Select(s => s.Text));
        }

        [Fact]
        public void ContactsAddressOpensAMail()
        {
            var about = OpenAbout();
            Phone.Tap(Phone.Find(about, AppResources.ContactUsTitle));
            // The address is the only label on the contact page that carries a gesture recognizer.
            var address = Phone.All(Phone.Top(app)).OfType<Label>().Single(l => l.GestureRecognizers.Any());

            // Tapping it must print exactly one line: the mailto command built from the label's
            // own text.
            Assert.Equal("open mailto:" + address.Text + "\n", Phone.Printed(() => Phone.Tap(address)));
            Assert.EndsWith(".example.org", address.Text);
        }
    }
}
