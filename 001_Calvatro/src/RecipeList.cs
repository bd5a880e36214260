/*
 * Defines a list cell whose views bind by property name to ImageSource, Name, Time, Serves and
 * VegColor. A round 60x60 image sits on the left. To its right, a column holds the name and, under
 * it, a row with the time, the servings and a coloured marker glyph.
 */
using ImageCircle.Forms.Plugin.Abstractions;
using Xamarin.Forms;

namespace Calvatro
{
	public class RecipeList : ViewCell
	{
		public RecipeList()
		{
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
			// Bindings resolve against the cell's BindingContext, which the ListView sets to each
			// item. An item without a given property leaves that view at its default value.
			cimg.SetBinding(Image.SourceProperty, "ImageSource");

            var label = new Label 
			{ 
				FontFamily="HelveticaNeue-Medium", FontSize = 18, 
				TextColor = Color.Maroon
			};
            label.SetBinding(Label.TextProperty, "Name");
			
			var iclabel_time = new Label { FontFamily="FontAwesome", Text = "\uf017" };
			var label_time = new Label { FontSize = 14 };
            label_time.SetBinding(Label.TextProperty, "Time");

			var iclabel_serve = new Label { FontFamily="FontAwesome", Text = "\uf0f5" };
			var label_serve = new Label { FontSize = 14 };
            label_serve.SetBinding(Label.TextProperty, "Serves");

            var labelVegType = new Label { FontFamily = "FontAwesome", Text = "\uf192", HorizontalOptions = LayoutOptions.EndAndExpand };
            // Only the colour is bound here and the glyph text is fixed, so each item controls
            // just the marker's colour. A missing VegColor leaves the default text colour.
            labelVegType.SetBinding(Label.TextColorProperty, "VegColor");
            
			var istar = new Image { Source = "twitter.png", HeightRequest = 20, WidthRequest = 20 };
			
			// Individual StackLayouts
			var timeWrapper = new StackLayout
			{
				HorizontalOptions = LayoutOptions.StartAndExpand,
                Spacing=3,
                Orientation = StackOrientation.Horizontal,
                Children = { iclabel_time, label_time }
			};

			var serveWrapper = new StackLayout
			{
				HorizontalOptions = LayoutOptions.CenterAndExpand,
                Spacing=3,
                Orientation = StackOrientation.Horizontal,
                Children = { iclabel_serve, label_serve }
			};
			
			// StartAndExpand, CenterAndExpand and EndAndExpand share out the row's spare width.
			// The time sits at the left, the servings in the middle and the marker at the right
			// end.
			var iconRatingWrapper = new StackLayout
			{
			   	Orientation = StackOrientation.Horizontal,
			   	Children = { timeWrapper, serveWrapper, labelVegType}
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
            // lets take the remaining width.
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
