/*
 * Opens a leave application web page for the stored user. The constructor first reads the user's
 * id, name, email and phone from the local table through GetUserData, then adds a Home toolbar
 * item that resets the main page, and, if online, calls BrowserLinkAsync, which puts the name, id
 * and email into the query string of the leave URL. On iOS the URL opens in the external browser;
 * on other platforms a WebView showing it becomes the page content.
 */
using System;
using Xamarin.Forms;
using Plugin.Connectivity;

namespace Calvatro.IxteZo
{
	public class Leave : ContentPage
	{

		private Label lbl_heading;
		private Label lbl_cond;

		private ProgressBar progress;

		private WebView browser;

		ToolbarItem new_tb;

		string user_id; string user_mob; string user_email; string user_name;
		private StackLayout stk;

		public Leave ()
		{
			// Must run before BrowserLinkAsync, which reads the user fields this method fills.
			GetUserData ();

			this.Title = "Apply For Leave";
			this.BackgroundColor = Color.FromHex ("#efeeed");

			this.lbl_heading = new Label { Text = "Leave", HorizontalOptions = LayoutOptions.CenterAndExpand, FontAttributes = FontAttributes.Bold, FontSize = 20 };

			this.stk = new StackLayout {
				BackgroundColor = Color.White, Padding = new Thickness (10, 10, 10, 10), Margin = new Thickness (10, 10, 10, 0), Orientation = StackOrientation.Vertical,
				Children = { this.lbl_heading }
			};

			new_tb = new ToolbarItem();
			new_tb.Text = "Home";
			new_tb.Priority = 1;
			new_tb.Order = ToolbarItemOrder.Primary;

			new_tb.Clicked += New_tb_Clicked;

			this.ToolbarItems.Add(new_tb);

			if (CrossConnectivity.Current.IsConnected)
			{
				
				// Not awaited: the constructor returns while the URL is still being opened.
				BrowserLinkAsync();
			} else
			{
				DisplayAlert("Internet Error", "Please try after some time. Make sure that you have active internet", "Ok");
			}
		}

		private void New_tb_Clicked(object sender, EventArgs e)
		{
			Xamarin.Forms.Application.Current.MainPage = new MasterBasePage ("11");
		}

		private void GetUserData()
		{
			iMyInterface obj_MyInterface = DependencyService.Get<iMyInterface>();
			string query = "Select * from tb_local_user_ffs";
			int id_ = 0; int username_ = 0; int email_ = 0; int phone_ = 0;

			// The reader returns one string in which rows are separated by ~R~ and columns by #C#,
			// with the column names as the first row.
			string _data = obj_MyInterface.db_data_reader_with_column("Polo.db3", query);

			var tableRow = _data.Split(new string[] { "~R~" }, StringSplitOptions.None);
			// first index of array "0" is column header.
			var tableHeader = tableRow[0].Split(new string[] { "#C#" }, StringSplitOptions.None);

			// Starts at 1 to skip the header row and stops before the piece after the last ~R~;
			// with several data rows, the values from the last row read are kept.
			for (int r = 1; r < tableRow.Length - 1; r++)
			{
				var tableData = tableRow[r].Split(new string[] { "#C#" }, StringSplitOptions.None);

				// Column indexes start at 0, so a header name that is not found makes that field
				// take the first column's value; the last #C# piece of the header is not examined.
				for (int h = 0; h < tableHeader.Length - 1; h++) //Check header for search value with split 
				{
					if (tableHeader[h] == "Id")
					{
						id_ = h;
					}

					if (tableHeader[h] == "Name")
					{
						username_ = h;
					}
					if (tableHeader[h] == "Email_Id")
					{
						email_ = h;
					}
					if (tableHeader[h] == "Phone_no")
					{
						phone_ = h;
					}
				}
				user_id = tableData[id_];
				user_mob = tableData[phone_];
				user_email = tableData[email_];
				user_name = tableData[username_];
			}
		}



		private async void BrowserLinkAsync()
		{
			string url = "https://leave-portal.example/app/leave.aspx?Uname=" + user_name + "&id=" + user_id + "&useremail=" + user_email + "" ;

			// On iOS the URL is handed to the system browser through the Share plugin; on other
			// platforms it is loaded inside this page.
			if (Device.OS == TargetPlatform.iOS)
							await Plugin.Share.CrossShare.Current.OpenBrowser(url);
			else
			{
			progress = new ProgressBar { HorizontalOptions = LayoutOptions.FillAndExpand, IsVisible = true, Progress = 0.2 };
			browser = new WebView { Source = url, VerticalOptions = LayoutOptions.FillAndExpand };
			Content = browser;
			Title = "Apply For Leave";
			var resultsWebView = new ScrollView { Content = browser };
		}
		}


	}
}
