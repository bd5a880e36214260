/*
 * Builds one list row with a bound round image beside a column of bound text: a green title, an
 * icon-and-author line and an icon-and-price line. Each bound path (ImageSource, Name, Author,
 * Price, VegColor) is read from whatever item the list assigns as the cell's binding context, so
 * those property names must match the item type. The whole visual tree is built once in the
 * constructor and assigned to View.
 */
using Xamarin.Forms;

using ImageCircle.Forms.Plugin.Abstractions;

namespace Calvatro
{
    public class BookList : ViewCell
    {
        public BookList()
        {
            // A fixed 60 by 60 circle with a 2-unit black ring; AspectFill crops the bound image
            // so it fills the circle without gaps.
            var BorderImage = new CircleImage
            {
                BorderColor = Color.Black,
                BorderThickness = 2,
                HeightRequest = 60,
                WidthRequest = 60,
                Aspect = Aspect.AspectFill,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };

            BorderImage.SetBinding(Image.SourceProperty, "ImageSource");

            var title = new Label
            {
                FontFamily = "HelveticaNeue-Medium",
                FontSize = 18,
                TextColor = Color.Green
            };
            title.SetBinding(Label.TextProperty, "Name");

            // Icon labels carry a single character escape and rely on the FontAwesome font family
            // to draw it.
            var personIcon = new Label
            {
                FontFamily = "FontAwesome",
                Text = "\uF040",
            };

            var author = new Label
            {
                FontSize = 14,
            };
            author.SetBinding(Label.TextProperty, "Author");

            var priceIcon = new Label
            {
                FontFamily = "FontAwesome",
                Text = "\uF156",
            };

            var price = new Label
            {
                FontSize = 14,
            };
            price.SetBinding(Label.TextProperty, "Price");

            var ratingIcon = new Label
            {
                FontFamily = "FontAwesome",
                Text = "\uF1C1",
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            // Only the text colour of this icon is bound, so an item's VegColor changes its colour
            // while the glyph stays the same.
            ratingIcon.SetBinding(Label.TextColorProperty, "VegColor");

            var linkImage = new Image
            {
                Source = "twitter.png",
                HeightRequest = 20,
                WidthRequest = 20,
            };

            var vblayout = new StackLayout
            {
                Spacing = 3,
                Orientation = StackOrientation.Horizontal,
                Children = { personIcon, author
                }
            };
            vblayout.HorizontalOptions = LayoutOptions.StartAndExpand;

            var PriceLayout = new StackLayout
            {
                Spacing = 3,
                Orientation = StackOrientation.Horizontal,
                Children = { priceIcon, price }
            };
            PriceLayout.HorizontalOptions = LayoutOptions.StartAndExpand;

            // Wraps the author row in one more horizontal stack, so the title, author and price
            // sit as three rows of verticalLayout in that order.
            var logo = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { vblayout }
            };

            StackLayout verticalLayout = new StackLayout();
            // A left padding of 10 separates the text column from the image.
            verticalLayout.Padding = new Thickness(10, 0, 0, 0);
            verticalLayout.Spacing = 8;
            verticalLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
            verticalLayout.Children.Add(title);

            verticalLayout.Children.Add(logo);

            verticalLayout.Children.Add(PriceLayout);

            StackLayout sv = new StackLayout()
            {
                Spacing = 8,
            };
            sv.Padding = new Thickness(10, 5, 10, 5);
            sv.Orientation = StackOrientation.Horizontal;
            sv.HorizontalOptions = LayoutOptions.FillAndExpand;
            // The image is added first, so it sits on the left of the horizontal row.
            sv.Children.Add(BorderImage);
            sv.Children.Add(verticalLayout);

            View = sv;
        }
    }
}
