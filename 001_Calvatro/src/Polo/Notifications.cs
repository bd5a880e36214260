/*
 * Lists all notifications fetched from the web service and opens the detail page for the one
 * tapped. The constructor binds the list view to an empty parse result, wires selection to push
 * Notification_detail with the row's Id, and calls Test_CondAsync. On a data reply, that method
 * replaces the list's items with the rows from Get_Data and shows the list in a scroll view. Error
 * prefixes and empty replies lead to alerts.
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
	public class Notifications : ContentPage
	{

		ScrollView scr;

		ListView lv_List;

		public Notifications()
		{
			Title = "Notifications";

			BackgroundColor = Color.FromHex("#efeeed");

			Padding = new Thickness(0, 1, 0, 1);

			Style s = new Style(typeof(Label));



			var div_cell = new DataTemplate(typeof(notification_cells));


			s.Setters.Add(new Setter
				{
					Property = Label.FontFamilyProperty,
					Value = Device.OnPlatform("Raleway", "Raleway.ttf#Raleway", null)
				});
			s.Setters.Add(new Setter
				{
					Property = Label.FontSizeProperty,
					Value = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
				});
			s.Setters.Add(new Setter
				{
					Property = Label.TextColorProperty,
					Value = Color.White
				});

			lv_List = new ListView
			{
				ItemsSource = Get_Data(""),
				ItemTemplate = div_cell,
				SeparatorColor=Color.FromHex("#ddd"),

				HasUnevenRows=true
			};

			lv_List.ItemSelected += (sender, e) =>
			{
				// Clearing SelectedItem below raises ItemSelected again with null, and this return
				// ignores that second event.
				if (e.SelectedItem == null) return;

				list_data n = (list_data)e.SelectedItem;

				// Only the Id is passed to the detail page, which fetches its own record.
				Navigation.PushAsync(new Notification_detail(n.Id));

				((ListView)sender).SelectedItem = null;
			};
			Test_CondAsync();
		}


		private async void Test_CondAsync()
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

				string tb_name = "Tb_Notification_Select_All_App" ;

				clWebService obj_Web_service_class = new clWebService();

				Task<String> list_data_mobile = obj_Web_service_class.GetRest_Async_Main("GetData_novar", tb_name);

				string response_data = await list_data_mobile;

				string error;

				string finalResult;

				// The characters at index 1 and 2 choose the branch. IE and Fa lead to error
				// alerts, $$$$ marks data, and anything else is treated as no records and pushes
				// the home page.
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

					response_data = response_data.Replace("$$$$", "");


					scr = new ScrollView();

					lv_List.ItemsSource = Get_Data(response_data);

					var stk_list = new StackLayout
					{
						Children = { lv_List }
					};

					scr.Content = stk_list;

					Title = "Notifications";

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
		/// Rows are split on ~R~ and columns on #C#, and the header row maps the names Id, Heading
		/// and Image to positions. A missing name falls back to column 0. The last header segment
		/// and the last row segment are skipped, which matches a reply that ends each with a
		/// separator. Example: Id#C#Heading#C#Image#C#~R~7#C#Hello#C#a.png#C#~R~ yields one item
		/// with Id 7, Test Hello, and img_src set to the image base address plus a.png.
		/// </summary>
		public List<list_data> Get_Data(string data)
		{
			var ds = new List<list_data>();

			string[] c = data.Split(new[] { "~R~" }, StringSplitOptions.None);

			string[] first_row = c[0].Split(new[] { "#C#" }, StringSplitOptions.None);

			int Id_In_Convert = 0, Heading = 0, Image = 0;

			for (int k = 0; k < first_row.Length - 1; k++)
			{
				if (first_row[k] == "Id")
				{
					Id_In_Convert = k;
				}
				if (first_row[k] == "Heading")
				{
					Heading = k;
				}
				if (first_row[k] == "Image")
				{
					Image = k;
				}
			}
			for (int i = 1; i < c.Length - 1; i++)
			{
				string[] d = c[i].Split(new[] { "#C#" }, StringSplitOptions.None);
				ds.Add(new list_data
				{
					Id = d[Id_In_Convert],
					Test = d[Heading],
					img_src = "http://clinicapp.example/Images/"+d[Image]
				});

			}

			return ds;
		}
	}
}
