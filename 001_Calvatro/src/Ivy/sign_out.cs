/*
 * Shows a Xamarin.Forms page asking the user to confirm logging out, with the prompt and a Yes/No
 * button row in a padded white card centred on a grey background. Yes drops three local tables in
 * Polo.db3 through a platform service from DependencyService, then makes a sign-in page the app's
 * main page. No puts MasterBasePage back as the main page.
 */
using System;

using Xamarin.Forms;

namespace Calvatro.Ivy
{
	public class sign_out : ContentPage
	{
		Label lbl_sure;
		Button btn_Yes;
		Button btn_No;
		StackLayout stk_btn;
		StackLayout stk_all;

		public sign_out ()
		{
			this.Title = "Logout";
			this.BackgroundColor = Color.FromHex ("#ddd");
			lbl_sure = new Label () {
				Text ="Are you sure you want to logout ?",
				FontSize = 17,
				TextColor = Color.FromHex ("#5c92e8"),
			};

			btn_Yes = new Button () { 
				Text="Yes",
				HorizontalOptions= LayoutOptions.FillAndExpand,
				BackgroundColor= Color.FromHex ("#337ab7"),TextColor=Color.White
			}; btn_Yes.Clicked += Btn_Yes_Clicked;

			btn_No = new Button () { 
				Text="No",
				HorizontalOptions= LayoutOptions.FillAndExpand,
				BackgroundColor= Color.FromHex ("#337ab7"),TextColor=Color.White
			}; btn_No.Clicked += Btn_No_Clicked;

			stk_btn = new StackLayout () {
				Orientation = StackOrientation.Horizontal,
				Children={btn_Yes,btn_No},
			};

			stk_all = new StackLayout () {
				Padding=new Thickness(10,10,10,10),
				Margin=new Thickness(10,10,10,10),
				BackgroundColor= Color.White,
				Orientation = StackOrientation.Vertical,
				Children = {lbl_sure,stk_btn},
			};

			Content = new StackLayout(){
				VerticalOptions= LayoutOptions.CenterAndExpand,
				Children={stk_all},
			};
		}

		void Btn_Yes_Clicked (object sender, EventArgs e)
		{

			DropAllTables ();

		}

		void Btn_No_Clicked (object sender, EventArgs e)
		{
			// Setting MainPage replaces the whole page tree rather than popping this page.
			Application.Current.MainPage = new MasterBasePage ("1");
		}

		void DropAllTables ()
		{
			var dependency = DependencyService.Get<iMyInterface> ();
			// The three drops run one after another, and the page switch below waits until all of
			// them have returned.
			dependency.db_non_query ("Polo.db3", "DROP TABLE tb_local_user");
			dependency.db_non_query ("Polo.db3", "DROP TABLE tb_local_OrderTable");
			dependency.db_non_query ("Polo.db3", "DROP TABLE tb_local_CityTable");
			// Sign_In is wrapped in a NavigationPage, which gives it a navigation stack of its
			// own.
			Application.Current.MainPage = new NavigationPage (new Sign_In ());

		}


	}
}
