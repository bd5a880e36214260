/*
 * Builds a list cell showing four rows bound to the item's Dates, Timings, Address and Price
 * properties. Each row is a horizontal stack of an icon-font glyph label beside a bound text
 * label. The four rows stack vertically in an outer layout that becomes the cell's View. Bindings
 * resolve against the BindingContext that the ListView gives each cell, so the item type needs
 * these property names for text to appear.
 */
using Xamarin;
using Xamarin.Forms;

namespace Calvatro
{
    public class ClassList : ViewCell
    {
        public ClassList()
        {
            var label = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                FontFamily = "HelveticaNeue-Medium",
                FontSize = 18,
                TextColor = Color.Green,
            };
            label.SetBinding(Label.TextProperty, "Name");

            // The Text is a code point that only draws as an icon when FontFamily resolves to that
            // icon font on the platform.
            var fa_calendar = new Label
            {
                FontFamily = "FontAwesome",
                Text = "\uF073",
                HorizontalOptions = LayoutOptions.Start
            };

            var dateLabel = new Label
            {
                FontSize = 14,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            dateLabel.SetBinding(Label.TextProperty, "Dates");

            // Spacing 3 keeps the icon close to its text. The icon uses Start and the text uses
            // StartAndExpand, so the text label takes any leftover width in the row.
            var dateStack = new StackLayout
            {
                Spacing = 3,
                Orientation = StackOrientation.Horizontal,
                Children = {
                    fa_calendar,
                    dateLabel
                }
            };

            // The outer stack is vertical, so on this horizontal axis only the Start alignment
            // matters: the row stays left-aligned.
            dateStack.HorizontalOptions = LayoutOptions.StartAndExpand;

            var fa_clock = new Label
            {
                FontFamily = "FontAwesome",
                Text = "\uF017",
                HorizontalOptions = LayoutOptions.Start
            };
            var timingsLabel = new Label
            {
                FontSize = 14,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            timingsLabel.SetBinding(Label.TextProperty, "Timings");

            var timingsStack = new StackLayout
            {
                Spacing = 3,
                Orientation = StackOrientation.Horizontal,
                Children = {
                    fa_clock,
                    timingsLabel
                }
            };
            timingsStack.HorizontalOptions = LayoutOptions.StartAndExpand;

            var fa_location = new Label
            {
                FontFamily = "FontAwesome",
                Text = "\uF124",
                HorizontalOptions = LayoutOptions.Start
            };
            var addressLabel = new Label
            {
                FontSize = 14,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            addressLabel.SetBinding(Label.TextProperty, "Address");

            var addressStack = new StackLayout
            {
                Spacing = 3,
                Orientation = StackOrientation.Horizontal,
                Children = {
                    fa_location,
                    addressLabel
                }
            };
            addressStack.HorizontalOptions = LayoutOptions.StartAndExpand;

            // The glyph and cost labels set no HorizontalOptions, so they keep the default Fill.
            // Inside this horizontal stack each one is still sized to its content.
            var fa_rupee = new Label
            {
                FontFamily = "FontAwesome",
				Text = "\uF156"
			};
            var costLabel = new Label
            {
                FontSize = 14,
            };
            costLabel.SetBinding(Label.TextProperty, "Price");

            var costStack = new StackLayout
            {
                Spacing = 3,
                Orientation = StackOrientation.Horizontal,
                Children = {
                    fa_rupee,
                    costLabel
                }
            };
            costStack.HorizontalOptions = LayoutOptions.StartAndExpand;

            // The left-only Padding of 10 indents every row, and Spacing 8 separates them
            // vertically. The Children order fixes the display order: dates, timings, address,
            // price.
            var stackLayout = new StackLayout
            {
                Padding = new Thickness(10, 0, 0, 0),
                Spacing = 8,
                Children = {
                    dateStack,
                    timingsStack,
                    addressStack,
                    costStack,
                },
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // Until View is assigned the cell has no content. Each cell the template creates
            // builds its own copy of this tree.
            View = stackLayout;
        }
    }
}
