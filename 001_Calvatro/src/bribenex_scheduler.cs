/*
 * A page with an empty constructor and no content.
 */
using Xamarin.Forms;
namespace Calvatro
{
    public class bribenex_scheduler : ContentPage
    {
        public bribenex_scheduler()
        {
        }
    }
}
