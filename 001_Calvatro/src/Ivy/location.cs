/*
 * Builds a page with an "ORDER FORM" heading above two grey rows. Each row lays out a store name
 * and a FontAwesome glyph horizontally. Each row's stack carries its own tap recognizer, and
 * everything is built once in the constructor with no data loaded.
 */
using Xamarin.Forms;

namespace Calvatro.Ivy
{
    public class location : ContentPage
    {
        public location()
        { Title = "JANE DOE";
            Label lab = new Label
            {
                Text = "ORDER FORM",
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontSize = 20
            };

            Label title = new Label
            {
                Text = "Sample Store - Unit 12 Block 4",
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // The FontAwesome family must be available on the platform for this code point to show
            // as a glyph.
            Label icon1 = new Label { Text = "\uF105", FontFamily = "FontAwesome" };

            // This label carries the row's glyph, and title holds the store name.
            Label icon = new Label
            {
                Text = "\uF105",
                FontFamily = "FontAwesome"
            };
            
            // This label carries the second store's name; the glyph for that row is icon1, placed
            // after it.
            Label title1 = new Label

            {
                Text = "Corner Mart - Eastside",
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            // The title uses FillAndExpand, so it takes the spare width and pushes the glyph to
            // the row's right edge.
            var stack = new StackLayout
            {
                BackgroundColor = Color.FromHex("#cfd8dc"),
                Padding = new Thickness(25, 25, 25, 25),
                Orientation = StackOrientation.Horizontal,
                Children = {
                                title,
                                icon,
                           }
            };
            var stack1 = new StackLayout
            {
                BackgroundColor = Color.FromHex("#cfd8dc"),
                Padding = new Thickness(25, 25, 25, 25),
                Orientation = StackOrientation.Horizontal,
                Children = {
                                title1,
                                icon1,

                           }
            };

            // The 60-unit top padding separates the rows from the heading; the gap between the two
            // rows is the default spacing.
            var hello = new StackLayout
            {
                Padding = new Thickness(0, 60, 0, 0),
                Children= {
                                stack,
                                stack1,
                           }
            };

           
            // Recognizers sit on the row stacks, so a tap anywhere in a row, padding included,
            // reaches them.
            var tapGestureRecognizern = new TapGestureRecognizer();
            tapGestureRecognizern.Tapped += (s, e) => {
            };

            var tapGestureRecognizer2 = new TapGestureRecognizer();
            tapGestureRecognizer2.Tapped += (s, e) =>
            {
               
            };

            stack.GestureRecognizers.Add(tapGestureRecognizern);
           
            stack1.GestureRecognizers.Add(tapGestureRecognizer2);
            // The heading comes first, then the padded group of rows.
            Content = new StackLayout
            {
                Padding = new Thickness(0, 20, 0, 0),
                Children = {
                                lab,
                                hello,


                           }

            };
            
            
            }





    }
}
