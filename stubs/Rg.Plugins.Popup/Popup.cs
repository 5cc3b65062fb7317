// Stand-in for the Rg.Plugins.Popup package: the part that the platform head calls when the phone's
// back button is pressed, so that an open popup answers it first.
using Rg.Plugins.Popup.Services;

namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        /// <summary>
        /// Tells the top popup of the back press and pops it unless its OnBackButtonPressed returns
        /// true. Returns false when no popup is open, leaving the back press to the platform.
        /// </summary>
        public static bool SendBackPressed()
        {
            var stack = PopupNavigation.Instance.PopupStack;
            if (stack.Count == 0)
                return false;
            if (!stack[stack.Count - 1].SendBackButtonPressed())
                PopupNavigation.Instance.PopAsync();
            return true;
        }
    }
}
