/*
 * Loads one notification by id from the web service and shows its heading, image, author, date and
 * description in a white card. The constructor builds the labels and nested stacks, starts
 * Test_CondAsync and sets the card as content. When the device is connected, Test_CondAsync
 * requests the record. On a data reply, Get_Data writes the fields into the shared labels and
 * image, and the same card is then placed in a scroll view. Error prefixes and empty replies
 * produce alerts instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Calvatro.myViewCells;
using Plugin.Connectivity;

namespace Calvatro.Polo
{
	public class Notification_detail : ContentPage
	{
		Image img;

		string heading;

		Label lbl_heading, lbl_desc, lbl_author, lbl_date;

		StackLayout stk0, stk1, stk2, stk_Combine, stk_all;

		ScrollView scr;

		public Notification_detail(string Notif_Id)
		{
			Title = "Notification";

			BackgroundColor = Color.FromHex("#efeeed");

			img = new Image
			{
				Aspect = Xamarin.Forms.Aspect.Fill
			};


			lbl_heading = new Label
			{
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				FontAttributes = FontAttributes.Bold,
				FontSize=20,
			};


			lbl_desc = new Label
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				FontSize=16,
			};


			lbl_author = new Label
			{
				HorizontalOptions = LayoutOptions.StartAndExpand,
				FontAttributes = FontAttributes.Bold,
				TextColor=Color.Gray,
				FontSize=12,
			};
			lbl_date = new Label
			{
				HorizontalOptions = LayoutOptions.EndAndExpand,
				FontAttributes = FontAttributes.Bold,
				TextColor = Color.Gray,
				FontSize=12,
			};


			stk0 = new StackLayout
			{
				Padding = new Thickness(0,0,0,0),
				Orientation = StackOrientation.Horizontal,
				Children = {lbl_heading}
			};


			stk1 = new StackLayout
			{
				Padding = new Thickness(0,0,0,0),
				Orientation = StackOrientation.Horizontal,
				Children = {img}
			};

			stk2 = new StackLayout
			{
				Padding = new Thickness(0,0,0,0),

				Orientation = StackOrientation.Horizontal,

				Children = {lbl_author,lbl_date}
			};

			stk_all = new StackLayout
			{
				Padding = new Thickness(0,0,0,0),

				Orientation = StackOrientation.Horizontal,

				Children = {lbl_desc}
			};


			stk_Combine = new StackLayout
			{
				BackgroundColor = Color.White,
				Padding = new Thickness(10, 10, 10, 10),
				Margin = new Thickness(10, 10, 10, 0),
					Orientation = StackOrientation.Vertical,
				Children = {stk0,stk1,stk2,stk_all}
		
		};


			Test_CondAsync(Notif_Id);

			var stk_main = new StackLayout
			{
				Children = {stk_Combine}
			};
			Content = stk_main;
		}
		private async void Test_CondAsync(string id)
		{
			if (CrossConnectivity.Current.IsConnected)
			{
				Content = new ActivityIndicator
				{
					HorizontalOptions = LayoutOptions.CenterAndExpand,
					Color = Color.Black,
					IsVisible = true,
					IsRunning = true
				};

				Title = "Wait";

				// The request key joins the query name and the notification id with '~', so id 42
				// gives Tb_Notification_Select_Id_App~42.
				string tb_name = "Tb_Notification_Select_Id_App"+"~"+id;

				clWebService obj_Web_service_class = new clWebService();

				Task<String> list_data_mobile = obj_Web_service_class.GetRest_Async_Main("GetData_singlevar", tb_name);

				string response_data = await list_data_mobile;

				string error;

				string finalResult;

				// The reply is classified by the characters at index 1 and 2. IE marks a transport
				// error whose text follows the first '~', and Fa marks a failure reply. A reply
				// containing $$$$ carries data, and anything else counts as no record.
				if (response_data.Substring(1, 2) == "IE")
				{
					string[] Error_text_IE = response_data.Split('~');

					if (Error_text_IE[1] == "A task was canceled.")
					{
						error = "Internet Error";

						finalResult = "Please try after some time. Make sure that you have active internet";

						await DisplayAlert(error, finalResult, "Ok");


					}
					else
					{
						error = "Error";

						finalResult = "Please try after some time";

						await DisplayAlert(error, finalResult, "Ok");

					}
				}
				else
					if (response_data.Substring(1, 2) == "Fa")
				{
					error = "Error";

					finalResult = "Please try after some time. Error Text:" + response_data;

					await DisplayAlert(error, finalResult, "Ok");
				}
				else
					if (response_data.Contains("$$$$"))
				{

					// The $$$$ marker is removed so that only the row and column table is left for
					// Get_Data to parse.
					response_data = response_data.Replace("$$$$", "");


					scr = new ScrollView();

					// Get_Data fills the labels and image in place before stk_Combine is put into
					// the scroll view.
					Get_Data(response_data);
					var stk_detail = new StackLayout
					{
						Children = { stk_Combine }
					};
					scr.Content = stk_detail;

					Title = "Notification";

					Content = scr;

				}
				else
				{
					await DisplayAlert("Error", "Sorry No Record Found", "Ok");

					await Navigation.PushAsync(new Ivy.Home());
				}
			}
			else
			{
				await DisplayAlert("Internet Error", "Please try after some time. Make sure that you have active internet", "Ok");
			}
		}



		public class list_data
		{

			public string Id { get; set; }
			public string Test { get; set; }
			public string img_src { get; set; }
		}


		/// <summary>
		/// Rows are split on ~R~ and columns on #C#, and the first row names the columns. Each
		/// column position is found by name, and a name that is absent leaves its index at 0. The
		/// header scan stops before the last segment, and data rows run from 1 to the
		/// second-to-last, so the empty segment after a trailing separator is skipped. Each row
		/// overwrites the labels, so the last row's values remain. Example:
		/// Heading#C#Desc#C#~R~Hi#C#Text#C#~R~ gives heading Hi and description Text.
		/// </summary>
		public List<list_data> Get_Data(string data)
		{
			var ds = new List<list_data>();

			string[] c = data.Split(new[] { "~R~" }, StringSplitOptions.None);

			string[] first_row = c[0].Split(new[] { "#C#" }, StringSplitOptions.None);

			int Heading = 0, Image = 0,Date=0,Desc=0,Author=0;

			for (int k = 0; k < first_row.Length - 1; k++)
			{
				if (first_row[k] == "Heading")
				{
					Heading = k;
				}
				if (first_row[k] == "Image")
				{
					Image = k;
				}
				if (first_row[k] == "Date")
				{
					Date = k;
				}
				if (first_row[k] == "Desc")
				{
					Desc = k;
				}
				if (first_row[k] == "Author")
				{
					Author = k;
				}
			}
			for (int i = 1; i < c.Length - 1; i++)
			{
				string[] d = c[i].Split(new[] { "#C#" }, StringSplitOptions.None);

				lbl_desc.Text = d[Desc];

				img.Source = "http://clinicapp.example/Images/" + d[Image];

				lbl_author.Text = d[Author];
				lbl_date.Text = d[Date];
				lbl_heading.Text = d[Heading];
			}

			return ds;
		}
	}
}
