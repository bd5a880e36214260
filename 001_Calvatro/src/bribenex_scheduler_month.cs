/*
 * Declares a content page with an empty constructor and no content set.
 */
using Xamarin.Forms;

namespace Calvatro
{
    public class bribenex_scheduler_month : ContentPage
    {
        public bribenex_scheduler_month()
        {
        }
    }

}
