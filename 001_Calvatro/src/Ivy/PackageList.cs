/*
 * Lets the user pick health packages for one patient and carries the picks into an order. The
 * constructor starts GetAllData, which shows a spinner, fetches the city's packages and then swaps
 * in a search box, the package list and a Proceed button. Each list cell's switch edits new_item,
 * the shared selection list, through MySwitch_Toggled. Typing in the search box filters the same
 * fetched list. Proceed passes new_item to the next page as the order's items. GetUserData reads
 * the technician's details from a local database; User_name is stamped on each added item.
 */
using Calvatro.Model;
using Calvatro.Polo;
using Plugin.RestClient;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using Xamarin.Forms;

namespace Calvatro.Ivy
{
    public class PackageList : ContentPage
    {
        /// <summary>
        /// Full fetched package list; the search filter always works from this rather than from
        /// what the list view currently shows.
        /// </summary>
        List<Packages> lst_data_main = new List<Packages>();
        Label lbl_cart_logo, lbl_cart_logo_rate, lbl_reporting_icon, lbl_info_icon,
         lbl_test_icon, lbl_rupees, lbl_sample_icon,total,sub1,lbl_arrow_next,total1;
        List<Patient_Name> pName = new List<Patient_Name>();
        Grid mygrid = new Grid();
        Patient_Name myPatient = new Patient_Name();
        Entry entSearch;        
        ListView lv_List;
        BoxView box_line;
        Label Test1, Id1, Panel, rate, Precaution, Report, Sample;
        Button add,btn_search;
        Picker city_picker;
        ToolbarItem new_tb;
        String Str_City_Id, Centre_Id;
        string User_mob, User_Id, User_name, city_Id, test_id;
        Switch mySwitch;
        StackLayout stk_left, stk_right, stk_main,  stk_sample, stk_precaution, stk_test,stk5,gtotal,
        stkPanel,stks,t1,stk1,stk_lst,view;
        /// <summary>
        /// Selected order items. When the patient already has items, this becomes that same list
        /// object, so adding or removing here also changes patient.Items.
        /// </summary>
        List<Order_Item> new_item = new List<Order_Item>();
        Order myorder;
        ScrollView scr;
        String str_results_test;
        List<Snr_list> new_snr_list = new List<Snr_list>();
        public PackageList(string id, Patient_Name patient, Order MyOrder)
        {
            // These must be set before GetAllData runs, because it reads city_Id for the fetch and
            // new_item to restore earlier choices.
            city_Id = id;
            myPatient = patient;
            myorder = MyOrder;
            if (patient.Items != null)
            {
                new_item = patient.Items;
            }
            Title = "Select Package";
            BackgroundColor = Color.White;

            // GetAllData runs until its first await and then returns here. The list view and
            // search row built below are what it puts on the page once the fetch finishes.
            GetAllData();
            GetUserData();
            // One cell per package: name, a "Price:" row and a switch two-way bound to IsToggeled.
            // The layout fields are reassigned for every cell, so after rendering they hold only
            // the last cell's views. That is why the toggle handler finds its item through sender
            // instead.
            DataTemplate dt = new DataTemplate(() =>
            {
                Label Test_name = new Label { FontAttributes = FontAttributes.Bold };
                Test_name.SetBinding(Label.TextProperty, new Binding("Package_Name"));

                mySwitch = new Switch();
                mySwitch.SetBinding(Switch.IsToggledProperty, new Binding("IsToggeled"));
                mySwitch.Toggled += MySwitch_Toggled;


                Label lbl_rate = new Label { FontSize = 15 };
                lbl_rate.SetBinding(Label.TextProperty, new Binding("Rate"));
                lbl_reporting_icon = new Label { Text = "Price:", FontSize = 15, HorizontalOptions = LayoutOptions.End };
                stk_lst = new StackLayout
                {
                    Children = { lbl_reporting_icon, lbl_rate }, Orientation = StackOrientation.Horizontal
                };
                stk_left = new StackLayout
                {
                    Children = { Test_name, stk_lst },
                    Padding = new Thickness(10, 5, 5, 5),
                    Spacing = 10,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand

                };

                stk_right = new StackLayout
                {
                    Padding = new Thickness(0, 1, 1, 1),
                    Children = { mySwitch },
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Center
                };

                stk_main = new StackLayout
                {
                    Children = { stk_left, stk_right },
                    Orientation = StackOrientation.Horizontal,
                    BackgroundColor = Color.White,
                    Margin = new Thickness(2, 2, 1, 1),
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                return new ViewCell
                {
                    View = stk_main
                };
            });

            entSearch = new Entry
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = Color.FromHex("#0076be"),
                BackgroundColor = Color.White,
                Placeholder = "Search Packages",
                HorizontalTextAlignment = TextAlignment.Center,
                PlaceholderColor = Color.Gray,
            };

            entSearch.TextChanged += EntSearch_TextChanged;

            btn_search = new Button { Text = "Proceed",BackgroundColor = Color.FromHex("#0076be"),TextColor = Color.White,FontSize=17,HorizontalOptions=LayoutOptions.FillAndExpand};
            
            btn_search.Clicked += Add_Clicked1;

            lv_List = new ListView
            {
                ItemTemplate = dt,
                SeparatorColor = Color.FromHex("#ddd"),
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.Default,
            };
            stks = new StackLayout
            {
                Children = {
                entSearch
            },
                Padding = new Thickness(5),
                Orientation = StackOrientation.Horizontal
            };
        }

        /// <summary>
        /// Keeps new_item in step with one cell's switch, using the Packages item bound to that
        /// cell. Switching on adds an item of type "P" carrying the patient's details, the package
        /// name in Temp and its rate in Temp1. Switching off removes the matching "P" item.
        /// </summary>
        private void MySwitch_Toggled(object sender, ToggledEventArgs e)
        {
            Switch btn = sender as Switch;
            Packages btn_items = btn.BindingContext as Packages;

            if (btn_items != null)
            {
                if (btn_items.IsToggeled == true)
                {
                    // Only adds when no "P" item with this Id exists yet, so a package restored
                    // from patient.Items and shown already on is not added twice.
                    if (new_item.Where(x => x.Item_Id == btn_items.Id.ToString() && x.Item_Type == "P").ToList().Count <= 0)
                    {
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
                            Rec_Operation = myPatient.Email, //email id
                            Rec_State = "I",
                            Modify_By = User_name,
                            Modify_On = DateTime.Now.ToString(),
                            Temp1 = btn_items.Rate,// cost price
                            Temp2 = "",
                        });
                    }

                }
                else
                {
                    // val becomes 1 when at least one "P" item with this package Id is in the
                    // list.
                    int val = 0;
                    if (new_item != null)
                    {
                        foreach (var item in new_item)
                        {
                            if (item.Item_Id == btn_items.Id.ToString() && item.Item_Type == "P")
                            {
                                val = 1;
                            }
                        }

                    }
                    if (val == 1)
                    {
                        // If only one item remains, it is the match just found, so removing the
                        // first item removes it.
                        if (new_item.Count == 1)
                        {

                            new_item.Remove(new_item.First());
                        }
                        else
                        {
                            Order_Item bc = new_item.Where(x => x.Item_Id == btn_items.Id.ToString() && x.Item_Type == "P").FirstOrDefault();

                            new_item.Remove(bc);
                        }
                    }

                }

            }

        }

        /// <summary>
        /// Reads the local technician row and sets User_mob, Centre_Id, User_Id and User_name. The
        /// reader returns rows separated by "~R~" and columns separated by "#C#". The first row
        /// holds the column names, so each field's index is looked up by name. A name that is not
        /// found leaves index 0.
        /// </summary>
        void GetUserData()
        {
            var db_local = DependencyService.Get<iMyInterface>();
            int Id_value = 0, Name_value = 0, Centre_Id_value = 0, Phone_no_value = 0;
            String val_local = "Select * from tb_local_user_Tech";
            String data_local = db_local.db_data_reader_with_column("Polo.db3", val_local);
            String[] data_main_main = data_local.Split(new string[] { "~R~" }, StringSplitOptions.None);
            String[] data_local_main = data_main_main[0].Split(new string[] { "#C#" }, StringSplitOptions.None);



            // Stops before the last segment, which is what follows the final "~R~". Example:
            // "Id#C#Tech_Name#C#~R~5#C#A#C#~R~" gives three segments, so only i = 1 is read, which
            // sets User_Id "5" and User_name "A". With several rows, the last one wins.
            for (int i = 1; i < data_main_main.Length - 1; i++)
            {
                String[] data_lines_local_1 = data_main_main[i].Split(new string[] { "#C#" }, StringSplitOptions.None);
                // The header also ends with "#C#", so its last element is skipped in the same way.
                for (int k = 0; k < data_local_main.Length - 1; k++)
                {

                    if (data_local_main[k] == "Id")
                    {
                        Id_value = k;
                    }
                    else if (data_local_main[k] == "Tech_Name")
                    {
                        Name_value = k;
                    }
                    else if (data_local_main[k] == "Centre_Id")
                    {
                        Centre_Id_value = k;
                    }
                    else if (data_local_main[k] == "Phone_no")
                    {
                        Phone_no_value = k;
                    }
                }
                User_mob = data_lines_local_1[Phone_no_value];
                Centre_Id = data_lines_local_1[Centre_Id_value];
                User_Id = data_lines_local_1[Id_value];
                User_name = data_lines_local_1[Name_value];
            }
        }

        private void EntSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Case-insensitive substring match on the package name. Empty text matches every
            // package and restores the full list.
            lv_List.ItemsSource = lst_data_main.Where(x => x.Package_Name.ToLower().Contains(entSearch.Text.ToLower()));
        }

        /// <summary>
        /// Opens the city picker and shows the selected city's text on the toolbar item.
        /// </summary>
        private void New_tb_ClickedAsync(object sender, EventArgs e)
        {
            city_picker.Focus();
            new_tb.Text = city_picker.SelectedItem.ToString();
        }

        /// <summary>
        /// Posts the button's CommandParameter to the add-to-cart endpoint with Basic
        /// authentication. The body is "Tb_Add_To_Cart_Test_Insert_App~" plus the value, with each
        /// "." replaced by "dot". Any non-success status shows the error alert.
        /// </summary>
        async private void Add_ClickedAsync(object sender, EventArgs e)
        {
            String val3 = ((sender as Button).CommandParameter.ToString());
            HttpClient client = new HttpClient();
            var authenticationString = string.Format("{0}:{1}", "<username>", "<password>");
            var base64EncodedAuthenticationString = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(authenticationString));
            client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", base64EncodedAuthenticationString);
            String S = "Tb_Add_To_Cart_Test_Insert_App~" + val3;
            S = S.Replace(".", "dot");
            var val = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(S));
            String uri = "https://cms.example/api/polo/Post_Multiple_Data/Tb_Add_To_Cart_Test_Insert_App";
            StringContent v = new StringContent(S);
            HttpResponseMessage response = await client.PostAsync(uri, v);
            if (response.IsSuccessStatusCode)
            {
                await DisplayAlert("SUCCESS", "Added To Cart", "OK");
            }
            else
            {

                await DisplayAlert("Error", "User already Exists", "OK");
            }
        }

        /// <summary>
        /// Posts "Tb_App_Insert~" plus test_id to the insert endpoint, with the same text in the
        /// URL path and in the body, using Basic authentication. The alert depends only on whether
        /// the status code is a success.
        /// </summary>
        async private void Add_Clicked2(object sender, EventArgs e)
        {

            HttpClient client = new HttpClient();
            var authenticationString = string.Format("{0}:{1}", "<username>", "<password>");
            var base64EncodedAuthenticationString = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(authenticationString));
            client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", base64EncodedAuthenticationString);
            String S = "Tb_App_Insert~" + test_id;
            String uri = "https://cms.example/api/polo/Insert_Data1/" + S;
            StringContent v = new StringContent(S);
            HttpResponseMessage response = await client.PostAsync(uri, v);
            if (response.IsSuccessStatusCode)
            {
                await DisplayAlert("SUCCESS", "OTP has been sent to the mobile", "OK");
            }
            else
            {
                await DisplayAlert("Error", "Your Mobile already Exists", "OK");
            }
        }

        async private void Add_Clicked1(object sender, EventArgs e)
        {
            // Counts every item in new_item, including items of other types brought in with the
            // patient, not only packages chosen here.
            if (new_item.Count > 0)
            {
                myorder.Items = new_item;
                // The order takes the same list object, so later edits to new_item would also show
                // in myorder.Items. new_snr_list is passed as it is.
                await Navigation.PushAsync(new Technician_User_Detail(myorder, myPatient.Name, new_snr_list));

            }
            else
            {
                await DisplayAlert("Alert", "Please Select Atleast One Test", "OK");
            }
        }



        /// <summary>
        /// The spinner and the "Wait" title stay up until the fetch returns.
        /// </summary>
        async void GetAllData()
        {
            ActivityIndicator actIndicator = new ActivityIndicator
            {
                IsVisible = true,
                IsRunning = true,
                Color = Color.Black,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            this.Content = actIndicator;
            Title = "Wait";
            scr = new ScrollView();
            lst_data_main = await new RestClient<Packages>().GetAsyncData("Package/By_CityId/" + city_Id);

            if (lst_data_main != null)
            {
                // Drops packages whose Rate string is exactly "0". A rate written another way,
                // such as "0.00", stays in the list.
                lst_data_main = lst_data_main.Where(x => x.Rate != "0").ToList();
            }
            else
            {
                lst_data_main = new List<Packages>();
            }

            // Clears every switch first, so only packages already in new_item start switched on.
            foreach (Packages item in lst_data_main)
            {
                item.IsToggeled = false;
            }

            if (new_item != null)
            {

                foreach (var item in new_item)
                {
                    if (item.Item_Type == "P")
                    {
                        // Matches a previous pick by package name (stored in Temp), not by Id. If
                        // no fetched package has that name, the item stays in the order but no
                        // switch shows it.
                        Packages selected = lst_data_main.Where(x => x.Package_Name == item.Temp).FirstOrDefault();
                        if (selected != null)
                        {
                            selected.IsToggeled = true;
                        }
                    }

                }
            }

            // Setting IsToggeled before binding means cells are created with their switches
            // already in the restored state.
            lv_List.ItemsSource = lst_data_main;
            BackgroundColor = Color.LightGray;

            Title = "Search Test";
            scr.Content = new StackLayout
            {
                Children = {
                stks,
                lv_List, btn_search }
            };
            this.Content = scr;
        }        
    }
}
