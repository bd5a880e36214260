/*
 * Shows a thank-you page titled Thanks, with a large glyph in the FontAwesome font family, a Thank
 * You heading and a three-line message stacked vertically.
 */
using Xamarin.Forms;

namespace Calvatro.Ivy
{
    public class Feedback_success : ContentPage
    {
        public Feedback_success()
        {
            this.Title = "Thanks";
            Label tick = new Label { Text = "\uF00C", HorizontalOptions = LayoutOptions.CenterAndExpand, TextColor = Color.FromHex("#f0ad4e"),FontFamily="FontAwesome", FontSize = 60, VerticalOptions = LayoutOptions.Center };
            Label lbl_th = new Label { Text = "Thank You", HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, FontSize = 26};
            // Line breaks and leading spaces inside the string split the message into three lines
            // and center them roughly by hand.
            Label lbl_fe = new Label { Text = "Your feedback help us \n   further improve our \n            service", HorizontalOptions = LayoutOptions.CenterAndExpand,FontSize=18 };
            StackLayout stk = new StackLayout { Padding = new Thickness(40, 80, 40, 0), Children = { tick ,lbl_th , lbl_fe } };

            this.Content = stk;
        }
    }
}
