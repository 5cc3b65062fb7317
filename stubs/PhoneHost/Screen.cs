// Stand-in for the phone's screen: prints the page on top as text and numbers what reacts to a tap.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EcoLabelIntern;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace PhoneHost
{
    /// <summary>
    /// Prints the top page as console text rather than drawing it: the newest popup first, then the
    /// newest modal, else the navigation page's current page. Each tappable item gets a number, and
    /// Tap(n) runs its action. Type fills the entry printed last. Print must run before Tap or
    /// Type, because it rebuilds the tap list.
    /// </summary>
    class Screen
    {
        readonly Application _app;
        readonly List<Action> _taps = new List<Action>();
        Entry _entry;
        Page _printed;

        /// <summary>
        /// The camera on top, waiting for a photo file.
        /// </summary>
        public CameraPage Camera => TopPage() as CameraPage;

        /// <summary>
        /// Another page is on top than the one printed last.
        /// </summary>
        public bool Changed => TopPage() != _printed;

        public Screen(Application app)
        {
            _app = app;
        }

        Page TopPage()
        {
            var popups = PopupNavigation.Instance.PopupStack;
            if (popups.Count > 0) return popups[popups.Count - 1];
            var modals = _app.MainPage.Navigation.ModalStack;
            if (modals.Count > 0) return modals[modals.Count - 1];
            return ((NavigationPage)_app.MainPage).CurrentPage;
        }

        public void Print()
        {
            _taps.Clear();
            _entry = null;
            var page = _printed = TopPage();
            if (page is CameraPage)
            {
                Console.WriteLine("== camera");
                Console.WriteLine("photo file (empty cancels):");
                return;
            }
            Console.WriteLine("== " + page.Title);
            foreach (var item in page.ToolbarItems)
            {
                Console.WriteLine($"[{Add(((IMenuItemController)item).Activate)}] toolbar {Describe(item.Text, item.IconImageSource)}");
            }
            if (page is ContentPage content)
            {
                Walk(content.Content);
            }
        }

        public void Tap(int number)
        {
            if (number < 1 || number > _taps.Count)
                Console.WriteLine("nothing to tap at " + number);
            else
                _taps[number - 1]();
        }

        public void Type(string text)
        {
            if (_entry == null)
                Console.WriteLine("no entry on this page");
            else
                _entry.Text = text;
        }

        int Add(Action tap)
        {
            _taps.Add(tap);
            return _taps.Count;
        }

        void Walk(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            if (element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer tap)
            {
                Console.WriteLine($"[{Add(() => tap.SendTapped(view))}] {Text(view)}");
                return;
            }
            switch (element)
            {
                case Label label:
                    if (!string.IsNullOrWhiteSpace(label.Text)) Console.WriteLine(label.Text);
                    return;
                case Button button:
                    // Only Clicked is raised here; a press on a device also raises Pressed and
                    // Released.
                    Console.WriteLine($"[{Add(button.SendClicked)}] button {Describe(button.Text, button.ImageSource)}");
                    return;
                case Entry entry:
                    _entry = entry;
                    Console.WriteLine($"entry: {entry.Text} ({entry.Placeholder})");
                    return;
                case ListView list:
                    foreach (var item in Items(list.ItemsSource))
                    {
                        var cell = (ViewCell)list.ItemTemplate.CreateContent();
                        cell.BindingContext = item;
                        // A tap here only sets SelectedItem, which raises ItemSelected; unlike a
                        // tap on a device, it never raises ItemTapped.
                        Console.WriteLine($"[{Add(() => list.SelectedItem = item)}] {Text(cell.View)}");
                    }
                    return;
                case CarouselView carousel:
                    foreach (var item in Items(carousel.ItemsSource))
                    {
                        var row = (View)carousel.ItemTemplate.CreateContent();
                        row.BindingContext = item;
                        Console.WriteLine("- " + Text(row));
                    }
                    return;
            }
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
            {
                Walk(child);
            }
        }

        static IEnumerable<object> Items(IEnumerable source) => source?.Cast<object>() ?? Enumerable.Empty<object>();

        /// <summary>
        /// The texts inside a view, or the names of its images where it has no text.
        /// </summary>
        static string Text(Element element)
        {
            var texts = new List<string>();
            var images = new List<string>();
            Collect(element, texts, images);
            return string.Join(" | ", texts.Count > 0 ? texts : images);
        }

        static void Collect(Element element, List<string> texts, List<string> images)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            if (element is Label label && !string.IsNullOrWhiteSpace(label.Text))
                texts.Add(label.Text);
            else if (element is Image image)
                images.Add("image " + Describe(null, image.Source));
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                Collect(child, texts, images);
            }
        }

        static string Describe(string text, ImageSource image)
        {
            if (!string.IsNullOrEmpty(text)) return text;
            return image is FileImageSource file ? file.File : image != null ? "picture" : "";
        }
    }
}
