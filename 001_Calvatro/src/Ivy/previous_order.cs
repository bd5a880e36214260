/*
 * Shows the signed-in user's orders as a scrolling list of cards and lets the user cancel an order
 * from its card. The constructor first reads the city id and the user's name, email and mobile
 * from local database tables. GetAllData then fetches the orders for that mobile number from a web
 * service, parses the delimited reply with Get_Data into list_data rows, and puts the list on
 * screen. The local reads and Get_Data share one text format: rows split on "~R~", columns split
 * on "#C#", and the first row holds the column names. A confirmed cancel tap posts the order id to
 * the service; on success it starts a separate message request through SendMsgAsync and reloads
 * the list through GetAllData.
 */
using Plugin.Media;
using Plugin.Media.Abstractions;
using System;
using System.Net; 
using System.Net.Http;
using System.Net.Http.Headers;
using Xamarin.Forms; 
using System.Collections.Generic;
using Plugin.Geolocator;

using System.Text;
using Newtonsoft.Json;
namespace Calvatro.Ivy
{
    public class previous_order : ContentPage
    {
        /// <summary>
        /// Holds the rows from the most recent Get_Data call; Get_Data replaces it on each reload.
        /// </summary>
        List<list_data> lst_data_main = new List<list_data>();
        Label lbl_cart_logo;
        Label lbl_cart_logo_rate,lbl_rupees, total, sub1, lbl_arrow_next, total1;
        StackLayout stk5, gtotal, stkPanel, stks, t1, stk1, stk_lst, view, stk_Rec_states, stk_Date, stk_test;
        Entry entSearch;

        ListView lv_List;
        Label Pay_Status_lbl, Id1, Panel, rate, Date, Trans_id_lbl, Rec_states,lbl_Trans_id_lbling_icon, lbl_info_icon, lbl_test_icon, lbl_Rec_states_icon;
        BoxView box_line;
        Button add, btn_search;
        
        ToolbarItem new_tb;
        /// <summary>
        /// Builds the page in this order: it loads local user data, starts the order fetch, then
        /// defines the card template and the list view that GetAllData fills.
        /// </summary>
        public previous_order()
        {
            Title = "View Orders";
            BackgroundColor = Color.FromHex("#efeeed");
            // Order matters here: GetUserData sets User_mob, which GetAllData puts into its query,
            // so GetUserData must run first. GetAllData is not awaited, so the rest of the
            // constructor runs while it waits on the web call.
            DefaultCitySelect();
            GetUserData();
            GetAllData();
            
            // The template runs once per displayed row, so the page fields set inside it end up
            // pointing at the views of the last card created. Each card gets its own values only
            // through bindings to list_data properties.
            DataTemplate template_option1 = new DataTemplate(() =>
            {
                Pay_Status_lbl = new Label();
                Pay_Status_lbl.SetBinding(Label.TextProperty, "Pay_status");
                Pay_Status_lbl.HorizontalOptions = LayoutOptions.StartAndExpand;

                Pay_Status_lbl.FontSize = 14;
 
                Id1 = new Label();
                
                Id1.SetBinding(Label.TextProperty, "Id");
                
                Id1.IsVisible = false;
                Panel = new Label();
                Panel.SetBinding(Label.TextProperty, "OId");
                Panel.HorizontalOptions = LayoutOptions.End;
                Panel.FontSize = 14;
                 
                rate = new Label(); 
                rate.SetBinding(Label.TextProperty, "Rate");
                rate.HorizontalOptions = LayoutOptions.StartAndExpand;
                rate.FontSize = 17;
                rate.Margin = new Thickness(0,10,0,0);

              

                Date = new Label();
                Date.SetBinding(Label.TextProperty, "Date");
                Date.HorizontalOptions = LayoutOptions.FillAndExpand;
                Date.FontSize = 15;
                Date.TextColor = Color.FromHex("#5c92e8");

                Date.FontAttributes = FontAttributes.Bold;



     
                Trans_id_lbl = new Label();
                Trans_id_lbl.SetBinding(Label.TextProperty, "Trans_id");
                Trans_id_lbl.HorizontalOptions = LayoutOptions.FillAndExpand;
                Trans_id_lbl.FontSize = 14;
                // The row's Trans_id arrives with the binding context, so the label is shown or hidden then.
                Trans_id_lbl.BindingContextChanged += (s, ev) =>
                {
                    var lbl = (Label)s;
                    // Trans_id holds a single space when the source value was "no", so the first
                    // check hides the label for orders without a transaction.
                    if (lbl.Text == " " || lbl.Text == null)
                    {
                        lbl.IsVisible = false;

                    }
                    else
                    {
                        lbl.IsVisible = true;

                    }
                };
              

               Rec_states = new Label();
                Rec_states.SetBinding(Label.TextProperty, "Rec_state");
                Rec_states.HorizontalOptions = LayoutOptions.FillAndExpand;
                Rec_states.FontSize = 14;




                // Each card gets its own cancel button. The order it cancels comes from the bound
                // CommandParameter, not from any page field.
                add = new Button();
                add.HorizontalOptions = LayoutOptions.EndAndExpand;
                add.BackgroundColor = Color.FromHex("#f0ad4e");
                add.TextColor = Color.White;
                add.Text = "Cancel Order";
                
                // removeorder holds the order id followed by fixed "~Other" segments;
                // Add_ClickedAsync takes the part before the first '~' as the order id.
                add.SetBinding(Button.CommandParameterProperty, "removeorder");
                add.Clicked += Add_ClickedAsync;
     
                stkPanel = new StackLayout
                {
                    Spacing = 20,
                    Orientation = StackOrientation.Horizontal,
                    Children = { Date, Panel }
                };
          
                t1 = new StackLayout
                {
                    
                    Orientation = StackOrientation.Horizontal,
                    Padding = new Thickness(0, 0, 0, 5),
                    Children = { Trans_id_lbl }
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
                    HeightRequest = 1
                };
                stk_lst = new StackLayout
                {
                    Padding = new Thickness(0, 10, 0, 0),
                    Orientation = StackOrientation.Horizontal,
                    Children = { rate, add }
                };
                stk_Rec_states = new StackLayout
                {

                    Orientation = StackOrientation.Horizontal,
                    Children = { Rec_states}
                };
                // The card stacks, from top to bottom: the hidden Id, the date beside the order
                // id, a one-pixel divider, the payment status, the transaction id row, then the
                // amount beside the cancel button.
                view = new StackLayout
                {
                    BackgroundColor = Color.White,
                    Padding = new Thickness(10, 10, 10, 10),
                    Margin = new Thickness(10, 10, 10, 0),
                    Children = { Id1, stkPanel, box_line, Pay_Status_lbl, stk1 , stk_lst }
                };
                return new ViewCell
                {
                    View = view
                };
            });
            entSearch = new Entry
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = Color.FromHex("#0076be"),
                BackgroundColor = Color.White,
                Placeholder = "Search Test",
                PlaceholderColor = Color.Gray,

            };

            btn_search = new Button
            {
                FontFamily = "FontAwesome",
                Text = "\uf002",
                BackgroundColor = Color.FromHex("#0076be"),
                TextColor = Color.White,
                FontSize = 17,
                HorizontalOptions = LayoutOptions.End,

            };




            // HasUnevenRows lets cards differ in height, since the transaction id row is hidden
            // for some orders.
            lv_List = new ListView
            {
                ItemTemplate = template_option1,
                SeparatorColor = Color.FromHex("#ddd"),

                HasUnevenRows = true,

            };

            // The cart bar shows a cart icon, "Rs", an amount label that starts at "0" and an
            // arrow; tapping the bar opens the Cart page.
            lbl_cart_logo = new Label
            {
                Text = "\uf07a",
                FontFamily = "FontAwesome",
                FontSize = 25,
                HorizontalOptions = LayoutOptions.Start,
                TextColor = Color.FromHex("#f0ad4e"),
                Margin = new Thickness(0, 3, 0, 0),
            };

            lbl_rupees = new Label
            {
                Text = "Rs",
                FontSize = 20,
                FontFamily = "FontAwesome",
                HorizontalOptions = LayoutOptions.Start,



            };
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
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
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
            var cart_tap = new TapGestureRecognizer();
            cart_tap.Tapped += Stck_cart_Click_Tapped;
            gtotal.GestureRecognizers.Add(cart_tap);

            // Clears the selection right away so no row stays highlighted and the same row can be
            // tapped again.
            lv_List.ItemSelected += (sender, e) => 
            {
                // Setting SelectedItem to null raises ItemSelected again with a null item, and
                // this check ends that second call.
                if (e.SelectedItem == null) return;
                var List = (list_data)e.SelectedItem;
                ((ListView)sender).SelectedItem = null;
            };
            new_tb = new ToolbarItem
            {
                Text = "Select City",
                Priority =1,
                Order= ToolbarItemOrder.Primary
            };
        }



        /// <summary>
        /// Filled by GetUserData from the last row of tb_local_user; User_mob keys both the order
        /// query and the cancel message.
        /// </summary>
        string User_mob,User_email,User_name;
        /// <summary>
        /// Reads tb_local_user through the platform database service and finds the Name, Email and
        /// Mobile columns by header name. If a column is absent its index stays 0, so that field
        /// gets column 0's value; if the table has no records, all three fields stay null.
        /// </summary>
        void GetUserData()
        {
            iMyInterface _dbprovider = DependencyService.Get<iMyInterface>();
            int col1 = 0, col2 = 0, col3 = 0;

            string query = "Select * from tb_local_user";
            string data_String = _dbprovider.db_data_reader_with_column("Polo.db3", query);
            //each row
            string[] all_rws = data_String.Split(new string[] { "~R~" }, StringSplitOptions.None);

            //column name
            string[] col_name = all_rws[0].Split(new string[] { "#C#" }, StringSplitOptions.None);

            // Starts at 1 to skip the header row and stops before the last piece, which is the
            // empty text after the final "~R~". With several records, the last one wins.
            for (int i = 1; i < all_rws.Length - 1; i++)
            {
                //each record
                string[] each_clm = all_rws[i].Split(new string[] { "#C#" }, StringSplitOptions.None);
                // Length - 1 skips the empty piece after the trailing "#C#". For
                // "Id#C#Name#C#~R~7#C#abc#C#~R~", the header splits into Id, Name and an empty
                // piece, and Name maps to index 1. User_name becomes "abc", while User_mob and
                // User_email, still at index 0, become "7".
                for (int j = 0; j < col_name.Length - 1; j++)
                {
                    if (col_name[j] != "Id")
                    { 
                        if (col_name[j] == "Name")
                        {
                            col1 = j;

                        }
                        else if (col_name[j] == "Email")
                        {
                            col2 = j;
                        }
                        
                        else if (col_name[j] == "Mobile")
                        {
                            col3 = j;
                        }
                    }


                }
                User_mob = each_clm[col3];
                User_email = each_clm[col2];
                User_name = each_clm[col1];

            }
        }

        /// <summary>
        /// Opens the Cart page on top of this one when the cart bar is tapped.
        /// </summary>
        void Stck_cart_Click_Tapped(object sender, EventArgs e)
        {
            Navigation.PushAsync(new Cart());
        }

        /// <summary>
        /// Asks for confirmation, then posts a cancel request for the order on the tapped card.
        /// Only a success status sends the cancel message, shows the success alert and reloads the
        /// orders.
        /// </summary>
        async void Add_ClickedAsync(object sender, System.EventArgs e)
        {
            var answer = await DisplayAlert("Alert", "Are you sure you want to cancel order", "Yes", "No");

            if (answer)
            {

                // CommandParameter is the bound removeorder value, for example
                // "12~Other~Other~Other~Other~Other~Other", so split[0] gives "12".
                string remove_order = ((Button)sender).CommandParameter.ToString();
                string[] split = remove_order.Split('~');
                string oid = split[0];
                HttpClient client = new HttpClient();
                string PatientDetail_Url = "https://lab-orders.example/api/lab/Post_Multiple_Data/Tb_Order_Cancel_App";
                var authenticationString_web = string.Format("{0}:{1}", "YOUR_API_USER", "YOUR_API_PASSWORD");
                var base64EncodedAuthenticationString_Web = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(authenticationString_web));
                // The service expects Basic authentication: "user:password" encoded as UTF-8 and
                // then as Base64.
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", base64EncodedAuthenticationString_Web);
                // The body starts with the operation name, then '~' and the full removeorder text.
                // Every '.' becomes "dot", so "1.5" would be sent as "1dot5".
                string text = "Tb_Order_Cancel_App" + "~" + remove_order;
                text = text.Replace(".", "dot");
                var Url_Encode = Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
                // The body is sent as plain text, which is the StringContent default.
                StringContent web_content = new StringContent(text);
                HttpResponseMessage response;
                // A network failure or timeout throws from PostAsync; the user then sees an
                // internet alert and nothing else happens.
                try
                {
                    response = await client.PostAsync(PatientDetail_Url, web_content);
                }
                catch (Exception)
                {
                    await DisplayAlert("Internet Error", "Please try after some time. Make sure that you have active internet", "Ok");
                    return;
                }

                if (response.IsSuccessStatusCode)
                {

                    // SendMsgAsync is not awaited, so its own alerts can appear alongside the
                    // success alert. GetAllData reloads the list once the success alert is
                    // dismissed.
                    SendMsgAsync(oid);
                    await DisplayAlert("SUCCESS", "As requested your request for sample collection has been cancelled", "OK"); GetAllData();
                }
                else
                {
                    await DisplayAlert("Error", "An Error Occured. Please try again later", "OK");
                }
            }
        }


      /// <summary>
      /// Asks the service to send the cancellation message for an order to User_mob. The order id
      /// and the mobile are joined with '~' and sent both in the URL path and as the body.
      /// </summary>
      async void SendMsgAsync(string orderid)
        {
            HttpClient client = new HttpClient();
            var authenticationString_web = string.Format("{0}:{1}", "YOUR_API_USER", "YOUR_API_PASSWORD");
            var base64EncodedAuthenticationString_Web = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(authenticationString_web));
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", base64EncodedAuthenticationString_Web);
            string text = orderid + "~" + User_mob;
            string PatientDetail_Url = "https://lab-orders.example/api/lab/Send_Cancel_Order_Msg_Only/"+ text;
            StringContent web_content = new StringContent(text);
                HttpResponseMessage response;
                string result;
                try
                {
                    response = await client.PostAsync(PatientDetail_Url,web_content);
                    // Reads the response body before the status is checked, so the "Fail" check
                    // below has text to search.
                    result = await response.Content.ReadAsStringAsync();
                }
                catch (Exception)
                {
                    await DisplayAlert("Error", "Please try after some time", "OK");
                    return;
                }

                if (response.IsSuccessStatusCode)
                {
                    // A successful status can still carry "Fail" in the body, and that case is
                    // reported as an invalid mobile number.
                    if (result.Contains("Fail"))
                    {
                        await DisplayAlert("Error", "Please Enter a valid Mobile No.", "OK");
                    }
                }
                else
                {
                    await DisplayAlert("Error", "Please try after some time", "OK");
                }


        }
        /// <summary>
        /// Posts "Tb_App_Insert~" plus test_id to the insert endpoint with the same Basic
        /// authentication. A success status is reported as an OTP sent; any other status is
        /// reported as a mobile number that already exists.
        /// </summary>
        async void Add_Clicked2(object sender, System.EventArgs e)
        {
            HttpClient client = new HttpClient();
             var authenticationString_web = string.Format("{0}:{1}", "YOUR_API_USER", "YOUR_API_PASSWORD");
                    var base64EncodedAuthenticationString_Web = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(authenticationString_web));
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", base64EncodedAuthenticationString_Web);

            string text = "Tb_App_Insert" + "~" + test_id;
            string PatientDetail_Url = "https://lab-orders.example/api/lab/Insert_Data1/" + text;
            StringContent web_content = new StringContent(text);
            HttpResponseMessage response;
            response = await client.PostAsync(PatientDetail_Url, web_content);
            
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
        { Navigation.PushAsync(new Cart()); }

        /// <summary>
        /// Replaces the page content with a spinner, fetches all orders for User_mob, then either
        /// shows them in lv_List or reports an error. On the error branches the spinner and the
        /// "Wait" title stay in place.
        /// </summary>
        async void GetAllData()
        {
            var indicator = new ActivityIndicator
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Color = Color.Black,
                IsVisible = true,
                IsRunning = true
            };
            Content = indicator;
            this.Title = "Wait";

            // The query is the operation name and the mobile number joined by '~'; a null User_mob
            // leaves the text ending in '~'.
            string Url_String = "Tb_Order_Select_All_By_Mob_App" + "~" + User_mob;
            
            str_results_test = await new clWebService().GetRest_Async_Main("GetData_singlevar", Url_String);
            // Compares the two characters after the first one, so the response's first character
            // is skipped. "IE" and "Fa" select the two error branches.
            if ((str_results_test.Substring(1, 2)) == "IE")
            {
                string[] exc = str_results_test.Split(new char[] { '~' });
                // "A task was canceled." is the message of a cancelled or timed-out .NET task, so
                // that case gets the internet alert; any other "IE" text gets a general error.
                if (exc.Length > 1 && exc[1] == "A task was canceled.")
                {
                    string title; string body;
                    title = "Internet Error";
                    body = "Please try after some time. Make sure that you have active internet";
                    await DisplayAlert(title, body, "Ok");

                }
                else
                {
                    string title; string body;
                    title = "Error";
                    body = "Please try after some time";
                    await DisplayAlert(title, body, "Ok");
                }
            }
            else if ((str_results_test.Substring(1, 2)) == "Fa")
            {
                // The raw response is appended to the alert text, so the user sees what came back.
                string title, body;
                title = "Error";
                body = "Please try after some time. Error Text:" + str_results_test;
                await DisplayAlert(title, body, "Ok");
            }
            else
            {
                // Only a response containing "$$$$" is treated as data, and the markers are
                // removed before parsing.
                if (str_results_test.Contains("$$$$"))
                {

                    // A fresh ScrollView is made on each load, while the same lv_List is reused
                    // and only its ItemsSource is replaced.
                    scr = new ScrollView();

                    lv_List.ItemsSource = Get_Data(str_results_test.Replace("$$$$", ""));
                    this.Title = "View Orders";
                    scr.Content = new StackLayout { Children = { lv_List, } };
                    Content = scr;
                }
                else
                {
                     // With no orders, once the alert closes the whole app's main page becomes
                     // MasterBasePage("1"), so this page is dropped.
                     await DisplayAlert("Alert", "No Record Found", "Ok");
                    
                    Application.Current.MainPage = new MasterBasePage("1");
                }
            }
        }
        /// <summary>
        /// City id from the last row of tb_local_CityTable; it stays null if the table has no
        /// records.
        /// </summary>
        string Str_City_Id;
        /// <summary>
        /// Uses the same row and column parsing as GetUserData, matching only the City_Id column.
        /// If that column is missing, its index stays 0 and column 0 is read.
        /// </summary>
        private void DefaultCitySelect()
        {
            iMyInterface _dbprovider = DependencyService.Get<iMyInterface>();
            int col2 = 0;
            string query = "Select * from tb_local_CityTable";
            string data_String = _dbprovider.db_data_reader_with_column("Polo.db3", query);
            //each row
            string[] all_rws = data_String.Split(new string[] { "~R~" }, StringSplitOptions.None);

            //column name
            string[] col_name = all_rws[0].Split(new string[] { "#C#" }, StringSplitOptions.None);

            for (int i = 1; i < all_rws.Length - 1; i++)
            {
                //each record
                string[] each_clm = all_rws[i].Split(new string[] { "#C#" }, StringSplitOptions.None);
                for (int j = 0; j < col_name.Length - 1; j++)
                {
                    if (col_name[j] != "Id")
                    {

                        if (col_name[j] == "City_Id")
                        {
                            col2 = j;
                        }
                    }


                }
                Str_City_Id = each_clm[col2];

            }
        }

        string test_id,str_results_test;
        ScrollView scr;
        /// <summary>
        /// Turns the service's delimited text into card rows, finding each column by its header
        /// name and formatting values for display.
        /// </summary>
        public List<list_data> Get_Data(string data)
        {
            var list = new List<list_data>();


            string[] all_rws = data.Split(new string[] { "~R~" }, StringSplitOptions.None);

            //column name
            string[] col_name = all_rws[0].Split(new string[] { "#C#" }, StringSplitOptions.None);
            // Every index starts at 0, so a column missing from the header makes its field read
            // column 0.
            int i, j, id = 0, test = 0, oid = 0, Timestamp = 0, result = 0,trans_id=0, Rec_state=0, Total_Price=0;
            
            //Column indexing
            for (i = 0; i < col_name.Length - 1; i++)
            {
                if (col_name[i] == "Id") { id = i;}
                else if (col_name[i] == "Order_Id") { oid = i;}                
                else if (col_name[i] == "Timestamp") { Timestamp = i; }
                else if (col_name[i] == "Status") { result = i; }
                else if (col_name[i] == "Trans_Id") { trans_id = i; }
                else if (col_name[i] == "Rec_State") { Rec_state = i; }
                else if (col_name[i] == "Total_Price") { Total_Price = i; }
            }
            // Uses the same bounds as the local reads: it skips the header row and the empty piece
            // after the last "~R~".
            for (i = 1; i < all_rws.Length - 1; i++)
            {
                string[] _Value = all_rws[i].Split(new string[] { "#C#" }, StringSplitOptions.None);

                 // Rate turns "450" into "Rs 450/-", and a Trans_id of "no" becomes a single
                 // space, which the template hides. Status "Collect" gets the pay-at-collection
                 // text; other statuses get "Payment Status = " plus the value. Timestamp is
                 // parsed by Convert.ToDateTime under the current culture and shown as weekday,
                 // two-digit day, month name and four-digit year; text it cannot parse throws
                 // here.
                 var newList = new list_data
                    {

                      Id = _Value[id],
                      OId = _Value[oid],
                      Rate= "Rs " + _Value[Total_Price] + "/-",
                      Trans_id = _Value[trans_id] == "no" ? " " :"Transaction Id = "+_Value[trans_id],
                      Pay_status =  _Value[result]=="Collect"? "Payment to be done at the time of sample collection" : "Payment Status = " + _Value[result],
                      Date = Convert.ToDateTime(_Value[Timestamp]).ToString("dddd, dd MMMM yyyy"),
                      Rec_state = _Value[Rec_state],
                       removeorder = _Value[oid]+ "~Other~Other~Other~Other~Other~Other",
                      
                      };


                        list.Add(newList);
            }
            // The list is stored on the page as well as returned.
            lst_data_main = list;
            return list;
        }
        /// <summary>
        /// Row model bound by the card template; property names must match the binding paths there,
        /// such as "OId", "Pay_status" and "removeorder".
        /// </summary>
        public class list_data
        {
            public string Id { get; set; }
            public string OId { get; set; }
            public string Test { get; set; }
            public string Rate { get; set; }
            public string Date { get; set; }
            public string Trans_id { get; set; }
            public string Rec_state { get; set; }
            public string Pay_status { get; set; }
            public string removeorder { get; set; }
        }
    }
}
