/*
 * Builds a page that shows the user's schedule for the current day: a heading with the date, city
 * and call count, an add-call button, and a list of that day's calls. The constructor reads the
 * user from the local database first, because both web requests put the resulting user id into
 * their parameters. It then starts two async loads that share str_results_test. Each load shows a
 * spinner in place of the page content, then puts in the finished layout. Both the service replies
 * and the local query return a table as text: rows are separated by "~R~", columns by "#C#", and
 * row zero holds the column names. GetUserData, Get_Data and Get_Data11 all parse this same form.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Newtonsoft.Json;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using System.Net.Http;
namespace Calvatro.IxteZo
{
    /// <summary>
    /// Page for the current day's schedule. Its user fields, heading labels and list are filled by
    /// the parsing methods below and read again by the tap handlers.
    /// </summary>
    public class Add_call : ContentPage
    {
        ToolbarItem new_tb;
        /// <summary>
        /// lbl_City_Hidden is never shown. It carries "city~Id~City_Id" from the schedule reply to
        /// Add_Today_Call when the add-call button is tapped.
        /// </summary>
        Label lbl_Heading, lbl_City_Heading, lbl_City_Hidden, lbl_calls_Heading;
        Image lbl_head_icon, lbl_city_icon, lbl_call_icon;
        Label lbl_add_call_icon, lbl_add_call_text, lbl_add_call_outside_text;
        StackLayout stk1, stk2, stk3, stk_add_call, stk_add_call_Outside, stk_lst, stk_lst1;
        ListView lv_List1;
        StackLayout stk_date_doc1, stk_desc1, view1, stk_all_up, stk_1st_Heading, stk_date;
        Label Id1, lbl_Date1, lbl_City1, lbl_no_Doc1, lbl_desc1;
        ScrollView scr;
        BoxView box_line;
        /// <summary>
        /// Filled by GetUserData from the last row of the local user table. They stay null if that
        /// table has no rows.
        /// </summary>
        string user_id, user_mob, user_email, user_name;
        /// <summary>
        /// Written by both loads. Each load reads it again only after its own await returns.
        /// </summary>
        string str_results_test;

        public Add_call()
        {
            Title = "Today's Schedule";
            BackgroundColor = Color.FromHex("#efeeed");
            
            // Must run before the loads start, or user_id would still be null when their parameter
            // strings are built.
            GetUserData();
            // The "dd MMMM yyyy" format prints the full month name, for example "07 March 2024".
            lbl_Heading = new Label() { FontSize = 17, VerticalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.StartAndExpand, Text = DateTime.Now.ToString("dd MMMM yyyy") };
          
            
            lbl_head_icon = new Image() { Source = "today.png", Aspect = Aspect.AspectFit, WidthRequest = 30 };
            lbl_call_icon = new Image() { Source = "calls.png", Aspect = Aspect.AspectFit, WidthRequest = 30 };
            lbl_city_icon = new Image() { Source = "locate.png", Aspect = Aspect.AspectFit, WidthRequest =30 };
           
            box_line = new BoxView() { WidthRequest = 1, Color = Color.LightGray, HeightRequest = 1 };
           

            lbl_City_Heading = new Label() { FontSize = 17, VerticalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.StartAndExpand };
            lbl_City_Hidden = new Label() { IsVisible = false };
            lbl_calls_Heading = new Label() { FontSize = 17, VerticalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.StartAndExpand }; 
          
            stk1 = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { lbl_head_icon,lbl_Heading} };
            stk2 = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { lbl_city_icon, lbl_City_Heading } };
            stk3 = new StackLayout { Orientation = StackOrientation.Horizontal, Children = {lbl_call_icon , lbl_calls_Heading } };

            lbl_add_call_icon = new Label() { FontFamily = "FontAwesome", FontSize = 22, Text = "\uF0FE", Margin = new Thickness(0, 3, 0, 0), TextColor = Color.FromHex("#f0ad4e"), FontAttributes = FontAttributes.Bold, HorizontalOptions = LayoutOptions.Start };
            lbl_add_call_text= new Label() { FontSize = 20, HorizontalOptions = LayoutOptions.Center, Text = "ADD CALL", FontAttributes = FontAttributes.Bold };
            lbl_add_call_outside_text = new Label() { FontSize = 17, HorizontalOptions = LayoutOptions.CenterAndExpand, Text = "ADD A CALL OUTSIDE", FontAttributes = FontAttributes.Bold };

            stk_add_call = new StackLayout { BackgroundColor = Color.White, Orientation = StackOrientation.Horizontal,Padding = new Thickness(15, 15, 15, 15), Children = { lbl_add_call_icon, lbl_add_call_text } };
            // Only the ADD CALL strip gets a handler here. The handler checks location services
            // before opening the call form.
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += Stck_add_call_Click_Tapped;
            stk_add_call.GestureRecognizers.Add(tapGestureRecognizer);
            stk_add_call_Outside = new StackLayout { BackgroundColor = Color.White, Orientation = StackOrientation.Horizontal, VerticalOptions = LayoutOptions.End, Padding = new Thickness(15, 15, 15, 15), Children = { lbl_add_call_outside_text } };
            stk_lst = new StackLayout { VerticalOptions = LayoutOptions.End, Children = { stk_add_call_Outside, } };
            var stack_out_Call = new TapGestureRecognizer();
            stack_out_Call.Tapped += Stck_add_Out_call_Click_TappedAsync;
            stk_lst.GestureRecognizers.Add(stack_out_Call);
           // The factory runs once for every cell the list creates. Each run reassigns the page
           // fields lbl_Date1, lbl_City1 and the others, so afterwards those fields refer to the
           // most recently built cell. Binding paths must match the property names of list_data1.
           DataTemplate dt1 = new DataTemplate(() =>
            {
                lbl_Date1 = new Label();
                lbl_Date1.SetBinding(Label.TextProperty, "Date1");
                lbl_Date1.HorizontalOptions = LayoutOptions.Center;
                lbl_Date1.HorizontalTextAlignment = TextAlignment.Center;
                lbl_Date1.Margin = new Thickness(0, 5, 0, 0);
                lbl_Date1.FontSize = 20;
                lbl_Date1.FontAttributes = FontAttributes.Bold;
                lbl_Date1.TextColor = Color.White;
               stk_date = new StackLayout { WidthRequest = 80, BackgroundColor = Color.FromHex("#f0ad4e"), Children = { lbl_Date1    } };
                lbl_City1 = new Label();
                lbl_City1.SetBinding(Label.TextProperty, "lbl_city1");
                lbl_City1.HorizontalOptions = LayoutOptions.StartAndExpand;
                lbl_City1.FontSize = 15;
                lbl_City1.TextColor = Color.Gray;
                lbl_no_Doc1 = new Label();
                lbl_no_Doc1.SetBinding(Label.TextProperty, "lbl_no_Doc1");
                lbl_no_Doc1.HorizontalOptions = LayoutOptions.CenterAndExpand;
                lbl_no_Doc1.FontSize = 15;
                lbl_no_Doc1.TextColor = Color.Black;
               
                lbl_desc1 = new Label();
                lbl_desc1.SetBinding(Label.TextProperty, "list_desc1");
                lbl_desc1.HorizontalOptions = LayoutOptions.StartAndExpand;
                lbl_desc1.FontSize = 12;
                lbl_desc1.TextColor = Color.Black;
                stk_date_doc1 = new StackLayout { Orientation = StackOrientation.Vertical,Padding= new Thickness(5, 5, 5, 5),Margin= new Thickness(5, 5, 5, 5),Children = { lbl_no_Doc1, lbl_City1} };
                stk_desc1 = new StackLayout { Orientation =  StackOrientation.Horizontal,Children = {stk_date,stk_date_doc1 } };
                view1 = new StackLayout { Spacing = 5, Orientation=StackOrientation.Vertical, Children = { stk_desc1,  } };
                return new ViewCell { View = view1 };
            });
            // HasUnevenRows lets each row grow to fit the two-line date text that Get_Data11
            // builds.
            lv_List1 = new ListView { ItemTemplate = dt1 ,SeparatorColor= Color.FromHex("#ddd"),HasUnevenRows=true} ;
            lv_List1.ItemSelected += Lv_List1_ItemSelected;
            stk_lst1 = new StackLayout { Spacing = 10, BackgroundColor = Color.White, VerticalOptions = LayoutOptions.End, Children = { lv_List1 } };
            stk_1st_Heading = new StackLayout { BackgroundColor = Color.White, Orientation = StackOrientation.Vertical,Padding=new Thickness(5,5,5,5), Children = { stk1, stk2,stk3,lbl_City_Hidden} };
            // Both methods are async void and hand control back at their first await. Their later
            // steps put stk_all_up into Content, and stk_all_up is assigned just below.
            GetUserSchedulesAsync();
            GetUserCallsAsync();
            stk_all_up = new StackLayout { VerticalOptions = LayoutOptions.FillAndExpand, Children = { stk_1st_Heading,stk_add_call, stk_lst1 } };
            new_tb = new ToolbarItem()
            {
                Text = "Home",
                Priority = 1,
                Order = ToolbarItemOrder.Primary
            };
            new_tb.Clicked += New_tb_Clicked;
            ToolbarItems.Add(new_tb);
        }

        /// <summary>
        /// Clears the selection at once, so the same row can be tapped again.
        /// </summary>
        private void Lv_List1_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Setting SelectedItem to null raises this event again with a null item, and this
            // return ends that second call.
            if (e.SelectedItem == null)
                return;
            var rt = (list_data1)e.SelectedItem;
            ((ListView)sender).SelectedItem = null; 

        }

        private async void Stck_add_Out_call_Click_TappedAsync(object sender, EventArgs e)
        {
            TimeSpan
                ts = new TimeSpan(1, 12, 23, 62);
            var locator = CrossGeolocator.Current;
            // The Geolocator plugin reads DesiredAccuracy in metres. This handler only checks that
            // geolocation is enabled and never requests a position.
            locator.DesiredAccuracy = 50;
            if (locator.IsGeolocationEnabled)
            {
                // Opens the outside-call form with five empty strings. It passes no schedule data,
                // unlike the ADD CALL path.
                await Navigation.PushAsync(new Add_Other_Call("", "","","",""));
            }
            else
            {
                await DisplayAlert("Alert", "Please enable location services and then try again.", "Ok");
            }
        }

        private void New_tb_Clicked(Object sender, EventArgs e)
        {
            // Replacing MainPage swaps out the whole root page, so the current navigation stack is
            // dropped instead of popped.
            Application.Current.MainPage = new MasterBasePage("11");
        }

        private async void Stck_add_call_Click_Tapped(object sender, EventArgs e)
        {
            TimeSpan
                ts = new TimeSpan(1, 12, 23, 62);
            var locator = CrossGeolocator.Current;
            locator.DesiredAccuracy = 50;
            var is_enabled = locator.IsGeolocationEnabled;
            // Requires the device to both have geolocation and have it switched on. Otherwise the
            // alert is shown and nothing is opened.
            if (locator.IsGeolocationAvailable == true && locator.IsGeolocationEnabled == true)
            {
                // Passes the hidden "city~Id~City_Id" text. If Get_Data never parsed a row, this
                // is still the label's unset text.
                await Navigation.PushAsync(new Add_Today_Call(lbl_City_Hidden.Text, "", "",""));
            }
            else
            {
                await DisplayAlert("Alert", "Unable to get your location. Please enable location services and try again.", "Ok");
            }
        }

        async void GetUserSchedulesAsync()
        {
            // The spinner takes over the whole page until one of the branches below sets Content
            // again. The "IE" and "Fa" branches never do.
            var load = new ActivityIndicator
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Color = Color.Black,
                IsVisible = true,
                IsRunning = true,
            };
            Content = load;
            Title = "Wait";
            // The service call is a procedure name, the user id and the day as dd-MM-yyyy, joined
            // by '~'. Example: "Tb_..._App~12~07-03-2024".
            string Parameter = "Tb_Schedule_ffss_Select_By_UserId_CurrentDate_App~" + user_id + "~" + System.DateTime.Now.ToString("dd-MM-yyyy");
            clWebService objclsQuery = new clWebService();
            str_results_test = await objclsQuery.GetRest_Async_Main("GetData_twovar", Parameter);
            // Reads the characters at positions 1 and 2 of the reply. A reply shorter than three
            // characters is padded, so it reads as no schedule.
            if (str_results_test.PadRight(3).Substring(1, 2) == "IE")
            {
                // For an "IE" reply the second '~' piece holds the error text. Only the exact
                // canceled-task message leads to the internet alert.
                string[] da1 = str_results_test.Split(new char[] { '~' });
                if (da1.Length > 1 && da1[1] == "A task was canceled.")
                {
                    await DisplayAlert("Internet Error", "Please try after some time. Make sure that you have active internet", "Ok");
                }
                else
                {
                    await DisplayAlert("Error", "Please try after some time", "Ok");
                }
            }
            else if (str_results_test.PadRight(3).Substring(1, 2) == "Fa")
            {
                await DisplayAlert("Error", "Please try after some time. Error Text:" + str_results_test, "Ok");
            }
          
            else if (str_results_test.Contains("$$$$"))
            {
                // A reply counts as data only if it contains "$$$$". The marker is removed before
                // parsing so it cannot leak into column names or values.
                Get_Data(str_results_test.Replace("$$$$", ""));
                  Title = "Today's Schedule";
                StackLayout stk = new StackLayout { Spacing = 5, Margin = new Thickness(10, 10, 10, 10), Children = { stk_all_up } };
                Content = stk;
            }
            else
            {
                // With no schedule for the day, the user is sent straight back to the home page
                // instead of seeing an empty layout.
                await DisplayAlert("Alert",  "No Schedule Found.", "OK");
                Application.Current.MainPage = new MasterBasePage("11");
            }
        }
        /// <summary>
        /// Fills the three heading labels from the schedule table. First it finds each column's
        /// position by name in row zero, then it reads the data rows at those positions.
        /// </summary>
        public void Get_Data(string data)
        {
            string[] drider = data.Split(new string[] { "~R~" }, StringSplitOptions.None);
            string[] coloumn_driver = drider[0].Split(new string[] { "#C#" }, StringSplitOptions.None);
            // A column that is missing from the header keeps index 0, so its label silently shows
            // the first column's value.
            int colm_Id = 0, colm_new_count = 0, colm_city = 0,colm_city_id=0; 
            // The last header piece is never examined. Example: "Id#C#City#C#" splits into "Id",
            // "City", "", and only the first two are checked.
            for (int k = 0; k < coloumn_driver.Length - 1; k++)
            {

                 if (coloumn_driver[k] == "Id")
                {
                    colm_Id = k; 
                }
                else if (coloumn_driver[k] == "Schedule_date")
                {
                }
                else if (coloumn_driver[k] == "Number_of_doctors")
                {
                    colm_new_count = k;
                }
                else if (coloumn_driver[k] == "City")
                {
                    colm_city = k;
                }
                else if (coloumn_driver[k] == "Status")
                {
                   
                }
                else if (coloumn_driver[k] == "City_Id")
                {
                    colm_city_id = k;
                }
            }
            // The last row piece is skipped too. Each remaining row overwrites the labels, so the
            // last data row wins. Example: pieces [header, "7#C#A#C#", ""] process only row 1.
            for (int l = 1; l < drider.Length - 1; l++)
            {
                string[] rql = drider[l].Split(new string[] { "#C#" }, StringSplitOptions.None);
                lbl_City_Heading.Text = rql[colm_city];
                // Joins city, schedule Id and City_Id with '~' so that Add_Today_Call gets all
                // three in one string.
                lbl_City_Hidden.Text = rql[colm_city] + "~" + rql[colm_Id] + "~" + rql[colm_city_id];
                lbl_calls_Heading.Text = rql[colm_new_count]+" Calls";
                
            }
        }
        /// <summary>
        /// Reads the locally stored user from "Polo.db3" through a platform service resolved by
        /// DependencyService. The service returns the same "~R~" and "#C#" text as the web replies.
        /// </summary>
        private void GetUserData()
        {
            iMyInterface objNewsDataBaseHelper = Xamarin.Forms.DependencyService.Get<iMyInterface>();
            string query = "Select * from tb_local_user_ffs";
            int colm_Id = 0, colm_name = 0, colm_email = 0, colm_Phone_no = 0;
            string str_List = objNewsDataBaseHelper.db_data_reader_with_column("Polo.db3", query);
            string[] driver = str_List.Split(new string[] { "~R~" }, StringSplitOptions.None);
            string[] coloumn_driver = driver[0].Split(new string[] { "#C#" }, StringSplitOptions.None);
            // Same header scan as Get_Data. Missing columns fall back to index 0, and the last
            // header piece is skipped.
            for (int k = 0; k < coloumn_driver.Length - 1; k++)
            {

                if (coloumn_driver[k] == "Id")
                {
                    colm_Id = k;
                }
                else if (coloumn_driver[k] == "Name")
                {
                    colm_name = k;
                }
                else if (coloumn_driver[k] == "Email_Id")
                {
                    colm_email = k;
                }
                else if (coloumn_driver[k] == "Phone_no")
                {
                    colm_Phone_no = k;
                }
            }
            // Each row overwrites all four fields, so with several stored users the last row is
            // the one used.
            for (int l = 1; l < driver.Length - 1; l++)
            {
                string[] run = driver[l].Split(new string[] { "#C#" }, StringSplitOptions.None);
                user_id = run[colm_Id];
                user_mob = run[colm_Phone_no];
                user_email = run[colm_email];
                user_name = run[colm_name];

            }
        }
        /// <summary>
        /// Loads the day's calls into the list. It uses the same reply checks, spinner and titles
        /// as GetUserSchedulesAsync.
        /// </summary>
        async void GetUserCallsAsync()
        {
            var load = new ActivityIndicator
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Color = Color.Black,
                IsVisible = true,
                IsRunning = true,
            };
            Content = load;
            Title = "Wait";
            string Parameter = "Tb_Call_Details_ffs_Select_By_UserId_CurrentDate_App~" + user_id + "~" + System.DateTime.Now.ToString("dd-MM-yyyy");
            clWebService objclsQuery = new clWebService();
            str_results_test = await objclsQuery.GetRest_Async_Main("GetData_twovar", Parameter);
            if (str_results_test.PadRight(3).Substring(1, 2) == "IE")
            {
                string[] da1 = str_results_test.Split(new char[] { '~' });
                if (da1.Length > 1 && da1[1] == "A task was canceled.")
                {
                    await DisplayAlert("Internet Error", "Please try after some time. Make sure that you have active internet", "Ok");
                }
                else
                {
                    await DisplayAlert("Error", "Please try after some time", "Ok");
                }
            }
            else if (str_results_test.PadRight(3).Substring(1, 2) == "Fa")
            {
                await DisplayAlert("Error", "Please try after some time. Error Text:" + str_results_test, "Ok");
            }
               
            else if (str_results_test.Contains("$$$$"))
            {
                // Setting ItemsSource makes the list build one templated cell for each list_data1
                // returned.
                lv_List1.ItemsSource = Get_Data11(str_results_test.Replace("$$$$", ""));
                Title = "Today's Schedule";
                StackLayout stk = new StackLayout { Spacing = 5, Margin = new Thickness(10, 10, 10, 10), Children = { stk_all_up } };
                Content = stk;
            }
            else
            {
                // Unlike the schedule load, a reply with no data still shows the page, just with
                // an empty list.
                StackLayout stk = new StackLayout { Spacing = 5, Margin = new Thickness(10, 10, 10, 10), Children = { stk_all_up } };
                Content = stk;

            }

        }
        /// <summary>
        /// Row model for the call list. Its property names are the binding paths used in the item
        /// template, and Id1 is never set by Get_Data11.
        /// </summary>
        public class list_data1
        {
            public string Id1 { get; set; }
            public string Date1 { get; set; }
            public string lbl_city1 { get; set; }
            public string lbl_no_Doc1 { get; set; }
            public string list_desc1 { get; set; }
        }
        /// <summary>
        /// Turns the call table into list rows. It first finds the name, city, time and description
        /// columns by header name, then builds one list_data1 for each data row.
        /// </summary>
        public List<list_data1> Get_Data11(string data)
        {
            List<list_data1> data11 = new List<list_data1>();
            string[] drider = data.Split(new string[] { "~R~" }, StringSplitOptions.None);
            string[] coloumn_driver = drider[0].Split(new string[] { "#C#" }, StringSplitOptions.None);
            // Columns that are absent keep index 0. The Id and Call_Details_Date headers are
            // recognised but never read.
            int colm_name = 0, colm_city = 0, colm_Call_Details_time = 0, colm_Description = 0;
            for (int k = 0; k < coloumn_driver.Length - 1; k++)
            {

                if (coloumn_driver[k] == "Id")
                {
                }
                else if (coloumn_driver[k] == "Call_Details_Date")
                {
                }
                else if (coloumn_driver[k] == "Name")
                {
                    colm_name = k;
                }
                else if (coloumn_driver[k] == "City")
                {
                    colm_city = k;
                }
                else if (coloumn_driver[k] == "Call_Details_time")
                {
                    colm_Call_Details_time = k;
                }
                else if (coloumn_driver[k] == "Description")
                {
                    colm_Description = k;
                }
            }
            for (int l = 1; l < drider.Length - 1; l++)
            {
                string[] rql = drider[l].Split(new string[] { "#C#" }, StringSplitOptions.None);
                // The city text has the literal two-character sequences backslash-n and
                // backslash-r removed, not real line breaks. The date cell splits the time on
                // spaces and puts the second part on a new line in upper case, so "10:30 am"
                // becomes "10:30" over "AM". A time with no space makes the [1] index throw.
                data11.Add(new list_data1
                {
                    lbl_city1 = rql[colm_city].Replace(@"\n", "").Replace(@"\r", ""),
                    lbl_no_Doc1 = "Dr. " + rql[colm_name].ToUpper(),
                    list_desc1 = rql[colm_Description],
                    Date1 = rql[colm_Call_Details_time].Split(new char[] { ' ' })[0] + Environment.NewLine + rql[colm_Call_Details_time].Split(new char[] { ' ' })[1].ToUpper()
                });
            }
            // Returns an empty list when the reply has a header but no data rows.
            return data11;
        }
    }
}
