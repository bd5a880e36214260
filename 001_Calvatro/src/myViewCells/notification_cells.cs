/*
 * A list cell that shows an item's Test text inside a white padded card, with a hidden label that
 * holds the item's Id. Labels read their values through bindings by property name against the
 * cell's binding context. The text label is wrapped in a padded horizontal row, and that row is
 * placed beside the Id label in a row that fills the cell. The outermost white stack is assigned
 * to View, so it is what the list draws for each item.
 */
using Xamarin.Forms;

namespace Calvatro.myViewCells
{
	public class notification_cells :ViewCell
	{
		public notification_cells()
		{

			Style labelStyle = new Style(typeof(Label));
			labelStyle.Setters.Add(new Setter {
				Property = Label.FontFamilyProperty,
				Value = Device.OnPlatform("Raleway",
					"Raleway.ttf#Raleway", null)
			});

			labelStyle.Setters.Add(new Setter {
				Property = Label.FontSizeProperty,
				Value = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
			});

			Label txt_test = new Label();
			// Bound by name to the item's Test property; CenterAndExpand lets the label claim the
			// spare width of its row and center itself in it.
			txt_test.SetBinding(Label.TextProperty, "Test");
			txt_test.HorizontalOptions = LayoutOptions.CenterAndExpand;
			txt_test.FontSize = 17;

			Label txt_id = new Label();
			// Hidden label holding the item's Id; being invisible, it is left out of layout and
			// takes no room next to the text row.
			txt_id.SetBinding(Label.TextProperty, "Id");
			txt_id.IsVisible = false;

			Label icon_txt = new Label
			{
				TextColor = Color.FromHex("#337ab7"),
			};
			icon_txt.HorizontalOptions = LayoutOptions.CenterAndExpand;
			icon_txt.VerticalOptions = LayoutOptions.CenterAndExpand;
			icon_txt.FontSize = 17;
			icon_txt.SetBinding(Label.TextProperty, "icon_txt");

			Image img = new Image();
			img.WidthRequest = 120;
			img.HeightRequest = 100;
			img.HorizontalOptions = LayoutOptions.FillAndExpand;
			img.VerticalOptions = LayoutOptions.FillAndExpand;
			img.SetBinding(Image.SourceProperty, "img_src");

			StackLayout img_txt_icon = new StackLayout();
			img_txt_icon.HorizontalOptions = LayoutOptions.Start;
			img_txt_icon.VerticalOptions = LayoutOptions.FillAndExpand;
			img_txt_icon.WidthRequest = 120;
			img_txt_icon.HeightRequest = 100;
			img_txt_icon.Children.Add(img);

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

			// Row that wraps the test text with 5 units of padding on every side and centers it
			// vertically in the available height.
			StackLayout img_txt_second = new StackLayout {
				Orientation = StackOrientation.Horizontal,
				Padding = new Thickness(5, 5, 5, 5),
				Children={txt_test},
				VerticalOptions = LayoutOptions.CenterAndExpand
			};

			// Puts the text row and the hidden Id label side by side; filling both directions lets
			// this row stretch over the whole card.
			StackLayout ImageWithText = new StackLayout { 
				Orientation=StackOrientation.Horizontal,
				Children={ img_txt_second , txt_id }, 
				VerticalOptions = LayoutOptions.FillAndExpand, 
				HorizontalOptions = LayoutOptions.FillAndExpand 
			};

			// White card with 10 units of inner padding and an outer margin of 10 left and right,
			// 5 on top and 0 below, so stacked cells show a 5-unit gap above each card.
			StackLayout Items = new StackLayout { 
				Orientation=StackOrientation.Horizontal,
				Children={ ImageWithText }, 
				Padding=new Thickness(10, 10 ,10,10), 
				Margin=new Thickness(10,5,10,0), 
				BackgroundColor=Color.White 
			};

		
			// The card becomes the cell's displayed content.
			View = Items;


		}
	}
}
