/*
 * Shows a fixed confirmation screen: an icon glyph above the words "Order Placed" on a blue band
 * at the top of a light grey page, with no data, input or navigation of its own.
 */
using Xamarin.Forms;

namespace Calvatro.Polo
{
	public class Technician_Order : ContentPage
	{
		public Technician_Order ()
		{
			Label lbl_img = new Label { VerticalOptions = LayoutOptions.Center, 
			Text = "\uf00c", FontFamily = "FontAwesome", TextColor = Color.White,
			FontSize = 28,HorizontalTextAlignment=TextAlignment.Center	};

			Label lbl_rs = new Label {
				
				VerticalOptions = LayoutOptions.Center, Text="Order Placed",
				TextColor = Color.White, FontSize = 28,HorizontalTextAlignment = TextAlignment.Center
			};
			StackLayout sk = new StackLayout { VerticalOptions = LayoutOptions.StartAndExpand
				,Padding=30,
				Children = { lbl_img,lbl_rs },
			BackgroundColor=Color.FromHex("#0076be")	};
			StackLayout st = new StackLayout{Children={ sk }};

			BackgroundColor=Color.FromHex("#eaeaea");
			Content=st;


		}


	}
}
