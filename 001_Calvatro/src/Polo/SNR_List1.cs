/*
 * Shows the tests of one package ordered for a patient as a searchable list with a switch on each
 * row, and collects the switched-on tests as Snr_list entries. The constructor builds the row
 * template, search box and Proceed button, then GetAllData swaps a spinner for the fetched list,
 * switching on rows that already have an entry for this patient. MySwitch_Toggled adds or removes
 * entries as switches change. The search box filters the same TestsAll objects, so toggle state
 * survives filtering. Proceed hands the order, patient name and collected list to
 * Technician_User_Detail_Add.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using Xamarin.Forms;
using Calvatro.Model;
using Plugin.RestClient;
using Newtonsoft.Json;
namespace Calvatro.Polo
{
    public class SNR_List1 : ContentPage
    {
        /// <summary>
        /// Rows shown in lv_List. GetAllData fills it, and it stays empty when Item_Type is not "P"
        /// or the fetch throws.
        /// </summary>
        List<TestsAll> lst_data_main = new List<TestsAll>();
        List<Patient_Name> pName = new List<Patient_Name>();
        Label lbl_cart_logo, lbl_cart_logo_rate, lbl_rupees, total, sub1, lbl_arrow_next, total1;
        Grid mygrid = new Xamarin.Forms.Grid();
        StackLayout stk5, gtotal, stkPanel, stks, t1, stk1, stk_lst, view,stk_sample, stk_precaution, stk_test;

        Patient_Name myPatient = new Patient_Name();
        Entry entSearch;

        ListView lv_List;
        Xamarin.Forms.Picker city_picker;
        Label lbl_reporting_icon, lbl_info_icon, lbl_test_icon, lbl_sample_icon;

        List<Order_Item> new_item = new List<Order_Item>();
        /// <summary>
        /// The patient's order item whose Item_Id equals Items_Id; GetAllData reads its Temp to
        /// choose the endpoint. It stays a blank Order_Item when patient.Items is null, and becomes
        /// null when no item matches.
        /// </summary>
        Order_Item selected_item = new Order_Item();
        Order order = new Order();
        Order myorder = new Order();
        Order_Item order_item = new Order_Item();
        Button add, btn_search;

        /// <summary>
        /// The selected tests. When the caller passes a non-empty list, this field is that same
        /// List object, so additions and removals here are seen by the caller and by the page
        /// Proceed opens.
        /// </summary>
        List<Snr_list> new_snr_list = new List<Snr_list>();
        BoxView box_line;
        Label Test1, Id1, Panel, rate, Precaution,Report,Sample;
        ToolbarItem new_tb;
        /// <summary>
        /// Filled only by GetUserData.
        /// </summary>
        string Str_City_Id, Centre_Id, User_mob, User_Id, User_name;

        Switch mySwitch;
        StackLayout stk_left, stk_right, stk_main;
        /// <summary>
        /// Items_Id goes into the request paths and is stored as Package_Id on new entries; only
        /// Item_Type "P" starts a fetch.
        /// </summary>
        string Items_Id, Item_Type;
        ScrollView scr;
        string test_id, str_results_test;
        public SNR_List1(Patient_Name patient, Order MyOrder, Order_Item orderI, string type, List<Snr_list> mysnrlist)
        {
            order_item = orderI;
            Items_Id = orderI.Item_Id;
            Item_Type = type;
            // An empty incoming list is not adopted, so the page keeps its own new list. mysnrlist
            // must not be null, since Count is read directly.
            if (mysnrlist.Count != 0)
            {
                new_snr_list = mysnrlist;
            }
            myPatient = patient;
            myorder = MyOrder;
            if (patient.Items != null)
            {
                new_item = patient.Items;

                // FirstOrDefault gives null when no item has this Id.
                selected_item = new_item.Where(x => x.Item_Id == Items_Id).FirstOrDefault();

               
            }

            Title = "SNR List";
            BackgroundColor = Color.White;
            // The template runs once for each cell created, so the fields assigned inside it
            // (mySwitch, stk_left, stk_main and others) hold only the most recent cell's views.
            // The handler finds its row through the switch's BindingContext instead.
            DataTemplate item = new DataTemplate(() =>
            {
                Label lbl_panel_name= new Label() { FontAttributes = FontAttributes.Bold };

                lbl_panel_name.SetBinding(Label.TextProperty, new Binding("Panel_Name"));
                mySwitch = new Switch();
                mySwitch.SetBinding(Switch.IsToggledProperty, new Binding("IsToggeled"));
                // Every cell's switch shares this handler.
                mySwitch.Toggled += MySwitch_Toggled;
               
               

                Label lbl_temp = new Label() { FontSize = 15 };
                lbl_temp.SetBinding(Label.TextProperty, new Binding("Temp"));
                lbl_reporting_icon = new Label() { Text="Test Id:", FontSize = 15, HorizontalOptions = LayoutOptions.End };
                stk_lst = new StackLayout() { Orientation = StackOrientation.Horizontal, Children = { lbl_reporting_icon, lbl_temp } };

                stk_left = new StackLayout()
                {
                    Spacing = 10,
                    Padding = new Thickness(10, 5, 5, 5),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Children = { lbl_panel_name,  stk_lst }
                };
                stk_right = new StackLayout() { Padding = new Thickness(0, 1, 1, 1), HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Center, Children = { mySwitch } };

                stk_main = new StackLayout()
                {
                    BackgroundColor = Color.White,
                    Orientation = StackOrientation.Horizontal,
                    Margin = new Thickness(2, 2, 1, 1),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Children = { stk_left, stk_right }
                };
                return new ViewCell
                {
                    View = stk_main
                };
            });

            entSearch = new Entry()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = Color.FromHex("#0076be"),
                BackgroundColor = Color.White,
                HorizontalTextAlignment = TextAlignment.Center,
                Placeholder = "Search Test",
                PlaceholderColor = Color.Gray
            };
            entSearch.TextChanged += EntSearch_TextChanged;
            btn_search = new Button()
            {
                Text = "Proceed", BackgroundColor = Color.FromHex("#0076be"),
                TextColor = Color.White,
                FontSize = 17,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            btn_search.Clicked += Add_Clicked1;

            


			lv_List = new ListView()
			{
				ItemTemplate = item,
				SeparatorColor = Color.FromHex("#ddd"),
                HasUnevenRows = true

            };
            stks = new StackLayout()
            {

                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(5),
                Children = {entSearch}
            };
            // GetAllData uses lv_List, stks and btn_search, so it runs once they are created; with
            // nothing to fetch it runs to its end at once.
            GetAllData();
        }
        /// <summary>
        /// Keeps new_snr_list in step with one switch. An entry is identified by the pair Item_Id
        /// (the test Id as a string) and LISId (the test's Temp), within this patient's entries.
        /// </summary>
        private void MySwitch_Toggled(object sender, ToggledEventArgs e)
        {
            Switch obj = sender as Switch;

            // The handler branches on the row's IsToggeled, not on e.Value; a context that is not
            // a TestsAll is ignored.
            TestsAll btn_items = obj.BindingContext as TestsAll;
            if (btn_items != null)
            {

                if (btn_items.IsToggeled == true)
                {


                    // Binding-driven toggles can fire again for a test that is already listed.
                    // This check stops the same pair being added twice for this patient.
                    if (new_snr_list.Where(x => x.Item_Id == btn_items.Id.ToString() && x.LISId == btn_items.Temp && x.Patient_Name == myPatient.Name).ToList().Count <= 0)
                    {

                        Snr_list new_snr = new Snr_list()
                        {
                            Patient_Name = myPatient.Name,
                            LISId = btn_items.Temp,
                            Item_Id = btn_items.Id.ToString(),
                            Order_Id = myorder.Id.ToString(),
                            Temp1 = btn_items.Temp1,
                            Temp2 = btn_items.Temp2,
                            Package_Id = Items_Id
                        };
                        new_snr_list.Add(new_snr);
                    }

                }
                else
                {
                    // look records whether any entry matches the pair for this patient; without a
                    // match nothing is removed.
                    int look = 0;
                    if (new_snr_list != null)
                    {
                        foreach (Snr_list list in new_snr_list)
                        {
                            if (list.Item_Id == btn_items.Id.ToString() && list.LISId == btn_items.Temp && list.Patient_Name == myPatient.Name)
                            {
                                look = 1;
                            }
                        }
                    }

                    if (look == 1)
                    {
                        // With a match and a single entry, that entry must be the match, so the
                        // first element is removed directly; one matching entry leaves an empty
                        // list. Otherwise the first matching entry is found and removed, and any
                        // others stay.
                        if (new_snr_list.Count == 1)
                        {
                            new_snr_list.Remove(new_snr_list.First());

                        }
                        else
                        {
                            Snr_list item = new_snr_list.Where(x => x.Item_Id == btn_items.Id.ToString() && x.LISId == btn_items.Temp && x.Patient_Name == myPatient.Name).FirstOrDefault();
                            new_snr_list.Remove(item);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Reads the local technician table into User_mob, Centre_Id, User_Id and User_name. The
        /// service returns rows joined by "~R~" and columns by "#C#", with the column names in row
        /// 0.
        /// </summary>
        void GetUserData()
        {
            iMyInterface service = DependencyService.Get<iMyInterface>();
            int coloumn_id = 0, coloumn_Name = 0, coloumn_Centre = 0, coloumn_Mob = 0;
            string quryry = "Select * from tb_local_user_Tech";
            string ss = service.db_data_reader_with_column("Polo.db3", quryry);
            string[] ss1 = ss.Split(new[] { "~R~" }, StringSplitOptions.None);
            string[] column_names = ss1[0].Split(new[] { "#C#" }, StringSplitOptions.None);
            // Both loops skip the last segment of their split. Example:
            // "Id#C#Centre_Id#C#~R~7#C#3#C#~R~" gives one data row, so User_Id becomes "7" and
            // Centre_Id "3". Tech_Name and Phone_no are absent, so they keep index 0 and also read
            // "7".
            for (int x = 1; x < ss1.Length - 1; x++)
            {
                string[] user_row = ss1[x].Split(new[] { "#C#" }, StringSplitOptions.None);
                for (int u = 0; u < column_names.Length - 1; u++)
                {
                    if (column_names[u] == "Id")
                    {
                        coloumn_id = u;

                    }
                    else if (column_names[u] == "Tech_Name")
                    {
                        coloumn_Name = u;

                    }
                    else if (column_names[u] == "Centre_Id")
                    {
                        coloumn_Centre = u;

                    }
                    else if (column_names[u] == "Phone_no")
                    {
                        coloumn_Mob = u;

                    }

                }

                // Each row overwrites these fields, so the last data row wins; with no data rows
                // they stay unset.
                User_mob = user_row[coloumn_Mob];
                Centre_Id = user_row[coloumn_Centre];
                User_Id = user_row[coloumn_id];
                User_name = user_row[coloumn_Name];
            }


        }
        private void EntSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Filters by case-insensitive substring on Panel_Name, so empty text matches every
            // row. The rows are the same objects as in lst_data_main, so their IsToggeled state
            // carries over.
            lv_List.ItemsSource = lst_data_main.Where(x => x.Panel_Name.ToLower().Contains(entSearch.Text.ToLower()));
        }
        
        async void Add_Clicked1(object sender, EventArgs e)
        {
            // The order leaves with the patient's item list attached, and the next page gets the
            // same new_snr_list object.
            myorder.Items = new_item;
            await Navigation.PushAsync(new Technician_User_Detail_Add(myorder, myPatient.Name, new_snr_list));
        }

        private async void GetAllData()
        {

            ActivityIndicator activity_indicator = new Xamarin.Forms.ActivityIndicator
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Color = Color.Black,
                IsVisible = true,
                IsRunning = true
            };
            // The spinner replaces the page content until the list is ready.
            this.Content = activity_indicator;
            Title = "Wait";
            scr = new ScrollView();
            var restClient = new RestClient<TestsAll>();
            try
            {
                // Only package items fetch tests; the selected item's Temp picks the
                // custom-package endpoint or the package-id endpoint. For any other Item_Type,
                // lst_data_main keeps its empty list.
                if (Item_Type == "P" && selected_item.Temp == "Customized Package")
                {
                     lst_data_main = await restClient.GetAsyncData("Package/Test_By_Custom_Tid/"+Items_Id);
                }
                else if (Item_Type == "P" && (selected_item.Temp != "Customized Package"))
                {

                    lst_data_main = await restClient.GetAsyncData("Package/Test_By_Pid_Only/"+Items_Id);
                }
            }
            catch (Exception)
            {
                // After the alert the page still builds, showing whatever lst_data_main held,
                // initially empty.
                await DisplayAlert("Internet Error", "Please try after some time. Make sure that you have active internet", "Ok");
            }
            if (new_snr_list!=null)
            {
                foreach (Snr_list item in new_snr_list)
                {
                    if (item.Patient_Name==myPatient.Name)
                    {
                        // Restores the switch of each test already selected for this patient,
                        // matching LISId against Temp; only the first row with that Temp is
                        // marked. Setting this before ItemsSource lets new cells start toggled.
                        TestsAll mytest = lst_data_main.Where(x => x.Temp == item.LISId).FirstOrDefault();
                        if (mytest!=null)
                        {
                            mytest.IsToggeled = true;
                        }
                    }
                }
             }
            lv_List.ItemsSource = lst_data_main;
            this.BackgroundColor = Color.LightGray;
            Title = "SNR List";
            // The search bar, list and Proceed button go into the scroll view that becomes the
            // page content.
            StackLayout stk = new StackLayout()
            {
                Children = { stks, lv_List, btn_search },

            };
            
            scr.Content = stk;
            this.Content=scr;
        }
    }
}
