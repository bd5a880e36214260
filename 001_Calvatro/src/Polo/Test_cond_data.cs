/*
 * Shows the lab tests for one condition as a scrolling list of cards, lets the user add a test to
 * a server-side cart, and keeps a running cart total in a footer bar. The constructor first reads
 * the local user row and city row from the Polo.db3 database through a dependency service. It then
 * starts the async test download and finally builds the list template and footer, which the
 * download and cart lookups fill in when they finish. Server replies and local-database text share
 * one format: rows are split on "~R~" and columns on "#C#", and the first row holds the column
 * names. Tapping a card's button posts its packed "Add" string and, on success, queries the cart
 * again to refresh the total; tapping the footer opens the cart page.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

using Xamarin.Forms;

namespace Calvatro.Polo
{
    public class Test_cond_data : ContentPage
    {
        /// <summary>
        /// Footer views. lbl_cart_logo_rate holds the cart total as text and is parsed back to an
        /// integer each time a price is added to it.
        /// </summary>
        Label  lbl_cart_logo, lbl_cart_logo_rate, lbl_rupees, total, sub1, lbl_arrow_next;

        Label total1;
        /// <summary>
        /// stk5, gtotal and stks are built once for the page. The other stacks here, like the
        /// labels and button declared below, are reassigned by the item template each time a cell
        /// is built, so they point at the most recently created cell.
        /// </summary>
        StackLayout stk5, gtotal, stkPanel, stks, t1, stk1, stk_lst, view, stk_sample, stk_precaution, stk_test;
        Entry entSearch;
        ListView lv_List;
        Label lbl_reporting_icon, lbl_info_icon, lbl_test_icon, lbl_sample_icon;

        BoxView box_line;
        /// <summary>
        /// City_Id of the last row read from tb_local_CityTable; it is sent with the test query so
        /// results match that city.
        /// </summary>
        string str_city_id;
        ScrollView scr;

        Label Test1, Id1, Panel, rate, Precaution, Report, Sample;

        Button add, btn_search;

        Picker city_picker;

        public Test_cond_data(string Cond_Id)
        {
            this.Title = "Test by Conditions";
            this.BackgroundColor = Color.FromHex("#efeeed");
            // DefaultCitySelect must run before Test_data, because Test_data reads str_city_id
            // synchronously when it builds its request.
            GetUserData();
            DefaultCitySelect();
            // Test_data and GetUserCart are async void, so each returns at its first await. The
            // rest of the constructor then creates lv_List, gtotal and lbl_cart_logo_rate, and the
            // responses are applied to those views later.
            Test_data(Cond_Id);


            // User_mob must be set before GetUserCart builds its query.
            GetUserData();
            GetUserCart();

            // The lambda runs once per displayed cell and creates fresh views bound to one
            // list_data item.
            DataTemplate dt = new DataTemplate(() =>
           {


               Test1 = new Label()
               {
               };

               Test1.SetBinding(Label.TextProperty, "Test");
               Test1.HorizontalOptions = LayoutOptions.StartAndExpand;
               Test1.FontSize = 14;

               Id1 = new Label()
               {
                   IsVisible = false,
               };
               Id1.SetBinding(Label.TextProperty, "Id");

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

               add = new Button() { HorizontalOptions = LayoutOptions.EndAndExpand,BackgroundColor=Color.FromHex("#f0ad4e"),TextColor=Color.White,
                 Text="ADD TO CART"

                };
               // The button carries the item's packed Add string, which Add_ClickedAsync sends to
               // the server.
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

               stkPanel = new StackLayout() { Spacing = 20, Orientation = StackOrientation.Horizontal, Children = { Panel } };
               t1 = new StackLayout() { Orientation = StackOrientation.Horizontal, Padding = new Thickness(0, 0, 0, 5), Children = { lbl_reporting_icon, Report } };
               stk1 = new StackLayout() { Orientation = StackOrientation.Horizontal, Children = { t1 } };
               box_line = new BoxView()
               { WidthRequest = 1, Color = Color.LightGray, HeightRequest = 1 };
               stk_lst = new StackLayout() { Padding = new Thickness(0, 10, 0, 0), Orientation = StackOrientation.Horizontal, Children ={
                           rate,add}
               };
               stk_sample = new StackLayout() { Orientation = StackOrientation.Horizontal, Children = { lbl_sample_icon, Sample } };
               stk_precaution = new StackLayout() { Orientation = StackOrientation.Horizontal, Children = { lbl_info_icon, Precaution } };
               stk_test = new StackLayout() { Orientation = StackOrientation.Horizontal, Children = { lbl_test_icon, Test1 } };
               // Card layout from top to bottom: hidden Id, panel name, sample type, precaution,
               // test name, report line, a one-pixel divider, then the rate with the cart button.
               view = new StackLayout()
               {
                   BackgroundColor = Color.White,
                   Padding = new Thickness(10, 10, 10, 10),
                   Margin = new Thickness(10, 10, 10, 0),
                   Children = {  Id1 , stkPanel, stk_sample, stk_precaution, stk_test, stk1, box_line,stk_lst },
               };

               return new ViewCell { View = view };
           });


            lv_List = new ListView()
            {
                ItemTemplate = dt,
                SeparatorColor = Color.FromHex("#ddd"),
                HasUnevenRows = true,
            };

            // Glyph labels use the FontAwesome family, so their text values are character codes in
            // that font.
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
                Text = "Rs",
                FontSize = 20,
                FontFamily = "FontAwesome",
                HorizontalOptions = LayoutOptions.Start
            };
            lbl_cart_logo_rate = new Label()
            {
                Text = "0",
                FontSize = 20,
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

            stk5 = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.End,
                Padding = new Thickness(5, 5, 5, 5),
                Children = { lbl_cart_logo, lbl_rupees,  lbl_cart_logo_rate, lbl_arrow_next }
            };
            gtotal = new StackLayout()
            {
                Margin = new Thickness(10, 0, 10, 0),
                Padding = new Thickness(10, 0, 10, 0),
                VerticalOptions = LayoutOptions.End,
                Children = { stk5 }
            };

            // The whole footer bar is the tap target that opens the cart.
            var stck_cart_Click = new TapGestureRecognizer();
            stck_cart_Click.Tapped += Stck_cart_Click_Tapped;
            gtotal.GestureRecognizers.Add(stck_cart_Click);

            lv_List.ItemSelected += (sender, e) =>
            {
                // Clearing SelectedItem below raises ItemSelected again with null, and this check
                // ignores that call. The clear lets the same row be selected again.
                if (e.SelectedItem == null)
                    return;

                var eventData = (list_data)e.SelectedItem;

                ((ListView)sender).SelectedItem = null;
            }
            ;
        }

        void root()
        {
            Navigation.PushAsync(new Ivy.Cart());
        }

        /// <summary>
        /// Pushes the cart page on top of this page in the navigation stack.
        /// </summary>
        private void Stck_cart_Click_Tapped(object sender, EventArgs e)
        {
            Navigation.PushAsync(new Ivy.Cart());
        }

        /// <summary>
        /// Fills User_mob, User_email and User_name from tb_local_user. Each row overwrites them,
        /// so the last row wins, and with no rows they stay null. A column name that is not found
        /// leaves its index at 0, so that field takes the first column's value.
        /// </summary>
        private void GetUserData()
        {
            iMyInterface objiMyInterface = DependencyService.Get<iMyInterface>();

            string strQuery = "Select * from tb_local_user";
            int name = 0, email = 0, mob = 0;
            string strLineUser = objiMyInterface.db_data_reader_with_column("Polo.db3", strQuery);
            string[] strSplitSyncUser = strLineUser.Split(new string[] { "~R~" }, StringSplitOptions.None);

            //---to get column ids --- table FROM local db ------
            string[] column_array = strSplitSyncUser[0].Split(new string[] { "#C#" }, StringSplitOptions.None);
            // Row 0 is the header, and the piece after the final "~R~" is not read. For example,
            // "Name#C#Mobile#C#~R~A#C#98#C#~R~" splits into three pieces, and only piece 1 is
            // treated as data.
            for (int j = 1; j < strSplitSyncUser.Length - 1; j++)
            {
                string[] dataSave0 = strSplitSyncUser[j].Split(new string[] { "#C#" }, StringSplitOptions.None);
                // The last header piece, the one after the final "#C#", is not compared.
                for (int k = 0; k < column_array.Length - 1; k++)
                {
                    if (column_array[k] == "Id")
                    {
                    }
                    else if (column_array[k] == "Name")
                    {
                        name = k;
                    }
                    else if (column_array[k] == "Email")
                    {
                        email = k;
                    }
                    else if (column_array[k] == "Mobile")
                    {
                        mob = k;
                    }
                }

                User_mob = dataSave0[mob];
                User_email = dataSave0[email];
                User_name = dataSave0[name];
            }
        }

        /// <summary>
        /// Set by GetUserData and copied into every item's Add string and into the cart query.
        /// </summary>
        string User_mob, User_email, User_name;
        string test_id;
        /// <summary>
        /// Posts one test to the server cart. The Basic authorization header carries the Base64 of
        /// the UTF-8 text "user:password".
        /// </summary>
        private async void Add_ClickedAsync(object sender, EventArgs e)
        {

            // This local variable hides the field. It holds the packed string
            // Id~Panel~Rate~Mobile~Email~Name~Report built in Get_Test_Data.
            string test_id = ((Button)sender).CommandParameter.ToString();

            HttpClient client = new HttpClient();

            var authValue = String.Format("{0}:{1}", "YOUR_API_USER", "YOUR_API_PASSWORD");
            var valueBytes = System.Text.Encoding.UTF8.GetBytes(authValue);
            var val = Convert.ToBase64String(valueBytes);

            client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", val);

            string httpCont = "Tb_Add_To_Cart_Test_Insert_App~" + test_id;
            httpCont = httpCont.Replace(".", "dot");
            var str_enc1 = Convert.ToBase64String(Encoding.UTF8.GetBytes(httpCont));
            string strURL = "https://cms.example/api/lab/Post_Multiple_Data/Tb_Add_To_Cart_Test_Insert_App";

            // The body is the command name and the packed fields joined by "~", sent as plain
            // text.
            var content = new StringContent(httpCont);

            HttpResponseMessage response;
            // An exception thrown here, for example when there is no network, shows an alert and
            // returns without touching the cart total.
            try
            {
                response = await client.PostAsync(strURL, content);
            }
            catch (Exception)
            {
                await DisplayAlert("Internet Error", "Please try after some time. Make sure that you have active internet", "Ok");
                return;
            }

            if (response.IsSuccessStatusCode)
            {
                // Queries the server cart again so the footer total includes the new test.
                GetUserCart();

                await DisplayAlert("SUCCESS", "Added To Cart", "OK");
            }
            else
            {
                // Any non-success status shows this alert; the status code itself is not
                // inspected.
                await DisplayAlert("Error", "User already Exists", "OK");
            }
        }

        /// <summary>
        /// Reads tb_local_CityTable and keeps the City_Id of the last row in str_city_id. With no
        /// rows it stays null, and concatenating null into the query adds nothing.
        /// </summary>
        void DefaultCitySelect()
        {
            iMyInterface objiMyInterface = DependencyService.Get<iMyInterface>();

            string table_not_empty = "0";
            int city_id_index = 0;
            string strQuery = "Select * from tb_local_CityTable";
            string strLineCity = objiMyInterface.db_data_reader_with_column("Polo.db3", strQuery);


            //---to get column ids --- table FROM local db ------
            string[] strSplitSyncRecordCity = strLineCity.Split(new string[] { "~R~" }, StringSplitOptions.None);
            string[] column_array_temp = strSplitSyncRecordCity[0].Split(new string[] { "#C#" }, StringSplitOptions.None);
            for (int j = 1; j < strSplitSyncRecordCity.Length - 1; j++)
            {
                string[] dataSave0 = strSplitSyncRecordCity[j].Split(new string[] { "#C#" }, StringSplitOptions.None);
                for (int k = 0; k < column_array_temp.Length - 1; k++)
                {
                    if (column_array_temp[k] == "Id")
                    {
                        table_not_empty = "1";
                    }
                    else if (column_array_temp[k] == "City_Name")
                    {
                    }
                    else if (column_array_temp[k] == "City_Id")
                    {
                        city_id_index = k;
                    }

                }
                str_city_id = dataSave0[city_id_index];
            }
        }

        /// <summary>
        /// Replaces the page content with a spinner and requests the tests for the condition and
        /// city. It then either shows the list with the cart footer or shows an alert and resets
        /// the app to a new MasterBasePage.
        /// </summary>
        private async void Test_data(string Cond_Id)
        {
            ActivityIndicator aiLoading = new ActivityIndicator()
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Color = Color.Black,
                IsVisible = true,
                IsRunning = true
            };
            Content = aiLoading;
            Title = "Wait";


            // The request is the command name followed by its two values, joined by "~". For
            // example, condition 5 in city 2 gives "Tb_Tests_Select_By_Cond_Id_App~5~2".
            string Http_Content = "Tb_Tests_Select_By_Cond_Id_App~" + Cond_Id + "~" + str_city_id;

            clWebService rest1 = new clWebService();

            Task<string> task = rest1.GetRest_Async_Main("GetData_twovar", Http_Content);

            string str = await task;

            // The status code is read from the characters at positions 1 and 2. A reply shorter
            // than three characters makes Substring throw.
            var chk = str.Substring(1, 2);
            if (chk == "IE")
            {

                // In "IE" replies, the text after the first "~" is the error message. Two known
                // messages count as connection failures; any other gets a general error alert.
                string[] str_error = str.Split('~');

                if (str_error[1] == "An error occurred while sending the request" || str_error[1] == "A task was canceled.")
                {
                    string Error = "Internet Error";
                    string txt = "Please try after some time. Make sure that you have active internet";
                    await DisplayAlert(Error, txt, "Ok");
                    Application.Current.MainPage = new MasterBasePage("1");

                }
                else
                {
                    string Error = "Error";
                    string txt = "Please try after some time";
                    await DisplayAlert(Error, txt, "Ok");
                    Application.Current.MainPage = new MasterBasePage("1");
                }
            }
            else if (chk == "Fa")
            {

                string Error = "Error";
                string txt = "Please try after some time. Error Text:" + str;
                await DisplayAlert(Error, txt, "Ok");
                Application.Current.MainPage = new MasterBasePage("1");

            }
            else if (str.Contains("$$$$"))
            {
                // A "$$$$" marker in the reply means data is present, and it is stripped before
                // parsing.
                scr = new ScrollView();
                str = str.Replace("$$$$", "");


                lv_List.ItemsSource = Get_Test_Data(str);
               
                // gtotal comes after the list inside the same scroll view, so the footer scrolls
                // with the cards.
                stks = new StackLayout
                {
                    Children = { lv_List, gtotal}
                };
                scr.Content = stks;
                Content = scr;

                Title = "Test by Conditions";
            }
            else
            {
                // Any other reply, including an empty result, counts as no tests found.
                await DisplayAlert("Alert", "Sorry No Test Found", "Ok");
                Application.Current.MainPage = new MasterBasePage("1");

            }

        }

        /// <summary>
        /// Turns the reply into one list_data per data row. Column positions are first looked up by
        /// header name, and any name that is missing falls back to column 0.
        /// </summary>
        public List<list_data> Get_Test_Data(string data)
        {
            var myModels = new List<list_data>();

            string[] dataSave = data.Split(new string[] { "~R~" }, StringSplitOptions.None);

            //---to get column ids --- table data start start ------
            string[] column_array = dataSave[0].Split(new string[] { "#C#" }, StringSplitOptions.None);
            int id = 0, Test_Panel = 0, Panel_Name = 0, Instrn = 0, Report = 0, Sample_Type = 0, Rate = 0;

            for (int k = 0; k < column_array.Length - 1; k++)
            {
                if (column_array[k] == "Id")
                {
                    id = k;
                }
                else if (column_array[k] == "Test_Panel")
                {
                    Test_Panel = k;
                }
                else if (column_array[k] == "Panel_Name")
                {
                    Panel_Name = k;
                }
                else if (column_array[k] == "Instruction")
                {
                    Instrn = k;
                }
                else if (column_array[k] == "Report")
                {
                    Report = k;
                }
                else if (column_array[k] == "Sample_Type")
                {
                    Sample_Type = k;
                }
                else if (column_array[k] == "Rate_Test")
                {
                    Rate = k;
                }


            }


            for (int j = 1; j < dataSave.Length - 1; j++)
            {
                string[] data_Column = dataSave[j].Split(new string[] { "#C#" }, StringSplitOptions.None);
                // Example: a row with Id 12, Panel_Name CBC, Rate_Test 300 and Report "Same day",
                // for a user with mobile 98, gives Rate "₹ 300" and Add
                // "12~CBC~300~98~<email>~<name>~Same day".
                myModels.Add(new list_data()
                {

                    Id = data_Column[id],
                    Test = data_Column[Test_Panel],
                    Rate = "₹ " + data_Column[Rate],
                    Panel = data_Column[Panel_Name],
                    Report = data_Column[Report],
                    Precaution = data_Column[Instrn],
                    Sample = data_Column[Sample_Type],
                    Add = data_Column[id]+"~"+ data_Column[Panel_Name] + "~" + data_Column[Rate] + "~" + User_mob + "~" + User_email + "~" + User_name + "~" + data_Column[Report]

                });
            }


            return myModels;
        }

        /// <summary>
        /// Fetches the cart rows for User_mob and passes them to Get_Data1 to refresh the footer
        /// total. Error replies are handled as in Test_data, resetting the app; a reply without
        /// "$$$$" leaves the total unchanged.
        /// </summary>
        private async void GetUserCart()
        {


            // If User_mob is null, the query ends in "~" with nothing after it.
            string Http_Content = "Tb_Add_To_Cart_Select_By_Mob_App~" + User_mob;

            clWebService rest1 = new clWebService();

            Task<string> task = rest1.GetRest_Async_Main("GetData_singlevar", Http_Content);

            string str = await task;

            var chk = str.Substring(1, 2);
            if (chk == "IE")
            {

                string[] str_error = str.Split('~');

                if (str_error[1] == "An error occurred while sending the request" || str_error[1] == "A task was canceled.")
                {
                    string Error = "Internet Error";
                    string txt = "Please try after some time. Make sure that you have active internet";
                    await DisplayAlert(Error, txt, "Ok");
                    Application.Current.MainPage = new MasterBasePage("1");

                }
                else
                {
                    string Error = "Error";
                    string txt = "Please try after some time";
                    await DisplayAlert(Error, txt, "Ok");
                    Application.Current.MainPage = new MasterBasePage("1");
                }
            }
            else if (chk == "Fa")
            {

                string Error = "Error";
                string txt = "Please try after some time. Error Text:" + str;
                await DisplayAlert(Error, txt, "Ok");
                Application.Current.MainPage = new MasterBasePage("1");

            }
            else if (str.Contains("$$$$"))
            {
                str = str.Replace("$$$$", "");

                scr = new ScrollView();
                Get_Data1(str);

            }
        }

        /// <summary>
        /// Adds the Price column of every cart row into lbl_cart_logo_rate. The returned list is
        /// always empty.
        /// </summary>
        public List<list_data> Get_Data1(string data)
        {
            var myModels = new List<list_data>();

            string[] dataSave = data.Split(new string[] { "~R~" }, StringSplitOptions.None);

            string[] column_array = dataSave[0].Split(new string[] { "#C#" }, StringSplitOptions.None);

            int price = 0;
            for (int j = 0; j < column_array.Length - 1; j++)
            {
                if (column_array[j] == "Id")
                {
                }
                else if (column_array[j] == "Item_Id")
                {
                }
                else if (column_array[j] == "Item_Name")
                {
                }
                else if (column_array[j] == "Price")
                {
                    price = j;
                }

            }
            // The total is reset first so that each refresh after an add does not build on the old
            // total.
            lbl_cart_logo_rate.Text = "0";
            for (int i = 1; i < dataSave.Length - 1; i++)
            {
                string[] dataSave0 = dataSave[i].Split(new string[] { "#C#" }, StringSplitOptions.None);

                // Each price must parse as Int32. Prices 300 and 450 take the total from 0 to 300
                // to 750, while "450.5" makes Convert.ToInt32 throw a FormatException.
                lbl_cart_logo_rate.Text = (Convert.ToInt32(lbl_cart_logo_rate.Text) + Convert.ToInt32(dataSave0[price])).ToString();

            }

            return myModels;
        }

        /// <summary>
        /// Row model bound by the item template. Add is the packed string that is posted when the
        /// card's button is tapped.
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
            public string icon_txt { get; set; }
        }
    }
}
