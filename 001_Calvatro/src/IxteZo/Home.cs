/*
 * Builds the home page: a header image above a list of five menu rows, where tapping a row opens
 * the matching page, but only while the device has a network connection. Get_Data supplies the
 * rows, and the ItemSelected handler set up in the constructor picks a destination from each row's
 * Id string, so the two must stay in step. The third row first gets a device position and passes
 * its coordinates on to the page it opens. Retrieve_Local_City is separate from the page setup: it
 * rebuilds a local city table in Polo.db3 through the database service returned by
 * DependencyService.
 */
using System;
using Xamarin.Forms;
using System.Collections.Generic;
using Plugin.Geolocator;
using Plugin.Connectivity;

namespace Calvatro.IxteZo
{
	public class Home : ContentPage
	{
		private ScrollView scr;
		private ListView lv_List;
		private Label tube;
		private Label blood;

		private Label icon1;
		private Label icon2;
		private Label icon3;
		private Label icon4;

		private Label name1;
		private Label name2;
		private Label name3;
		private Label name4;

		private Image img1 ;
		private Label lbl_city;
		private Label lbl_icon_city;



			private StackLayout stkimg;

		private StackLayout stk;
		private StackLayout stk1;
		private StackLayout stk2;
		private StackLayout stk3;
		private StackLayout stk4;

		private StackLayout box;
		private StackLayout boxname;
		private StackLayout box1;
		private StackLayout boxname1;
		private StackLayout box2;
		private StackLayout boxname2;
		private StackLayout box3;
		private StackLayout boxname3;
		private StackLayout box4;
		private StackLayout boxname4;
		private StackLayout stk_map;
		private BoxView box_line;

		ToolbarItem new_tb;
		string str_results_test = "";
		private Picker city_picker;
		private string City;
		private string City_ids;
		public Home ()
		{
			this.Title = "Home";
			this.BackgroundColor = Color.FromHex ("#ddd");

			// Each list row is drawn by home_view_cell, with one cell made from this template for
			// each item in ItemsSource.
			var cell_Template = new DataTemplate (typeof(myViewCells.home_view_cell));

			lv_List = new ListView () 
			{ 
				ItemsSource = Get_Data(),
				ItemTemplate = cell_Template,

				VerticalOptions = LayoutOptions.FillAndExpand ,
				SeparatorColor = Color.FromHex ("#ddd"),
				HasUnevenRows = true,
			

			};

			// The list is asked for a fixed height of 220 even though its VerticalOptions asks it
			// to fill; HasUnevenRows lets each row take its own height within that area.
			lv_List.HeightRequest = 220;

			lv_List.ItemSelected +=async (sender, e) => {
				// Setting SelectedItem back to null at the end of this handler raises ItemSelected
				// again with a null item, and this guard makes that second call do nothing.
				if (e.SelectedItem == null)
					return;

				var Detail_Bind = (Home.list_data)e.SelectedItem;


				// Every destination needs a connection; offline, only the alert below is shown and
				// the row is still deselected.
				if (CrossConnectivity.Current.IsConnected)
				{
					// The Id strings compared here are the ones set in Get_Data; an Id with no
					// branch opens nothing and only clears the selection.
					if (Detail_Bind.Id == "1") {
						
						await Navigation.PushAsync(new Add_call());
					}

					else if (Detail_Bind.Id == "2") {

						await Navigation.PushAsync(new Add_Sch ("",""));
					}
					else if (Detail_Bind.Id == "3") {
						var locator = CrossGeolocator.Current;
						// Accuracy of 50 meters is requested before the position call below.
						locator.DesiredAccuracy = 50;

						if (locator.IsGeolocationEnabled)
						{
							// No fix in time (or no permission) throws.
							Plugin.Geolocator.Abstractions.Position position = null;
							// Waits up to 20 seconds for a fix; if the call throws, position stays
							// null, so after the alert the check below skips navigation and the
							// user stays on this page.
							try { position = await CrossGeolocator.Current.GetPositionAsync(TimeSpan.FromSeconds(20)); }
							catch (Exception) { await DisplayAlert("Alert", "Unable to get your location. Please enable location services and try again.", "Ok"); }

							if (position != null)
							{
								// Add_Doc receives latitude first, then longitude.
								await Navigation.PushAsync (new Add_Doc (position.Latitude, position.Longitude));
							}
						}
						else
						{
							await DisplayAlert("Alert", "Unable to get your location. Please enable location services and try again.", "Ok");

							// With location services off, the alert is awaited first, then the
							// whole main page is replaced with MasterBasePage instead of pushing
							// onto this page's navigation stack.
							Xamarin.Forms.Application.Current.MainPage = new MasterBasePage ("11");
						} 
					}
					else if (Detail_Bind.Id == "4") {
						await Navigation.PushAsync(new Add_call_Outside());
					}
					else if (Detail_Bind.Id == "5") 
					{
						await Navigation.PushAsync(new Leave());
					}
				} else
				{
					await DisplayAlert("Internet Error", "Please try after some time. Make sure that you have active internet", "Ok");
				}
				//Deselect Item
				((ListView)sender).SelectedItem = null;
			};

			// The image is loaded by file name, and AspectFit keeps its proportions within the
			// space it gets.
			img1 = new Image{ Source = "FFS.jpg" };
			img1.Aspect = Aspect.AspectFit;
			stkimg = new StackLayout {
				Children = { img1 }
			};

			lbl_city = new Label{ 
				Text = "Select City", 
			};

			lbl_icon_city = new Label {
				FontFamily = "FontAwesome",
				Text = "\uf041",
			};

			stk_map = new StackLayout {
				Orientation = StackOrientation.Horizontal,
				Children = {lbl_icon_city, lbl_city }
			};

			tube = new Label {

				FontFamily = "FontAwesome",
				Text = "\uf0c3",
				FontSize = 26,
				TextColor = Color.FromHex ("#5c92e8")
			};

			blood = new Label {

				Text = "SELECT BLOOD TEST",
				FontSize = 14
			};

			icon1 = new Label{ 
				FontFamily = "FontAwesome",
				Text = "\uf0fa",
				FontSize = 26,
				TextColor = Color.FromHex ("#5c92e8")
			};

			icon2 = new Label{ 
				FontFamily = "FontAwesome",
				Text = "\uf21e",
				FontSize = 26,
				TextColor = Color.FromHex ("#5c92e8")
			};

			icon3 = new Label{ 
				FontFamily = "FontAwesome",
				Text = "\uf0ee",
				FontSize = 26,
				TextColor = Color.FromHex ("#5c92e8")
			};

			icon4 = new Label{ 
				FontFamily = "FontAwesome",
				Text = "\uf0f6",
				FontSize = 26,
				TextColor = Color.FromHex ("#5c92e8")
			};

			name1 = new Label{Text = "PREVENTIVE HEALTH PACKAGES",FontSize = 14 };
			name2 = new Label{Text = "TESTS BY CONDITION",FontSize = 14 };
			name3 = new Label{Text = "UPLOAD MY PRESCRIPTION",FontSize = 14 };
			name4 = new Label{Text = "LAB REPORTS",FontSize = 14 };

			box_line = new BoxView { WidthRequest = 1, Color = Color.LightGray, HeightRequest = 1 };

			this.box = new StackLayout {                                               
				Orientation = StackOrientation.Horizontal,
				Padding = new Thickness (30,30,30,30),
				Children = { tube },
				    
			};

			this.boxname = new StackLayout { 
				Padding = new Thickness (0,35,15,15),
				Children = { blood }
			};

			this.stk = new StackLayout {

				Orientation = StackOrientation.Horizontal ,
				Children = {
					this.box, this.boxname
				}
			};

			this.box1 = new StackLayout {                                               
				Orientation = StackOrientation.Horizontal,
				Padding = new Thickness (30,30,30,30),
				Children = {icon1},
				 
			};

			this.boxname1 = new StackLayout { 
				Padding = new Thickness (0,35,15,15),
				Children = { name1 }
			};

			this.stk1 = new StackLayout {

				Orientation = StackOrientation.Horizontal ,
				Children = {
					this.box1, this.boxname1
				}
			};

			this.box2 = new StackLayout {                                               
				Orientation = StackOrientation.Horizontal,
				Padding = new Thickness (30,30,30,30),
				Children = {icon2},
				     
			};

			this.boxname2 = new StackLayout { 
				Padding = new Thickness (0,35,15,15),
				Children = { name2 }
			};

			this.stk2 = new StackLayout {

				Orientation = StackOrientation.Horizontal ,
				Children = {
					this.box2, this.boxname2
				}
			};

			this.box3 = new StackLayout {                                               
				Orientation = StackOrientation.Horizontal,
				Padding = new Thickness (30,30,30,30),
				Children = {icon3},
				     
			};

			this.boxname3= new StackLayout { 
				Padding = new Thickness (0,35,15,15),
				Children = { name3 }
			};

			this.stk3 = new StackLayout {

				Orientation = StackOrientation.Horizontal ,
				Children = {
					this.box3, this.boxname3
				}
			};

			this.box4 = new StackLayout {                                               
				Orientation = StackOrientation.Horizontal,
				Padding = new Thickness (30,30,30,30),
				Children = {icon4},
				     
			};

			this.boxname4= new StackLayout { 
				Padding = new Thickness (0,35,15,15),
				Children = { name4 }
			};

			this.stk4 = new StackLayout {

				Orientation = StackOrientation.Horizontal ,
				Children = {
					this.box4, this.boxname4
				}
			};

			// The list sits in a StackLayout inside a ScrollView, and stk_cc below puts the header
			// image above that scroll view to form the page content.
			StackLayout stk_notification = new StackLayout{VerticalOptions=LayoutOptions.FillAndExpand,
				Padding= new Thickness(0,0,0,0),
				Children={lv_List}
			};
			ScrollView scr_view = new ScrollView {

				VerticalOptions = LayoutOptions.FillAndExpand,
				Content = stk_notification
			};

			StackLayout stk_cc = new StackLayout{ 
				Children={stkimg,scr_view}
			};
			Content = stk_cc;
		}

		public void Retrieve_Local_City(string data)
		{
			// Replaces the city table in Polo.db3: drops it, creates it empty with Id, City_Id and
			// City_Name columns, then bulk-inserts data. The drop comes first so CREATE TABLE does
			// not meet an existing table and the old rows are gone before the insert.
			iMyInterface obj_MyInterface 
			= DependencyService.Get<iMyInterface>();
			obj_MyInterface.
			db_non_query("Polo.db3", "DROP TABLE tb_local_CityTable");

			string query = "CREATE TABLE [tb_local_CityTable]( [Id] [bigint] PRIMARY KEY NOT NULL,"
				+ "[City_Id] [varchar](300) NULL,[City_Name] [varchar](300) NULL)";

			obj_MyInterface.
			db_non_query("Polo.db3", query); 

			// Only the statement prefix, up to the opening parenthesis, is passed; db_insert_bulk
			// combines it with data, so the layout of data must follow whatever that method
			// expects.
			query = "INSERT INTO [tb_local_CityTable] VALUES (";
			obj_MyInterface.db_insert_bulk
			("Polo.db3", query, data);
		}

		private void New_tb_ClickedAsync(object sender, EventArgs e)
		{
			// PushAsync is not awaited, so this handler returns before the select_city page has
			// finished opening.
			Navigation.PushAsync(new Polo.select_city());
		}


		public class list_data1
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

		/// <summary>
		/// Row model for the menu list; Id decides which page ItemSelected opens and must match the
		/// strings it compares against.
		/// </summary>
		public class list_data{
			public string Id { get; set; }
			public string Icon { get; set; }
			public string Test { get; set; }
			public string img_icon { get; set; }
		}

		public List<list_data> Get_Data()
		{
			// A new list is built on each call, in display order; the Id, not the position,
			// decides which page opens, so rows can be reordered without changing where each one
			// leads.
			return new List<list_data>()
			{
				new list_data() { Id ="1",img_icon="today.png",Test = "Today's Schedule"},
				new list_data() { Id ="2",img_icon="add.png",Test = "Add New Schedule" },
				new list_data() {  Id ="3",img_icon="calls.png",Test = "Add New Doctor/Client"},
				new list_data() { Id ="4",img_icon="presc.png",Test = "Add Unscheduled Call" },
				new list_data() { Id ="5",Test = "Apply for Leave", img_icon="leave.png"},
			};

		}

	}
	
}
