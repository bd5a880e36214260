/*
 * Lets a user pick tests for one patient's order: it downloads the tests offered for a city, shows
 * them in a searchable list with one switch per test, and keeps the switched-on tests as order
 * items. The constructor copies the patient's existing items, starts GetAllData, reads the local
 * technician record and builds the controls. GetAllData then switches on the tests already in that
 * copy and puts the list on screen. Each switch change adds or removes one "Not Required" item in
 * the copy, the search box narrows the same set of test objects, and Proceed attaches the copy to
 * the order and opens the next page.
 */
using Calvatro.Model;
using Calvatro.Polo;
using Plugin.RestClient;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Calvatro.Ivy
{
    public class TestListAdd : ContentPage
    {
        /// <summary>
        /// Full download for the city and the source of every search result; its Tests objects
        /// carry each switch state, so a choice is kept when the filter changes.
        /// </summary>
        private List<Tests> lst_data_main = new List<Tests>();
        private List<Patient_Name> pName = new List<Patient_Name>();
        private Label lbl_cart_logo, lbl_cart_logo_rate, lbl_rupees, total, sub1, lbl_arrow_next, total1;
        private Grid mygrid = new Grid();
        private StackLayout stk5, gtotal, stkPanel, stks, t1, stk1, stk_lst, view;
        private StackLayout stk_sample, stk_precaution, stk_test, stk_left, stk_right, stk_main;
        private Patient_Name myPatient = new Patient_Name();
        /// <summary>
        /// Working selection with one "Not Required" item per switched-on test, matched to a test
        /// by Item_Id when a switch changes and by the name in Temp when the page loads.
        /// </summary>
        private List<Order_Item> new_item = new List<Order_Item>();
        private Order order = new Order();
        private Order myorder = new Order();
        private Entry entSearch;
        private ListView lv_List;
        List<Snr_list> new_snr_list = new List<Snr_list>();
        ScrollView scr;
        private Label lbl_reporting_icon;
        private Label lbl_info_icon;
        private Label lbl_test_icon;
        private Label lbl_sample_icon;
        private BoxView box_line;
        private Label Test1,Id1,Panel, rate, Precaution, Report, Sample;

        private Button add;
        private Button btn_search;
        private Picker city_picker;
        string test_id;
        private ToolbarItem new_tb;
        string Str_City_Id, Centre_Id, User_mob, User_Id, User_name;
        string str_results_test;
        Switch mySwitch;
        string city_Id;

        public TestListAdd(string id,Patient_Name patient,Order MyOrder)
        {
            city_Id = id;
            myPatient = patient;
            myorder = MyOrder;
            // The list is copied, so adding or removing tests here reaches the order only when
            // Proceed hands the copy on; leaving with Back keeps patient.Items as it was.
            if (patient.Items != null)
            {
                new_item = patient.Items.ToList();
            }
            Title = "Search Test";
            BackgroundColor = Color.White;
            // GetAllData runs here only until its first await; the code after that await fills
            // lv_List and places stks and btn_search, which the rest of this constructor creates.
            GetAllData();
            // Reads User_name, which is stamped as Modify_By on each item added by a switch.
            GetUserData();
            var TestTemplate = new DataTemplate(() =>
            {
                Label lab_test_name = new Label();
                lab_test_name.FontAttributes = FontAttributes.Bold;
                lab_test_name.SetBinding(Label.TextProperty, "Panel_Name");
                // mySwitch is reassigned for every cell, so the handler works from its sender and
                // not from this field; IsToggled is bound to the test's IsToggeled, so each cell
                // shows the state GetAllData set.
                mySwitch = new Switch();
                mySwitch.SetBinding(Switch.IsToggledProperty, "IsToggeled");
                mySwitch.Toggled += MySwitch_Toggled;
                Label lable_Rate = new Label();
                lable_Rate.FontSize = 15;
                lable_Rate.SetBinding(Label.TextProperty, "Rate");
                lbl_reporting_icon = new Label { Text = "Price:", FontSize = 15, HorizontalOptions = LayoutOptions.End };
                stk_lst = new StackLayout { Orientation = StackOrientation.Vertical, Children = { lbl_reporting_icon, lable_Rate } };
                stk_left = new StackLayout { Spacing = 10, Padding = new Thickness(10,5,5,5), HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, Children = { lab_test_name, stk_lst } };

                stk_right = new StackLayout { Padding = new Thickness(0, 1, 1,1), HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Center, Children = { mySwitch } };
                stk_main = new StackLayout
                {
                    Margin = new Thickness(2, 2, 1, 1),
                    Orientation = StackOrientation.Horizontal,
                    BackgroundColor = Color.White,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Children = { stk_left, stk_right }
                };
                return new ViewCell { View = stk_main };
            });
            entSearch = new Entry
            {
                TextColor = Color.FromHex("#0076be"),
                BackgroundColor = Color.White,
                Placeholder = "Search Test",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                PlaceholderColor = Color.Gray

            };

            entSearch.TextChanged += EntSearch_TextChanged;
            btn_search = new Button
            {
                Text = "Proceed",
                BackgroundColor = Color.FromHex("#0076be"),
                TextColor = Color.White,
                FontSize = 17,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // Proceed is the only step that hands the selection to the order.
            btn_search.Clicked += Add_Clicked1;
            lv_List = new ListView
            {
                ItemTemplate = TestTemplate,
                SeparatorColor = Color.FromHex("#ddd"),
                HasUnevenRows = true
            };
            stks = new StackLayout
            {
                Padding = new Thickness(5),
                Orientation = StackOrientation.Horizontal,
                Children = { entSearch, }
                
            };
           

        }
        /// <summary>
        /// Reads the new state from the bound Tests item rather than from the event arguments; a
        /// sender whose binding context is not a Tests item is ignored.
        /// </summary>
        void MySwitch_Toggled(object sender, ToggledEventArgs e)
        {
            var SelectTest = sender as Switch;
            var btn_items = SelectTest.BindingContext as Tests;
            if (btn_items != null)
            {
                if (btn_items.IsToggeled == true)
                {
                    // One item per test: turning on a test that already has a "Not Required" item
                    // with its Id adds nothing.
                    if ((new_item.Where(x => x.Item_Id == btn_items.Id.ToString() && x.Item_Type == "Not Required").ToList()).Count <= 0)
                    {
                        new_item.Add(new Order_Item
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
                            Temp2 = ""
                        });
                    }
                }
                else
                {
                    // a becomes 1 if any "Not Required" item carries this test's Id.
                    int a = 0;
                    if (new_item != null)
                    {
                        foreach (Order_Item item in new_item)
                        {
                            if (item.Item_Id == btn_items.Id.ToString() && item.Item_Type == "Not Required")
                            {
                                a = 1;
                            }
                        }
                    }
                    if (a == 1)
                    {
                        // With a match found and a single item in the list, that item is the
                        // match, so removing the first item removes the right one.
                        if (new_item.Count == 1)
                        {
                            new_item.Remove(new_item.First());
                        }
                        else
                        {
                            // Removes only the first matching item.
                            var test = new_item.Where(x => x.Item_Id == btn_items.Id.ToString() && x.Item_Type == "Not Required").FirstOrDefault();
                            new_item.Remove(test);
                        }
                    }
                }
            }

        }

        void GetUserData()
        {
            iMyInterface myService = DependencyService.Get<iMyInterface>();
            int Id_P = 0, Tech_Name_P = 0, Centre_Id_P = 0, Mob_P = 0;
            string str1 = "Select * from tb_local_user_Tech";

            // The reply is one string: rows joined by "~R~" and columns by "#C#", with the first
            // row holding the column names.
            string[] data = myService.db_data_reader_with_column("Polo.db3", str1).Split(new string[] { "~R~" }, StringSplitOptions.None);
            string[] head = data[0].Split(new string[] { "#C#" }, StringSplitOptions.None);
            // Skips row 0, which holds the headers, and the last piece; e.g.
            // "Id#C#Tech_Name#C#~R~5#C#T1#C#~R~" splits into three pieces, of which only
            // "5#C#T1#C#" is read as data.
            for (int j = 1; j < data.Length - 1; j++)
            {
                string[] new_data = data[j].Split(new string[] { "#C#" }, StringSplitOptions.None);
                for (int i = 0; i < head.Length - 1; i++)
                {
                    // A column name that never appears leaves its position at 0, so that field
                    // then takes the first column.
                    if (head[i] == "Id") { Id_P = i; }
                    else if (head[i] == "Tech_Name") { Tech_Name_P = i; }
                    else if (head[i] == "Centre_Id") { Centre_Id_P = i; }
                    else if (head[i] == "Phone_no") { Mob_P = i; }
                }
                // Every row overwrites these fields, so the values of the last row read are kept.
                User_mob = new_data[Mob_P];
                Centre_Id = new_data[Centre_Id_P];
                User_Id = new_data[Id_P];
                User_name = new_data[Tech_Name_P];
            }
        }

        private void EntSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Case-insensitive substring match on the panel name, e.g. "lip" finds "Lipid
            // Profile"; empty text matches every test.
            lv_List.ItemsSource = lst_data_main.Where(x => x.Panel_Name.ToLower().Contains(entSearch.Text.ToLower()));
        }

        async void Add_Clicked1(object sender, EventArgs e)
        {
            // The order gets the same list object, so switches changed after coming back to this
            // page still change the order's Items.
            myorder.Items = new_item;
            await Navigation.PushAsync(new Technician_User_Detail_Add(myorder, myPatient.Name, new_snr_list));
        }
        private async void GetAllData()
        {
            // The spinner replaces the page until the download finishes or fails.
            Content = new ActivityIndicator
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Color = Color.Black,
                IsVisible = true,
                IsRunning = true,

            };
            Title = "Wait";
            scr = new ScrollView();
            
            try
            {
                // The URL ends with the city id given to the constructor.
                lst_data_main = await new RestClient<Tests>().GetAsyncData("Tests/By_Id/" + city_Id);
            }
            catch (Exception)
            {
                // The list stays empty, so the page still opens and Back returns.
                await DisplayAlert("Internet Error", "Please try after some time. Make sure that you have active internet", "Ok");
            }

            // Clears every switch first, so only the tests found in the working selection show as
            // chosen.
            foreach (var item in lst_data_main)
            {
                item.IsToggeled = false;
            }

            if (new_item != null)
            {
                foreach (var item in new_item)
                {
                    // Only "Not Required" items stand for tests chosen on this page; items of
                    // other types are kept but switch nothing on.
                    if (item.Item_Type == "Not Required")
                    {
                        // Existing items are matched to tests by the panel name stored in Temp,
                        // not by Id. A name missing from this city's list matches nothing.
                        Tests selected = lst_data_main.Where(x => x.Panel_Name == item.Temp).FirstOrDefault();
                        if (selected != null)
                        {
                            selected.IsToggeled = true;
                        }
                    }
                }
            }
            // Binds the full list; the search box later swaps in a filtered view of the same
            // objects.
            lv_List.ItemsSource = lst_data_main;
            BackgroundColor = Color.LightGray;
            Title = "Search Test";
            
            StackLayout stack1 = new StackLayout
            {
                Children = {
                    stks,
                    lv_List,
                    btn_search,
                }
            };
            scr.Content = stack1;

            // Replaces the spinner with the search box, the list and the Proceed button.
            Content = scr;
        }
    }
}
