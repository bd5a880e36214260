/*
 * Defines a list cell whose views bind by property name to ImageSource, Name, Weight and Price.
 * The layout matches RecipeList's: a round 60x60 image on the left and, beside it, a column with
 * the green name label over a row of two icon-and-value pairs.
 */
using ImageCircle.Forms.Plugin.Abstractions;
using Xamarin.Forms;

namespace Calvatro
{
    public class SpiceList : ViewCell
    {
        public SpiceList()
        {
            // AspectFill fills the fixed 60x60 circle, cropping the source image instead of
            // leaving empty bands.
            var cimg = new CircleImage
            {
                BorderColor = Color.Black,
                BorderThickness = 2,
                HeightRequest = 60,
                WidthRequest = 60,
                Aspect = Aspect.AspectFill,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            cimg.SetBinding(Image.SourceProperty, "ImageSource");

            var label = new Label
            {
                FontFamily = "HelveticaNeue-Medium",
                FontSize = 18,
                TextColor = Color.Green
            };
            label.SetBinding(Label.TextProperty, "Name");

            // Each value has a fixed glyph in the icon font beside it. Only the text next to the
            // glyph comes from the bound item.
            var iclabel_weight = new Label { FontFamily = "FontAwesome", Text = "\uf24e" };
            var label_weight = new Label { FontSize = 14 };
            label_weight.SetBinding(Label.TextProperty, "Weight");

            var iclabel_price = new Label { FontFamily = "FontAwesome", Text = "\uf156" };
            var label_price = new Label { FontSize = 14 };
            label_price.SetBinding(Label.TextProperty, "Price");

            // Individual StackLayouts
            var weightWrapper = new StackLayout
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Spacing = 3,
                Orientation = StackOrientation.Horizontal,
                Children = { iclabel_weight, label_weight }
            };

            // weightWrapper uses StartAndExpand and this wrapper uses EndAndExpand, so the weight
            // stays at the left of the row, the price at the right, and the spare width falls
            // between them.
            var priceWrapper = new StackLayout
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Spacing = 3,
                Orientation = StackOrientation.Horizontal,
                Children = { iclabel_price, label_price }
            };


            var iconRatingWrapper = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { weightWrapper, priceWrapper }
            };

            //Wrapper for labels
            var stackLayoutLabelWrapper = new StackLayout
            {
                Padding = new Thickness(10, 0, 0, 0),
                Spacing = 8,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { label, iconRatingWrapper }
            };

            // Outer row: the fixed-size image first, then the label column, which FillAndExpand
            // stretches over the remaining width. The padding gives 10 units on each side and 5
            // above and below.
            var cellWrapper = new StackLayout
            {
                Padding = new Thickness(10, 5, 10, 5),
                Orientation = StackOrientation.Horizontal,
                Spacing = 8,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { cimg, stackLayoutLabelWrapper }
            };

            View = cellWrapper;
        }
    }
}
