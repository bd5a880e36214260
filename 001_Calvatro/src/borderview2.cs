/*
 * Builds a list cell with the bound Name centred in white on a box whose colour comes from each
 * item's BarColor.
 */
using Xamarin.Forms;

using ImageCircle.Forms.Plugin.Abstractions;

namespace Calvatro
{
    public class borderview2 : ViewCell
    {
        public borderview2()
        {
            var title = new Label
            {
                HorizontalOptions = LayoutOptions.Center,VerticalOptions=LayoutOptions.Center,
                TextColor = Color.White
            };
            title.SetBinding(Label.TextProperty, "Name");

            ContentView ccagContent = new ContentView
            {
                Content = title,
                VerticalOptions = LayoutOptions.Fill,
            };
            // The background is bound rather than fixed, so each row takes its own colour from its
            // item.
            ccagContent.SetBinding(VisualElement.BackgroundColorProperty, "BarColor");
            ccagContent.Padding = new Thickness(10, 10, 10, 10);
            ccagContent.HeightRequest = 30;

            ContentView wrapper = new ContentView
            {
                Content = ccagContent
            };
            // Uneven padding (8 left and bottom, 5 top and right) spaces the 30-unit box within
            // the row.
            wrapper.Padding = new Thickness(8, 5, 5, 8);

            View = wrapper;

        }
    }
}
