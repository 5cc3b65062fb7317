// Stand-in for the HtmlLabel.Forms.Plugin package (not served by a registry here): a Label whose
// text may hold simple HTML; drawing the HTML is the platform's part.
using Xamarin.Forms;

namespace LabelHtml.Forms.Plugin.Abstractions
{
    public class HtmlLabel : Label
    {
    }
}
