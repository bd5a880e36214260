/*
 * A page with an empty constructor and no content.
 */
using Xamarin.Forms;

namespace Calvatro
{
    public class bribenex_sch_month : ContentPage
    {
        
        public bribenex_sch_month()
        {
        }
    }
}
