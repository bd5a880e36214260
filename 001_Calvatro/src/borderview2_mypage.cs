/*
 * Builds a list cell that shows the bound Name centred in white on a box whose colour comes from
 * each item's mycol.
 */
using Xamarin.Forms;

using ImageCircle.Forms.Plugin.Abstractions;

namespace Calvatro
{
    public class borderview2_mypage : ViewCell
    {
        public borderview2_mypage()
        {
            var title = new Label
            {
                HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center,
                TextColor = Color.White
            };
            title.SetBinding(Label.TextProperty, "Name");

            ContentView ccagContent = new ContentView
            {
                Content = title,
                VerticalOptions = LayoutOptions.Fill,
                BackgroundColor = Color.FromHex("00008B")
            };
            // This binding is applied after the fixed dark blue, so it takes over the background
            // once the cell receives an item that supplies mycol.
            ccagContent.SetBinding(VisualElement.BackgroundColorProperty, "mycol");
            ccagContent.Padding = new Thickness(10, 10, 10, 10);
            ccagContent.HeightRequest = 30;
 
            ContentView wrapper = new ContentView
            {
                Content = ccagContent
            };
            // Padding is 8 at the left and bottom and 5 at the top and right.
            wrapper.Padding = new Thickness(8, 5, 5, 8);

            View = wrapper;

        }
    }
}
