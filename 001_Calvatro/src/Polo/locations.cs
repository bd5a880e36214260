/*
 * Lists collection centres fetched from the web service, and each row carries a centre's name and
 * address for location_view_cell. The constructor calls Test_Cond first, then sets the title,
 * binds the list to an empty parse result, and makes selection only clear the highlight. When the
 * device is connected, Test_Cond requests all centres. On a data reply, it fills the list from
 * Get_Data and shows it in a scroll view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Calvatro.myViewCells;
using Plugin.Connectivity;
using Plugin.Share;

namespace Calvatro.Polo
{
	public class locations : ContentPage
	{
		ScrollView scr;

		ListView lv_List;

		public locations()
		{
			// Test_Cond sets the spinner and starts the request before the rest of this
			// constructor runs. lv_List, which it fills after the await, is created further down
			// in this constructor.
			Test_Cond();

			Title = "Locations";

			BackgroundColor = Color.FromHex("#efeeed");

			Padding = new Thickness(0, 1, 0, 1);

			Style s = new Style(typeof(Label));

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

			var div_cell = new DataTemplate(typeof(location_view_cell));

			lv_List = new ListView
			{
				ItemsSource = Get_Data(""),
				ItemTemplate = div_cell,
				SeparatorColor = Color.FromHex("#ddd"),
				HasUnevenRows=true
			};


			lv_List.ItemSelected += (sender, e) =>
			{
				// Selection only clears the highlight, and the null check ignores the event raised
				// by that reset.
				if (e.SelectedItem == null) return;
				((ListView)sender).SelectedItem = null;
			};
		}



		private async void Test_Cond()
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

				string tb_name = "Tb_Collection_Centre_Select_All";

				clWebService obj_Web_service_class = new clWebService();

				Task<String> list_data_mobile = obj_Web_service_class.GetRest_Async_Main("GetData_novar", tb_name);

				string response_data = await list_data_mobile;

				string error;

				string finalResult;

				// The characters at index 1 and 2 pick the branch. IE and Fa become alerts, and
				// text containing $$$$ is parsed. Anything else shows a no-record alert and pushes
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
						Children = {lv_List}
					};

					Title = "Locations";

					scr.Content = stk_list;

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


		private void root()
		{
			Navigation.PushAsync(new Ivy.Cart());
		}


		public class list_data
		{

			public string Id { get; set; }
			public string lbl_center { get; set; }
			public string lbl_add { get; set; }
			public string icon_txt { get; set; }
		}
		/// <summary>
		/// Rows are split on ~R~ and columns on #C#, and Id, Centre_Name and Address are located by
		/// their header names. Any missing name reads column 0. The final header and row segments
		/// are not visited, so trailing separators add no entries. Example:
		/// Id#C#Centre_Name#C#Address#C#~R~3#C#North#C#Main St#C#~R~ yields Id 3, lbl_center North
		/// and lbl_add Main St.
		/// </summary>
		public List<list_data> Get_Data(string data)
		{
			var ds = new List<list_data>();

			string[] c = data.Split(new[] { "~R~" }, StringSplitOptions.None);

			string[] first_row = c[0].Split(new[] { "#C#" }, StringSplitOptions.None);

			int id_Int_Covert = 0, Centre_Name = 0, Address = 0;

			for (int k = 0; k < first_row.Length - 1; k++)
			{
				if (first_row[k] == "Id")
				{
					id_Int_Covert = k;
				}
				if (first_row[k] == "Centre_Name")
				{
					Centre_Name = k;
				}
				if (first_row[k] == "Address")
				{
					Address = k;
				}
			}
			for (int i = 1; i < c.Length - 1; i++)
			{
				string[] d = c[i].Split(new[] { "#C#" }, StringSplitOptions.None);
				ds.Add(new list_data
				{
					Id = d[id_Int_Covert],
					lbl_center = d[Centre_Name],
					lbl_add = d[Address],
				});

			}

			return ds;
		}
	}
}
