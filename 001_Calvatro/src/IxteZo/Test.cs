/*
 * Builds a page that lists lab tests for the user's default city, with a text search over panel
 * names, an add-to-cart button on each test, and a bottom bar showing the running cart total. On
 * construction it reads the city id and the user's mobile, email and name from local database
 * tables. It then starts two web calls: one loads the test list, and the other loads the user's
 * cart and sums its prices. The web replies and the local reads share one text table format: rows
 * split on "~R~", columns on "#C#", and the first row holds the column names. Each test row
 * carries a "~"-joined string that its button posts to the server, after which the cart total is
 * reloaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Net;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using Calvatro.Ivy;
using Syncfusion.ListView;
using Syncfusion.ListView.XForms;
using Plugin.Media.Abstractions;
namespace Calvatro.IxteZo
{
    public class Test : ContentPage
    {
        Label lbl_cart_logo, lbl_cart_logo_rate, lbl_rupees, total, sub1, lbl_arrow_next, total1;
        StackLayout stk5, gtotal, stkPanel, stks, t1, stk1, stk_lst, view, stk_sample, stk_precaution, stk_test;
        Entry entSearch;
        ListView lv_List;
        Label lbl_reporting_icon, lbl_info_icon, lbl_test_icon, lbl_sample_icon;
        BoxView box_line;
        Label Test1;
        Label  Id1, Panel, rate, Precaution, Report, Sample;
        Button add;
        Button btn_search;
        Picker city_picker;
        ToolbarItem new_tb;
        /// <summary>
        /// Set by DefaultCitySelect and placed in the test list request text built by GetAllData.
        /// </summary>
        string Str_City_Id;
        /// <summary>
        /// Filled by GetUserData. User_mob selects the cart rows in GetUserCart, and all three
        /// values go into each row's Add payload in Get_Data.
        /// </summary>
        string User_mob, User_email, User_name;
        ScrollView scr;
        string test_id;
        /// <summary>
        /// The full unfiltered test list from the last Get_Data call. Searches filter this list, so
        /// a search made before the web reply arrives finds no rows.
        /// </summary>
        List<list_data> lst_data_main = new List<list_data>();
        /// <summary>
        /// One test row for the cell bindings. Every property is server text as received, except
        /// Rate, which is formatted, and Add, which is the payload posted by the row's button.
        /// </summary>
        public class list_data
        {
            public string Id
            {
                get;
                set;
            }
            public string Test
            {
                get;
                set;
            }
            public string Rate
            {
                get;
                set;
            }
            public string Precaution
            {
                get;
                set;
            }
            public string Report
            {
                get;
                set;
            }
            public string Sample
            {
                get;
                set;
            }
            public string Panel
            {
                get;
                set;
            }
            public string Add
            {
                get;
                set;
            }
        }
        public Test()
        {
            Title = "Search Test";
            BackgroundColor = Color.FromHex("#efeeed");
            // Order matters. DefaultCitySelect must run before GetAllData, and GetUserData before
            // GetUserCart, because each async call builds its request text from Str_City_Id or
            // User_mob before its first await.
            DefaultCitySelect();
            // GetAllData and GetUserCart are async void and not awaited. Their code after the
            // first await uses lv_List, stks, gtotal and lbl_cart_logo_rate, which are created
            // further down in this constructor.
            GetAllData();
            GetUserData();
            GetUserCart();
            // The template builds a new set of controls for every cell and reassigns these fields
            // each time. After the list renders, the fields point only at the last cell built, and
            // per-row values reach the screen through the bindings.
            DataTemplate dt = new DataTemplate(() =>
            {
                Test1 = new Label { };
                Test1.SetBinding(Label.TextProperty, "Test");
                Test1.HorizontalOptions = LayoutOptions.StartAndExpand;
                Test1.FontSize = 14;
                Id1 = new Label { };
                Id1.SetBinding(Label.TextProperty, "Id");
                Id1.IsVisible = false;
                Panel = new Label { };
                Panel.SetBinding(Label.TextProperty, "Panel");
                Panel.HorizontalOptions = LayoutOptions.FillAndExpand;
                Panel.FontSize = 20;
                Panel.TextColor = Color.FromHex("#5c92e8");
                Panel.FontAttributes = FontAttributes.Bold;
                rate = new Label { };
                rate.SetBinding(Label.TextProperty, "Rate");
                rate.HorizontalOptions = LayoutOptions.StartAndExpand;
                rate.FontSize = 17;
                rate.Margin = new Thickness(0, 10, 0, 0);
                Panel.FontAttributes = FontAttributes.Bold;
                Precaution = new Label { };
                Precaution.SetBinding(Label.TextProperty, "Precaution");
                Precaution.HorizontalOptions = LayoutOptions.FillAndExpand;
                Precaution.FontSize = 14;

                Report = new Label { };
                Report.SetBinding(Label.TextProperty, "Report");
                Report.HorizontalOptions = LayoutOptions.FillAndExpand;
                Report.FontSize = 14;
                Sample = new Label { };
                Sample.SetBinding(Label.TextProperty, "Sample");
                Sample.HorizontalOptions = LayoutOptions.FillAndExpand;
                Sample.FontSize = 14;
                add = new Button();
                add.HorizontalOptions = LayoutOptions.EndAndExpand;
                add.BackgroundColor = Color.FromHex("#f0ad4e");
                add.TextColor = Color.White;
                add.Text = "ADD TO CART";
                // The button carries its row's Add string as CommandParameter. Add_ClickedAsync
                // reads it back from the sender, because no Command is set.
                add.SetBinding(Button.CommandParameterProperty, "Add");
                add.Clicked += Add_ClickedAsync;


                lbl_reporting_icon = new Label
                {
                    FontFamily = "FontAwesome",
                    Text = "\uF017",
                    FontSize = 20,
                    TextColor = Color.FromHex("#5c92e8"),
                };
                lbl_sample_icon = new Label
                {
                    FontFamily = "FontAwesome",
                    Text = "\uF043",
                    FontSize = 20,
                    TextColor = Color.FromHex("#5c92e8"),
                };
                lbl_test_icon = new Label
                {
                    FontFamily = "FontAwesome",
                    Text = "\uF016",
                    FontSize = 20,
                    TextColor = Color.FromHex("#5c92e8"),
                    HorizontalOptions = LayoutOptions.Start,
                };
                lbl_info_icon = new Label
                {
                    FontFamily = "FontAwesome",
                    Text = "\uF05A",
                    FontSize = 20,
                    TextColor = Color.FromHex("#5c92e8"),
                };
                // panel stack
                stkPanel = new StackLayout { Spacing = 20, Orientation = StackOrientation.Horizontal,
                    Children = { Panel,}
                };
                t1 = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Padding = new Thickness(0, 0, 0, 5),
                    Children = { lbl_reporting_icon, Report, }
                };
                stk1 = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { t1 } };
                box_line = new BoxView() { WidthRequest = 1, Color = Color.LightGray, HeightRequest = 1 };
                stk_lst = new StackLayout                {
                    Padding = new Thickness(0, 10, 0, 0),
                    Orientation = StackOrientation.Horizontal,
                    Children = {rate, add,}
                };
                stk_sample = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Children = { lbl_sample_icon, Sample, }
                };
                stk_precaution = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Children = { lbl_info_icon, Precaution, }
                };
                stk_test = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Children = { lbl_test_icon, Test1, }
                };
                //view stack
                view = new StackLayout
                {
                    BackgroundColor = Color.White,
                    Padding = new Thickness(10, 10, 10, 10),
                    Margin = new Thickness(10, 10, 10, 0),
                    Children = { Id1, stkPanel, stk_sample, stk_precaution, stk_test, stk1, box_line, stk_lst }
                };
                return new ViewCell
                {
                    View = view
                };
                
            });
            //city data
             city_picker = new Picker { Title = "select City", HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.Transparent,IsVisible = false};
            city_picker.Items.Add("Chandigarh");
            city_picker.Items.Add("Punjab");
            city_picker.Items.Add("Haryana");
            city_picker.SelectedIndex = 0;
            entSearch = new Entry
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = Color.FromHex("#0076be"),
                BackgroundColor = Color.White,
                Placeholder = "Search Test",
                PlaceholderColor = Color.Gray,
            };
            btn_search = new Button()
            {
                FontFamily = "FontAwesome",
                Text = "\uF002",
                BackgroundColor = Color.FromHex("#0076be"),
                TextColor = Color.White,
                FontSize = 17,
                HorizontalOptions = LayoutOptions.End,
            };
            btn_search.Clicked += Add_Clicked1;
            // HasUnevenRows lets each cell take the height of its stacked and wrapped labels
            // rather than one fixed row height.
            lv_List = new ListView()
            {
                ItemTemplate = dt,
                SeparatorColor = Color.FromHex("#ddd"),
                 HasUnevenRows =  true,
                
            };
            lbl_cart_logo = new Label
            {

                Text = "\uF07A",
                FontFamily = "FontAwesome",
                FontSize = 25,
                TextColor = Color.FromHex("#f0ad4e"),
                HorizontalOptions = LayoutOptions.Start,
                Margin = new Thickness(0,3,0,0),
            };           
            lbl_rupees = new Label
            {
                Text = "Rs",
                FontSize = 20,
                FontFamily = "FontAwesome",
                HorizontalOptions = LayoutOptions.Start,
            };
            // Holds the cart total as plain integer text. Get_Data1 parses it back with
            // Convert.ToInt32 while adding prices, so any non-integer text here would make that
            // parse throw.
            lbl_cart_logo_rate = new Label
            {
                Text = "0",
                FontSize = 20,
                FontFamily = "FontAwesome",
                HorizontalOptions = LayoutOptions.StartAndExpand,
            };
            lbl_arrow_next = new Label
            {
                Text = "\uF061",
                FontFamily = "FontAwesome",
                FontSize = 20,
                HorizontalOptions = LayoutOptions.EndAndExpand,
            };
            //bottom
            stk5 = new StackLayout { Orientation = StackOrientation.Horizontal, VerticalOptions = LayoutOptions.End, Padding = new Thickness(5, 5, 5, 5), Children = { lbl_cart_logo, lbl_rupees, lbl_cart_logo_rate, lbl_arrow_next } };
            // The tap recognizer is attached to the whole bottom bar, so a tap anywhere on it, not
            // just on the arrow, opens the cart page.
            gtotal = new StackLayout { Margin = new Thickness(10, 0, 10, 0), Padding = new Thickness(10, 0, 10, 0),VerticalOptions = LayoutOptions.End, Children = { stk5, } };
            var Stck_cart_Click = new TapGestureRecognizer();
            Stck_cart_Click.Tapped += Stck_cart_Click_Tapped;
            gtotal.GestureRecognizers.Add(Stck_cart_Click);
            // The search row is reused as the first child each time a result layout is rebuilt.
            stks = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = new Thickness(10, 10, 10, 0), Children = { entSearch, btn_search } };
          
            // Selection is cleared at once, so no row stays highlighted and the same row can be
            // tapped again. Tapping a row does nothing else; actions go through the cell's button.
            this.lv_List.ItemSelected += (sender, e) =>
            {
                if (e.SelectedItem == null)
                    return; //ItemSelected is called on deselection, which results in SelectedItemChanged called with null even when SelectionMode==None.
                var selected = (list_data)e.SelectedItem;
                ((ListView)sender).SelectedItem = null; //de-select
            };
            new_tb = new ToolbarItem();
            new_tb.Text = "Select City";
            new_tb.Priority = 1;
            new_tb.Order = ToolbarItemOrder.Primary;
            new_tb.Clicked += New_tb_ClickedAsync;
        }
        /// <summary>
        /// Reads the local user table through the platform database service and keeps the mobile,
        /// email and name. Column positions are found by matching header names, and an unmatched
        /// name leaves its index at 0. If there are several data rows the last one wins; with none,
        /// the fields stay null. Example: "Id#C#Name#C#Email#C#Mobile#C#~R~1#C#a#C#b#C#c#C#~R~"
        /// splits into three rows whose last is empty, so only row 1 is read, giving name a, email
        /// b and mobile c.
        /// </summary>
        private void GetUserData()
        {
            iMyInterface obj = DependencyService.Get<iMyInterface>(DependencyFetchTarget.GlobalInstance);
            string query = "Select * from tb_local_user";
            int int_mobile = 0, int_Email = 0, int_Name = 0;
            string str_row = obj.db_data_reader_with_column("Polo.db3", query);
            string[] str_rows = str_row.Split(new[] { "~R~" }, StringSplitOptions.None);
            string[] str_col = str_rows[0].Split(new[] { "#C#" }, StringSplitOptions.None);

            // The bounds skip the header at index 0 and the final piece, which is the empty text
            // after the last "~R~". The inner loop likewise skips the empty piece after the last
            // "#C#".
            for (int row_count = 1; row_count < str_rows.Length - 1; row_count++)
            {
                string[] str_values = str_rows[row_count].Split(new[] { "#C#" }, StringSplitOptions.None);
                for (int col_tittle = 0; col_tittle < str_col.Length - 1; col_tittle++)
                {
                    if (str_col[col_tittle] == "Id")
                    {
                    }
                    else if (str_col[col_tittle] == "Name")
                    {
                        int_Name = col_tittle;
                    }
                    else if (str_col[col_tittle] == "Email")
                    {
                        int_Email = col_tittle;
                    }
                    else if (str_col[col_tittle] == "Mobile")
                    {
                        int_mobile = col_tittle;
                    }
                }
                this.User_mob = str_values[int_mobile];
                this.User_email = str_values[int_Email];
                this.User_name = str_values[int_Name];
            }
        }




        private void EntSearch_TextChanged(object sender, TextChangedEventArgs e)
        {

            lv_List.ItemsSource = lst_data_main.Where(x => x.Panel.ToLower().Contains((entSearch.Text).ToLower()));
            scr = new ScrollView();
            Title = "Search Test";
            var stk_main = new StackLayout
            {
                Children =
                    {
                        stks,
                        lv_List,
                        gtotal,
                    }
            };
            scr.Content = lv_List;
            this.Content = scr;
        }
        
        private void Stck_cart_Click_Tapped(object sender, EventArgs e)
        {
            Navigation.PushAsync(new Cart());
        }

        private void New_tb_ClickedAsync(object sender, EventArgs e)
        {
            city_picker.Focus();
            new_tb.Text = city_picker.SelectedItem.ToString();
        }

        /// <summary>
        /// Posts the row's Add string to the cart insert endpoint, with a Basic authorization
        /// header holding base64 of "user:password". The body is the procedure name and payload
        /// joined by "~". If the send throws, for example with no network, the internet message is
        /// shown and the method returns. Any non-success status shows the already-exists message.
        /// On success, the cart total is reloaded through GetUserCart before the confirmation
        /// appears.
        /// </summary>
        private async void Add_ClickedAsync(object sender, EventArgs e)
        {
            string jsonContent = ((Button)sender).CommandParameter.ToString();
            HttpClient client = new HttpClient();
            var authData = string.Format("{0}:{1}", "API_USERNAME", "API_PASSWORD");
            var authHeaderValue = Convert.ToBase64String(Encoding.UTF8.GetBytes(authData));
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", authHeaderValue);
            string Api_jsonContent = "Tb_Add_To_Cart_Test_Insert_App~" + jsonContent;
            // Every "." in the whole body is replaced, including dots in the email, so a rate of
            // "250.5" is sent as "250dot5".
            Api_jsonContent = Api_jsonContent.Replace(".", "dot");
            string URL = "https://cms.example/api/polo/Post_Multiple_Data/Tb_Add_To_Cart_Test_Insert_App";
            var content = new StringContent(Api_jsonContent);
            HttpResponseMessage response;
            try { response = await client.PostAsync(URL, content); }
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
        private async void Add_Clicked2(object sender, EventArgs e)
        {
            HttpClient client = new HttpClient();
            var authData = string.Format("{0}:{1}", "API_USERNAME", "API_PASSWORD");
            var authHeaderValue = Convert.ToBase64String(Encoding.UTF8.GetBytes(authData));
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", authHeaderValue);

            string Api_jsonContent = "Tb_App_Insert~" + test_id;

            string URL = "https://cms.example/api/polo/Insert_Data1/" + Api_jsonContent;
            var content = new StringContent(Api_jsonContent);
            var response = await client.PostAsync(URL, content);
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


        //search button click
         private async void Add_Clicked1(object sender, EventArgs e)
        {
            // Text can be null before any input and empty after clearing, so both cases stop the
            // search.
            if (entSearch.Text == null || entSearch.Text == "")
            {
                await DisplayAlert("Alert", "Please Enter Test Name", "Ok");
                return;
            }
            // ToList runs the filter once, so the shown rows do not change if lst_data_main is
            // replaced later, until the next search.
            lv_List.ItemsSource = lst_data_main.Where(x => x.Panel.ToLower().Contains((entSearch.Text).ToLower())).ToList();
            scr = new ScrollView();
            Title = "Search Test";
            var stk_main = new StackLayout
            {
                Children =
                    {
                        stks,
                        lv_List,
                        gtotal,
                    }
            };
            scr.Content = stk_main;
            this.Content = scr;

        }
        /// <summary>
        /// Replaces the page with a spinner titled "Wait" and requests the tests for Str_City_Id
        /// through clWebService, with an empty name filter. The reply's second and third characters
        /// pick the branch: "IE" and "Fa" show error alerts, and anything else is checked for the
        /// "$$$$" marker. A marked reply is parsed into the list and the search layout is
        /// installed. An unmarked reply shows the no-record alert and pushes Home.
        /// </summary>
        private async void GetAllData()
        {
            string jsonContent = "";
            var indi = new ActivityIndicator { HorizontalOptions = LayoutOptions.CenterAndExpand, Color = Color.Black, IsVisible = true, IsRunning = true, };

            this.Content = indi;
            Title = "Wait";
            // Request text is "procedure~name~city". With the empty name and a city of "5", it
            // becomes "Tb_Tests_Select_By_PName_App~~5". A null city id concatenates as empty
            // text.
            string Api_jsonContent = "Tb_Tests_Select_By_PName_App~" + jsonContent + "~" + Str_City_Id;
            clWebService wb = new clWebService();
            str_results_test = await wb.GetRest_Async_Main("GetData_twovar", Api_jsonContent);
            // PadRight(3) keeps Substring(1, 2) from throwing on replies shorter than three
            // characters. For example, "xIE~..." gives "IE", while "" gives two spaces, which
            // falls to default.
            string label = str_results_test.PadRight(3).Substring(1, 2);
            switch (label)
            {
                case "IE":
                    string[] arr = str_results_test.Split('~');
                    // The piece after the first "~" is compared with the text of a
                    // task-cancellation message, such as a timed-out request. That case gets the
                    // connectivity message; other "IE" replies get the generic one.
                    if (arr.Length > 1 && arr[1] == "A task was canceled.")
                    {
                        await DisplayAlert("Internet Error", "Please try after some time. Make sure that you have active internet", "Ok");
                    }
                    else
                    {
                        await DisplayAlert("Error", "Please try after some time", "Ok");
                    }

                    break;
                case "Fa":
                    await DisplayAlert("Error", "Please try after some time. Error Text:" + str_results_test, "Ok");
                    break;
                default:
                    {
                        if (str_results_test.Contains("$$$$"))

                        {
                            scr = new ScrollView();
                            // Get_Data also replaces lst_data_main, so later searches filter this
                            // new set.
                            lv_List.ItemsSource = Get_Data(str_results_test.Replace("$$$$", ""));
                            Title = "Search Test";
                            var stk_main = new StackLayout
                            {
                                Children =
                                {
                                    stks,
                                    lv_List,
                                    gtotal,
                                }
                            };
                            scr.Content = stk_main;
                            this.Content = scr;
                        }
                        else
                        {

                            await DisplayAlert("Error", "Sorry No Record Found", "Ok");
                            // With no marker, the spinner stays as this page's content while Home
                            // is pushed on top of it.
                            await Navigation.PushAsync(new Home());
                        }
                        break;
                    }
            }
        }
        /// <summary>
        /// Uses the same parsing as GetUserData on the local city table, keeping only the City_Id
        /// column. If there is no City_Id header, index 0 is used. With no data rows, Str_City_Id
        /// stays null.
        /// </summary>
        private void DefaultCitySelect()
        {
            iMyInterface obj = DependencyService.Get<iMyInterface>(DependencyFetchTarget.GlobalInstance);
            int int_City_Id = 0;
            string query = "Select * from tb_local_CityTable";
            string str_row = obj.db_data_reader_with_column("Polo.db3", query);
            string[] str_rows = str_row.Split(new[] { "~R~" }, StringSplitOptions.None);
            string[] str_col = str_rows[0].Split(new[] { "#C#" }, StringSplitOptions.None);

            for (int row_count = 1; row_count < str_rows.Length - 1; row_count++)
            {
                string[] str_values = str_rows[row_count].Split(new[] { "#C#" }, StringSplitOptions.None);
                for (int col_tittle = 0; col_tittle < str_col.Length - 1; col_tittle++)
                {
                    if (str_col[col_tittle] == "Id")
                    {
                    }
                    else if (str_col[col_tittle] == "City_Name")
                    {
                    }
                    else if (str_col[col_tittle] == "City_Id")
                    {
                        int_City_Id = col_tittle;
                    }
                }
                Str_City_Id = str_values[int_City_Id];

            }
        }
        /// <summary>
        /// Parses the test reply into rows by locating each named column in the header row. A
        /// header that is absent leaves its index at 0, which points at the first column. Any data
        /// row shorter than the largest index makes the array access throw.
        /// </summary>
        public List<list_data> Get_Data(string data)
        {
            List<list_data> getalldata = new List<list_data>();
            string[] row = data.Split(new[] { "~R~" }, StringSplitOptions.None);
            string[] col_tittle = row[0].Split(new[] { "#C#" }, StringSplitOptions.None);
            int int_Id = 0, int_Test = 0, int_Panel = 0, int_Instruction = 0, int_Report = 0, int_Sample = 0, int_Rate = 0;

            for (int col = 0; col < col_tittle.Length - 1; col++)
            {
                if (col_tittle[col] == "Id")
                {
                    int_Id = col;
                }
                else if (col_tittle[col] == "Test_Panel")
                {
                   int_Test  = col;
                }
                else if (col_tittle[col] == "Panel_Name")
                {
                    int_Panel = col;
                }
                else if (col_tittle[col] == "Instruction")
                {
                    int_Instruction = col;
                }
                else if (col_tittle[col] == "Report")
                {
                    int_Report = col;
                }
                else if (col_tittle[col] == "Sample_Type")
                {
                    int_Sample = col;
                }
                else if (col_tittle[col] == "Rate_Test")
                {
                    int_Rate = col;
                }
            }
            for (int row_count = 1; row_count < row.Length - 1; row_count++)
            {
                string[] col_data = row[row_count].Split(new[] { "#C#" }, StringSplitOptions.None);
                // Test and Sample drop the two-character texts backslash-n and backslash-r,
                // because verbatim strings are used, not actual line breaks. A rate of "250" shows
                // as "Rs 250/-". Add joins the id, panel, raw rate, user mobile, email, name and
                // report with "~", for example "7~CBC~250~m~e~n~r".
                getalldata.Add(new list_data
                {
                    Id = col_data[int_Id],
                    Test = col_data[int_Test].Replace(@"\n", "").Replace(@"\r", ""),
                    Rate = "Rs " + col_data[int_Rate] + "/-",
                    Panel = col_data[int_Panel],
                    Report = col_data[int_Report],
                    Precaution = col_data[int_Instruction],
                    Sample = col_data[int_Sample].Replace(@"\n", "").Replace(@"\r", ""),
                    Add = String.Join("~", col_data[int_Id], col_data[int_Panel], col_data[int_Rate], User_mob, User_email, User_name, col_data[int_Report])
                });

            }
            lst_data_main = getalldata;
            return getalldata;
        }

        /// <summary>
        /// Requests the cart rows for User_mob, with the same reply-label handling as GetAllData. A
        /// reply without "$$$$" is ignored, leaving the shown total unchanged. A marked reply has
        /// the markers removed and is passed to Get_Data1 to recompute the total. It runs at
        /// construction and after each successful add.
        /// </summary>
        private async void GetUserCart()
        {
            string Api_jsonContent = "Tb_Add_To_Cart_Select_By_Mob_App~" + User_mob;
            clWebService wb = new clWebService();
            Task<string> task = wb.GetRest_Async_Main("GetData_singlevar", Api_jsonContent);
            string datavar = await task;
            string label = datavar.PadRight(3).Substring(1, 2);
            switch (label)
            {
                case "IE":
                    string[] arr = datavar.Split('~');
                    if (arr.Length > 1 && arr[1] == "A task was canceled.")
                    {
                        await DisplayAlert("Internet Error", "Please try after some time. Make sure that you have active internet", "Ok");
                    }
                    else
                    {
                        await DisplayAlert("Error", "Please try after some time", "Ok");
                    }

                    break;
                case "Fa":
                    await DisplayAlert("Error", "Please try after some time. Error Text:" + datavar, "Ok");
                    break;
                default:
                    {
                        if (datavar.Contains("$$$$"))
                        {
                            datavar = datavar.Replace("$$$$", "");
                            scr = new ScrollView();
                            Get_Data1(datavar);
                        }
                        break;
                    }
            }
        }
        /// <summary>
        /// The raw reply of the last test request; only GetAllData sets and reads it.
        /// </summary>
        string str_results_test;
        /// <summary>
        /// Finds the Price column in the cart reply's header, defaulting to index 0, and sums it
        /// over the data rows into lbl_cart_logo_rate. Each price must be integer text, because
        /// "99.5" or an empty value makes Convert.ToInt32 throw.
        /// </summary>
        public List<list_data> Get_Data1(string data)
        {
            List<list_data> getalldata = new List<list_data>();
            string[] row = data.Split(new[] { "~R~" }, StringSplitOptions.None);
            string[] col_tittle = row[0].Split(new[] { "#C#" }, StringSplitOptions.None);
            int int_rate = 0;

            for (int col = 0; col < col_tittle.Length - 1; col++)
            {
                if (col_tittle[col] == "Id")
                {

                }
                else if (col_tittle[col] == "Item_Id")
                {

                }
                else if (col_tittle[col] == "Item_Name")
                {

                }
                else if (col_tittle[col] == "Price")
                {
                    int_rate = col;
                }
            }
            // Resetting to "0" first makes a reload replace the total rather than add to the old
            // one. For example, prices 100 and 250 take the text from "0" to "100" to "350".
            lbl_cart_logo_rate.Text = "0";
            for (int row_count = 1; row_count < row.Length - 1; row_count++)
            {
                //rate bind
                string[] col_data = row[row_count].Split(new[] { "#C#" }, StringSplitOptions.None);
                lbl_cart_logo_rate.Text = (Convert.ToInt32(lbl_cart_logo_rate.Text) + (Convert.ToInt32(col_data[int_rate]))).ToString();
                //end rate bind
            }
            return getalldata;
        }
    }
}
