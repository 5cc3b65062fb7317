/*
 * Checks the scan flow: the menu button opens the camera, a photo handed to it is sent to a
 * prediction server started by the tests, and the page that follows depends on how that server's
 * references score the photo. ScanTests uses reference bitmaps from the tags folder.
 * RecognitionManagerTests writes synthetic 100-byte references whose scores it controls exactly,
 * and drives RecognitionManager both directly and through the app. The prediction URL goes through
 * an environment variable that is set before Phone.Start, and the shared CrossPermissions flag is
 * always restored.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EcoLabelIntern.Models;
using EcoLabelIntern.Resx;
using EcoLabelIntern.Views;
using Plugin.Permissions;
using Xamarin.Forms;
using Xunit;

namespace EcoLabelIntern.Tests
{
    public class ScanTests
    {
        /// <summary>
        /// The base URL returned by StartServer is extended with the prediction path that the app
        /// requests.
        /// </summary>
        static readonly string Prediction = Phone.StartServer() + "customvision/v2.0/Prediction/project/image";
        static App app;

        /// <summary>
        /// Reference bitmaps are read from the tags folder next to the test assembly.
        /// </summary>
        static byte[] Reference(string tag) => File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "tags", tag + ".bmp"));

        /// <summary>
        /// The blank background that every reference is drawn on.
        /// </summary>
        static byte[] Background()
        {
            var photo = Reference("FSC");
            // Every byte from offset 54 onward, that is everything after a standard 54-byte BMP
            // header, is set to 255. The header stays valid while the pixel data becomes uniform.
            Array.Fill(photo, (byte)255, 54, photo.Length - 54);
            return photo;
        }

        static CameraPage OpenCamera(string predictionUrl = null)
        {
            // A null argument falls back to the working test server, and passing a URL lets a test
            // aim the app elsewhere. The variable is set before Phone.Start, so the new app is
            // created with it.
            Environment.SetEnvironmentVariable("ECOLABELS_PREDICTION_URL", predictionUrl ?? Prediction);
            app = Phone.Start();
            Phone.Tap(Phone.Top(app), "ButtonScanerLayout");
            // The camera must be the single modal page; any other modal page fails the test here.
            return Assert.IsType<CameraPage>(app.MainPage.Navigation.ModalStack.Single());
        }

        static Page Scan(byte[] photo)
        {
            var camera = OpenCamera();
            // The menu is captured before the photo is set, so the wait below ends only once
            // recognition has navigated away from it.
            var menu = Phone.Top(app);
            camera.SetPhotoResult(photo);
            Phone.WaitFor(() => Phone.Top(app) != menu);
            return Phone.Top(app);
        }

        [Fact]
        public void OneMatchOpensItsDetailsAndAHiddenGroupsMatchTheNonEcoLabelPage()
        {
            var details = Assert.IsType<EcoLabelDetailPage>(Scan(Reference("FSC")));
            Assert.Equal("FSC", details.Title);

            var hidden = Assert.IsType<NonEcoLabelDetailPage>(Scan(Reference("GreenDot")));
            Assert.Equal("Green Dot", hidden.Title);
        }

        [Fact]
        public void NoMatchOpensNotRecognizedWhoseButtonsOpenTheListAndContact()
        {
            // A seeded Random produces the same 4000 noise bytes on every run, which keeps the
            // no-match result reproducible.
            var photo = new byte[4000];
            new Random(1).NextBytes(photo);

            var page = Assert.IsType<NotRecognizedPage>(Scan(photo));

            Phone.Click(page, AppResources.ContactUsButton);
            Assert.IsType<ContactPage>(Phone.Top(app));
            app.MainPage.SendBackButtonPressed();
            Phone.Click(page, AppResources.FullListOfEcolabs);
            Assert.IsType<EcoLabelsPage>(Phone.Top(app));
        }

        [Fact]
        public void SeveralMatchesShowTheFirstFourLabelsWithoutTheEacMarkAndATapOpensOne()
        {
            var page = Assert.IsType<DisplayRecognitionResult>(Scan(Background()));

            var names = Phone.All(page).OfType<Label>().Select(l => l.Text).ToList();
            var labels = DependencyService.Get<Services.IDataStore>().GetEcoLabelsAsync().Result.Select(l => l.Name);
            // The page also shows other texts, so only those that are catalogue label names count,
            // and exactly four must remain.
            Assert.Equal(4, names.Intersect(labels).Count());

            // Tapping the parent of the last shown name must open a page titled with that name.
            Phone.Tap((View)Phone.Find(page, names.Intersect(labels).Last()).Parent);
            Assert.Equal(names.Intersect(labels).Last(), Phone.Top(app).Title);
        }

        [Fact]
        public void TheEacMarkOpensItsPageWhoseButtonsWork()
        {
            var page = Assert.IsType<EACPage>(Scan(Reference("EAC")));

            Phone.Click(page, AppResources.FullListOfEcolabs);
            Assert.IsType<EcoLabelsPage>(Phone.Top(app));
            app.MainPage.SendBackButtonPressed();
            Phone.Click(page, AppResources.HowToUseButton);
            Assert.IsType<HowToUsePage>(Phone.Top(app));
            app.MainPage.SendBackButtonPressed();
            ((IMenuItemController)page.ToolbarItems.Single()).Activate();
            Assert.IsType<MainPage>(Phone.Top(app));
            Assert.IsType<CameraPage>(app.MainPage.Navigation.ModalStack.Single());
        }

        [Fact]
        public void CancelOrBackLeavesTheCameraForTheMenuWithTheOverlayHidden()
        {
            OpenCamera().Cancel();
            var menu = Assert.IsType<MainPage>(Phone.Top(app));
            Assert.Empty(app.MainPage.Navigation.ModalStack);
            // The scanning overlay on the menu must be hidden after leaving the camera.
            Assert.False(menu.FindByName<ContentView>("ScanningProcBar").IsVisible);

            OpenCamera().GoBack();
            Assert.Empty(app.MainPage.Navigation.ModalStack);
        }

        [Fact]
        public void ARefusedCameraPermissionOpensNoCamera()
        {
            app = Phone.Start();
            // DenyRequests is a process-wide flag. It is reset in finally even when an assertion
            // fails, so other tests can still open the camera.
            CrossPermissions.Current.DenyRequests = true;
            try
            {
                Phone.Tap(Phone.Top(app), "ButtonScanerLayout");
                Assert.Empty(app.MainPage.Navigation.ModalStack);
            }
            finally
            {
                CrossPermissions.Current.DenyRequests = false;
            }
        }

        [Fact]
        public void AFailedRequestShowsTheAlertAndStaysOnTheMenu()
        {
            // This prediction URL is expected to fail, so the app reports AlertNoRecInfo instead
            // of navigating.
            var camera = OpenCamera("http://127.0.0.1:1/image");
            var menu = (MainPage)Phone.Top(app);
            var overlay = menu.FindByName<ContentView>("ScanningProcBar");

            // The alert text must be printed while the photo is processed. Afterwards the overlay
            // must be hidden and the same menu must still be on top.
            Phone.Printed(() => camera.SetPhotoResult(Reference("FSC")), AppResources.AlertNoRecInfo);

            Assert.False(overlay.IsVisible);
            Assert.Same(menu, Phone.Top(app));
        }

        [Fact]
        public void TheResultsPageShowsTwoOrThreeResultsAndAnEmptySlotOpensNothing()
        {
            app = Phone.Start();
            // Two catalogue labels are turned into recognition results, so the results page gets
            // two filled slots out of four.
            var labels = DependencyService.Get<Services.IDataStore>().GetEcoLabelsAsync().Result.Take(2)
                .Select(l => new RecognitionResult { Tag = l.RecTag, EcoLabelId = l.Id, EcoLabelName = l.Name }).ToList();
            var page = new DisplayRecognitionResult(Reference("FSC"), labels);
            app.MainPage.Navigation.PushAsync(page);

            var slots = Phone.All(page).OfType<StackLayout>().Where(s => s.GestureRecognizers.Any()).ToList();
            // Slot 3 is the fourth slot, which is empty, so tapping it leaves the results page on
            // top. Slot 1 holds the second result and opens it.
            Phone.Tap(slots[3]);
            Assert.Same(page, Phone.Top(app));
            Phone.Tap(slots[1]);
            Assert.Equal(labels[1].EcoLabelName, Phone.Top(app).Title);
        }
    }

    public class RecognitionManagerTests
    {
        /// <summary>
        /// Declared before Prediction, which needs it for the --tags argument. Static fields
        /// initialise in textual order, so swapping the two lines would run StartServer before Tags
        /// is set.
        /// </summary>
        static readonly string Tags = Directory.CreateTempSubdirectory("tags").FullName;
        static readonly string Prediction = Phone.StartServer("--tags", Tags) + "customvision/v2.0/Prediction/project/image";

        /// <summary>
        /// A photo of 100 zero bytes scores each reference at its share of zero bytes.
        /// </summary>
        static App WithReferences(params (string tag, int percent)[] references)
        {
            // Old references are removed first, so the server holds only the tags of the current
            // call.
            foreach (var file in Directory.GetFiles(Tags)) File.Delete(file);
            foreach (var (tag, percent) in references)
            {
                // Each reference is 100 bytes: the first percent bytes are zero and the rest are
                // one. For ("FSC", 80) that gives 80 zeros and 20 ones, which the all-zero photo
                // scores at 80.
                File.WriteAllBytes(Path.Combine(Tags, tag + ".bmp"), Enumerable.Range(0, 100).Select(i => (byte)(i < percent ? 0 : 1)).ToArray());
            }
            Environment.SetEnvironmentVariable("ECOLABELS_PREDICTION_URL", Prediction);
            return Phone.Start();
        }

        static List<string> Recognise(params (string tag, int percent)[] references)
        {
            WithReferences(references);
            var manager = new RecognitionManager(DependencyService.Get<Services.IDataStore>());
            // EAC results are mapped to "EAC", so their position can be checked alongside the
            // label names.
            return manager.GetRecognitionResult(new byte[100]).Result.Select(r => r.IsEACCode ? "EAC" : r.EcoLabelName).ToList();
        }

        [Fact]
        public void TheEacMarkIsKeptButIsNeverOneOfTheResultsPagesItems()
        {
            // With a best score of 80, every tag is kept in score order, EAC included. The app's
            // results page then drops EAC, putting PEFC in the second slot and leaving the last
            // two slots null.
            Assert.Equal(new[] { "FSC", "EAC", "PEFC" }, Recognise(("FSC", 80), ("EAC", 70), ("PEFC", 60)));

            var app = WithReferences(("FSC", 80), ("EAC", 70), ("PEFC", 60));
            var menu = Phone.Top(app);
            Phone.Tap(menu, "ButtonScanerLayout");
            ((CameraPage)app.MainPage.Navigation.ModalStack.Single()).SetPhotoResult(new byte[100]);
            Phone.WaitFor(() => Phone.Top(app) != menu);

            var page = Assert.IsType<DisplayRecognitionResult>(Phone.Top(app));
            var model = (ViewModels.RecognitionResultVM)page.BindingContext;
            Assert.Equal(new[] { "FSC", "PEFC", null, null }, new[] { model.Item1, model.Item2, model.Item3, model.Item4 }.Select(i => i?.Name));
        }

        [Fact]
        public void ALoneTagAtTheConfidentThresholdIsReturnedAlone()
        {
            // FSC at 90 is confident while PEFC at 89 is not, so only FSC comes back and the
            // 60-point tag is dropped too.
            Assert.Equal(new[] { "FSC" }, Recognise(("FSC", 90), ("PEFC", 89), ("Fairtrade", 60)));
        }

        [Fact]
        public void TwoConfidentTagsReturnEveryTagBestFirst()
        {
            // Both 95 and 90 are confident, so all three tags come back sorted by score, down to
            // Fairtrade at 10.
            Assert.Equal(new[] { "PEFC", "FSC", "Fairtrade" }, Recognise(("FSC", 90), ("PEFC", 95), ("Fairtrade", 10)));
        }

        [Fact]
        public void AProbableBestReturnsEveryTagThatALabelHas()
        {
            // A best score of 45 is enough to return tags. Unknown at 44 is dropped because no
            // label has that tag, while PEFC at 20 stays.
            Assert.Equal(new[] { "FSC", "PEFC" }, Recognise(("FSC", 45), ("Unknown", 44), ("PEFC", 20)));
        }

        [Fact]
        public void ABestBelowTheProbableThresholdReturnsNothing()
        {
            // At 44 the best score is below the probable threshold, so the list is empty.
            Assert.Empty(Recognise(("FSC", 44), ("PEFC", 30)));
        }
    }
}
