/*
 * Main menu page that leads to the scanner, the eco-label list and the about page. Scanning starts
 * when ShowCameraPage gets camera permission and opens a modal camera page, hooking its photo and
 * back events. A photo result closes that modal, runs recognition through a RecognitionManager
 * built on the DependencyService IDataStore, and picks the next page from the results. A tapped
 * button frame turns the darker colour, and OnAppearing resets it when the page shows again.
 * Failures to open the camera or to recognise are sent to App Center Crashes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EcoLabelIntern.Resx;
using EcoLabelIntern.Services;
using EcoLabelIntern.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EcoLabelIntern.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// Normal colour for the button frames and the navigation bar.
        /// </summary>
        readonly Color _backgColor = Color.FromHex("#00d252");
        /// <summary>
        /// Colour given to a button frame when it is tapped, until OnAppearing resets it.
        /// </summary>
        readonly Color _tapedBackgColor = Color.FromHex("#00b13b");

        /// <summary>
        /// Passing true opens the camera as soon as the page is built.
        /// </summary>
        public MainPage(bool needOpenCamera = false)
        {
            InitializeComponent();
            Title = AppResources.Menu;

            if (needOpenCamera) { ShowCameraPage(); }
        }

        protected override void OnAppearing()
        {
            // Returning from a pushed page shows this page again, so the frames tapped before it
            // lose their tapped colour here.
            btnScanerFrame.BackgroundColor = _backgColor;
            btnEcolabelsFrame.BackgroundColor = _backgColor;
            btnAboutFrame.BackgroundColor = _backgColor;
            base.OnAppearing();

            YandexMetricaPCL.YandexMetrica.Implementation.ReportEvent("Main page started");

            // Restyles the bar of the app's root NavigationPage each time this page shows.
            var barController = Application.Current.MainPage as NavigationPage;
            barController.BarBackgroundColor = _backgColor;
            barController.BarTextColor = Color.FromHex("#008e12");

            this.SendOpeningTraceEvent("");

        }

        async void btnScaner_taped(object sender, EventArgs e)
        {
            btnScanerFrame.BackgroundColor = _tapedBackgColor;
            await ShowCameraPage();
        }

        /// <summary>
        /// Requests camera permission first and returns quietly if it is not granted.
        /// </summary>
        async System.Threading.Tasks.Task ShowCameraPage()
        {
            try
            {
                var permited = await this.RequestPermission(Plugin.Permissions.Abstractions.Permission.Camera, AppResources.CamPermTitle, AppResources.CamPermInfo);

                if (!permited) { return; }

                CameraPage cameraPage = new CameraPage();

                // The camera page reports back only through these two events, and both handlers
                // close it.
                cameraPage.OnPhotoResult += CameraPage_OnPhotoResult;
                cameraPage.OnBackButton += CameraPage_OnBack;

                YandexMetricaPCL.YandexMetrica.Implementation.ReportEvent("Camera page is starting");
                await Navigation.PushModalAsync(cameraPage);
            }
            catch (Exception e)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(e, new Dictionary<String, String> { { "location", "Start camera page" } });
            }
        }

        async void CameraPage_OnBack()
        {
            // Pops only when a modal is open, so a second call has nothing to pop.
            if (Navigation.ModalStack.Count > 0) { await Navigation.PopModalAsync(); }
        }
        async void CameraPage_OnPhotoResult(PhotoResultEventArgs result)
        {
            // The progress bar stays visible from here until recognition ends or the photo failed.
            ScanningProcBar.IsVisible = true;

            if (Navigation.ModalStack.Count > 0) { await Navigation.PopModalAsync(); }

            if (!result.Success)
            {
                ScanningProcBar.IsVisible = false;
                return;
            }

            // The same store is used by the recognizer and to look up the single matched label
            // below.
            IDataStore DataStore = DependencyService.Get<IDataStore>();
            RecognitionManager recognitionManager = new RecognitionManager(DataStore);

            List<Models.RecognitionResult> recEls = null;

            try
            {
                recEls = await recognitionManager.GetRecognitionResult(result.Image);
            }
            catch (Exception exception)
            {
                ScanningProcBar.IsVisible = false;
                await DisplayAlert(AppResources.AlertNoRecTitle, AppResources.AlertNoRecInfo, "OK");
                Dictionary<String, String> crashInfo = new Dictionary<string, String> { { "Category", "Recognition manager error" } };
                Microsoft.AppCenter.Crashes.Crashes.TrackError(exception, crashInfo);
                return;
            }

            ScanningProcBar.IsVisible = false;

            // The EAC conformity mark has its own page when it is the most probable result, and is
            // never one of the candidates otherwise.
            if (recEls.Count > 0 && recEls[0].IsEACCode) { await Navigation.PushAsync(new EACPage()); return; }
            recEls.RemoveAll(r => r.IsEACCode);

            // Example: if recognition returns a label and the EAC mark, removing the mark leaves
            // one entry and its detail page opens, while six entries open the list page with only
            // the first four.
            if (recEls.Count == 1)
            {
                // Hidden labels get the non-eco-label detail page.
                ItemDetailViewModel itemViewModel = new ItemDetailViewModel(DataStore.GetEcoLabel(recEls[0].EcoLabelId));
                if (!itemViewModel.IsHidden)
                {  await Navigation.PushAsync(new EcoLabelDetailPage(itemViewModel)); }
                else { await Navigation.PushAsync(new NonEcoLabelDetailPage(itemViewModel)); }
            }
            else if (recEls.Count == 0) { await Navigation.PushAsync(new NotRecognizedPage()); }
            else 
            {await Navigation.PushAsync(new DisplayRecognitionResult(result.Image, recEls.Take(4).ToList())); }

            return;
        }

        async void btnEcolabels_taped(object sender, EventArgs e)
        {
            btnEcolabelsFrame.BackgroundColor = _tapedBackgColor;
            await Navigation.PushAsync(new EcoLabelsPage());
        }

        async void btnAbout_taped(object sender, EventArgs e)
        {
            btnAboutFrame.BackgroundColor = _tapedBackgColor;
            await Navigation.PushAsync(new AboutPage());
        }
    }
}
