/*
 * A list cell that shows two bound text fields from its item, a bold lbl_center line above an
 * lbl_add line, inside a white padded card. Each label gets its text from a binding by property
 * name, so the item type must expose lbl_center, lbl_add and Id. The labels are nested in stack
 * layouts from the inside out, and the outermost layout becomes the cell's View.
 */
using Xamarin.Forms;

namespace Calvatro.myViewCells
{
	class location_view_cell :ViewCell
	{
		public location_view_cell()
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

			Label txt_center = new Label ();
			// Binds by name to the item's lbl_center property; StartAndExpand keeps the bold
			// 17-point text at the start of its row while the row takes the spare width.
			txt_center.SetBinding (Label.TextProperty, "lbl_center");
			txt_center.HorizontalOptions = LayoutOptions.StartAndExpand;
			txt_center.FontSize = 17;
			txt_center.FontAttributes = FontAttributes.Bold;
		
			Label txt_id = new Label ();
			// Hidden label carrying the item's Id; it sits in the second row but is not drawn.
			txt_id.SetBinding (Label.TextProperty, "Id");
			txt_id.IsVisible = false;

			Label icon_txt = new Label () {
				TextColor = Color.FromHex ("#337ab7"),
				FontFamily = "FontAwesome",
				Text="\uF2BA"
			};
			icon_txt.HorizontalOptions = LayoutOptions.Start;
			icon_txt.FontSize = 20;
			icon_txt.FontAttributes = FontAttributes.Bold;
			icon_txt.WidthRequest = 40;

			Label txt_add = new Label ();
			txt_add.SetBinding (Label.TextProperty, "lbl_add");
			// FillAndExpand lets the address take all of the second row's width, since its only
			// sibling is hidden.
			txt_add.HorizontalOptions = LayoutOptions.FillAndExpand;
			txt_add.FontSize = 15;

			StackLayout one = new StackLayout {
				Orientation = StackOrientation.Horizontal,
				Children={txt_center}
			};

			StackLayout second = new StackLayout {
				Orientation = StackOrientation.Horizontal,
				Children={ txt_add , txt_id}
			};

			// Stacks the center row above the address row.
			StackLayout three = new StackLayout {
				Orientation = StackOrientation.Vertical,
				Children={ one , second }
			};


			// Outer card: 10 units of padding on every side, and a margin of 10 left and right, 5
			// on top and 0 below, which leaves a 5-unit gap above each card.
			StackLayout Items = new StackLayout {
				Orientation = StackOrientation.Horizontal,
				Children={ three },
				Padding=new Thickness(10, 10 ,10,10),
				Margin=new Thickness(10,5,10,0),
				BackgroundColor=Color.White,

			};



			// Assigning View makes this card the content the cell displays.
			View = Items;
		}
	}
}
