/*
 * Shows a fixed order-summary page: a heading, a name, a phone number, an address and the ordered
 * items, all written into labels as literals, with Back and Confirm buttons below. The constructor
 * argument does not change anything that is shown.
 */
using System;

using Xamarin.Forms;

namespace Calvatro.Ivy
{
    public class summaryN : ContentPage
    {
        public summaryN(String usroid)
        {
            Title = "JANE DOE";
            Label l1 = new Label { Text = "Order Summary", HorizontalOptions = LayoutOptions.CenterAndExpand, Margin = new Thickness(0, 10, 0, 10), FontSize = 20 };
            Label diaglabname = new Label { Text = "Sample Traders & Co", HorizontalOptions = LayoutOptions.FillAndExpand, Margin = new Thickness(0, 10, 0, 10), FontSize = 16 };
            Label mobilenumber = new Label { Text = "0000000000 ", HorizontalOptions = LayoutOptions.FillAndExpand, Margin = new Thickness(0, 10, 0, 10), FontSize = 16 };
            Label Diagaddress = new Label { Text = "Shop No. 1 Sample Market", HorizontalOptions = LayoutOptions.FillAndExpand, Margin = new Thickness(0, 10, 0, 10), FontSize = 16 };


            // The embedded "\n" splits the item list across two lines inside one label.
            Label summarytest = new Label { Text = "Chicken Masala 30 gms - 2pcs \n "+
                "Paneer Masala 30 gms - 2 pcs", HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 10, 0, 10), FontSize = 16 };

            Button backB = new Button { Text = "Back",HorizontalOptions = LayoutOptions.FillAndExpand,BackgroundColor =Color.FromHex("#8bc34a")};
            Button confirmB = new Button { Text = "Confirm", HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.FromHex("#3f51b5") };
            // EndAndExpand takes the leftover vertical space, so the Back and Confirm row sits at
            // the bottom of the page. FillAndExpand makes the two buttons share the width.
            StackLayout horizontalBT = new StackLayout
            {
                Children = {
                  backB,confirmB
                },
                Orientation = StackOrientation.Horizontal,
                VerticalOptions= LayoutOptions.EndAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            StackLayout stkheader = new StackLayout
            {
                Children = {
                   l1,diaglabname,mobilenumber,Diagaddress,summarytest, horizontalBT
                },
                Padding = new Thickness(10, 0, 10, 0),
            };

            Content = stkheader;

        }
    }
}
