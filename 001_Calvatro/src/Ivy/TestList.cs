/*
 * Shows a searchable list of one city's tests, each with a switch, and builds one patient's order
 * items from those switches. The constructor copies the patient's existing items and starts the
 * download in GetAllData. It then reads the technician from the local database and builds the row
 * template. When the download ends, GetAllData turns on the switches for tests that already have
 * an item and puts the search box, list and Proceed button on the page. MySwitch_Toggled adds or
 * removes an Order_Item in new_item as a switch changes, and Add_Clicked1 attaches that list to
 * the order and moves on.
 */
using Plugin.RestClient;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Calvatro.Model;
using Calvatro.Polo;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Geolocator;
using Xamarin.Forms;
namespace Calvatro.Ivy
{
    public class TestList : ContentPage
    {
        Label lbl_cart_logo, lbl_cart_logo_rate, lbl_rupees, total, sub1,lbl_arrow_next,total1;
        StackLayout stk5, gtotal, stkPanel, stks, t1, stk1, stk_lst, view, stk_sample, stk_precaution, stk_test;
        /// <summary>
        /// Tests for the city as downloaded. The search box filters this unfiltered source, and
        /// each test's IsToggeled flag carries its switch state across searches.
        /// </summary>
        List<Tests> lst_data_main = new List<Tests>();
        Entry entSearch;
        ListView lv_List;
        List<Patient_Name> pName = new List<Patient_Name>();
        Label lbl_reporting_icon, lbl_info_icon, lbl_test_icon, lbl_sample_icon;
        BoxView box_line;
        Label Test1, Id1,Panel,rate;
        Grid mygrid = new Grid();
        Label Precaution,Report,Sample;
        Button add,btn_search;
        ToolbarItem new_tb;
        Picker city_picker;
        string Str_City_Id;
        Patient_Name myPatient = new Patient_Name();
        /// <summary>
        /// Order items being chosen for the patient: one "Not Required" item per switched-on test,
        /// keyed by the test Id as a string.
        /// </summary>
        List<Order_Item> new_item = new List<Order_Item>();
        Order order = new Order();
        string Centre_Id;
        /// <summary>
        /// Set by GetUserData from the last user row of the local table; User_name goes into
        /// Modify_By of each new item.
        /// </summary>
        string User_mob, User_Id, User_name;
        Order myorder = new Order();
        Switch mySwitch;
        string city_Id;
        StackLayout stk_left, stk_right, stk_main;
        ScrollView scr;
        /// <summary>
        /// Patient items are copied, so toggling a test changes patient.Items only when Proceed hands
        /// the copy on; leaving with Back keeps the patient's items as they were.
        /// </summary>
        public TestList(string id,Patient_Name patient,Order MyOrder)
        {
            city_Id = id;
            myPatient = patient;
            myorder = MyOrder;
            if (patient.Items != null)
            {
                new_item = patient.Items.ToList();
            }
            this.Title = "Search Test";
            this.BackgroundColor = Color.White;
            // GetAllData runs until its first await, showing a spinner and starting the download.
            // The list view and search row it lays out after the download come from the rest of
            // this constructor.
            GetAllData();
            GetUserData();
            // Builds one row per test: panel name and price on the left, a switch on the right.
            // The fields assigned in here are shared by every row, so after layout they hold the
            // last row built. For that reason the toggle handler works from the sender's binding
            // context, not from mySwitch.
            DataTemplate booksListTemplate = new DataTemplate(() =>
            {
               Label aa = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                };
                aa.SetBinding(Label.TextProperty, new Binding("Panel_Name"));
                mySwitch = new Switch();
                // The switch shows and sets the test's IsToggeled flag, and MySwitch_Toggled reads
                // that flag to choose between adding and removing.
                mySwitch.SetBinding(Switch.IsToggledProperty, new Binding("IsToggeled"));
                mySwitch.Toggled += MySwitch_Toggled;
                Label Rate1 = new Label
                {
                    FontSize = 15,
                };
                Rate1.SetBinding(Label.TextProperty, new Binding("Rate"));
                lbl_reporting_icon = new Label { Text = "Price:", FontSize = 15,  HorizontalOptions = LayoutOptions.End };
                stk_lst = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Children = { lbl_reporting_icon, Rate1 }
                };
                stk_left = new StackLayout
                {
                    Padding = new Thickness(10, 5, 5, 5),
                    Spacing = 10,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Children= { aa, stk_lst },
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
                    Margin= new Thickness(2, 2, 1, 1),
                    BackgroundColor = Color.White,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Children= { stk_left,stk_right}
                };
                 return new ViewCell
                {
                    View =stk_main,
                };
            });
            entSearch = new Entry
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = Color.FromHex("#0076be"),
                BackgroundColor = Color.White,
                Placeholder = "Search Test",
                HorizontalTextAlignment = TextAlignment.Center,
                PlaceholderColor = Color.Gray,
            };
            // Each keystroke refilters the list.
            entSearch.TextChanged += EntSearch_TextChanged;
            btn_search = new Button{
                    BackgroundColor = Color.FromHex("#0076be"),
                    TextColor = Color.White,
                    FontSize = 17,
                Text="Proceed",
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };
            btn_search.Clicked += Add_Clicked1;

            lv_List = new ListView
            {
                ItemTemplate = booksListTemplate,
                SeparatorColor = Color.FromHex("#ddd"),
                HasUnevenRows = true,
            };
            stks = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(5),
                Children = { entSearch }
            };
        }

        /// <summary>
        /// Keeps new_item in step with one switch. The test comes from the switch's binding
        /// context, and a context that is not a Tests is ignored.
        /// </summary>
        private void MySwitch_Toggled(object sender, ToggledEventArgs e)
        {
            var myval = sender as Switch;
            var btn_items = myval.BindingContext as Tests;
            if (btn_items != null)
            {
                if (btn_items.IsToggeled == true)
                {
                    // Adds only when no "Not Required" item for this Id exists, so the event
                    // firing again for a test already picked does not add a second item.
                    if (new_item.Where(x => x.Item_Id == btn_items.Id.ToString() && x.Item_Type == "Not Required").ToList().Count <= 0)
                    {
                        new_item.Add(new Order_Item()
                        {
                            Patient_Name = myPatient.Name,
                            Age = myPatient.Age + "," + myPatient.age_duration,
                            Gender = myPatient.Gender,
                            Mobile = myPatient.Mobile,
                            Address = myPatient.Address,
                            Item_Id = btn_items.Id.ToString(),
                            Item_Type = "Not Required",
                            Temp = btn_items.Panel_Name,
                            Rec_Operation = myPatient.Email,
                            Rec_State = "I",
                            Modify_By = User_name,
                            Modify_On = DateTime.Now.ToString(),
                            Temp1 = btn_items.Rate,
                            Temp2 = "",
                        });
                    }
                }
                else
                {

                    // count becomes 1 if any "Not Required" item for this Id exists; switching off
                    // a test that has no item changes nothing.
                    int count = 0;
                    if (new_item != null)
                    {
                        foreach (Order_Item item in new_item)
                        {
                            if (item.Item_Id == btn_items.Id.ToString() &&item.Item_Type=="Not Required")
                            {
                                count = 1;
                            }
                        }
                    }
                    if (count == 1)
                    {
                        // With a single item in the list, that item is the match found above, so
                        // removing the first one removes it.
                        if (new_item.Count == 1)
                        {
                            new_item.Remove(new_item.First());
                        }
                        else
                        {
                            // Otherwise the first matching item is removed; if there were
                            // duplicates, only one goes.
                            var item = new_item.Where(x => x.Item_Id == btn_items.Id.ToString() && x.Item_Type == "Not Required").FirstOrDefault();
                            new_item.Remove(item);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills the technician fields from the local table. The reader returns rows split by "~R~"
        /// and columns by "#C#", with the first row holding the column names. Each data row
        /// overwrites the fields, so the last row wins, and with no data rows they stay null.
        /// </summary>
        private void GetUserData()
        {
            iMyInterface service = DependencyService.Get<iMyInterface>(DependencyFetchTarget.GlobalInstance);
            // A column missing from the header leaves its index at 0, so that field takes the
            // first column's value.
            int Id_Index = 0, User_name_index = 0, Centre_Id_index = 0, User_mob_index = 0;
            string query = "Select * from tb_local_user_Tech";
            string[] Str_Array = service.db_data_reader_with_column("Polo.db3", query).Split(new String[] { "~R~" }, StringSplitOptions.None);
            string[] str_values = Str_Array[0].Split(new String[] { "#C#" }, StringSplitOptions.None);
            // The bounds skip the header row and the last segment, which is empty when the text
            // ends with "~R~". E.g. "Id#C#Tech_Name#C#~R~5#C#A#C#~R~" splits into three parts, and
            // only part 1 is read, giving User_Id "5" and User_name "A".
            for (int j = 1; j < Str_Array.Length - 1; j++)
            {
                var vals = Str_Array[j].Split(new String[] { "#C#" }, StringSplitOptions.None);
                // The header's last part is skipped too, as it is empty when the header ends with
                // "#C#".
                for (int i = 0; i < str_values.Length - 1; i++)
                {
                    if (str_values[i] == "Id")
                    {
                        Id_Index = i;
                    }
                    else if (str_values[i] == "Tech_Name")
                    {
                        User_name_index = i;
                    }
                    else if (str_values[i] == "Centre_Id")
                    {
                        Centre_Id_index = i;
                    }
                    else if (str_values[i] == "Phone_no")
                    {
                        User_mob_index = i;
                    }
                }
                User_mob = vals[User_mob_index];
                Centre_Id = vals[Centre_Id_index];
                User_Id = vals[Id_Index];
                User_name = vals[User_name_index];
            }
        }

        private void EntSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Case-insensitive substring match on the panel name; an empty box matches every test.
            // Switch states survive filtering because they live on the shared Tests objects.
            lv_List.ItemsSource = lst_data_main.Where(x => x.Panel_Name.ToLower().Contains(entSearch.Text.ToLower()));
               
        }
        string test_id,str_results_test;

        private async void Add_Clicked1(object sender, EventArgs e)
        {
            // At least one test must be picked before moving on.
            if (new_item.Count > 0)
            {
                // The order takes this list itself, not a copy.
                myorder.Items = new_item;
                await Navigation.PushAsync(new Technician_User_Detail(myorder, myPatient.Name, new_snr_list));
            }
            else
            {
                await DisplayAlert("Alert", "Please Select Atleast One Test", "OK");
            }
        }

        List<Snr_list> new_snr_list = new List<Snr_list>();
        /// <summary>
        /// Shows a spinner, downloads the city's tests, turns the switches back on for items the
        /// patient already had, then lays out the page. Because it is called without await from the
        /// constructor, the page content appears only when the download finishes.
        /// </summary>
        private async void GetAllData()
        {
            var loginLoader = new ActivityIndicator
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Color = Color.Black,
                IsVisible = true,
                IsRunning = true,
            };
            this.Content = loginLoader;
            this.Title = "Wait";
            scr = new ScrollView();
            var client = new RestClient<Tests>();
            try
            {
                // The city id from the constructor ends the request path, e.g. id 4 requests
                // "Tests/By_Id/4".
                lst_data_main = await client.GetAsyncData("Tests/By_Id/"+city_Id);
            }
            catch (Exception)
            {
                // The list stays empty, so the page still opens and Back returns.
                await DisplayAlert("Internet Error", "Please try after some time. Make sure that you have active internet", "Ok");
            }
            // Every switch starts off before existing items turn some back on.
            foreach (Tests item in lst_data_main)
            {
                item.IsToggeled = false;
            }
            if (new_item != null)
            {
                foreach (Order_Item item in new_item)
                {
                    if (item.Item_Type == "Not Required")
                    {
                        // Existing items are matched to tests by panel name (Temp), not by Id. An
                        // item whose name is not in this city's list matches nothing and stays off.
                        Tests selected = lst_data_main.Where(x => x.Panel_Name == item.Temp).FirstOrDefault();
                        if (selected != null)
                        {
                            selected.IsToggeled = true;
                        }
                    }
                }
            }
            // The full list is shown first; typing in the search box later replaces it with a
            // filtered one.
            lv_List.ItemsSource = lst_data_main;
            this.BackgroundColor = Color.LightGray;
            this.Title = "Search Test";
            // The search row, list and Proceed button go inside one scroll view, which replaces
            // the spinner.
            scr.Content =new StackLayout
            {
                Children = {stks, lv_List,btn_search  }
            };
           this.Content = scr;
        }
    }

}
