// Stand-in for the Rg.Plugins.Popup package (not served by a registry here): a popup page with
// the members the app calls. Drawing and animating popups is the platform's part.
using Rg.Plugins.Popup.Animations;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public static readonly BindableProperty AnimationProperty =
            BindableProperty.Create(nameof(Animation), typeof(MoveAnimation), typeof(PopupPage));

        public MoveAnimation Animation
        {
            get => (MoveAnimation)GetValue(AnimationProperty);
            set => SetValue(AnimationProperty, value);
        }

        /// <summary>
        /// A tap outside the popup's content; the platform calls it.
        /// </summary>
        public bool SendBackgroundClick() => OnBackgroundClicked();

        protected virtual bool OnBackgroundClicked() => false;
    }
}
