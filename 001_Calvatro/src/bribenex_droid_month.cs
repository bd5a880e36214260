/*
 * Declares a content page whose constructor sets nothing, so it shows blank.
 */
using Xamarin.Forms;

namespace Calvatro
{
    public class bribenex_droid_month:ContentPage
    {
        public bribenex_droid_month()
        {
        }
    }
}
