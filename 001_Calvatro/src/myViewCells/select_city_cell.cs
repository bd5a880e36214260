/*
 * A list cell that shows an item's Test text centered in a white row, with a hidden label that
 * carries the item's Id. Both labels get their values through bindings by property name against
 * the cell's binding context. The text is wrapped in a padded row, and that row is nested in the
 * outer white stack assigned to View.
 */
using Xamarin.Forms;

namespace Calvatro.myViewCells
{
	public class select_city_cell : ViewCell
	{
		public select_city_cell()
		{

			Label txt_test = new Label();
			// Bound by name to the item's Test property; CenterAndExpand centers the text in
			// whatever width its row gives it.
			txt_test.SetBinding(Label.TextProperty, "Test");
			txt_test.HorizontalOptions = LayoutOptions.CenterAndExpand;
			txt_test.FontSize = 17;

			Label txt_id = new Label();
			// Hidden label holding the item's Id; it sits beside the text row but is not drawn.
			txt_id.SetBinding(Label.TextProperty, "Id");
			txt_id.IsVisible = false;

			Label icon_txt = new Label
			{
				TextColor = Color.FromHex("#337ab7"),
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				FontSize = 25,
				FontAttributes = FontAttributes.Bold
			};
			icon_txt.SetBinding(Label.TextProperty, "icon_txt");

			StackLayout img_txt_icon = new StackLayout();
			img_txt_icon.Children.Add(icon_txt);
			img_txt_icon.BackgroundColor = Color.LightGray;
			img_txt_icon.HorizontalOptions = LayoutOptions.Start;
			img_txt_icon.VerticalOptions = LayoutOptions.FillAndExpand;
			img_txt_icon.WidthRequest = 75;


			Label icon_green = new Label {
				FontSize = 30,
				FontFamily = "FontAwesome"
			};
			icon_green.HorizontalOptions = LayoutOptions.Start;
			icon_green.TextColor = Color.FromHex("#5c92e8");
			icon_green.SetBinding(Label.TextProperty, "icon_txt");

			Label icon_btn = new Label {
				FontFamily = "FontAwesome",
				Text = "\uF054",
				FontSize = 30,
				TextColor = Color.FromHex("#f68528"),
				Margin = new Thickness(0, 10, 10, 0),
				HorizontalOptions = LayoutOptions.EndAndExpand,
				VerticalOptions = LayoutOptions.Center
			};


			// Row with 20 units of padding on every side; its CenterAndExpand options center it
			// horizontally, so a one-line name gets a row about 40 units taller than the text.
			StackLayout img_txt_second = new StackLayout {
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				Padding = new Thickness(20, 20, 20, 20),
				Children={txt_test},
				VerticalOptions = LayoutOptions.FillAndExpand
			};

			// Places the padded text row next to the hidden Id label.
			StackLayout ImageWithText = new StackLayout {
				Orientation = StackOrientation.Horizontal,
				Children={ img_txt_second , txt_id },
				VerticalOptions = LayoutOptions.FillAndExpand
			
			};

			// The outer white row has no padding or margin, so cells in a list sit directly
			// against each other.
			StackLayout Items = new StackLayout {
				Orientation = StackOrientation.Horizontal,
				Children={ ImageWithText },
				BackgroundColor=Color.White
			};
			// Assigning View makes this row the cell's displayed content.
			View = Items;
		}
	}
}
