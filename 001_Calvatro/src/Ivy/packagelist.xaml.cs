/*
 * Shows the packages offered in one city, lets the user switch packages on or off for one patient,
 * and passes the chosen items on with the order. The constructor stores the city id, patient and
 * order, and seeds new_item from the patient's existing items. It then starts GetAllData, reads
 * the local technician row, and builds the cell template, search box, list and Proceed button.
 * GetAllData fills the list and marks packages already in new_item, and each cell's switch adds or
 * removes a package item in new_item. Proceed hands new_item to the order and opens the next page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Calvatro.Model;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net.Http;
using System.Net.Http.Headers;
using Calvatro.Polo;
using Plugin.RestClient;
namespace Calvatro.Ivy
{
    public class PackageListAdd: ContentPage
	{
		Label lbl_cart_logo, lbl_cart_logo_rate, lbl_rupees, total,lbl_arrow_next, sub1, total1;
		StackLayout stk5,gtotal, stkPanel, stks, t1, stk1,  stk_lst, view,stk_sample, stk_precaution,stk_test;
		Entry entSearch;
		ListView lv_List;
		/// <summary>
		/// Holds the fetched packages after filtering. Search only narrows what the list shows, so
		/// the same Packages objects, and their IsToggeled flags, survive every filter.
		/// </summary>
		List<Calvatro.Model.Packages> lst_data_main = new List<Calvatro.Model.Packages>();
        List<Calvatro.Model.Patient_Name> pName = new List<Calvatro.Model.Patient_Name>();
        Grid mygrid = new Grid();
        Calvatro.Model.Patient_Name myPatient = new Calvatro.Model.Patient_Name();
        Label  lbl_reporting_icon,lbl_info_icon,lbl_test_icon,lbl_sample_icon, Test1, Id1, Panel,rate,Precaution,Report,Sample;
        BoxView box_line;
       
		Button add,btn_search ;
		Picker city_picker;
		ToolbarItem new_tb;
		string Str_City_Id;
		string Centre_Id, User_mob;
		string User_Id; string User_name; string city_Id;
		string test_id;
		string str_results_test;
        /// <summary>
        /// Package entries carry Item_Type "P" with the package Id as Item_Id. Items of any other
        /// type that come in with the patient are left alone and passed on unchanged.
        /// </summary>
        List<Order_Item> new_item = new List<Order_Item>();
        /// <summary>
        /// Nothing here adds to this list; it is passed to the next page as created.
        /// </summary>
        List<Snr_list> new_snr_list = new List<Snr_list>();
		Switch mySwitch;
		StackLayout stk_left, stk_right, stk_main;
        Order myorder;
		ScrollView scr;
		public PackageListAdd(string id, Calvatro.Model.Patient_Name patient, Order MyOrder)
		{
			city_Id = id;
            myPatient = patient;
            myorder = MyOrder;
            // With no existing items, new_item stays the empty list from its initializer.
            if (patient.Items != null)
            {
                new_item = patient.Items.ToList();
            }
            this.Title = "Select Package";
			this.BackgroundColor = Color.White;
			// GetAllData runs synchronously only up to its first pending await. The constructor
			// must finish creating lv_List, stks and btn_search before that await resumes, because
			// the rest of GetAllData uses them.
			GetAllData();
			GetUserData();

			// Each cell creation overwrites mySwitch, stk_lst, stk_left, stk_right and stk_main.
			// Those fields therefore end up holding only the last cell's controls, while every
			// cell's switch is wired to MySwitch_Toggled.
			DataTemplate itemTemplate = new DataTemplate(() =>
			{
                Label Test1 = new Label() {FontAttributes=FontAttributes.Bold  };
				Test1.SetBinding(Label.TextProperty, new Binding("Package_Name"));
				mySwitch = new Switch();
				// Switch.IsToggled binds two-way by default, so a tap writes back to the row's
				// IsToggeled before the handler reads it. Rows preset to true in GetAllData show
				// as switched on.
				mySwitch.SetBinding(Switch.IsToggledProperty, new Binding("IsToggeled"));
				mySwitch.Toggled += MySwitch_Toggled;
				Label rate = new Label() { FontSize = 15 };
                rate.SetBinding(Label.TextProperty, new Binding("Rate"));
                lbl_reporting_icon = new Label() { Text="Price:",FontSize = 15,HorizontalOptions=LayoutOptions.End };
           

                stk_lst = new StackLayout { Orientation = StackOrientation.Horizontal, Children = {
						 lbl_reporting_icon, rate }
				};
				stk_left = new StackLayout
				{
					Spacing = 10,
                    Padding =new Thickness(10,5,5,5),
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.FillAndExpand,
					Children = {
						Test1,stk_lst
					}
				};

                stk_right = new StackLayout
                {
                    Padding = new Thickness(0, 1, 1, 1),
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Center,
                    Children = { mySwitch }
                };

                stk_main = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    BackgroundColor = Color.White,
                    Margin = new Thickness(2, 2, 1, 1),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Children = {
                        stk_left, stk_right
                    }
                };
                return new ViewCell() { View = stk_main };
            });
            entSearch = new Entry { HorizontalOptions = LayoutOptions.FillAndExpand, TextColor = Color.FromHex("#0076be"), BackgroundColor = Color.White, Placeholder = "Search Packages", HorizontalTextAlignment = TextAlignment.Center, PlaceholderColor = Color.Gray };
			entSearch.TextChanged += EntSearch_TextChanged;
			btn_search = new Button { Text = "Proceed", BackgroundColor = Color.FromHex("#0076be"), TextColor = Color.White,FontSize=17, HorizontalOptions = LayoutOptions.FillAndExpand };
			btn_search.Clicked += Add_Clicked1;
			lv_List = new ListView { ItemTemplate = itemTemplate,SeparatorColor = Color.FromHex ("#ddd"), HasUnevenRows = true, SeparatorVisibility = SeparatorVisibility.Default};
            stks = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = 5, Children = { entSearch } };
		}

        private void MySwitch_Toggled(object sender, ToggledEventArgs e)
        {
            
                    Switch switch1 = sender as Switch;
                    // The cell's binding context is its Packages row; without one, the toggle is
                    // ignored.
                    Packages btn_items = switch1.BindingContext as Packages;
                    if (btn_items != null)
                    {
                        if (btn_items.IsToggeled)
                        {
                        // Adds only if no package item with this Id exists yet. This also covers
                        // cells whose preset switch raises Toggled for a package that is already
                        // in new_item.
                        if (new_item.Where(x => x.Item_Id == btn_items.Id.ToString()&& x.Item_Type == "P").ToList().Count <=0) {
                            // The new item copies the patient's details; Age joins age and
                            // duration, so 30 and "Years" give "30,Years". Temp holds the package
                            // name, which GetAllData later matches, and Temp1 holds the rate.
                            new_item.Add(new Order_Item
                            {
                                Patient_Name = myPatient.Name,
                                Age = myPatient.Age + "," + myPatient.age_duration,
                                Gender = myPatient.Gender,
                                Mobile = myPatient.Mobile,
                                Address = myPatient.Address,
                                Item_Id = btn_items.Id.ToString(),
                                Item_Type = "P",
                                Temp = btn_items.Package_Name,
                                Rec_Operation = myPatient.Email,
                                Rec_State = "I",
                                Modify_By = User_name,
                                Modify_On = DateTime.Now.ToString(),
                                Temp1 = btn_items.Rate,
                                Temp2 = ""
                            });
                        
                        }
                        
                    }
                        else {
                        // The flag becomes 1 when at least one package item with this Id is
                        // present.
                        int check = 0;
                        if (new_item != null)
                        {
                            foreach (var item in new_item)
                            {
                                if (item.Item_Id == btn_items.Id.ToString() && item.Item_Type == "P")
                                {
                                    check = 1;
                                }
                            }
                        }
                        if (check == 1)
                        {
                            // When the list has one item and the check matched, that item is the
                            // match, so removing First() removes it.
                            if (new_item.Count == 1)
                            {
                                new_item.Remove(new_item.First());
                            }
                            else
                            {
                                // Only the first matching package item is removed.
                                var newPro = this.new_item.Where(x => x.Item_Id == btn_items.Id.ToString() && x.Item_Type == "P").FirstOrDefault();
                                new_item.Remove(newPro);
                            }
                        }                      
                        }
                       
                    }
                
        }

        /// <summary>
        /// Reads every row of tb_local_user_Tech through the dependency service. The result is
        /// split into rows on "~R~" and columns on "#C#", with the first row as the header. Loop
        /// bounds leave out the last row segment and the last header cell. A header that is never
        /// found keeps index 0, so column 0 is read in its place. With several data rows, the last
        /// one wins. For example, header "Id#C#Tech_Name#C#" splits to three cells, and only
        /// indexes 0 and 1 are checked.
        /// </summary>
        void GetUserData()
        {
            int User_Id_index = 0;
            int User_name_index = 0;
            int Centre_Id_index = 0;
            int User_mob_index = 0;
            iMyInterface OBj_Dependancy = DependencyService.Get<iMyInterface>();
            var strquery = "Select * from tb_local_user_Tech";
            var result = OBj_Dependancy.db_data_reader_with_column("Polo.db3", strquery);
            string[] set1 = result.Split(new[] { "~R~" }, StringSplitOptions.None);
            string[] top = set1[0].Split(new[] { "#C#" }, StringSplitOptions.None);
            for (int j = 1; j < set1.Length - 1; j++)
            {
                string[] row = set1[j].Split(new[] { "#C#" }, StringSplitOptions.None);
                for (int i = 0; i < top.Length - 1; i++)
                {
                        if (top[i] == "Id")
                        {
                        User_Id_index = i;
                    }
                        if (top[i] == "Tech_Name")
                        {
                        User_name_index = i;
                    }
                        if (top[i] == "Centre_Id")
                        {
                        Centre_Id_index = i;
                    }

                        if (top[i] == "Phone_no")
                        {
                        User_mob_index = i;
                    }

                }
                  
                        User_mob = row[User_mob_index];
                        Centre_Id = row[Centre_Id_index];
                        User_Id = row[User_Id_index];
                        User_name = row[User_name_index];
            }

        }
        /// <summary>
        /// Case-insensitive substring match on Package_Name against the whole fetched list; empty
        /// text matches every package.
        /// </summary>
        void EntSearch_TextChanged(object sender, TextChangedEventArgs e)
		{
            lv_List.ItemsSource = lst_data_main.Where(x => x.Package_Name.ToLower().Contains(entSearch.Text.ToLower()));
		}

		void New_tb_ClickedAsync(object sender, EventArgs e)
		{
			city_picker.Focus();
			new_tb.Text = city_picker.SelectedItem.ToString();
		}
		async void Add_ClickedAsync(object sender, EventArgs e)
		{
			string url = ((Button)sender).CommandParameter.ToString();
			HttpClient httpClient = new HttpClient();
			var authValue = string.Format("{0}:{1}", "<API_USER>", "<API_PASSWORD>");
			var base64AuthValue = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(authValue));
			httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", base64AuthValue);
			string full_url = "Tb_Add_To_Cart_Test_Insert_App" + "~" + url;
			full_url = full_url.Replace(".", "dot");
            var resultData2 = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(full_url));
			string new_url = "https://orders-api.example/api/polo/Post_Multiple_Data/Tb_Add_To_Cart_Test_Insert_App";
			var content = new StringContent(full_url);
			HttpResponseMessage response = await httpClient.PostAsync(new_url, content);
			if (response.IsSuccessStatusCode)
			{
				await DisplayAlert("SUCCESS", "Added To Cart", "OK");
			}
			else
			{
				await DisplayAlert("Error", "User already Exists", "OK");
			}
		}

		async void Add_Clicked2(object sender, EventArgs e)
		{
			HttpClient httpClient = new HttpClient();
			var authValue = string.Format("{0}:{1}", "<API_USER>", "<API_PASSWORD>");
			var base64AuthValue = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(authValue));
			httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", base64AuthValue);


			string full_url = "Tb_App_Insert" + "~" + test_id;
			string new_url = "https://orders-api.example/api/polo/Insert_Data1/" + full_url;
			var content = new StringContent(full_url);

			HttpResponseMessage response = await httpClient.PostAsync(new_url, content);
			if (response.IsSuccessStatusCode)
			{
				await DisplayAlert("SUCCESS", "OTP has been sent to the mobile", "OK");
			}
			else
			{
				await DisplayAlert("Error", "Your Mobile already Exists", "OK");
			}
		}
		/// <summary>
		/// The order gets the same list object, not a copy, before the next page is pushed.
		/// </summary>
		async void Add_Clicked1(object sender, EventArgs e)
		{
            myorder.Items= new_item;
            await Navigation.PushAsync(new Technician_User_Detail_Add(myorder, myPatient.Name,new_snr_list));
		}
		/// <summary>
		/// Shows a spinner while fetching, then replaces it with the search bar, list and Proceed
		/// button inside a scroll view.
		/// </summary>
		async void GetAllData()
		{
            ActivityIndicator indicator = new ActivityIndicator
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Color = Xamarin.Forms.Color.Black,
                IsVisible = true,
                IsRunning = true
            };

            Content = indicator;
            Title = "Wait";
            scr =new ScrollView();
			try
			{
				// On failure the alert is shown and the code below carries on with whatever the
				// list holds, or an empty one if it is null.
				lst_data_main = await new RestClient<Packages>().GetAsyncData("Package/By_CityId/"+city_Id);
			}
			catch (Exception)
			{
				// The list stays empty, so the page still opens and Back returns.
				await DisplayAlert("Internet Error", "Please try after some time. Make sure that you have active internet", "Ok");
			}
            if (lst_data_main != null)
            {
                // Drops packages whose Rate string is exactly "0".
                lst_data_main = lst_data_main.Where(x => x.Rate != "0").ToList();
            }
            else
            {
                lst_data_main = new List<Packages>();
            }
			 
            // Every flag is cleared first, then set again only for packages already chosen. The
            // match is on package name against Temp, not on Id.
            foreach (var item in lst_data_main)
            {
                item.IsToggeled = false;
            }
            if (new_item!= null)
            {
                    foreach (var item in new_item)
                    {
                    if (item.Item_Type == "P")
                    {

                        var selected = lst_data_main.Where(x => x.Package_Name == item.Temp).FirstOrDefault();
                        if (selected != null)
                        {
                            selected.IsToggeled = true;
                        }
                    }
                    }
            }
			// Setting ItemsSource creates the cells, binding each switch to its row's IsToggeled.
			lv_List.ItemsSource = lst_data_main;
			this.BackgroundColor = Color.LightGray;
			Title = "Search Test";

			var stk1 = new StackLayout {Children = { stks, lv_List, btn_search} 
			};
			scr.Content = stk1;
			Content = scr;
		}
	}
}
