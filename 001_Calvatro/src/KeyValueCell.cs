/*
 * Builds a standalone cell, with no bindings, that pairs a purple caption with an editable Entry.
 * Both texts come from the constructor arguments.
 */
using Xamarin;
using Xamarin.Forms;

namespace Calvatro
{
    public class KeyValueCell : ViewCell
    {
        public KeyValueCell(string key, string value)
        {
            var keyLabel = new Label
            {
                Text = key,
                TextColor = Color.Purple,
                HorizontalOptions = LayoutOptions.StartAndExpand,

            };
            var valueLabel = new Entry
            {
                Placeholder = value,
                TextColor = Color.Green,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            // The value argument doubles as a marker. Only an exact, case-sensitive "password"
            // masks the input and switches to a numeric keyboard. Because value is used only as
            // Placeholder, the entry always starts empty.
            if (value == "password")
            {
                valueLabel.IsPassword = true;
                valueLabel.Keyboard = Keyboard.Numeric;
            }
            var stackLayout = new StackLayout
            {
                Padding = new Thickness(15, 10),
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Children = {
                    keyLabel,
                    valueLabel

                }
            };
            View = stackLayout;
        }
    }
}
