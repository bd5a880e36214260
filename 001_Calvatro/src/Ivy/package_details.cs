/*
 * Shows one package's details fetched from a web service, lets the user add that package to a
 * cart, and keeps a footer with the cart's summed price. The constructor starts package_data,
 * which shows a spinner, fetches the package rows, and parses them through Get_Data into list_data
 * items. It then replaces the page content with the list and the cart footer. GetUserData reads
 * the user's name, email and mobile from a local database; these go into each item's Add string,
 * and the mobile is used by GetUserCart to total the cart. Every reply is plain text: rows are
 * split on "~R~", columns on "#C#", and the first row holds the column names.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Calvatro.Ivy
{
	public class package_details : ContentPage

	{
		// CONTROLS

		Label lbl_cart_logo, lbl_cart_logo_rate, lbl_rupees, total, sub1, lbl_arrow_next, total1;
		/// <summary>
		/// These layout fields are reassigned every time the template builds a cell, so they only
		/// ever point at the most recently built cell's views.
		/// </summary>
		StackLayout stk5, gtotal, stkPanel, stks, t1, stk1, stk_lst, view, view2, main_view, stk_sample, stk_precaution, stk_test;
		Entry entSearch;
		Xamarin.Forms.ListView lv_List;
		Label lbl_reporting_icon, lbl_info_icon, lbl_test_icon, lbl_sample_icon;
		BoxView box_line, box_line1;
		Label Test1, Id1, Panel, rate, Precaution, Report, Sample;
		Button add;
		Button btn_search;
		Picker city_picker;
		ToolbarItem new_tb;

        /// <summary>
        /// Filled by GetUserData. They are copied into every item's Add string and the mobile
        /// number keys the cart query in GetUserCart.
        /// </summary>
        string User_mob, User_email, User_name;
        ScrollView scr;
        Label lbl_line;
      
        //HELPER CLASS

        public class list_data
		{
			public string Id { get; set; }
			public string test_id { get; set; }
			public string Test { get; set; }
			public string Rate { get; set; }
			public string Precaution { get; set; }
			public string Report { get; set; }
			public string Sample { get; set; }
            public string Panel { get; set; }
			/// <summary>
			/// Command parameter for the item's button: a '~'-joined record of package id, name,
			/// rate, user mobile, email, name and report text, posted as-is by Add_ClickedAsync.
			/// </summary>
			public string Add { get; set; }
		}

		//CONSTRUCTOR

		public package_details(String ID)
		{

			// package_data is async void and returns at its first await, so the rest of the
			// constructor runs while the fetch is pending; the spinner it sets as Content stays
			// until the reply arrives.
			package_data(ID);        //WEB SERVICE &CALLING IN LIST
			Title = "Test Details";
			BackgroundColor = Color.FromHex("#efeeed");
			// GetUserData must run before GetUserCart, because the cart query is built from
			// User_mob.
			GetUserData();
			GetUserCart();

			//LIST VIEW TEMPLATE

			DataTemplate data = new DataTemplate(() =>
			{
				// ITEMS LIST
				Test1 = new Label();
				// The bindings name list_data properties, so renaming a property there silently
				// blanks the label here.
				Test1.SetBinding(Label.TextProperty, "Test");
				Test1.HorizontalOptions = LayoutOptions.StartAndExpand;
				Test1.FontSize = 20;
				Test1.TextColor = Color.FromHex("#5c92e8");
				Test1.FontAttributes = FontAttributes.Bold;
				Id1 = new Label();
                Id1.SetBinding(Label.TextProperty, "test_id");
                Id1.IsVisible = false;
				Panel = new Label();
				Panel.SetBinding(Label.TextProperty, "Panel");
				Panel.HorizontalOptions = LayoutOptions.FillAndExpand;
				Panel.FontSize = 14;               
				rate = new Label();
				rate.SetBinding(Label.TextProperty, "Rate");
				rate.HorizontalOptions = LayoutOptions.StartAndExpand;
				rate.FontSize = 17;
                rate.Margin = new Thickness(0, 10, 0, 0);

				Precaution = new Label();
				Precaution.SetBinding(Label.TextProperty, "Precaution");
				Precaution.HorizontalOptions = LayoutOptions.FillAndExpand;
				Precaution.FontSize = 14;
			
				Report = new Label();
				Report.SetBinding(Label.TextProperty, "Report");
				Report.HorizontalOptions = LayoutOptions.FillAndExpand;
				Report.FontSize = 14;			
				Sample = new Label();
				Sample.SetBinding(Label.TextProperty, "Sample");
				Sample.HorizontalOptions = LayoutOptions.FillAndExpand;
				Sample.FontSize = 14;
				add = new Button();
				add.HorizontalOptions = LayoutOptions.EndAndExpand;
				add.BackgroundColor = Color.FromHex("#f0ad4e");
				add.TextColor = Color.White;
				add.Text = "ADD TO CART";
				// Binding the command parameter to Add lets the click handler read the row's
				// record straight from the sender button without looking up its list_data.
				add.SetBinding(Button.CommandParameterProperty, "Add");
				// Every built cell subscribes its own button to the same handler.
				add.Clicked += Add_ClickedAsync;
				lbl_reporting_icon = new Label { FontFamily = "FontAwesome", Text = "\uF017", FontSize = 20, TextColor = Color.FromHex("#5c92e8") };
				lbl_sample_icon = new Label { FontFamily = "FontAwesome", Text = "\uF043", FontSize = 20, TextColor = Color.FromHex("#5c92e8") };
				lbl_test_icon = new Label { Text = "Package Details", FontSize = 20, TextColor = Color.FromHex("#5c92e8"), HorizontalOptions = LayoutOptions.CenterAndExpand, FontAttributes = FontAttributes.Bold };
				lbl_info_icon = new Label { FontFamily = "FontAwesome", Text = "\uF05A", FontSize = 20, TextColor = Color.FromHex("#5c92e8") };
				stkPanel = new StackLayout { Spacing = 20, Orientation = StackOrientation.Horizontal, Children = { Test1 } };
                t1 = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = new Thickness(0, 0, 0, 5), Children = { lbl_reporting_icon, Report } };
                stk1 = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { t1 } };
				box_line = new BoxView { WidthRequest = 1, Color = Color.LightGray, HeightRequest = 1, };
				box_line1 = new BoxView { WidthRequest = 1, Color = Color.LightGray, HeightRequest = 1, };
				stk_lst = new StackLayout { Padding = new Thickness(0, 10, 0, 0), Orientation = StackOrientation.Horizontal, Children = { rate, add} };
                stk_sample = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { lbl_sample_icon, Sample } };
                stk_precaution = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { lbl_info_icon, Precaution } };
                stk_test = new StackLayout { Orientation = StackOrientation.Vertical, Children = { lbl_test_icon, Panel } };
                // view is the item card with name, sample, precaution, report and price row; view2
                // is the constituent panel shown under it.
                view = new StackLayout { BackgroundColor = Color.White, Padding = new Thickness(20, 10, 20, 10), Margin = new Thickness(10, 10, 10, 0), Children = { Id1,stkPanel, stk_sample, stk_precaution, stk1, box_line, stk_lst } };
                view2 = new StackLayout { BackgroundColor = Color.White, Padding = new Thickness(20, 10, 20, 10), Margin = new Thickness(10, 10, 10, 0), Children = {  stk_test,box_line1 } };

                main_view = new StackLayout { Orientation = StackOrientation.Vertical, Children = { view, view2 } };
				return new ViewCell { View = main_view };
			});

            // Uneven rows let each cell grow with its Panel text, which has one line per
            // constituent.
            lv_List = new Xamarin.Forms.ListView { VerticalOptions = LayoutOptions.FillAndExpand, ItemTemplate = data, SeparatorColor = Color.FromHex("#ddd"), HasUnevenRows = true };
			lv_List.ItemSelected += (sender, e) =>
			{
				// Clearing SelectedItem below raises ItemSelected again with a null item, and this
				// return stops that second pass.
				if (e.SelectedItem == null) return; // don't do anything if we just de-selected the row
				var c = (list_data)e.SelectedItem;
				((Xamarin.Forms.ListView)sender).SelectedItem = null; // de-select the row

			};

			//CART FOOTER

			lbl_cart_logo = new Label
			{
				Text = "\uF07A",
				HorizontalOptions = LayoutOptions.Start,
				Margin = new Thickness(0, 0, 0, 0),
				FontFamily = "FontAwesome",
				FontSize = 25,
                TextColor = Color.FromHex("#f0ad4e"),

			};

			lbl_rupees = new Label
			{
				Text = "Rs",
				HorizontalOptions = LayoutOptions.Start,
				FontSize = 20,
				FontFamily = "FontAwesome"
			};

			// Starts at "0" and is rewritten by Get_Data1 with the integer cart total.
			lbl_cart_logo_rate = new Label
			{
				Text = "0",
				HorizontalOptions = LayoutOptions.StartAndExpand,
				FontSize = 20,
				FontFamily = "FontAwesome"
			};

			lbl_arrow_next = new Label
			{
				Text = "\uF061",
				HorizontalOptions = LayoutOptions.EndAndExpand,
				FontFamily = "FontAwesome",
				FontSize = 20
			};

			stk5 = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				VerticalOptions = LayoutOptions.End,
				Padding = new Thickness(5, 5, 5, 5),
				Children = { lbl_cart_logo, lbl_rupees, lbl_cart_logo_rate, lbl_arrow_next }
			};
			// The footer is not placed on the page here; package_data stacks it under the list
			// after a successful fetch.
			gtotal = new StackLayout
			{
				Margin = new Thickness(10, 0, 10, 0),
				Padding = new Thickness(10, 0, 10, 0),
				VerticalOptions = LayoutOptions.End,
				Children = { stk5 }
			};
			// The tap is attached to the whole footer, so a tap anywhere on it opens the cart
			// page.
			var cart_tap = new TapGestureRecognizer();
			cart_tap.Tapped += Stck_cart_Click_Tapped;
			gtotal.GestureRecognizers.Add(cart_tap);
	}
       
		void root()
		{
			Navigation.PushAsync(new Cart());
		}
		/// <summary>
		/// Reads the local user row and keeps its Name, Email and Mobile fields, locating each by
		/// its header name rather than by a fixed position.
		/// </summary>
		void GetUserData()
		{

			iMyInterface obj = DependencyService.Get<iMyInterface>();

			String sql = "Select * from tb_local_user";

			int Name_name = 0;
			int Email_name = 0;
			int Mobile_name = 0;

			// The helper returns one string; row 0 holds column names. For
			// "Id#C#Name#C#Email#C#Mobile#C#~R~1#C#n#C#e#C#m#C#~R~" the split gives a header, one
			// data row and an empty tail.
			string[] data = obj.db_data_reader_with_column("Polo.db3", sql).Split(new string[] { "~R~" }, StringSplitOptions.None);

			string[] main_name = data[0].Split(new string[] { "#C#" }, StringSplitOptions.None);

			// Starts at 1 to skip the header and stops before the last piece, the empty tail after
			// the final "~R~"; in the example above only kk = 1 runs.
			for (int kk = 1; kk < data.Length - 1; kk++)
			{
				string[] sub_main_name = data[kk].Split(new string[] { "#C#" }, StringSplitOptions.None);


				// Stops before the header's empty last column; a name that is not found leaves its
				// index at 0, so that field reads the first column.
				for (int k = 0; k < main_name.Length - 1; k++)
				{
					if (main_name[k] == "Id")
					{
						continue;
					}
					else if (main_name[k] == "Name")
					{
						Name_name = k;
					}
					else if (main_name[k] == "Email")
					{
						Email_name = k;
					}
					else if (main_name[k] == "Mobile")
					{
						Mobile_name = k;
					}
				}

				// With several rows each pass overwrites these, so the last row's values are kept.
				User_mob = sub_main_name[Mobile_name];
				User_email = sub_main_name[Email_name];
				User_name = sub_main_name[Name_name];


			}
		}
		/// <summary>
		/// Footer tap handler; opens the cart page on the navigation stack.
		/// </summary>
		void Stck_cart_Click_Tapped(object sender, EventArgs e)
		{
			Navigation.PushAsync(new Cart());
		}
		async void Add_ClickedAsync(object sender, EventArgs e)
		{
           
			// This is the row's Add string bound in the template.
			var value = ((Button)sender).CommandParameter;
			string myString = value.ToString();

			HttpClient client = new HttpClient();
			// "user:password" is UTF-8 encoded and base64 encoded below, the form HTTP Basic
			// authentication expects.
			var authToken = string.Format("{0}:{1}", "YOUR_API_USER", "YOUR_API_PASSWORD");

			// Convert string to base64 string
			byte[] bytes = System.Text.Encoding.UTF8.GetBytes(authToken);
			var encodedToken = Convert.ToBase64String(bytes);

			//passing base64 string in basic authentication
			client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", encodedToken);
		 
			//Creating user JSON
			var my_Data = "Tb_Add_To_Cart_Panel_Insert_App~" + myString;
			// Every '.' in the record becomes "dot", so an email or a rate such as "450.5" is sent
			// as "450dot5".
			my_Data = my_Data.Replace (".", "dot");
			var encoded_string = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(my_Data));

			//Uri for the REST endpoint
			var my_uri = "https://cms.example/api/lab/Post_Multiple_Data/Tb_Add_To_Cart_Panel_Insert_App";

			//calling POST method
			HttpContent content = new StringContent(my_Data);
		 
            HttpResponseMessage response;
            try
            {
                // Network exceptions end here with an alert; a reply with a failure status code
                // falls to the else branch instead.
                response = await client.PostAsync(my_uri, content);
            }
            catch (Exception)
            {
                await DisplayAlert("Internet Error", "Please try after some time. Make sure that you have active internet", "OK");
                return;
            }
            if (response.IsSuccessStatusCode)
			{

				// Refreshes the footer total after a successful add; GetUserCart is async void, so
				// the success alert can appear before the total changes.
				GetUserCart();
				await DisplayAlert("SUCCESS", "Added To Cart successfully", "OK");
			}
			else
			{
				await DisplayAlert("Error", "User already Exists", "OK");
			}
		 
		}


        /// <summary>
        /// Fetches one package by id, classifies the reply, and on success swaps the spinner for
        /// the item list and cart footer.
        /// </summary>
        async void package_data(string PID)
        {
            ActivityIndicator ac = new ActivityIndicator();
            ac.HorizontalOptions = LayoutOptions.CenterAndExpand;
            ac.Color = Color.Black;
            ac.IsVisible = true;
            ac.IsRunning = true;
			Content = ac;
			Title = "Wait";
         
			// Sent as the second value of the '~'-joined request string, which matches the
			// "GetData_twovar" call below.
			string Sno = "2";
			//Creating the web service url for request
            String Api_url = "Tb_Package_Select_By_Id_App~" + PID.Replace("$$$$","")  + "~" + Sno;
            //Creating an object for our 'Web service Class'
            clWebService obj = new clWebService();
            //calling up the GetRest_Async method with the required URL
            Task<String> json_data = obj.GetRest_Async_Main("GetData_twovar", Api_url);
            //Waiting up for response from the server
            string jsondata = await json_data;
			// The two characters at index 1 and 2 classify the reply: "IE" and "Fa" are error
			// replies, anything else is data.
			var display_error = jsondata.Substring(1, 2);
			if (display_error == "IE")
			{
				string[] error_parts = jsondata.Split('~');
				string text_header = "";
				string text_body = "";
				// An "IE" reply whose second '~' field is "A task was canceled." is reported as a
				// connectivity problem; other "IE" replies get a generic message.
				if (error_parts.Length > 1 && error_parts[1] == "A task was canceled.")
				{
					text_header = "Internet Error";
					text_body = "Please try after some time. Make sure that you have active internet";
					await DisplayAlert(text_header, text_body, "Ok");
				}
				else
				{
					text_header = "Error";
					text_body = "Please try after some time";
					await DisplayAlert(text_header, text_body, "Ok");
				}
			}
			else if (display_error == "Fa")
			{
				string text_header = "Error";
				string text_body = "Please try after some time. Error Text:" + jsondata;
				await DisplayAlert(text_header, text_body, "Ok");
			}
			else
			{
				// Data replies carry the "$$$$" marker, which is stripped before parsing; a reply
				// without it only shows an alert and leaves the spinner in place.
				if (jsondata.Contains("$$$$"))
				{
					lv_List.ItemsSource = Get_Data(jsondata.Replace("$$$$", ""));
                    // The list is wrapped with the footer in a stack inside a scroll view, and
                    // that scroll view becomes the final page content.
                    Content = lv_List;
					scr = new ScrollView();

                    StackLayout stkLayout_gen = new StackLayout {Children ={  lv_List,gtotal  } };
                    Title = "Test Details";
					scr.Content = stkLayout_gen;
					Content = scr;

				}
				else
				{
					await DisplayAlert("Error", "SORRY", "Ok");
				}
			}
		}
		/// <summary>
		/// Turns the package reply into list items, locating columns by header name in the same way
		/// GetUserData does.
		/// </summary>
		public List<list_data> Get_Data(string data)
		{
			List<list_data> return_data = new List<list_data>();
			string[] sub_data;

			string[] sub_main = data.Split(new string[] { "~R~" }, StringSplitOptions.None);
			string[] main_name = sub_main[0].Split(new string[] { "#C#" }, StringSplitOptions.None);
			int Id = 0;
			int Constituent = 0;
			int Package_name = 0;
			int Temp = 0, Temp2 = 0, Temp1 = 0, Rate_Package = 0;
            lbl_line = new Label();
            lbl_line.HorizontalOptions = LayoutOptions.FillAndExpand;
            lbl_line.HeightRequest = 1;
            lbl_line.BackgroundColor = Color.Black;

			// Stops before the header's empty last piece; any column name not found leaves its
			// index at 0, the first column.
			for (int k = 0; k < main_name.Length - 1; k++)
			{
				if (main_name[k] == "Id")
				{
					Id = k;
				}
				else if (main_name[k] == "Package_Name")
				{
					Package_name = k;
				}
                else if (main_name[k] == "Constituent")
                {
                    Constituent = k;
                }
				else if (main_name[k] == "Temp")
				{
					Temp = k;
				}
				else if (main_name[k] == "Temp2")
				{
					Temp2 = k;
				}
				else if (main_name[k] == "Temp1")
				{
					Temp1 = k;
				}
				else if (main_name[k] == "Rate_Package")
				{
					Rate_Package = k;
				}
			}
			// Skips the header and the empty tail. A rate "450" shows as "Rs 450/-" and
			// constituents "A,B" become two lines in Panel.
			for (int ik = 1; ik < sub_main.Length - 1; ik++)
			{
				sub_data = sub_main[ik].Split(new string[] { "#C#" }, StringSplitOptions.None);
				// Precaution comes from the Temp column, Sample from Temp1 and Report from Temp2.
				return_data.Add(new list_data
				{
					Id = sub_data[Id],
					Test = sub_data[Package_name],
                    Rate = "Rs " + sub_data[Rate_Package] + "/-",
					Panel = sub_data[Constituent].Replace(",", Environment.NewLine).Trim (),
					Report = sub_data[Temp2],
					Precaution = sub_data[Temp],
					Sample = sub_data[Temp1],
					Add = sub_data[Id] + "~" + sub_data[Package_name] + "~" + sub_data[Rate_Package] + "~" + User_mob + "~" + User_email + "~" + User_name + "~" + sub_data[Temp2],
				});
			}

			return return_data;
		}


		/// <summary>
		/// Queries the cart by the user's mobile and hands the rows to Get_Data1, whose only effect
		/// is the footer total; a reply without "$$$$" changes nothing.
		/// </summary>
		async void GetUserCart()  //WEB SERVICE & DISPLAY
		{

			/*
			 * STRING IS USED IN WEB SERVICE
			 */

			String Api_url = "Tb_Add_To_Cart_Select_By_Mob_App~" + User_mob;
			clWebService obj = new clWebService();
			Task<String> json_data = obj.GetRest_Async_Main("GetData_singlevar", Api_url);

			string jsondata = await json_data;
			var display_error = jsondata.Substring(1, 2);
			if (display_error == "IE")
			{
				string[] error_parts = jsondata.Split('~');
				string text_header = "";
				string text_body = "";
				if (error_parts.Length > 1 && error_parts[1] == "A task was canceled.")
				{
					text_header = "Internet Error";
					text_body = "Please try after some time. Make sure that you have active internet";
					await DisplayAlert(text_header, text_body, "Ok");
				}
				else
				{
					text_header = "Error";
					text_body = "Please try after some time";
					await DisplayAlert(text_header, text_body, "Ok");
				}
			}
			else if (display_error == "Fa")
			{
				string text_header = "Error";
				string text_body = "Please try after some time. Error Text:" + jsondata;
				await DisplayAlert(text_header, text_body, "Ok");
			}
			else
			{
				if (jsondata.Contains("$$$$"))
				{
					jsondata = jsondata.Replace("$$$$", "");

					scr = new ScrollView();


					// The returned list is discarded; only the label update inside Get_Data1
					// matters here.
					Get_Data1(jsondata);




				}
			}

		}

		/// <summary>
		/// Sums the Price column of the cart rows into the footer label; the list it returns stays
		/// empty.
		/// </summary>
		public List<list_data> Get_Data1(string data)
		{
			List<list_data> return_data = new List<list_data>();
			string[] sub_data;
			string[] sub_main = data.Split(new string[] { "~R~" }, StringSplitOptions.None);
			string[] main_name = sub_main[0].Split(new string[] { "#C#" }, StringSplitOptions.None);
			int price = 0;

			for (int k = 0; k < main_name.Length - 1; k++)
			{
				if (main_name[k] == "Id")
				{
					continue;
				}
				else if (main_name[k] == "Item_Id")
				{
					continue;
				}
				else if (main_name[k] == "Item_Name")
				{
					continue;
				}
				else if (main_name[k] == "Price")
				{
					price = k;
				}

			}

			// Reset before summing so a refresh after each add recounts the total instead of
			// adding onto the previous one.
			lbl_cart_logo_rate.Text = "0";

			for (int ik = 1; ik < sub_main.Length - 1; ik++)
			{
				sub_data = sub_main[ik].Split(new string[] { "#C#" }, StringSplitOptions.None);
				// Running total kept as text: prices "300" and "450" give "750". Each price must
				// be a whole number, since Convert.ToInt32 throws FormatException on text such as
				// "450.5".
				lbl_cart_logo_rate.Text = (Convert.ToInt32(lbl_cart_logo_rate.Text) + Convert.ToInt32(sub_data[price])).ToString();
			}

			return return_data;
		}
	}
}
