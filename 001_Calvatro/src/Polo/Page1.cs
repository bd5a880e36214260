/*
 * Shows a single welcome label inside a stack layout and has no other behaviour.
 */
using Xamarin.Forms;

namespace Calvatro.Polo
{
    public class Page1 : ContentPage
    {
        public Page1 ()
        {
            Content = new StackLayout
            {
                Children =
                {
                    new Label
                    {
                        Text = "Welcome to Xamarin.Forms!"
                    }
                }
            };
        }
    }
}
