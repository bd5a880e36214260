/*
 * A fixed page that shows the heading "Terms & Conditions" in bold above a body label with the
 * same text, both inside one white padded card on a grey background.
 */
using System.Net.Http;
using Xamarin.Forms;
using Calvatro.Model;
using Calvatro.Polo;
using Newtonsoft.Json;
using ImageCircle.Forms.Plugin.Abstractions;
using Syncfusion.ListView.XForms;
using Plugin.Media;

namespace Calvatro.Polo
{
	public class terms_cond:ContentPage
	{
		
		Label lbl_heading,lbl_cond;
		StackLayout stk;
		public terms_cond()
		{
			Title = "Terms & Conditions";
			BackgroundColor = Color.FromHex ("#efeeed");
			lbl_heading = new Label {
				Text = "Terms & Conditions",
				FontAttributes=FontAttributes.Bold,
				FontSize=20,
				HorizontalOptions=LayoutOptions.CenterAndExpand
			};

			lbl_cond = new Label {

				Text = "Terms & Conditions",
				FontSize=17,
				HorizontalOptions=LayoutOptions.StartAndExpand
			};
			// The card has a 10-unit margin on the left, top and right but none at the bottom, and
			// it is wrapped in an outer StackLayout when set as Content.
			stk = new StackLayout {
				BackgroundColor = Color.White,
				Padding = new Thickness (10, 10, 10, 10),
				Margin = new Thickness (10, 10, 10, 0),
				Orientation = StackOrientation.Vertical,
				Children = {
					lbl_heading,lbl_cond
				}
			};
			Content = new StackLayout {
				Children = {
					stk
				}
			};
		}

	}


}
