/*
 * Checks how the app refreshes its label catalogue and images from a files server. Start copies
 * the bundled files tree to a temporary folder, lets a test edit that copy, serves it, and starts
 * the app with the server URL in ECOLABELS_FILES_URL. The tests then inspect the app's local
 * folder. Updates are triggered by app start, by the version label on About, or by calling
 * UpdatesLoader directly. CheckAndDownload compares the local catalogue's write time, and Download
 * does not.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using EcoLabelIntern.Resx;
using EcoLabelIntern.ViewModels;
using EcoLabelIntern.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace EcoLabelIntern.Tests
{
    public class UpdateTests
    {
        static App app;
        /// <summary>
        /// The temporary folder served for the current test, replaced by every Start call.
        /// </summary>
        static string served;

        /// <summary>
        /// The local catalogue path. Tests write "&lt;Info /&gt;" to it as a marker that a skipped
        /// or failed download leaves untouched.
        /// </summary>
        static string LocalCatalogue => Path.Combine(Phone.LocalFolder, Utils.strDefaultResourceFileName);

        static string LocalImage(string folder, string name) => Path.Combine(Phone.LocalFolder, "Images", folder, name);

        /// <summary>
        /// Serves a copy of stubs/Server/files, edited by the test, and starts the app.
        /// </summary>
        static Services.IDataStore Start(Action<string> edit = null)
        {
            // Each call makes a fresh copy, so one test's edit never reaches the files that
            // another test serves.
            served = Directory.CreateTempSubdirectory("files").FullName;
            foreach (var file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "files"), "*", SearchOption.AllDirectories))
            {
                // Relative paths keep the folder layout, so files/info/<catalogue> becomes
                // <served>/info/<catalogue>.
                var copy = Path.Combine(served, Path.GetRelativePath(Path.Combine(AppContext.BaseDirectory, "files"), file));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            // The edit runs before the server is started on the folder.
            edit?.Invoke(served);
            Environment.SetEnvironmentVariable("ECOLABELS_FILES_URL", Phone.StartServer("--files", served));
            app = Phone.Start();
            return DependencyService.Get<Services.IDataStore>();
        }

        static string[] ListedLabels()
        {
            // The Ecolabels list is opened through the parent view of btnEcolabelsLabel. The names
            // come from its view model, not from rendered cells.
            Phone.Tap((View)Phone.Top(app).FindByName<Label>("btnEcolabelsLabel").Parent);
            return ((EcoLabelsViewModel)Phone.Top(app).BindingContext).Items.Select(i => i.Name).ToArray();
        }

        [Fact]
        public void OnStartANewCatalogueAndItsNewImagesAreDownloadedAndListed()
        {
            var store = Start();
            // Before the start event the catalogue in use lacks Bio-Siegel, so finding it later
            // proves that the download happened.
            Assert.DoesNotContain("Bio-Siegel", store.GetEcoLabelsAsync().Result.Select(l => l.Name));

            app.SendStart();
            // Only the small image is awaited. The big image, the absence of fsc.png and the
            // listed name are checked afterwards.
            Phone.WaitFor(() => File.Exists(LocalImage("Small", "bio_siegel_s.png")));

            Assert.True(File.Exists(LocalImage("Big", "bio_siegel.png")));
            Assert.False(File.Exists(LocalImage("Big", "fsc.png")));
            Assert.Contains("Bio-Siegel", ListedLabels());
        }

        [Fact]
        public void OfflineNothingIsAsked()
        {
            Start();
            // NetworkAccess is shared state, so it is restored in finally whatever the outcome.
            Connectivity.NetworkAccess = NetworkAccess.None;
            try
            {
                app.SendStart();
                // No catalogue file may exist after 300 ms; the check covers only that window.
                Task.Delay(300).Wait();
                Assert.False(File.Exists(LocalCatalogue));
            }
            finally
            {
                Connectivity.NetworkAccess = NetworkAccess.Internet;
            }
        }

        [Fact]
        public void TheVersionLabelDownloadsWhateverTheDatesAndSaysDone()
        {
            Start();
            File.WriteAllText(LocalCatalogue, "<Info />");
            // The local catalogue is dated a day ahead, so a date comparison alone would skip it.
            // The version label must still download and print the Done alert.
            File.SetLastWriteTimeUtc(LocalCatalogue, DateTime.UtcNow.AddDays(1));
            Phone.Tap(Phone.Find(Phone.Top(app), AppResources.About).Parent as View);
            var about = Phone.Top(app);

            Phone.Printed(() => Phone.Tap(about, "lblVersn"), "alert: Done!: Last version of info has been downloaded");

            Assert.Contains("Bio-Siegel", File.ReadAllText(LocalCatalogue));
        }

        [Fact]
        public async Task OnlyACatalogueNewerThanTheLocalOneIsDownloaded()
        {
            var store = Start();
            File.WriteAllText(LocalCatalogue, "<Info />");
            File.SetLastWriteTimeUtc(LocalCatalogue, DateTime.UtcNow.AddDays(1));

            // While the local file is newer, CheckAndDownload leaves the marker in place. Once the
            // file is back-dated by a day, the served catalogue replaces it.
            await new UpdatesLoader().CheckAndDownload(store);
            Assert.Equal("<Info />", File.ReadAllText(LocalCatalogue));

            File.SetLastWriteTimeUtc(LocalCatalogue, DateTime.UtcNow.AddDays(-1));
            await new UpdatesLoader().CheckAndDownload(store);
            Assert.Contains("Bio-Siegel", File.ReadAllText(LocalCatalogue));
        }

        [Fact]
        public async Task ImagesOutsideTheImageFolderBundledOrAlreadyPresentAreNotDownloaded()
        {
            var store = Start(files =>
            {
                var info = Path.Combine(files, "info", Utils.strDefaultResourceFileName);
                // The edited catalogue gets an extra image entry that climbs out of the image
                // folder, and a matching escape.png is placed at the served root.
                File.WriteAllText(info, File.ReadAllText(info).Replace("<Image>bio_siegel.png</Image>", "<Image>bio_siegel.png</Image><Image>../escape.png</Image>"));
                File.WriteAllText(Path.Combine(files, "escape.png"), "escape");
            });
            Directory.CreateDirectory(Path.GetDirectoryName(LocalImage("Small", "bio_siegel_s.png")));
            // A small image already present locally, with the text "present", must survive
            // unchanged.
            File.WriteAllText(LocalImage("Small", "bio_siegel_s.png"), "present");

            await new UpdatesLoader().CheckAndDownload(store);

            Assert.True(File.Exists(LocalImage("Big", "bio_siegel.png")));
            Assert.False(File.Exists(Path.Combine(Phone.LocalFolder, "Images", "escape.png")));
            Assert.Equal("present", File.ReadAllText(LocalImage("Small", "bio_siegel_s.png")));
            // The Big folder must end up holding only bio_siegel.png, so neither the escaping
            // entry nor fsc.png was written there.
            Assert.Equal(new[] { "bio_siegel.png" }, Directory.GetFiles(Path.Combine(Phone.LocalFolder, "Images", "Big")).Select(Path.GetFileName));
        }

        [Fact]
        public async Task AFailedDownloadLeavesTheLocalFileAsItWas()
        {
            // The served catalogue is deleted, so the download request fails.
            var store = Start(files => File.Delete(Path.Combine(files, "info", Utils.strDefaultResourceFileName)));
            File.WriteAllText(LocalCatalogue, "<Info />");

            await new UpdatesLoader().Download(store);

            Assert.Equal("<Info />", File.ReadAllText(LocalCatalogue));
        }

        [Fact]
        public async Task ALocalizedCatalogueThatTheServerLacksFallsBackToTheDefaultFile()
        {
            var store = Start();
            var localize = DependencyService.Get<ILocalize>();
            var culture = CultureInfo.CurrentUICulture;
            try
            {
                // de-DE is set only around Download, and the previous UI culture is restored in
                // finally because later tests share the locale.
                localize.SetLocale(new CultureInfo("de-DE"));
                await new UpdatesLoader().Download(store);
            }
            finally
            {
                localize.SetLocale(culture);
            }

            // No German catalogue file is written; the default catalogue is fetched instead and
            // contains Bio-Siegel.
            Assert.False(File.Exists(Path.Combine(Phone.LocalFolder, "EcolabelsResource_de.xml")));
            Assert.Contains("Bio-Siegel", File.ReadAllText(LocalCatalogue));
        }
    }
}
