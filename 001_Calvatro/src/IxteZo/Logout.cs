/*
 * Shows a log-out confirmation page with two buttons. Confirm drops four local tables in Polo.db3
 * through the DependencyService database interface, then replaces the main page with a sign-in
 * page inside a new NavigationPage; Cancel replaces the main page with MasterBasePage. Both
 * actions reset Application.MainPage instead of popping this page, so the earlier navigation stack
 * is discarded.
 */
using System;
using Xamarin.Forms;

namespace Calvatro.IxteZo
{
	public class Logout : ContentPage
	{
		public Logout()
		{
			// Common style for text content
			var contentStyle = new Style(typeof(Label))
			{
				Setters = {
					new Setter { Property = Label.FontSizeProperty, Value = 18 },
					new Setter { Property = Label.TextColorProperty, Value = Color.Black }
				}
			};

			var contentLabel = new Label
			{
				Text = "Are you sure you want to log out ?", Style = contentStyle
			};

			var btn_LogOut = new Button
			{
				Text = "Confirm Log Out",
				BackgroundColor = Color.FromHex("#337ab7"),
				BorderRadius = 4,
				TextColor = Color.White,
			};

			var btn_Cancel = new Button
			{
				Text = "Cancel",
				BackgroundColor = Color.White,
				TextColor= Color.FromHex("#337ab7"),
				BorderRadius = 4,
			};

			var importantMessageLabel = new Label
			{
				Text = "If you log out, you will be required to enter your username and " +
					 "password the next time you visit."
			};

			BackgroundColor = Color.LightGray;
			Title = "Log Out";
			Padding = new Thickness(20, 25, 20, 20);
			Content = new StackLayout
			{
				Spacing = 22,
				Children = {
					contentLabel,
					btn_LogOut,
					btn_Cancel,
					importantMessageLabel
				}
			};

			// register for tap event
			btn_LogOut.Clicked += Btn_LogOut_Clicked;
			btn_Cancel.Clicked += Btn_Cancel_Clicked;
		}

		private void Btn_Cancel_Clicked(object sender, EventArgs e)
		{
			Xamarin.Forms.Application.Current.MainPage = new MasterBasePage ("11");
		}

		private void Btn_LogOut_Clicked(object sender, EventArgs e)
		{
			DropAllTables();
		}

		private void DropAllTables()
		{
			iMyInterface obj_MyInterface = DependencyService.Get<iMyInterface>();

			// The tables are dropped before the sign-in page is set, so the next session starts
			// with no stored user, order or city rows; Home's Retrieve_Local_City creates the city
			// table again.
			obj_MyInterface.db_non_query("Polo.db3", "DROP TABLE tb_local_user");
			obj_MyInterface.db_non_query("Polo.db3", "DROP TABLE tb_local_OrderTable");
			obj_MyInterface.db_non_query("Polo.db3", "DROP TABLE tb_local_CityTable");
			obj_MyInterface.db_non_query("Polo.db3", "DROP TABLE tb_local_user_ffs");
			Xamarin.Forms.Application.Current.MainPage = new NavigationPage (new Ivy.Sign_In ());
		}
	}
}
