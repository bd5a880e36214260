/*
 * Builds a list cell that shows the bound Name centred in white on a green box, nested inside two
 * padded ContentViews.
 */
using Xamarin.Forms;

using ImageCircle.Forms.Plugin.Abstractions;

namespace Calvatro
{
    public class borderview : ViewCell
    {
        public borderview()
        {
            var title = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                TextColor = Color.White
            };
            title.SetBinding(Label.TextProperty, "Name");

            ContentView ccagContent = new ContentView
            {
                Content = title,
                VerticalOptions = LayoutOptions.Fill,
                BackgroundColor = Color.FromHex("4CAF50")
            };
            ccagContent.Padding = new Thickness(10, 10, 10, 10);

            ContentView wrapper = new ContentView
            {
                Content = ccagContent
            };
            // The wrapper has no background, so its 1-unit padding leaves a thin gap around the
            // green box.
            wrapper.Padding = new Thickness(1, 1, 1, 1);

            ContentView ccag = new ContentView
            {
                Content = wrapper
            };
            // Adds an outer margin of 5 at the left, right and bottom with none on top; the 300
            // height request is set on this outermost view.
            ccag.Padding = new Thickness(5, 0, 5, 5);

            ccag.HeightRequest = 300;
            View = ccag;

        }
    }
}
