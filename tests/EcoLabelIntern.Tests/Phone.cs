using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EcoLabelIntern;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EcoLabelIntern.Tests
{
    /// <summary>
    /// Starts the app as the phone does, with its local folder in a new temp folder, and taps its views.
    /// </summary>
    static class Phone
    {
        public static string LocalFolder { get; private set; }

        public static App Start()
        {
            PhoneHost.Platform.Init();
            LocalFolder = Directory.CreateTempSubdirectory("ecolabels").FullName;
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", LocalFolder);
            var app = new App();
            PhoneHost.Platform.Show(app);
            return app;
        }

        /// <summary>
        /// Starts stubs/Server on a free loopback port and returns its address.
        /// </summary>
        public static string StartServer(params string[] settings)
        {
            var server = Server.Program.Build(new[] { "--urls", "http://127.0.0.1:0" }.Concat(settings).ToArray());
            server.StartAsync().Wait();
            return server.Urls.Single() + "/";
        }

        /// <summary>
        /// Waits for what the app does after a server's answer.
        /// </summary>
        public static void WaitFor(Func<bool> done)
        {
            var deadline = DateTime.UtcNow.AddSeconds(15);
            while (!done())
            {
                Assert.True(DateTime.UtcNow < deadline, "timed out");
                System.Threading.Thread.Sleep(20);
            }
        }

        public static Page Top(App app) => ((NavigationPage)app.MainPage).CurrentPage;

        public static void Tap(View view) => view.GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(view);

        public static void Tap(Page page, string name) => Tap((View)page.FindByName<Element>(name));

        public static IEnumerable<Element> All(Element element)
            => new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(All));

        /// <summary>
        /// The label or button that shows this text.
        /// </summary>
        public static View Find(Page page, string text)
            => All(page).OfType<View>().First(v => (v as Label)?.Text == text || (v as Button)?.Text == text);

        public static void Click(Page page, string text) => ((Button)Find(page, text)).SendClicked();

        /// <summary>
        /// What the platform printed while the action ran, such as the addresses it opened and the
        /// alerts it showed, waiting until the print holds what is expected.
        /// </summary>
        public static string Printed(Action action, string expected = "")
        {
            var output = Console.Out;
            var printed = new StringWriter();
            Console.SetOut(printed);
            try
            {
                action();
                WaitFor(() => printed.ToString().Contains(expected));
            }
            finally { Console.SetOut(output); }
            return printed.ToString();
        }
    }
}
