/*
 * Builds a Xamarin.Forms page in code: the constructor creates a heading, four prefilled editable
 * entries and a submit button, then stacks them vertically as the page content.
 */
using Xamarin.Forms;

namespace Calvatro.Ivy
{
	public class Customer_Order : ContentPage
	{
        public Customer_Order()
        {
            // The title appears in the navigation bar when this page is hosted in a
            // NavigationPage.
            this.Title = "Jane Sample";

            Label descript = new Label
            {
                Text = "Order Summary",
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(0, 10, 0, 10),
                FontSize = 20,
            };


            // Each entry stretches to the full width inside the padding, and the vertical margins
            // of 10 put at least 20 units between neighbouring fields.
            Entry company = new Entry
            {
                Text = "Sample Traders & Co",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 10, 0, 10),
                FontSize = 16
            };

            Entry contact_no = new Entry
            {
                Text = "0000000000 ",

                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 10, 0, 10),
                FontSize = 16

            };

            Entry address = new Entry
            {
                Text = "Shop No. 1 Example Market",

                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 10, 0, 10),
                FontSize = 16
            };
            Entry order = new Entry
            {
                Text = "Order",

                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 10, 0, 10),
                FontSize = 16
            };

            // The button is centred rather than stretched, and the hex value sets only its
            // background colour.
            Button update = new Button
            {

                Text = "SUBMIT",
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                BackgroundColor = Color.FromHex("#3f51b5"),


            };
            // Children render top to bottom in the listed order, with 10 units of padding on the
            // left and right only.
            this.Content = new StackLayout
            {
                Padding = new Thickness(10, 0, 10, 0),
                Children =
                {




                descript,
                company,
                contact_no,
                address,
                order,

                update
                }











            };
        }
    }
}
