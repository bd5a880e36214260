/*
 * Builds a single-row cell showing a "State:" caption and value followed by a "City:" caption and
 * value, all placed side by side in one horizontal stack.
 */
using Xamarin;
using Xamarin.Forms;

namespace Calvatro
{
    public class list_viewcell : ViewCell
    {
        public list_viewcell()
        {
            var state_text = new Label()
            {
                Text = "State:"
            };
            var state_value = new Label();
            state_value.SetBinding(Label.TextProperty, "State");

            var city_text = new Label()
            {
                Text = "City:"
            };
            var city_value = new Label();
            // The city value is bound to the item's Name property; the item type has no City
            // binding here.
            city_value.SetBinding(Label.TextProperty, "Name");

            var stacklayout_status = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                Children = { state_text, state_value, city_text, city_value }
            };
            View = stacklayout_status;
        }
    }
}
