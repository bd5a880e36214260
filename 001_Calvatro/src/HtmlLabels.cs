/*
 * A Label subclass that adds no members; its constructor is empty.
 */
using Xamarin.Forms;

namespace Calvatro
{
    public class HtmlLabels : Label
    {
        public HtmlLabels()
        {
        }
    }
}
