// Stand-in for the phone platform head (Android): starts Xamarin.Forms without a renderer and
// registers the platform's services, as the real head does before it creates the app.
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using EcoLabelIntern;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PhoneHost
{
    public static class Platform
    {
        static bool initialized;
        static readonly PropertyInfo PlatformEnabled = typeof(VisualElement).GetProperty("IsPlatformEnabled", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

        public static void Init()
        {
            if (initialized)
            {
                return;
            }
            initialized = true;
            Device.Info = new HostDeviceInfo();
            Device.PlatformServices = new HostPlatformServices();
            DependencyService.Register<ISystemResourcesProvider, HostSystemResources>();
            DependencyService.Register<ILocalize, HostLocalize>();
            MessagingCenter.Subscribe<Page, AlertArguments>(typeof(Platform), Page.AlertSignalName, (page, alert) =>
            {
                Console.WriteLine($"alert: {alert.Title}: {alert.Message} [{alert.Accept ?? alert.Cancel}]");
                alert.SetResult(alert.Accept != null);
            });
        }

        /// <summary>
        /// Shows the app's pages as the platform's renderers do: the page on top of the navigation
        /// and modal stacks appears, and the one it covers disappears.
        /// </summary>
        public static void Show(Application app)
        {
            var navigation = (NavigationPage)app.MainPage;
            Page shown = null;
            void Update()
            {
                var modals = navigation.Navigation.ModalStack;
                var top = modals.Count > 0 ? modals[modals.Count - 1] : navigation.CurrentPage;
                if (top != shown)
                {
                    shown?.SendDisappearing();
                    shown = top;
                    // A renderer marks its page as drawn, which lets the page show its alerts.
                    PlatformEnabled.SetValue(top, true);
                    top.SendAppearing();
                }
            }
            navigation.Pushed += (s, e) => Update();
            navigation.Popped += (s, e) => Update();
            navigation.PoppedToRoot += (s, e) => Update();
            app.ModalPushed += (s, e) => Update();
            app.ModalPopped += (s, e) => Update();
            Update();
        }
    }

    class HostDeviceInfo : DeviceInfo
    {
        /// <summary>
        /// These sizes are fixed here, while the Android head reports the screen of the device it
        /// runs on.
        /// </summary>
        public override Size PixelScreenSize => new Size(1080, 1920);
        public override Size ScaledScreenSize => new Size(360, 640);
        public override double ScalingFactor => 3;
    }

    class HostSystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>
    /// The phone's language: the machine's UI culture, English where the machine names none.
    /// </summary>
    public class HostLocalize : ILocalize
    {
        public CultureInfo GetCurrentCultureInfo()
            => string.IsNullOrEmpty(CultureInfo.CurrentUICulture.Name) ? new CultureInfo("en") : CultureInfo.CurrentUICulture;

        public void SetLocale(CultureInfo ci)
        {
            CultureInfo.CurrentUICulture = CultureInfo.DefaultThreadCurrentUICulture = ci;
        }
    }

    class HostPlatformServices : IPlatformServices
    {
        public bool IsInvokeRequired => false;

        public string RuntimePlatform => Device.Android;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        /// <summary>
        /// The action runs at once on the calling thread, whereas Xamarin.Forms on Android posts it
        /// to the main looper, so here a caller never goes on before the work is done.
        /// </summary>
        public void BeginInvokeOnMainThread(Action action) => action();

        public Ticker CreateTicker() => new HostTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10,
            NamedSize.Small => 14,
            NamedSize.Large => 22,
            _ => 18,
        };

        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
            => new System.Net.Http.HttpClient().GetStreamAsync(uri, cancellationToken);

        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

        public void OpenUriAction(Uri uri) => Console.WriteLine("open " + uri);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => { if (!callback()) timer.Dispose(); }, null, interval, interval);
        }

        public void QuitApplication() => Environment.Exit(0);

        /// <summary>
        /// Every view measures 100 by 40 here, whereas the Android renderers measure the native
        /// view.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
            => new SizeRequest(new Size(100, 40));
    }

    class HostTicker : Ticker
    {
        Timer _timer;

        protected override void EnableTimer() => _timer = new Timer(_ => SendSignals(), null, 16, 16);

        protected override void DisableTimer() => _timer?.Dispose();
    }
}
