/*
 * Runs a lab-test search screen: it loads tests from a web service, shows them as cards in a list
 * with an add-to-cart button, and keeps a running cart total in a tappable footer. The constructor
 * reads the default city and the user's details from a local SQLite file through a dependency
 * service. It then starts async loads of the test list and the cart, and builds the views those
 * loads later place into the page. Every service reply and local table comes back as text: rows
 * split on "~R~", columns on "#C#", with a header row first. The column indexes are found by
 * header name. Search results, cart additions and cart refreshes all reuse the same shared list,
 * search bar and footer views.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text;
using System.Linq;
using System.Net.Http.Headers;
using Exception = System.Exception;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace Calvatro.Ivy
{
	public class TestCopy : ContentPage
	{
		/// <summary>
		/// Shows the cart total as whole numbers. Get_Data1 resets it to "0" and then adds each
		/// cart row's price to it.
		/// </summary>
		private Label lbl_cart_logo;
		private Label lbl_cart_logo_rate;
		private Label lbl_rupees;
		private Label total;
		private Label sub1;
		private Label lbl_arrow_next;
		private Label total1;
		private StackLayout stk5;
		private StackLayout gtotal;
		private StackLayout stkPanel;
		private StackLayout stks;
		private StackLayout t1;
		private StackLayout stk1;
		private StackLayout stk_lst;
		private StackLayout view;
		private StackLayout stk_sample;
		private StackLayout stk_precaution;
		private StackLayout stk_test;
		private Entry entSearch;
		private ListView lv_List;
		private Label lbl_reporting_icon;
		private Label lbl_info_icon;
		private Label lbl_test_icon;
		private Label lbl_sample_icon;
		private BoxView box_line;
		private Label Test1;
		private Label Id1;
		private Label Panel;
		private Label rate;
		private Label Precaution;
		private Label Report;
		private Label Sample;
		private Button add;
		private Button btn_search;
		private Picker city_picker;
		private ToolbarItem new_tb;
		/// <summary>
		/// Holds the City_Id from the last row of the local city table. It is passed as the second
		/// argument of the test query in GetAllData.
		/// </summary>
		private string Str_City_Id;
		/// <summary>
		/// Set by GetUserData from the local user table. Get_Data copies it into each item's Add
		/// string, and GetUserCart sends it as the cart lookup key.
		/// </summary>
		private string User_mob;
		private string User_email;
		private string User_name;
		private ScrollView scr;
		private string test_id;
		/// <summary>
		/// Holds the list most recently parsed by Get_Data. Both search handlers filter this list,
		/// not whatever the list view shows at that moment.
		/// </summary>
		private List<list_data> lst_data_main = new List<list_data>();
		/// <summary>
		/// Get_Data appends to this on every call and never clears it, so it keeps growing across
		/// loads.
		/// </summary>
		private List<string> panelNames = new List<string>();

		public TestCopy()
		{
			
			Title = "Search Test";
			this.BackgroundColor = Color.FromHex("#efeeed");
			// DefaultCitySelect runs first because GetAllData builds its query string from
			// Str_City_Id before its first await.
			DefaultCitySelect();
			GetAllData();
			GetUserData();
			// GetUserCart is called after GetUserData because its query is built from User_mob.
			GetUserCart();
			// The template lambda runs once per cell. The label, icon and layout fields it assigns
			// are overwritten each time, so afterwards they point at the views of the most
			// recently created cell.
			var cellTemplate = new DataTemplate(() =>
			{
				
				Test1 = new Label();
				// Each binding path names a property of list_data: Test, Id, Panel, Rate,
				// Precaution, Report, Sample and Add.
				Test1.SetBinding(Label.TextProperty, "Test");
				Test1.HorizontalOptions = LayoutOptions.StartAndExpand;
				Test1.FontSize = 14;
				Id1 = new Label();
				Id1.SetBinding(Label.TextProperty, "Id");
				Id1.IsVisible = false;
				Panel = new Label();
				Panel.SetBinding(Label.TextProperty, "Panel");
				Panel.HorizontalOptions = LayoutOptions.FillAndExpand;
				Panel.FontSize = 20;
				Panel.TextColor = Color.FromHex("#5c92e8");
				Panel.FontAttributes = FontAttributes.Bold;
				
				rate = new Label();
				rate.SetBinding(Label.TextProperty, "Rate");
				rate.HorizontalOptions = LayoutOptions.StartAndExpand;
				rate.FontSize = 17;
				rate.Margin = new Thickness(0, 10, 0, 0);
				Panel.FontAttributes = FontAttributes.Bold;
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
				add = new Button()
				{
					HorizontalOptions = LayoutOptions.EndAndExpand,
					BackgroundColor = Color.FromHex("#f0ad4e"),
					TextColor = Color.White,
					Text = "ADD TO CART",

				};
				// The button carries the row's tilde-joined Add string as its CommandParameter,
				// and Add_ClickedAsync reads it back from the sender.
				add.SetBinding(Button.CommandParameterProperty, "Add");

				add.Clicked += Add_ClickedAsync;

				lbl_reporting_icon = new Label()
				{
					FontFamily = "FontAwesome",
					Text = "\uf017",
					FontSize = 20,
					TextColor = Color.FromHex("#5c92e8")
				};
				

				

				lbl_sample_icon = new Label()
				{
					FontFamily = "FontAwesome",
					Text = "\uf043",
					FontSize = 20,
					TextColor = Color.FromHex("#5c92e8")
				};
				

				lbl_test_icon = new Label()
				{
					FontFamily = "FontAwesome",
					Text = "\uf016",
					FontSize = 20,
					TextColor = Color.FromHex("#5c92e8"),
					HorizontalOptions=LayoutOptions.Start
				};
				
				lbl_info_icon = new Label()
				{
					FontFamily = "FontAwesome",
					Text = "\uf05a",
					FontSize = 20,
					TextColor = Color.FromHex("#5c92e8")
				};
				

				stkPanel = new StackLayout()
				{
					Spacing =20,
					Children = { Panel },
					Orientation=StackOrientation.Horizontal

				};
				t1 = new StackLayout
				{

					Orientation = StackOrientation.Horizontal,

					Padding = new Thickness(0, 0, 0, 5),
					Children = {

					lbl_reporting_icon,
					Report

				}

				};
				stk1 = new StackLayout
				{

					Orientation = StackOrientation.Horizontal,

					Padding = new Thickness(0, 0, 0, 0),
					Children = {

					t1



				}
				};
				

				box_line = new BoxView { WidthRequest = 1, Color =  Color.LightGray, HeightRequest = 1 };
				stk_lst = new StackLayout
				{
					Padding = new Thickness(0,10, 0, 0),
					Orientation = StackOrientation.Horizontal,

					Children = { rate,add}
				};
				stk_sample = new StackLayout
				{

					Orientation = StackOrientation.Horizontal,

					

					Children = {

					

					lbl_sample_icon,
					Sample

				}
				};
				stk_precaution = new StackLayout
				{

					Orientation = StackOrientation.Horizontal,

					

					Children = {

					

					lbl_info_icon,
					Precaution

				}
				};
				stk_test = new StackLayout
				{
					
					Orientation = StackOrientation.Horizontal,

					

					Children = {

					

					lbl_test_icon,
					Test1

				}
				};
				// The card stacks, from top to bottom: the hidden Id, the panel name, sample,
				// precaution, test, report, a one-pixel divider, and the rate with the add button.
				view = new StackLayout
				{
					BackgroundColor=Color.White,
					Padding = new Thickness(10, 10, 10, 10),
					Margin = new Thickness(10,10,10,0),
					Children = {
					Id1,
					stkPanel,
				    stk_sample,
					stk_precaution,
					stk_test,
					
					stk1,
					box_line,
					
					
					stk_lst,
				}
				};



				return new ViewCell { View = view };
			});
			// HasUnevenRows lets each card take its own height, because precaution and report text
			// differ in length.
			lv_List = new ListView
			{
				ItemTemplate = cellTemplate,
				SeparatorColor = Color.FromHex("#ddd"),
				HasUnevenRows=true
			};

			lbl_cart_logo = new Label()
			{
				Text = "\uf07a",
				FontFamily = "FontAwesome",
				FontSize = 25,
				TextColor = Color.FromHex("#f0ad4e"),
				HorizontalOptions = LayoutOptions.Start,

				Margin = new Thickness(0, 3, 0, 0)
			};


			lbl_rupees = new Label()
			{
				Text="Rs",
				FontSize=20
			
				,
				FontFamily = "FontAwesome",
				HorizontalOptions = LayoutOptions.Start
			};

			lbl_cart_logo_rate = new Label()
			{
				Text = "0",
				FontSize = 20
				,
				FontFamily = "FontAwesome",
				HorizontalOptions = LayoutOptions.StartAndExpand
			};
			lbl_arrow_next = new Label()
			{
				Text = "\uf061",

				FontFamily = "FontAwesome",
				FontSize = 20,
				HorizontalOptions = LayoutOptions.EndAndExpand
			};
			stk5 = new StackLayout
			{

				Orientation = StackOrientation.Horizontal,
				VerticalOptions = LayoutOptions.End,
				Padding=new Thickness(5,5,5,5),
				Children = {
					lbl_cart_logo,
					lbl_rupees,
					lbl_cart_logo_rate,
					lbl_arrow_next
				}
			};

			// The footer holds the cart icon, currency, total and arrow. It is added below the
			// list each time the page content is rebuilt.
			gtotal = new StackLayout
			{
				Margin = new Thickness(10, 0, 10, 0),
				Padding = new Thickness(10,0,10,0),
				VerticalOptions = LayoutOptions.End,
				Children = {
					stk5,
					
				}
			};

			// Tap Gesture to Lable
			var imageTap_cart1 = new TapGestureRecognizer();
			// The tap recognizer sits on the whole footer, so a tap anywhere on the total opens
			// the Cart page.
			imageTap_cart1.Tapped += Stck_cart_Click_Tapped;
			gtotal.GestureRecognizers.Add(imageTap_cart1);

			stks = new StackLayout
			{
				Padding = new Thickness(10, 10, 10, 0),
				Orientation = StackOrientation.Horizontal
			};
			// Setting SelectedItem back to null raises ItemSelected again with a null item, and
			// the null check makes that second call do nothing.
			lv_List.ItemSelected += (sender, e) =>
			{
				if (e.SelectedItem != null)
				{
					var lst = (list_data)e.SelectedItem;
					// Deselect so that user can select the same item multiple times
					((ListView)sender).SelectedItem = null;
				}
			};

			city_picker = new Picker
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Title = "select City",
				IsVisible = false,
				BackgroundColor = Color.Transparent
			};
			city_picker.Items.Add("Chandigarh");
			city_picker.Items.Add("Punjab");
			city_picker.Items.Add("Haryana");


			// Index 0 is selected here so that New_tb_ClickedAsync always has a non-null
			// SelectedItem to read.
			city_picker.SelectedIndex = 0;
			entSearch = new Entry
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				TextColor = Color.FromHex("#0076be"),
				BackgroundColor = Color.White,
				Placeholder = "Search Test",
				PlaceholderColor = Color.Gray,

			};

			btn_search = new Button
			{
				BackgroundColor = Color.FromHex("#0076be"),
				Text = "\uf002",
				TextColor = Color.White,
				FontFamily = "FontAwesome",
				FontSize = 17,
				HorizontalOptions = LayoutOptions.End
			};
			// The search button filters lst_data_main by panel name, so it makes no new service
			// call.
			btn_search.Clicked += Add_Clicked1;
			stks.Children.Add(entSearch);
			stks.Children.Add(btn_search);

			new_tb = new ToolbarItem()
			{

				Text = "Select City",
				Priority = 1,
				Order=ToolbarItemOrder.Primary
            };
			new_tb.Clicked += New_tb_ClickedAsync;
		}

		/// <summary>
		/// Queries tests by panel name through the single-argument endpoint. It shows a spinner
		/// while waiting, then either an alert or the rebuilt list page.
		/// </summary>
		public async void get_name(string name)
		{
			ActivityIndicator indicator = new ActivityIndicator
			{
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				Color = Color.Black,
				IsVisible = true,
				IsRunning = true
			};
			Content = indicator;
			Title = "Wait";

			string st = "Tb_Tests_Select_By_PName_App~" + name;
			clWebService dm = new clWebService();
			var datam = dm.GetRest_Async_Main("GetData_singlevar", st);

			string datam1 = await datam;

			string S1;
			string S2;
			// The reply needs at least three characters. Characters at indexes 1 and 2 pick the
			// branch: "IE" is a transport error whose message is the second '~' field, "Fa" is a
			// failure shown with the full reply text.
			string CheckFirstLetter = datam1.Substring(1, 2);

			if (CheckFirstLetter == "IE")
			{
				S1 = datam1.Split('~')[1];

				if (S1 == "A task was canceled.")
				{
					S1 = "Internet Error";
					S2 = "Please try after some time. Make sure that you have active internet";
					await DisplayAlert(S1, S2, "Ok");
				}
				else
				{
					S1 = "Error";
					S2 = "Please try after some time";
					await DisplayAlert(S1, S2, "Ok");
				}
			}
			else if (CheckFirstLetter == "Fa")
			{
				S1 = "Error";
				S2 = "Please try after some time. Error Text:" + datam1;
				await DisplayAlert(S1, S2, "Ok");
			}
			else if (datam1.Contains("$$$$"))
			{
				scr = new ScrollView();

				lv_List.ItemsSource = Get_Data(datam1.Replace("$$$$", ""));

				Title = "Search Test";
				scr.Content = new StackLayout
				{
					Children = {
						stks,
						lv_List,
						gtotal
					}
				};
				Content = scr;
			}
			else
			{
				await DisplayAlert("Error", "Sorry No Record Found", "Ok");
				await Navigation.PushAsync(new Home());
			}
		}

		/// <summary>
		/// Reads tb_local_user and stores the mobile, email and name of the last row. If the table
		/// has no rows, the three fields stay unset.
		/// </summary>
		private void GetUserData()
		{
			iMyInterface mediaDependency = DependencyService.Get<iMyInterface>();
			string select = "Select * from tb_local_user";

			int name = 0;
			int email = 0;
			int mobile = 0;

			string data1 = mediaDependency.db_data_reader_with_column("Polo.db3", select);
			string[] words = data1.Split(new string[] { "~R~" }, StringSplitOptions.None);
			string[] columns = words[0].Split(new string[] { "#C#" }, StringSplitOptions.None);
			// Example: "Id#C#Name#C#~R~1#C#Asha#C#~R~" splits into a header, one row and an empty
			// tail. The loop bounds skip the header and the tail, and the inner bound skips the
			// empty last column.
			for (int i = 1; i < words.Length - 1; i++)
			{
				string[] val1 = words[i].Split(new string[] { "#C#" }, StringSplitOptions.None);
				// The header indexes are worked out again for every row. A header that is missing
				// leaves its index at 0, which reads the first column instead.
				for (int j = 0; j < columns.Length - 1; j++)
				{



					if (columns[j] == "Id")
					{

					}
					else if (columns[j] == "Name")
					{
						name = j;
					}
					else if (columns[j] == "Email")
					{
						email = j;
					}
					else if (columns[j] == "Mobile")
					{
						mobile = j;
					}
				}
				User_mob = val1[mobile];
				User_email = val1[email];
				User_name = val1[name];
			}
		}

		/// <summary>
		/// Filters the last parsed list by a case-insensitive substring of Panel. Empty or null
		/// search text keeps every item. The page content is then rebuilt around the filtered list.
		/// </summary>
		private void EntSearch_TextChanged(object sender, TextChangedEventArgs e)
		{
			lv_List.ItemsSource = lst_data_main.Where(x => x.Panel.ToLower().Contains((entSearch.Text ?? "").ToLower())).ToList();

			scr = new ScrollView();
			Title = "Search Test";
			Content = scr =new ScrollView
			{

				Content = new StackLayout
				{

					Children = {
					stks,
					lv_List,
					gtotal
				}
				}
			};

		}

		private void Stck_cart_Click_Tapped(object sender, EventArgs e)
		{
			Navigation.PushAsync(new Cart());
		}

		/// <summary>
		/// Focus opens the picker, but the toolbar text is set right away from the selection
		/// current at the time of the click.
		/// </summary>
		private void New_tb_ClickedAsync(object sender, EventArgs e)
		{
			city_picker.Focus();

			
			new_tb.Text = city_picker.SelectedItem.ToString();
		}






		/// <summary>
		/// Posts the clicked card's Add string to the add-to-cart endpoint. On success it refreshes
		/// the footer total through GetUserCart.
		/// </summary>
		private async void Add_ClickedAsync(object sender, EventArgs e)
		{
			var o = ((Button)sender).CommandParameter;
			string Str_Add = o.ToString();

			var client = new HttpClient();

			var clientId = "YOUR_CLIENT_ID";
			var clientSecret = "YOUR_CLIENT_SECRET";
			var authValue = string.Format("{0}:{1}", clientId, clientSecret);
			var headerValue = Convert.ToBase64String(Encoding.UTF8.GetBytes(authValue));

			// The Authorization header uses the Basic scheme: the base64 of
			// "clientId:clientSecret".
			client.DefaultRequestHeaders.Authorization =
				new AuthenticationHeaderValue("Basic", headerValue);

			var data = "Tb_Add_To_Cart_Test_Insert_App~" + Str_Add;
			// Every '.' in the whole payload, including any dots in the rate or email, is replaced
			// with the literal text "dot" before it is sent.
			data = data.Replace(".", "dot");

			var content = Convert.ToBase64String(Encoding.UTF8.GetBytes(data));

			var url1 = "https://cms.example/api/lab/Post_Multiple_Data/Tb_Add_To_Cart_Test_Insert_App";

			var jsonCtnt = new StringContent(data);
			HttpResponseMessage response;
			// Only a thrown exception from PostAsync reaches the internet alert. A reply with a
			// non-success status is shown as "User already Exists".
			try
			{
				response = await client.PostAsync(url1, jsonCtnt);
			}
			catch (Exception)
			{
				await DisplayAlert("Internet Error", "Please try after some time. Make sure that you have active internet", "Ok");
				return;
			}

			if (response.IsSuccessStatusCode)
			{
				GetUserCart();
				await DisplayAlert("SUCCESS", "Added To Cart", "OK");
			}
			else
			{
				await DisplayAlert("Error", "User already Exists", "OK");
			}
		}

		/// <summary>
		/// Posts "Tb_App_Insert~" plus test_id, both in the URL path and in the body. A non-success
		/// status is shown as a mobile-already-exists alert.
		/// </summary>
		private async void Add_Clicked2(object sender, EventArgs e)
		{
			var client = new HttpClient();

			var clientId = "YOUR_CLIENT_ID";
			var clientSecret = "YOUR_CLIENT_SECRET";
			var authValue = string.Format("{0}:{1}", clientId, clientSecret);
			var headerValue = Convert.ToBase64String(Encoding.UTF8.GetBytes(authValue));

			client.DefaultRequestHeaders.Authorization =
				new AuthenticationHeaderValue("Basic", headerValue);

			var data = "Tb_App_Insert~" + test_id;

			var url1 = "https://cms.example/api/lab/Insert_Data1/" + data;

			var jsonCtnt = new StringContent(data);
			var response = await client.PostAsync(url1, jsonCtnt);

			if (response.IsSuccessStatusCode)
			{
				await DisplayAlert("SUCCESS", "OTP has been sent to the mobile", "OK");
			}
			else
			{
				await DisplayAlert("Error", "Your Mobile already Exists", "OK");
			}


		}




		void root()
		{
			Navigation.PushAsync(new Cart());
		}

		/// <summary>
		/// Does the same filter and rebuild as EntSearch_TextChanged. It is triggered by the search
		/// button.
		/// </summary>
		async void Add_Clicked1(object sender, EventArgs e)
		{
			lv_List.ItemsSource = lst_data_main.Where(x => x.Panel.ToLower().Contains((entSearch.Text ?? "").ToLower())).ToList();

			scr = new ScrollView();
			Title = "Search Test";
			Content = scr = new ScrollView
			{

				Content = new StackLayout
				{

					Children = {
					stks,
					lv_List,
					gtotal
				}
				}
			};
		}





		/// <summary>
		/// Loads every test for the stored city through the two-argument endpoint. The panel-name
		/// argument is empty, and the reply goes through the same IE / Fa / "$$$$" branches as
		/// get_name.
		/// </summary>
		private async void GetAllData()
		{
			ActivityIndicator indicator = new ActivityIndicator
			{
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				Color = Color.Black,
				IsVisible = true,
				IsRunning = true
			};
			Content = indicator;
			Title = "Wait";
			

			string name = "";
			// Example: with Str_City_Id "4" the query becomes "Tb_Tests_Select_By_PName_App~~4",
			// because the empty name leaves two tildes next to each other.
			string st = "Tb_Tests_Select_By_PName_App~" + name + "~" + Str_City_Id;
			clWebService dm = new clWebService();
			var datam = dm.GetRest_Async_Main("GetData_twovar", st);

			string datam1 = await datam;

			string S1;
			string S2;
			string CheckFirstLetter = datam1.Substring(1, 2);

			if (CheckFirstLetter == "IE")
			{
				S1 = datam1.Split('~')[1];

				if (S1 == "A task was canceled.")
				{
					S1 = "Internet Error";
					S2 = "Please try after some time. Make sure that you have active internet";
					await DisplayAlert(S1, S2, "Ok");
				}
				else
				{
					S1 = "Error";
					S2 = "Please try after some time";
					await DisplayAlert(S1, S2, "Ok");
				}
			}
			else if (CheckFirstLetter == "Fa")
			{
				S1 = "Error";
				S2 = "Please try after some time. Error Text:" + datam1;
				await DisplayAlert(S1, S2, "Ok");
			}
			else if (datam1.Contains("$$$$"))
			{
				datam1 = datam1.Replace("$$$$", "");
				scr = new ScrollView();

				lv_List.ItemsSource = Get_Data(datam1);

				Title = "Search Test";
				// stks, lv_List and gtotal are created in the constructor. Each rebuild places
				// those same view objects into a new StackLayout inside a new ScrollView.
				Content = scr =new ScrollView
				{

					Content = new StackLayout
					{

						Children = {
					stks,
					lv_List,
					gtotal
				}
					}
				};
			}
			else
			{

				await DisplayAlert("Error", "Sorry No Record Found", "Ok");
				await Navigation.PushAsync(new Home());
			}

		}

		/// <summary>
		/// Reads tb_local_CityTable and keeps the City_Id of the last row. With no rows,
		/// Str_City_Id keeps its previous value.
		/// </summary>
		private void DefaultCitySelect()
		{
			iMyInterface mediaDependency = DependencyService.Get<iMyInterface>();
			int CityId_cln = 0;
			string select = "Select * from tb_local_CityTable";
			string data1 = mediaDependency.db_data_reader_with_column("Polo.db3", select);
			string[] words = data1.Split(new string[] { "~R~" }, StringSplitOptions.None);
			string[] columns = words[0].Split(new string[] { "#C#" }, StringSplitOptions.None);
			for (int i = 1; i < words.Length - 1; i++)
			{
				string[] val1 = words[i].Split(new string[] { "#C#" }, StringSplitOptions.None);
				for (int j = 0; j < columns.Length - 1; j++)
				{

					if (columns[j] == "Id")
					{

					}
					else if (columns[j] == "City_Name")
					{
					}
					else if (columns[j] == "City_Id")
					{
						CityId_cln = j;
					}

				}





				Str_City_Id = val1[CityId_cln];

			}
		}

		/// <summary>
		/// Parses a table reply into list_data items, stores them in lst_data_main and returns
		/// them. Headers it does not name are ignored, and any header it names that is missing maps
		/// to column 0.
		/// </summary>
		public List<list_data> Get_Data(string data)
		{
			List<list_data> dataa = new List<list_data>();


			string[] words = data.Split(new string[] { "~R~" }, StringSplitOptions.None);
			string[] columns = words[0].Split(new string[] { "#C#" }, StringSplitOptions.None);
			int Sid = 0;
			int SName = 0;
			int Stest = 0;
			int Sinstruct = 0;
			int Sreport = 0;
			int Ssampletype = 0;
			int Srate = 0;
			for (int j = 0; j < columns.Length - 1; j++)
			{

				if (columns[j] == "Id")
				{
					Sid = j;
				}
				else if (columns[j] == "Test_Panel")
				{
					Stest = j;
				}
				else if (columns[j] == "Panel_Name")
				{
					SName = j;
				}
				else if (columns[j] == "Instruction")
				{
					Sinstruct = j;
				}
				else if (columns[j] == "Report")
				{
					Sreport = j;
				}
				else if (columns[j] == "Sample_Type")
				{
					Ssampletype = j;
				}
				else if (columns[j] == "Rate_Test")
				{
					Srate = j;
				}

			}
			for (int i = 1; i < words.Length - 1; i++)
			{
				string[] val1 = words[i].Split(new string[] { "#C#" }, StringSplitOptions.None);
				// Example: Rate_Test "500" is shown as "Rs 500/-". The Add string joins Id,
				// Panel_Name, rate, User_mob, User_email, User_name and Report with '~', and
				// User_mob, User_email and User_name are the values held when this row is parsed.
				dataa.Add(new list_data
				{
					Id = val1[Sid],
					Test = val1[Stest],
					Rate = "Rs "+val1[Srate]+"/-",
					Panel = val1[SName],
					Report = val1[Sreport],
					Precaution= val1[Sinstruct],
					Sample= val1[Ssampletype],
					Add = val1[Sid] +"~"+ val1[SName] +"~"+ val1[Srate] +"~"+ User_mob +"~"+ User_email +"~"+User_name+"~"+val1[Sreport],
				});



				panelNames.Add(val1[SName]);

			}


			lst_data_main = dataa;
			return dataa;

		}
		/// <summary>
		/// Fetches the cart rows for User_mob. Only a "$$$$" reply updates the footer total. Error
		/// replies show alerts, and any other reply leaves the total as it was.
		/// </summary>
		private async void GetUserCart()
		{
			string st = "Tb_Add_To_Cart_Select_By_Mob_App~" + User_mob ;
			clWebService dm = new clWebService();
			var datam = dm.GetRest_Async_Main("GetData_singlevar", st);

			string datam1 = await datam;
			
			string S1;
			string S2;
			string CheckFirstLetter = datam1.Substring(1, 2);

			if (CheckFirstLetter == "IE")
			{
				S1 = datam1.Split('~')[1];

				if (S1 == "A task was canceled.")
				{
					S1 = "Internet Error";
					S2 = "Please try after some time. Make sure that you have active internet";
					await DisplayAlert(S1, S2, "Ok");
				}
				else
				{
					S1 = "Error";
					S2 = "Please try after some time";
					await DisplayAlert(S1, S2, "Ok");
				}
			}
			else if (CheckFirstLetter == "Fa")
			{
				S1 = "Error";
				S2 = "Please try after some time. Error Text:" + datam1;
				await DisplayAlert(S1, S2, "Ok");
			}
			else if (datam1.Contains("$$$$"))
			{
				datam1 = datam1.Replace("$$$$", "");
				scr = new ScrollView();

				Get_Data1(datam1);
			}
            
		}


		/// <summary>
		/// Only the Price column is used here. The total is reset to "0" first, so a reply with no
		/// rows shows zero.
		/// </summary>
		public List<list_data> Get_Data1(string data)
		{
			List<list_data> dataa = new List<list_data>();


			string[] words = data.Split(new string[] { "~R~" }, StringSplitOptions.None);
			string[] columns = words[0].Split(new string[] { "#C#" }, StringSplitOptions.None);
			int Price = 0;
			for (int j = 0; j < columns.Length - 1; j++)
			{

				if (columns[j] == "Id")
				{
				}
				else if (columns[j] == "Item_Id")
				{
				}
				else if (columns[j] == "Item_Name")
				{
				}
				else if (columns[j] == "Price")
				{
					Price = j;
				}
				



			}
			lbl_cart_logo_rate.Text = "0";
			for (int i = 1; i < words.Length - 1; i++)
			{

				string[] val1 = words[i].Split(new string[] { "#C#" }, StringSplitOptions.None);
				// Each price must parse as an Int32, so a value such as "200.50" makes
				// Convert.ToInt32 throw. Example: prices 200 and 350 give "550".
				lbl_cart_logo_rate.Text = (Convert.ToInt32(lbl_cart_logo_rate.Text) +Convert.ToInt32(val1[Price])).ToString();



			}

			return dataa;

		}

		/// <summary>
		/// One test card. The property names are the binding paths used in the cell template, and
		/// Add holds the tilde-joined payload sent to the cart endpoint.
		/// </summary>
		public class list_data
		{
			public string Id { get; set; }

			public string Test { get; set; }
			public string Rate { get; set; }

			public string Precaution { get; set; }
			public string Report { get; set; }
			public string Sample { get; set; }

			public string Panel { get; set; }
			public string Add { get; set; }


		}

	}
}
