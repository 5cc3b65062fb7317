/*
 * XAML markup extension that looks up Text in the app's resource set for the device culture and
 * falls back to the key itself when no translation exists.
 */
using System;
using System.Globalization;
using System.Resources;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EcoLabelIntern
{
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        const string ResourceId = "EcoLabelIntern.Resx.AppResources";
        readonly CultureInfo ci;

        public TranslateExtension()
        {
            // On other platforms ci stays null, and GetString then uses the current UI culture.
            if (Device.RuntimePlatform == "Android" || Device.RuntimePlatform == "iOS")
            {
                ci = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();
            }
        }

        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null)
            {
                // A null Text gives an empty string rather than null.
                return "";
            }

            ResourceManager resmgr = new ResourceManager(ResourceId, typeof(TranslateExtension).GetTypeInfo().Assembly);
            var translation = resmgr.GetString(Text, ci);

            // A missing key returns Text unchanged, so Text "Hello" with no entry shows "Hello".
            if (translation == null)
            {
                translation = Text;
            }
            return translation;
        }
    }
}
