/*
 * A list cell that draws an item as a white card: a bold Test name with Rate on the first line,
 * then Sample, Precaution and Panel lines, and a bottom row with Report beside an orange ADD
 * button. Every label takes its text from the binding context by property name, so the item type
 * supplies Test, Rate, Sample, Precaution, Panel, Report and Id. The rows are nested stack layouts
 * built from the inside out, and the finished card is assigned to View.
 */
using Xamarin.Forms;

namespace Calvatro.myViewCells
{
	public class polo_pack :ViewCell
	{
		public polo_pack()
		{
			Label Test = new Label();
			Test.SetBinding (Label.TextProperty, "Test");
			Test.HorizontalOptions = LayoutOptions.StartAndExpand;
			Test.FontSize = 14;
			Test.FontAttributes = FontAttributes.Bold;

			Label Id = new Label();
			Id.SetBinding (Label.TextProperty, "Id");
			// Hidden label carrying the item's Id; it is not drawn and takes no space in the card.
			Id.IsVisible = false;

			Label Panel = new Label();
			Panel.SetBinding (Label.TextProperty, "Panel");
			Panel.HorizontalOptions = LayoutOptions.FillAndExpand;
			Panel.FontSize = 14;

			Label Rate = new Label();
			Rate.SetBinding (Label.TextProperty, "Rate");
			// Rate is placed at the end of the first row.
			Rate.HorizontalOptions = LayoutOptions.End;
			Rate.FontSize = 14;

			Label Precaution = new Label();
			Precaution.SetBinding (Label.TextProperty, "Precaution");
			Precaution.HorizontalOptions = LayoutOptions.FillAndExpand;
			Precaution.FontSize = 14;

			Label Report = new Label();
			Report.SetBinding (Label.TextProperty, "Report");
			Report.HorizontalOptions = LayoutOptions.FillAndExpand;
			Report.FontSize = 14;

			Label Sample = new Label();
			Sample.SetBinding (Label.TextProperty, "Sample");
			Sample.HorizontalOptions = LayoutOptions.FillAndExpand;
			Sample.FontSize = 14;

			Button Add_Button = new Button ();
			Add_Button.SetBinding (Button.TextProperty, "Add");
			Add_Button.HorizontalOptions = LayoutOptions.EndAndExpand;
			Add_Button.BackgroundColor = Color.FromHex ("#f0ad4e");
			Add_Button.TextColor = Color.White;
			Add_Button.Text = "ADD";

			// Test uses StartAndExpand and takes the spare width, which pushes Rate to the right;
			// Spacing keeps at least 20 units between the two.
			StackLayout first_row = new StackLayout {
				Spacing=20,
				Orientation=StackOrientation.Horizontal,
				Children={ Test , Rate }
			};

			// Wraps Report with 10 units of top padding so its text sits a little lower in the
			// bottom row beside the button.
			StackLayout second_row = new StackLayout{
				Padding=new Thickness(0,10,0,0),
				Children={ Report }
			};

			StackLayout third_row = new StackLayout {
				Orientation=StackOrientation.Horizontal,
				Children={ second_row , Add_Button }
			};


			// Children are listed top to bottom; the card has 20 units of padding at the sides and
			// 10 at top and bottom, plus a 10-unit top margin that separates consecutive cards.
			StackLayout card = new StackLayout {
				BackgroundColor=Color.White,
				Children = {
					Id,
					first_row,
					Sample,					
					Precaution,
					Panel,
					third_row
				},
				Padding=new Thickness(20,10,20,10),
				Margin=new Thickness(0,10,0,0)
			};

			View=card;
		}
	}
}
