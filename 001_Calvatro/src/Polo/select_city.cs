/*
 * Provides pages for choosing a city and then a collection centre, for showing the privacy policy,
 * and for reaching a user's reports with a one-time code. The city page loads all cities from a
 * web service as delimited text and parses it into rows. When a city is tapped, it clears the
 * user's cart on the server, stores the chosen city as the only row of a table in a local database
 * file, and replaces the main page. The centre page loads the centres for a given city id through
 * a REST client. It passes the chosen centre, plus the order totals it was given, to the next
 * page. The report page swaps between a number-entry stage and a code-entry stage, and keeps the
 * code the server returned in a field. Several loaders are async void and started from
 * constructors, so their results arrive after the page is built and they set Content themselves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Xamarin.Forms;
using System.Net.Http;
using System.Net.Http.Headers;
using Calvatro.myViewCells;


namespace Calvatro.Polo
{
    /// <summary>
    /// The policy is shown only when the connectivity plugin reports a connection. Offline, the
    /// constructor raises an alert without awaiting it and returns before anything is loaded.
    /// </summary>
    public class Privacy : ContentPage
    {
        StackLayout stk;
        Label lbl_heading, lbl_cond;
        ProgressBar progress;
        WebView browser;
        public Privacy()
        {
            Title = "Privacy Policy";
            BackgroundColor = Color.FromHex("#efeeed");
            lbl_heading = new Label() { Text = "Privacy Policy", HorizontalOptions = LayoutOptions.CenterAndExpand, FontAttributes = FontAttributes.Bold, FontSize=20 };
            stk = new StackLayout { BackgroundColor = Color.White, Padding = new Thickness(10, 10, 10, 10), Margin = new Thickness(10, 10, 10, 0), Orientation = StackOrientation.Vertical, Children = { lbl_heading } };
            if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
            {
                // Started without awaiting, so the constructor finishes first and the page content
                // is set later, when this method runs.
                this.BrowserLinkAsync();
            }
            else
            {
                DisplayAlert("Internet Error", "Please try after some time. Make sure that you have active internet", "Ok");
                return;
            }
        }
        /// <summary>
        /// On iOS the policy opens outside the app through the share plugin's browser call. On
        /// other platforms a WebView pointed at the same address becomes the whole page content.
        /// </summary>
        private async void BrowserLinkAsync()
        {
            string fullLink = "http://www.privacy-site.example/app/Privacy_Policy.html";
            if (Device.OS == TargetPlatform.iOS)
            {
                await Plugin.Share.CrossShare.Current.OpenBrowser(fullLink);
            }
            else
            {
                progress = new ProgressBar { HorizontalOptions = LayoutOptions.FillAndExpand, IsVisible = true, Progress = 0.2 };
                browser = new WebView { Source = fullLink, VerticalOptions = LayoutOptions.FillAndExpand };
                Content =browser;
                Title = "Privacy Policy";
                ScrollView sc = new ScrollView ();
                sc.Content = browser;
            }
        }
    }

    /// <summary>
    /// Gives report access in two stages. Stage one takes a mobile number and asks the service to
    /// send a code. Stage two checks the typed code against the one the service returned, then
    /// opens the report list for that number.
    /// </summary>
    public class report_opt : ContentPage
    {
        Label lbl_header;
        Entry entry_mobileno;
        Entry entry_verify_otp;
        Button send_otp, verify_btn;
        Label lbl_footer;
        StackLayout stck_main, stck_main2;
        /// <summary>
        /// Holds the code returned by a successful send request. It stays null until then, so a
        /// non-empty typed code cannot match before a send succeeds.
        /// </summary>
        string mob_Otp;
        public report_opt()
        {
            Style lbl_style = new Style(typeof(Label))
            {
                Setters = {
                                        new Setter
                                        {
                                           Property = Label.FontSizeProperty,
                                           Value = 18
                                        },
                                        new Setter {
                                          Property = Label.TextColorProperty,
                                          Value = Color.Black
                                        }
               }
            };
            // The FontSize of 15 set here overrides the 18 from the shared style, because a
            // locally set value takes precedence over a style setter.
            lbl_header = new Label { Style = lbl_style, Text = "Please enter the registered mobile number of the user whose reports are required", HorizontalTextAlignment = TextAlignment.Center, FontSize = 15 };
            entry_mobileno = new Entry { HorizontalOptions = LayoutOptions.FillAndExpand, TextColor = Color.Black, BackgroundColor = Color.White, PlaceholderColor = Color.Gray, Placeholder = "Enter 10-digit Mobile Number", Keyboard = Keyboard.Telephone };
            entry_mobileno.TextChanged += Entry_mobileno_TextChanged;
            entry_verify_otp = new Entry { HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.White, PlaceholderColor = Color.Gray, Placeholder = "Enter OTP", HorizontalTextAlignment=TextAlignment.Center, Keyboard=Keyboard.Numeric };
            entry_verify_otp.TextChanged += Entry_verify_otp_TextChanged;
            send_otp = new Button { BorderRadius = 4, Text = "Send OTP", BackgroundColor = Color.FromHex("#f0ad4e"), TextColor = Color.White };
            verify_btn = new Button { Text = "Verify OTP", BackgroundColor= Color.FromHex("#f0ad4e"), TextColor = Color.White, BorderRadius=4 };
            lbl_footer = new Label();

            BackgroundColor = Color.LightGray;
            Title = "Reports";
            Padding = new Thickness(15, 25, 15, 20);
            // The two stacks are swapped in and out as Content, and the page starts on the number
            // stage.
            stck_main = new StackLayout { Spacing = 10, Children = { lbl_header, entry_mobileno, send_otp } };
            stck_main2 = new StackLayout { Spacing = 10, Children = { entry_verify_otp, verify_btn } };
            Content = stck_main;
            send_otp.Clicked += Btn_send_otpAsync;
            verify_btn.Clicked += verify_btn_Clicked;
        }
        /// <summary>
        /// Caps the code at four characters: a fifth character triggers an alert and clears the
        /// whole entry rather than trimming it.
        /// </summary>
        void Entry_verify_otp_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (entry_verify_otp.Text.Length > 4) 
            {
                DisplayAlert("Error", "Please Enter Valid 4 digit No.","ok");
                entry_verify_otp.Text = string.Empty;
            }
            
        }
        /// <summary>
        /// Applies the same rule to the number with a limit of ten. Together with the under-ten
        /// check in the send handler, only exactly ten characters can be sent.
        /// </summary>
        void Entry_mobileno_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (entry_mobileno.Text.Length > 10)
            {
                DisplayAlert("Error", "Please enter a valid mobile number", "ok");
                entry_mobileno.Text = string.Empty;
            }
        }
        /// <summary>
        /// Compares the typed code with mob_Otp as an exact string, so extra spaces or characters
        /// fail. On a match, the trimmed number is passed to the report list page.
        /// </summary>
        void verify_btn_Clicked(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(entry_verify_otp.Text)  || entry_verify_otp.Text == null || entry_verify_otp.Text == "")
            {
                DisplayAlert("Error", "Incorrect OTP.", "Ok");
            }
            else
            {
                if (entry_verify_otp.Text == mob_Otp)
                {
                    Navigation.PushAsync(new report_mobile_lis(entry_mobileno.Text.Trim()));
                }
                else
                {
                    DisplayAlert("Error", "Incorrect OTP.", "Ok");
                }
                
            }
          
        }
        /// <summary>
        /// Validates the number, shows a spinner, posts the request with Basic authentication and
        /// reads the reply body as the code. Each failure after the spinner appears restores the
        /// number stage and its title.
        /// </summary>
        async void Btn_send_otpAsync(object sender, EventArgs e)
        {
            if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
            {
                // Example: "98765" has five characters, so it is rejected here and cleared. An
                // empty entry is caught by the null-or-empty test.
                if (string.IsNullOrEmpty(entry_mobileno.Text) || entry_mobileno.Text.Length < 10)
                {
                    await DisplayAlert("Error", "Please enter a valid mobile number", "ok");
                    entry_mobileno.Text = string.Empty;
                    return;
                }
                Content = new ActivityIndicator { HorizontalOptions = LayoutOptions.CenterAndExpand, Color = Color.Black, IsVisible = true, IsRunning = true };
                Title = "Wait";
                HttpClient c = new HttpClient();

                string _userName1 = "YOUR_API_USER";
                string _PassWord1 = "YOUR_API_PASSWORD";

                // Basic credentials are the user and password joined by a colon, UTF-8 encoded and
                // then Base64 encoded, as the Basic scheme requires.
                string myPassword = string.Format("{0}:{1}", _userName1, _PassWord1);
                var val = System.Convert.ToBase64String(Encoding.UTF8.GetBytes(myPassword));

                c.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", val);

                // The number gets a fixed prefix, is escaped into the URL path and is also sent as
                // the plain-text body.
                string mobile_number = "oid~" + entry_mobileno.Text;
                string restApiurl = "https://otp-service.example/api/app/Send_Otp_Only/" + Uri.EscapeDataString(mobile_number);
                StringContent post_content = new StringContent(mobile_number);

                HttpResponseMessage response;
                string content;
                // Connection and timeout failures surface as exceptions from PostAsync or the body
                // read. They are caught here so the page does not stay on the spinner.
                try
                {
                    response = await c.PostAsync(restApiurl, post_content);
                    content = await response.Content.ReadAsStringAsync();
                }
                catch (Exception)
                {
                    await DisplayAlert("Internet Error", "Please try after some time. Make sure that you have active internet", "Ok");
                    Title = "Reports";
                    Content = stck_main;
                    return;
                }
                if (response.IsSuccessStatusCode)
                {
                    // A success status can still carry a rejection: any body containing Fail is
                    // treated as an unknown number.
                    if (content.Contains("Fail"))
                    {
                        await DisplayAlert("Error", "Please Enter a valid Mobile No.", "Ok");
                        Title = "Reports";
                        Content = stck_main;
                        return;
                    }
                    await DisplayAlert("SUCCESS", "OTP has been sent to the mobile", "Ok");
                    // The body becomes the code after double quotes are turned into spaces and the
                    // ends are trimmed. A body of 1234 wrapped in quotes becomes spaced 1234, then
                    // plain 1234.
                    mob_Otp =  content.Replace('"',' ').Trim();
                   
                   Title = "OTP Authentication";
                   Content = stck_main2;
                }
                else
                {
                    await DisplayAlert("Error", "Please try after some time", "Ok");
                    Title = "Reports";
                    Content = stck_main;
                    return;
                }
            }
            else
            {
                await DisplayAlert("Internet Error", "Please try after some time. Make sure that you have active internet", "Ok");
                return;
            }
        }
    }

    /// <summary>
    /// Lists the collection centres for one city and carries the order totals, unchanged, through
    /// to the collection page.
    /// </summary>
    public class select_center : ContentPage
    {
        ScrollView scr;
        ListView lv_List;
        /// <summary>
        /// Order amounts and coupon code received from the caller. They are only stored here and
        /// forwarded when a centre is selected.
        /// </summary>
        string SubTotal, Discount, TotalAmount, CouponCode;
        public select_center(string City_id, string subtotal, string discount, string totalamt, string couponCode)
        {
            // The fetch is async void and returns to the constructor at its first incomplete
            // await. Items are assigned to lv_List when the data arrives.
            Get_DataAsync(City_id);
            Title = "Select Center";
            BackgroundColor = Color.FromHex("#efeeed");
            SubTotal = subtotal;
            Discount = discount;
            TotalAmount = totalamt;
            CouponCode = couponCode;
            Padding = new Thickness(10, 10, 10, 10);
            // Each row shows the centre name bound from Centre_Name, centred with padding, with
            // the Id bound to a hidden label beside it.
            var cellTemplate = new DataTemplate(() =>
            {
                var nameLabel = new Label();
                nameLabel.SetBinding(Label.TextProperty, "Centre_Name");
                nameLabel.HorizontalOptions = LayoutOptions.CenterAndExpand;
                nameLabel.FontSize = 17;
                var idLabel = new Label();
                idLabel.SetBinding(Label.TextProperty, "Id");
                idLabel.IsVisible = false;
                var icon_txt = new Label { TextColor = Color.FromHex("#337ab7") };
                icon_txt.HorizontalOptions = LayoutOptions.CenterAndExpand;
                icon_txt.VerticalOptions = LayoutOptions.CenterAndExpand;
                icon_txt.FontSize = 25;
                icon_txt.FontAttributes = FontAttributes.Bold;
                icon_txt.SetBinding(Label.TextProperty, "icon_txt");

                StackLayout logo_iconStack = new StackLayout()
                {
                    Children =
                        {
                            icon_txt
                        }
                };
                logo_iconStack.BackgroundColor = Color.LightGray;
                logo_iconStack.HorizontalOptions = LayoutOptions.Start;
                logo_iconStack.VerticalOptions = LayoutOptions.FillAndExpand;
                logo_iconStack.WidthRequest = 75;



                Label Indicator_lbl = new Label { FontSize = 30, FontFamily = "FontAwesome" };
                Indicator_lbl.HorizontalOptions = LayoutOptions.Start;
                Indicator_lbl.TextColor = Color.FromHex("#5c92e8");
                Indicator_lbl.SetBinding(Label.TextProperty, "icon_txt");
                Label greatter_than = new Label { FontFamily = "FontAwesome", Text = "\uF054", FontSize = 30, TextColor = Color.FromHex("#f68528") };
                greatter_than.Margin = new Thickness(0,10,10,0);
                greatter_than.HorizontalOptions = LayoutOptions.EndAndExpand;
                greatter_than.VerticalOptions = LayoutOptions.Center;
                var horizontal1 = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.CenterAndExpand, Padding = new Thickness(20,20,20,20), Children = { nameLabel },VerticalOptions=LayoutOptions.FillAndExpand };
                var horizontal2 = new StackLayout { Orientation = StackOrientation.Horizontal,  Children = { horizontal1, idLabel }, VerticalOptions = LayoutOptions.FillAndExpand };
                var horizontal3 = new StackLayout { Orientation = StackOrientation.Horizontal, BackgroundColor = Color.White,  Children = { horizontal2 } };
                return new ViewCell { View = horizontal3 };
            });

            lv_List = new ListView { ItemTemplate = cellTemplate, SeparatorColor = Color.FromHex("#ddd"), HasUnevenRows = true };
            // Selecting a row replaces the whole main page with a new navigation stack rooted at
            // the collection page, so Back does not return here. Clearing SelectedItem raises
            // ItemSelected again with null, which the guard at the top ignores.
            lv_List.ItemSelected += async (sender, e) =>
            {
                if (e.SelectedItem == null)
                    return;
                Model.CollectionCentre data = (Model.CollectionCentre)e.SelectedItem;
                Application.Current.MainPage = new NavigationPage(new Ivy.Collection(data.Id.ToString(), data.Centre_Name, data.Center_Type,SubTotal, Discount, TotalAmount, CouponCode));
                ((ListView)sender).SelectedItem = null;
            };
        }
        /// <summary>
        /// Shows a spinner, requests the centres for the city id, then shows the list. If the
        /// request throws, an alert appears and the list is shown empty.
        /// </summary>
        async public void Get_DataAsync(string data)
        {
            List<Model.CollectionCentre> centre_list = new List<Model.CollectionCentre>();
            Content = new ActivityIndicator { HorizontalOptions = LayoutOptions.CenterAndExpand, Color = Color.Black, IsVisible = true, IsRunning = true };
            Title = "Wait";
            var client = new Plugin.RestClient.RestClient<Model.CollectionCentre>();
            try
            {
                centre_list = await client.GetAsyncData("Center/By_CityId/"+data);
            }
            catch (Exception)
            {
                await DisplayAlert("Internet Error", "Please try after some time. Make sure that you have active internet", "Ok");
            }
            lv_List.ItemsSource = centre_list;
            Content = lv_List;
        }
    }

    /// <summary>
    /// Picks the user's city. When built, it loads the cities from the web service and the current
    /// user from the local database. On selection it records the city locally and resets the app to
    /// the master page.
    /// </summary>
    public class select_city : ContentPage
    {
        /// <summary>
        /// Taken from the last row of the local user table; they stay null if that table has no
        /// data rows.
        /// </summary>
        string Usr_mob, Usr_email, Usr_name;
        ScrollView scr;
        ListView lv_List;
        public select_city()
        {
            // Both run before the list view exists. Test_Cond is async void and sets Content
            // itself when the service answers.
            Test_Cond();
            GetUserData();
            Title = "Select your location";
            BackgroundColor = Color.FromHex("#efeeed");
            Padding = new Thickness(10, 10, 10, 10);
            Style Style1 = new Style(typeof(Label))
            {
                Setters =
                    {
                        new Setter
                        {
                            Property = Label.FontFamilyProperty,
                            Value = Device.OnPlatform("Raleway", "Raleway.ttf#Raleway", null)
                        },
                        new Setter
                        {
                            Property = Label.FontSizeProperty,
                            Value = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
                        },
                        new Setter
                        {
                            Property = Label.TextColorProperty,
                            Value = Color.White
                        }
                    }
            };
            var cellTemplate = new DataTemplate(typeof(select_city_cell));
            // Starts with an empty list: Get_Data of an empty string yields one empty header piece
            // and no rows. The view stays empty until the service data replaces ItemsSource.
            lv_List = new ListView { ItemsSource = Get_Data(""), ItemTemplate = cellTemplate, SeparatorColor = Color.FromHex("#ddd"), HasUnevenRows = true };
            lv_List.ItemSelected += (sender, e) =>
            {
                if (e.SelectedItem == null)
                    return;
                // The cart deletion below is not awaited. It runs in the background while the city
                // is written and the main page is replaced.
                list_data data1 = (list_data)e.SelectedItem;
                //Deleting user cart items
                DeleteUsrCartAsync(Usr_mob);
                // Builds a one-row table in the delimited text format the service uses. It has a
                // header of Id, City_Id and City, then a row with the fixed Id 1, the chosen id
                // and the name followed by a space. Each field ends with the column marker, each
                // row with the row marker, and the whole is wrapped in double quotes.
                string Item_data = "\"Id#C#City_Id#C#City#C#~R~1#C#" + data1.Id + "#C#" + data1.Test + " #C#~R~\"";
                Retrieve_Local_City(Item_data);
                Application.Current.MainPage = new MasterBasePage("1");
                ((ListView)sender).SelectedItem = null;
            };
        }
        /// <summary>
        /// Reads every row of the local user table as delimited text. For each data row it finds
        /// the Name, Email and Mobile columns in the header and copies those cells, so the last
        /// row's values are the ones kept.
        /// </summary>
        private void GetUserData()
        {
            iMyInterface db = DependencyService.Get<iMyInterface>();
            string sql_query1 = "Select * from tb_local_user";
            string data_db_query1 = db.db_data_reader_with_column("Polo.db3", sql_query1);
            int index1 = 0, index_email = 0, index_mobile = 0;
            // Piece 0 is the header. The loop bound skips the last piece, which is empty when the
            // text ends with a row marker.
            string[] clmn_split1 = data_db_query1.Split(new string[] { "~R~" }, StringSplitOptions.None);
            string[] clmn_header_split1 = clmn_split1[0].Split(new string[] { "#C#" }, StringSplitOptions.None);
            for (int i = 1; i < clmn_split1.Length - 1; i++)
            {

                string[] last_row_items1 = clmn_split1[i].Split(new string[] { "#C#" }, StringSplitOptions.None);
                // A column that is not found keeps index 0, so a missing Mobile header would copy
                // the first column's cell instead.
                for (int j = 0; j < clmn_header_split1.Length - 1; j++)
                {
                    if (clmn_header_split1[j] == "Id")
                    {
                    }
                    else if (clmn_header_split1[j] == "Name")
                    {
                        index1 = j;
                    }
                    else if (clmn_header_split1[j] == "Email")
                    {
                        index_email = j;
                    }
                    else if (clmn_header_split1[j] == "Mobile")
                    {
                        index_mobile = j;
                    }
                }
                Usr_mob = last_row_items1[index_mobile];
                Usr_email = last_row_items1[index_email];
                Usr_name = last_row_items1[index1];
            }
        }
        /// <summary>
        /// Dropping and recreating the table before the insert leaves only the chosen city in it.
        /// The data string, holding header and row, is handed to the bulk insert along with the
        /// fixed INSERT prefix.
        /// </summary>
        public void Retrieve_Local_City(string data)
        {
            iMyInterface db = DependencyService.Get<iMyInterface>();
            db.db_non_query("Polo.db3", "DROP TABLE tb_local_CityTable");
            string sql_cmd = "CREATE TABLE [tb_local_CityTable](" +
                "[Id] [bigint] PRIMARY KEY NOT NULL," +
               "[City_Id] [varchar](300) NULL," +
               "[City_Name] [varchar](300) NULL)";
            db.db_non_query("Polo.db3", sql_cmd);
            string values = data;
            sql_cmd = "INSERT INTO [tb_local_CityTable] VALUES (";
            db.db_insert_bulk("Polo.db3", sql_cmd, values);
        }
        /// <summary>
        /// Asks the service to delete the cart stored for this mobile number. An error reply raises
        /// an alert and pushes the sign-in page; any other reply does nothing.
        /// </summary>
        async private void DeleteUsrCartAsync(string usrmob)
        {
            //Deleting previous itemds from cart
            var data = "Tb_Add_To_Cart_Delete_By_Mob_App~" + usrmob;
            clWebService ws = new clWebService();
            var response = ws.GetRest_Async_Main("GetData_singlevar", data);
            string response_data = await response;
            // The status tag is the reply's characters at positions 1 and 2, right after its first
            // character. IE carries a message after the first tilde, and Fa marks a failure. A
            // reply shorter than three characters makes Substring throw.
            string check_error = response_data.Substring(1, 2);
            if (check_error == "IE")
            {
                string erro_msg = response_data.Split('~')[1];
                // Only the exact standard task-cancellation message is reported as a connection
                // problem; any other IE message gets the generic alert.
                if (erro_msg == "A task was canceled.")
                {
                    await DisplayAlert("Internet Error", "Please try after some time. Make sure that you have active internet", "Ok");
                    await Navigation.PushAsync(new Calvatro.Ivy.Sign_In());
                    return;
                }
                else
                {
                    await DisplayAlert("Error", "Please try after some time", "Ok");
                    await Navigation.PushAsync(new Calvatro.Ivy.Sign_In());
                    return;
                }
            }
            else if (check_error == "Fa")
            {
                await DisplayAlert("Error", "Please try after some time. Error Text:" + response_data, "Ok");
                await Navigation.PushAsync(new Calvatro.Ivy.Sign_In());
                return;
            }
        }
        /// <summary>
        /// Loads all cities. It shows a spinner, calls the service with no parameter and, when the
        /// reply carries the $$$$ marker, strips the marker and parses the rest into the list.
        /// Error replies restore the list view as it was. A reply without the marker counts as no
        /// data and resets the app to the master page.
        /// </summary>
        async private void Test_Cond()
        {
            Content = new ActivityIndicator { HorizontalOptions = LayoutOptions.CenterAndExpand, Color = Color.Black, IsVisible = true, IsRunning = true };
            Title = "Wait";
            var data = "Tb_City_Select_All_App";
            clWebService ws = new clWebService();
            var response = ws.GetRest_Async_Main("GetData_novar", data);
            string response_data = await response;           
            string check_error = response_data.Substring(1, 2);
            if (check_error == "IE")
            {
                string erro_msg = response_data.Split('~')[1];
                if (erro_msg == "A task was canceled.")
                {
                    await DisplayAlert("Internet Error", "Please try after some time. Make sure that you have active internet", "Ok");
                    Content = lv_List;
                    return;
                }
                else
                {
                    await DisplayAlert("Error", "Please try after some time", "Ok");
                    Content = lv_List;
                    return;
                }
            }
            else if (check_error == "Fa")
            {
                await DisplayAlert("Error", "Please try after some time. Error Text:" + response_data, "Ok");
                Content = lv_List;
                return;
            }
            else if (response_data.Contains("$$$$"))
            {
                response_data = response_data.Replace("$$$$", "");
                // The list is wrapped in a stack inside a scroll view, which becomes the page
                // content.
                scr = new ScrollView();
                lv_List.ItemsSource = Get_Data(response_data);
                var Content_Layout = new StackLayout { Children = { lv_List } };
                scr.Content = Content_Layout;
                Content = scr;
            }
            else
            {
                await DisplayAlert("Error", "Sorry No Record Found", "Ok");
                Application.Current.MainPage = new MasterBasePage("1");
            }
        }

        /// <summary>
        /// Parses delimited text into city items. The first row is the header, used to find the Id
        /// and City columns, and each later row becomes one item. Example:
        /// Id#C#City#C#~R~5#C#A#C#~R~ splits into a header, one row and an empty tail, giving one
        /// item with Id 5 and Test A.
        /// </summary>
        public List<list_data> Get_Data(string data)
        {
            var newdata = new List<list_data>();
            var split = data.Split(new string[] { "~R~" }, StringSplitOptions.None);
            var header = split[0].Split(new string[] { "#C#" }, StringSplitOptions.None);
            int index_id = 0, index_name = 0;
            // Both loops stop one short because every row and the whole text end with a marker,
            // which leaves an empty trailing piece.
            for (int i = 0; i < header.Length - 1; i++)
            {
                if (header[i] == "Id")
                {
                    index_id = i;
                }
                else if (header[i] == "City")
                {
                    index_name = i;
                }
            }
            for (int i = 1; i < split.Length - 1; i++)
            {
                var item = split[i].Split(new string[] { "#C#" }, StringSplitOptions.None);
                newdata.Add(new list_data { Id = item[index_id], Test = item[index_name] });
            }
            return newdata;
        }


        /// <summary>
        /// Test holds the value of the City column.
        /// </summary>
        public class list_data
        {
            public string Id { get; set; }
            public string Test { get; set; }

        }
    }
}
