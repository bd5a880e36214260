/*
 * Loads lab tests for the locally stored city from a web service and shows them in a list of
 * cards. The user can filter the list by panel name and add a test to a cart, and a bar at the
 * bottom shows the cart total. The constructor reads the city and the user from a local database,
 * starts the async test and cart loads, and builds a card template whose button carries a prepared
 * tilde-joined string for the cart request. Local and remote data both arrive as text, with rows
 * split by "~R~" and columns by "#C#" and the header row first; each parser finds column positions
 * by header name. After a successful add, the cart query runs again so the total is recomputed.
 */
using System;
using System.Text;
using System.Linq;
using Xamarin.Forms;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace Calvatro.Ivy
{
    public class Test : ContentPage
    {
        #region TitleContent
        /// <summary>
        /// lbl_cart_logo_rate holds the cart total as whole-number text, because Get_Data1 parses
        /// it back with Convert.ToInt32 on every row it adds.
        /// </summary>
        Label lbl_cart_logo, lbl_cart_logo_rate, lbl_rupees, total, sub1;
        Label lbl_arrow_next, total1;
        StackLayout stk5, gtotal, stkPanel, stks, t1, stk1, stk_lst, view, stk_sample, stk_precaution, stk_test;
        /// <summary>
        /// Filled from the last data row of the local city and user tables; they stay null if those
        /// tables have no data rows, and a null is concatenated as empty text into the request
        /// strings.
        /// </summary>
        string Str_City_Id, User_mob, User_email, User_name;
        #endregion

        #region Initialization
        Entry entSearch;
        ListView lv_List;

        Label lbl_reporting_icon, lbl_info_icon, lbl_test_icon, lbl_sample_icon;
        BoxView box_line;
        Label Test1, Id1, Panel, rate, Precaution, Report, Sample;
        /// <summary>
        /// Holds the full unfiltered result of the last Get_Data call; both search handlers filter
        /// this list rather than the items currently shown.
        /// </summary>
        List<list_data> lst_data_main = new List<list_data>();
        Button add, btn_search;

        Picker city_picker;
        ScrollView scr;
        ToolbarItem new_tb;
        string test_id, str_results_test;
        #endregion

        /// <summary>
        /// Call order matters: GetAllData reads Str_City_Id before its first await, so
        /// DefaultCitySelect must run first, and GetUserCart builds its query from User_mob before
        /// awaiting, so GetUserData must run before it. The code after those awaits uses lv_List,
        /// stks and gtotal, which are built further down in this constructor.
        /// </summary>
        public Test()
        {
            this.Title = "Search Test";
            this.BackgroundColor = Color.FromHex("#efeeed");
            DefaultCitySelect();
            GetAllData();
            GetUserData();
            GetUserCart();
            // The template lambda runs once per created cell, so the label and button fields
            // assigned inside it end up holding only the most recent cell's controls; the click
            // handler therefore reads its data from the sender, not from these fields.
            var CustomTemplate = new DataTemplate(() =>
            {

                #region ListView Layout
                Test1 = new Label();
                // Each binding path names a list_data property; a path that does not match leaves
                // the label empty instead of throwing.
                Test1.SetBinding(Label.TextProperty, "Test");
                Test1.HorizontalOptions = LayoutOptions.StartAndExpand;
                Test1.FontSize = 14;

                Id1 = new Label();
                Id1.SetBinding(Label.TextProperty, "Id");
                // Hidden, but keeps the row's Id bound inside the cell.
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

                add = new Button();
                add.HorizontalOptions = LayoutOptions.EndAndExpand;
                add.BackgroundColor = Color.FromHex("#f0ad4e");
                add.TextColor = Color.White;
                add.Text = "ADD TO CART";
                // The button's CommandParameter is the row's Add string, which Add_ClickedAsync
                // posts as the cart payload.
                add.SetBinding(Button.CommandParameterProperty, "Add");
                add.Clicked += Add_ClickedAsync;
                #endregion

                #region Fa Icons
                lbl_reporting_icon = new Label
                {
                    FontFamily = "FontAwesome",
                    Text = "\uf017",
                    FontSize = 20,
                    TextColor = Color.FromHex("#5c92e8")
                };

                lbl_sample_icon = new Label
                {
                    FontFamily = "FontAwesome",
                    Text = "\uf043",
                    FontSize = 20,
                    TextColor = Color.FromHex("#5c92e8")
                };

                lbl_test_icon = new Label
                {
                    FontFamily = "FontAwesome",
                    Text = "\uf016",
                    FontSize = 20,
                    TextColor = Color.FromHex("#5c92e8"),
                    HorizontalOptions=LayoutOptions.Start
                };

                lbl_info_icon = new Label
                {
                    FontFamily = "FontAwesome",
                    Text = "\uf05a",
                    FontSize = 20,
                    TextColor = Color.FromHex("#5c92e8")
                };
                #endregion

                #region StackLayouts
                stkPanel = new StackLayout
                {
                    Spacing=20,
                    Orientation = StackOrientation.Vertical,
                    Children = { Panel},
                };



                t1 = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Padding=new Thickness(0,0,0,5),
                    Children = {lbl_reporting_icon, Report}
                };

                stk1 = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Children = { t1 }
                };



                box_line = new BoxView
                {
                    WidthRequest = 1,
                    Color = Color.LightGray,
                    HeightRequest = 1,
                };

                stk_lst = new StackLayout
                {
                    Padding= new Thickness(0, 10, 0, 0),
                    Orientation = StackOrientation.Horizontal,
                    Children = {rate, add}
                };


                stk_sample = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Children = { lbl_sample_icon, Sample }
                };

                stk_precaution = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Children = { lbl_info_icon, Precaution }
                };

                stk_test = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Children = { lbl_test_icon, Test1 }
                };

                view = new StackLayout
                {
                    BackgroundColor = Color.White,
                    Padding = new Thickness(10, 10, 10, 10),
                    Margin = new Thickness(10, 10, 10, 0),
                    Children = { Id1, stkPanel, stk_sample, stk_precaution, stk_test, stk1, box_line, stk_lst }

                };
                #endregion

                return new ViewCell { View = view };
            });

            #region City StackLayout
            // Hidden picker with three fixed entries that only New_tb_ClickedAsync reads; the city
            // id sent to the service comes from the local table, not from this picker.
            city_picker = new Picker
            {
                Title = "select City",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Transparent,
                IsVisible=false
            };

            city_picker.Items.Add("Chandigarh");
            city_picker.Items.Add("Punjab");
            city_picker.Items.Add("Haryana");
            city_picker.SelectedIndex = 0;
            #endregion

            entSearch = new Entry
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = Color.FromHex("#0076be"),
                BackgroundColor = Color.White,
                HorizontalTextAlignment = TextAlignment.Center,
                Placeholder = "Search Test",
                PlaceholderColor = Color.Gray
            };
            // Filtering runs on every keystroke, with no button press needed.
            entSearch.TextChanged += EntSearch_TextChanged;


            btn_search = new Button
            { BackgroundColor=Color.FromHex("#0076be"),
              
                FontFamily = "FontAwesome",
                TextColor = Color.White,
                FontSize = 17,
                Text = "\uf002",
                HorizontalOptions = LayoutOptions.End
            };
            // The search button both filters and rebuilds the page content around the list.
            btn_search.Clicked += Add_Clicked1;
            lv_List = new ListView()
            {

                ItemTemplate = CustomTemplate,
                SeparatorColor = Color.FromHex("#ddd"),
                HasUnevenRows = true
            };

            lbl_cart_logo = new Label
            {
                Text = "\uf07a",
                FontFamily = "FontAwesome",
                FontSize = 25,
                HorizontalOptions = LayoutOptions.Start,
                TextColor = Color.FromHex("#f0ad4e"),
                Margin=new Thickness(0,3,0,0)
            };
            lbl_rupees = new Label
            {
                Text = "Rs",
                FontSize = 20,
                FontFamily = "FontAwesome",
                HorizontalOptions = LayoutOptions.Start
            };
            lbl_cart_logo_rate = new Label
            {
                Text = "0",
                FontSize = 20,
                FontFamily = "FontAwesome",
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            lbl_arrow_next = new Label
            {
                Text = "\uf061",
                FontFamily = "FontAwesome",
                FontSize = 20,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };

            // Bottom cart bar: icon, currency text, the running total and an arrow, laid out in
            // one horizontal row.
            stk5 = new StackLayout
            {
                
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.End,
                Padding = new Thickness(5, 5, 5, 5),
                Children = { lbl_cart_logo,lbl_rupees, lbl_cart_logo_rate, lbl_arrow_next }

            };

            gtotal = new StackLayout
            {
                Margin = new Thickness(10, 0, 10, 0),
                Padding = new Thickness(10, 0, 10, 0),
                VerticalOptions = LayoutOptions.End,
                Children = { stk5 }
            };

            var tapGesture = new TapGestureRecognizer();
            tapGesture.Tapped += Stck_cart_Click_Tapped;
            // Tapping anywhere on the cart bar, not only the arrow, opens the cart page.
            gtotal.GestureRecognizers.Add(tapGesture);
            stks = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(10, 10, 10, 0),
                Children = {entSearch }
            };

            #region ListView ItemSelected Event
            // Rows are not meant to stay selected, since adding to the cart goes through each
            // card's own button.
            lv_List.ItemSelected += (sender, e) =>
            {
                // Setting SelectedItem to null at the end raises this event again with a null
                // item, and this early return ends that second pass.
                if (e.SelectedItem == null)
                    return;

                var datemodel = (list_data)e.SelectedItem;

                ((ListView)sender).SelectedItem = null;
            };
            #endregion

            new_tb = new ToolbarItem();
            new_tb.Text = "Select City";
            new_tb.Priority = 1;
            new_tb.Order = ToolbarItemOrder.Primary;
            new_tb.Clicked += New_tb_ClickedAsync;
        }
        /// <summary>
        /// Reads the local user table and keeps the mobile, email and name from its last row;
        /// User_mob is later used to query the cart, and all three go into each row's cart payload.
        /// </summary>
        void GetUserData()
        {

            iMyInterface obj = DependencyService.Get<iMyInterface>();
            string query = "Select * from tb_local_user";
            string result_users = obj.db_data_reader_with_column("Polo.db3", query);
            // Example: "Id#C#Name#C#~R~7#C#N1#C#~R~" splits into a header, one data row and an
            // empty trailing segment, which the loop bound below leaves out.
            string[] result_users_row = result_users.Split(new string[] { "~R~" }, StringSplitOptions.None);
            string[] result_users_col = result_users_row[0].Split(new string[] { "#C#" }, StringSplitOptions.None);
            int name_index = 0, email_index = 0 , mobile_index = 0;
            for (int i = 1; i < result_users_row.Length - 1; i++)
            {
                string[] result_users_row1 = result_users_row[i].Split(new string[] { "#C#" }, StringSplitOptions.None);
                // Header positions are recomputed on every row; a header that is absent leaves its
                // index at 0, so the first column's value is used instead.
                for (int j = 0; j < result_users_col.Length - 1; j++)
                {
                    if (result_users_col[j] == "Id")
                    {

                    }
                    else if (result_users_col[j] == "Name")
                    {
                        name_index = j;
                    }
                    else if (result_users_col[j] == "Email")
                    {
                        email_index = j;
                    }
                    else if(result_users_col[j] == "Mobile")
                    {
                        mobile_index = j;
                    }

                    
                }
                // Each pass overwrites these three fields, so when several users are stored the
                // last row wins.
                User_mob = result_users_row1[mobile_index];
                User_email = result_users_row1[email_index];
                User_name = result_users_row1[name_index];

            }
        }
        void EntSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The query is left lazy, so it is re-evaluated whenever the list view enumerates it.
            // Matching is a case-insensitive substring test on Panel only, and empty text matches
            // every item because Contains("") is true.
            lv_List.ItemsSource = (from x in lst_data_main where x.Panel.ToLower().Contains(entSearch.Text.ToLower()) select x);
        }
        void Stck_cart_Click_Tapped(object sender, EventArgs e)
        {
            // Navigation is started without being awaited, so the handler returns at once.
            Navigation.PushAsync(new Cart());
        }
        void New_tb_ClickedAsync(object sender, EventArgs e)
        {
            city_picker.Focus();
            // SelectedItem is read right after Focus returns, so it gives the selection at that
            // moment, initially "Chandigarh" from index 0.
            new_tb.Text = (city_picker.SelectedItem).ToString();
        }
        async void Add_ClickedAsync(object sender, EventArgs e)
        {
            #region Web Service Section
            // The parameter is the row's Add string: Id~Panel~Rate~mobile~email~name~Report.
            string control = ((Button)sender).CommandParameter.ToString();
            var client = new HttpClient();
            // The request carries HTTP Basic authorization, a user:password pair encoded as
            // base64.
            var authInfo = "API_USER" + ":" + "API_PASSWORD";
            authInfo = Convert.ToBase64String(Encoding.UTF8.GetBytes(authInfo));
            client.DefaultRequestHeaders.Authorization =
                new AuthenticationHeaderValue("Basic", authInfo);

            string values = "Tb_Add_To_Cart_Test_Insert_App~" + control;
            values = values.Replace(".", "dot");
            var URL = "https://lab-api.example/api/lab/Post_Multiple_Data/Tb_Add_To_Cart_Test_Insert_App";
            var content = new StringContent(values);
            HttpResponseMessage response;
            // Any exception from the send, such as no connection, is caught and shown as an
            // internet alert, and the handler stops there.
            try
            {
                response = await client.PostAsync(URL, content);
            }
            catch (Exception)
            {
                await DisplayAlert("Internet Error", "Please try after some time. Make sure that you have active internet", "OK");
                return;
            }
            // On success the cart total is reloaded; every non-success status shows the same fixed
            // message whatever the cause.
            if (response.IsSuccessStatusCode)
            {

                GetUserCart();
                await DisplayAlert("SUCCESS", "Added To Cart", "OK");
            }
            else
            {
                await DisplayAlert("Error", "User already Exists", "OK");
            }
            #endregion
        }
        /// <summary>
        /// Posts "Tb_App_Insert~" plus test_id, appended to the URL path and also sent as the body,
        /// and reports the status in an alert.
        /// </summary>
        async void Add_Clicked2(object sender, EventArgs e)
        {
            #region Web Service Section
            var client = new HttpClient();
            var authInfo = "API_USER" + ":" + "API_PASSWORD";
            authInfo = Convert.ToBase64String(Encoding.UTF8.GetBytes(authInfo));
            client.DefaultRequestHeaders.Authorization =
                new AuthenticationHeaderValue("Basic", authInfo);
            string values = "Tb_App_Insert~" + test_id;
            var URL1 = "https://lab-api.example/api/lab/Insert_Data1/" + values;
            var content = new StringContent(values);
            var response = await client.PostAsync(URL1, content);
            if (response.IsSuccessStatusCode)
            {

                await DisplayAlert("SUCCESS", "OTP has been sent to the mobile", "OK");

            }
            else
            {
                await DisplayAlert("Error", "Your Mobile already Exists", "OK");
            }
            #endregion

        }
        /// <summary>
        /// Opens the cart page, the same navigation as tapping the cart bar.
        /// </summary>
        private void root()
        {
            Navigation.PushAsync(new Cart());

        }

        /// <summary>
        /// An empty or null search text only shows an alert and leaves the page as it is.
        /// </summary>
        async void Add_Clicked1(object sender, EventArgs e)
        {
            if (entSearch.Text == null || entSearch.Text == "")
            {
                await DisplayAlert("Alert", "Please Enter Test Name", "Ok");
            }
            else
            {
                // ToList takes a snapshot, so unlike the text-changed filter this result does not
                // change when lst_data_main is later replaced.
                lv_List.ItemsSource = (from x in lst_data_main where x.Panel.ToLower().Contains(entSearch.Text.ToLower()) select x).ToList();
                this.Title = "Search Test";
                // A new ScrollView is built each time and reuses the same search bar, list and
                // cart bar, which become its children again.
                scr = new ScrollView();

                scr.Content = new StackLayout()
                {
                    Children = { stks, lv_List, gtotal },

                };
                this.Content = scr;
            }
        }
        /// <summary>
        /// Shows a busy indicator, then asks the service for all tests of the stored city and
        /// either fills the list or shows an alert and replaces the app's main page.
        /// </summary>
        async void GetAllData()
        {

            string panel_name = "";

            // The indicator replaces the whole page content until the response arrives.
            ActivityIndicator activityIndicator = new ActivityIndicator
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Color = Color.Black,
                IsVisible = true,
                IsRunning = true,
            };

            Content = activityIndicator;
            Title = "Wait";
            // panel_name is empty, so with city id 5 the value is
            // "Tb_Tests_Select_By_PName_App~~5", leaving the panel part blank.
            string value = "Tb_Tests_Select_By_PName_App~" + panel_name + "~" + Str_City_Id;

            str_results_test = await new clWebService().GetRest_Async_Main("GetData_twovar", value);
            string head, body;
            // The response is sorted by the two characters after its first one; this needs a
            // response at least three characters long.
            string substring = str_results_test.Substring(1, 2);
            if (substring == "IE")
            {
                // These two texts are the network-failure cases; any other "IE" text gets the
                // generic error message.
                if (str_results_test.Split('~')[1] == "An error occurred while sending the request" || str_results_test.Split('~')[1] == "A task was canceled.")
                {
                    head = "Internet Error";
                    body = "Please try after some time. Make sure that you have active internet";
                    await DisplayAlert(head, body, "Ok");
                    // The main page is replaced outright, so this page is dropped after the alert.
                    Application.Current.MainPage = new MasterBasePage("1");
                }
                else
                {
                    head = "Error";
                    body = "Please try after some time";
                    await DisplayAlert(head, body, "Ok");
                    Application.Current.MainPage = new MasterBasePage("1");
                }
            }
            else if (substring == "Fa")
            {
                head = "Error";
                body = "Please try after some time. Error Text:" + str_results_test;
                await DisplayAlert(head, body, "Ok");
                Application.Current.MainPage = new MasterBasePage("1");
            }
            else if (str_results_test.Contains("$$$$"))
            {
                scr = new ScrollView();
                // The "$$$$" marker is removed before parsing, and Get_Data also stores the parsed
                // list for later searches.
                lv_List.ItemsSource = Get_Data(str_results_test.Replace("$$$$", ""));

                this.Title = "Search Test";

                scr.Content = new StackLayout()
                {
                    Children = { stks, lv_List, gtotal }
                };
                this.Content = scr;
            }
            else
            {
                // A response that is neither an error nor marked with "$$$$" is treated as an
                // empty result.
                await DisplayAlert("Alert", "Sorry No Test Found", "Ok");
                Application.Current.MainPage = new MasterBasePage("1");
            }
        }

        /// <summary>
        /// Reads the local city table and keeps the City_Id value of its last data row in
        /// Str_City_Id; if the table has no data rows, the field stays null.
        /// </summary>
        void DefaultCitySelect()
        {
            iMyInterface obj = DependencyService.Get<iMyInterface>();
            string query = "Select * from tb_local_CityTable";
            string result_city = obj.db_data_reader_with_column("Polo.db3", query);
            string[] result_city_rows = result_city.Split(new string[] { "~R~" }, StringSplitOptions.None);
            string[] result_city_col = result_city_rows[0].Split(new string[] { "#C#" }, StringSplitOptions.None);
            int pk = 0;
            for (int row = 1; row < result_city_rows.Length - 1; row++)
            {
                string[] txn_cols = result_city_rows[row].Split(new string[] { "#C#" }, StringSplitOptions.None);
                for (int col = 0; col < result_city_col.Length - 1; col++)
                {
                    if (result_city_col[col] == "Id")
                    {
                    }
                    else if (result_city_col[col] == "City_Name")
                    {
                    }
                    else if (result_city_col[col] == "City_Id")
                    {
                        pk = col;
                    }

                }
                // If no header is "City_Id", pk stays 0 and the first column is taken.
                Str_City_Id = txn_cols[pk];

            }
        }
        /// <summary>
        /// Converts the service text into list_data items. First it maps header names to column
        /// positions, then it builds one item per data row, skipping the header and the empty
        /// trailing segment. Unknown headers are ignored, and a missing header leaves its index at
        /// 0.
        /// </summary>
        public List<list_data> Get_Data(string data)
        {
            List<list_data> lst = new List<list_data>();
            string[] num_arr = data.Split(new string[] { "~R~" }, StringSplitOptions.None);
            string[] column_arr = num_arr[0].Split(new string[] { "#C#" }, StringSplitOptions.None);
            int id_index = 0, test_index = 0,panel_index=0 , instruction_index = 0, sample_index = 0, report_index = 0, rate_index = 0;
            // The bound Length - 1 leaves out the last header segment, matching a trailing "#C#"
            // on each row.
            for (int row = 0; row < column_arr.Length - 1; row++)
            {
                if (column_arr[row] == "Id")
                {
                    id_index = row;
                }
                else if (column_arr[row] == "Test_Panel")
                {
                    test_index = row;
                }
                else if (column_arr[row] == "Panel_Name")
                {

                    panel_index = row;
                }
                else if (column_arr[row] == "Instruction")
                {
                    instruction_index = row;
                }
                else if (column_arr[row] == "Report")
                {
                    report_index = row;
                }
                else if (column_arr[row] == "Sample_Type")
                {
                    sample_index = row;
                }
                else if (column_arr[row] == "Rate_Test")
                {
                    rate_index = row;
                }

            }
            for (int i = 1; i < num_arr.Length - 1; i++)
            {
                string[] txn_cols = num_arr[i].Split(new string[] { "#C#" }, StringSplitOptions.None);
                    // The @"\n" and @"\r" verbatim strings remove the two-character text
                    // backslash-n and backslash-r, not real line breaks, so "A\nB" stored
                    // literally becomes "AB". Rate 450 is shown as "Rs 450/-", while Add keeps the
                    // raw rate for the cart request.
                    lst.Add(new list_data { Id = txn_cols[id_index], Test = txn_cols[test_index].Replace(@"\n", "").Replace(@"\r", ""), Rate ="Rs " + txn_cols[rate_index] +"/-" , Panel = txn_cols[panel_index], Report = txn_cols[report_index], Precaution = txn_cols[instruction_index], Sample = txn_cols[sample_index].Replace(@"\n", "").Replace(@"\r", ""), Add = txn_cols[id_index] + "~" + txn_cols[panel_index] + "~" + txn_cols[rate_index] + "~" + User_mob + "~" + User_email  + "~" + User_name + "~" + txn_cols[report_index] });
                }
            // Storing the list here is what gives the search handlers data to filter.
            lst_data_main = lst;
            return lst;
        }

        #region Cart Count
        /// <summary>
        /// Asks the service for the cart rows of User_mob and recomputes the total label from them.
        /// Error responses only show an alert and keep the page open, unlike GetAllData.
        /// </summary>
        async void GetUserCart()
        {

            // With a null User_mob the value ends in "~" followed by nothing.
            string value = "Tb_Add_To_Cart_Select_By_Mob_App~" + User_mob;

            var obj = new clWebService();
            Task<string> results_string = obj.GetRest_Async_Main("GetData_singlevar", value);
            string result_cart = await results_string;
            // The response is sorted with the same two-character test used in GetAllData.
            string substring = result_cart.Substring(1, 2);
            string head, body;
            if (substring == "IE")
            {
                if (result_cart.Split('~')[1] == "An error occurred while sending the request" || result_cart.Split('~')[1] == "A task was canceled.")
                {
                    head = "Internet Error";
                    body = "Please try after some time. Make sure that you have active internet";
                    await DisplayAlert(head, body, "Ok");
                }
                else
                {
                    head = "Error";
                    body = "Please try after some time";
                    await DisplayAlert(head, body, "Ok");
                }
            }
            else if (substring == "Fa")
            {
                head = "Error";
                body = "Please try after some time. Error Text:" + result_cart;
                await DisplayAlert(head, body, "Ok");
            }
            else if (result_cart.Contains("$$$$"))
            {
                result_cart = result_cart.Replace("$$$$", "");

                scr = new ScrollView();
                // The returned list is not used; the call matters only for updating the total
                // label.
                Get_Data1(result_cart);


            }
        }

        /// <summary>
        /// Sums the Price column of the cart rows into lbl_cart_logo_rate and returns an empty
        /// list. Only the Price header is mapped; the other header checks do nothing.
        /// </summary>
        public List<list_data> Get_Data1(string data)
        {
            List<list_data> lst = new List<list_data>();
            string[] num_arr = data.Split(new string[] { "~R~" }, StringSplitOptions.None);
            string[] column_arr = num_arr[0].Split(new string[] { "#C#" }, StringSplitOptions.None);
           
            int  price_index = 0;
            for (int row = 0; row < column_arr.Length - 1; row++)
            {
                if (column_arr[row] == "Id")
                {
                }
                else if (column_arr[row] == "Item_Id")
                {
                }
                else if (column_arr[row] == "Item_Name")
                {
                }
                else if (column_arr[row] == "Price")
                {
                    price_index = row;
                }

            }

            // The total is reset first, so an empty cart shows "0" and reloading does not add to
            // the old value.
            lbl_cart_logo_rate.Text = "0";
            for (int i = 1; i < num_arr.Length - 1; i++)
            {
                string[] txn_cols = num_arr[i].Split(new string[] { "#C#" }, StringSplitOptions.None);
                
                     // Prices 300 and 450 give "0" then "300" then "750"; a price such as 250.50,
                     // or a total beyond the Int32 range, makes Convert.ToInt32 throw.
                     lbl_cart_logo_rate.Text = (Convert.ToInt32(lbl_cart_logo_rate.Text) + Convert.ToInt32(txn_cols[price_index])).ToString();
            }
            return lst;
        }
        #endregion

        #region List Data Class
        /// <summary>
        /// One test card's bound data; all values are display strings taken straight from the
        /// service text.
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
            /// <summary>
            /// Tilde-joined cart payload built in Get_Data and passed through the button's
            /// CommandParameter.
            /// </summary>
            public string Add { get; set; }
        }
        #endregion
    }
}
