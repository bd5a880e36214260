/*
 * Builds a list cell with two stacked white labels, Name above level, on a fixed dark blue box.
 */
using Xamarin.Forms;

using ImageCircle.Forms.Plugin.Abstractions;

namespace Calvatro
{
    public class borderview3 : ViewCell
    {
        public borderview3()
        {
            var title = new Label
            {
                HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center,
                TextColor = Color.White
            };
            title.SetBinding(Label.TextProperty, "Name");

			var subtitle = new Label
			{
				HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center,
				TextColor = Color.White
			};
			// The small named size keeps the level line smaller than the title, and the exact
			// value depends on the platform.
			subtitle.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
			subtitle.SetBinding(Label.TextProperty, "level");

			var stack = new StackLayout
			{
				Children = { title, subtitle }
			};

            ContentView ccagContent = new ContentView
            {
				Content = stack,
                VerticalOptions = LayoutOptions.Fill,
                BackgroundColor = Color.FromHex("00008B")
            };
            ccagContent.Padding = new Thickness(10, 10, 10, 10);
			// A height request of 40 for a box that holds both labels plus 10 units of padding on
			// each side.
			ccagContent.HeightRequest = 40;

            ContentView wrapper = new ContentView
            {
                Content = ccagContent
            };
            // The same uneven spacing as the single-label cells: 8 at the left and bottom, 5 at
            // the top and right.
            wrapper.Padding = new Thickness(8, 5, 5, 8);

			View = wrapper;

        }
    }
}
