/*
 * Shows the health packages for one city as a list, with a cart total bar that opens the cart
 * page. The constructor starts three steps. package_data loads the packages from the web service.
 * GetUserData reads the user's mobile, email and name from the local database. GetUserCart adds up
 * the user's cart prices into the bar. The local data and both web replies share one text layout:
 * rows split on "~R~", columns on "#C#", with the first row holding column names. Each list row
 * carries an Add string built from package and user data, which an ADD TO CART tap posts; a
 * successful post refreshes the cart total.
 */
using Plugin.Connectivity;
using Plugin.Geolocator;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Share;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Xamarin.Forms;
namespace Calvatro.Ivy
{
    public class Package : ContentPage
    {
        Label lbl_cart_logo;
        Label lbl_cart_logo_rate;
        Label lbl_rupees;
        Label total;
        Label sub1;
        Label lbl_arrow_next;
        Label total1;
        StackLayout stk5, gtotal, stkPanel, stks, t1, stk1, stk_lst, view, stk_sample, stk_precaution, stk_test, stk_why;
        Entry entSearch;
        ListView lv_List;
        Label lbl_reporting_icon, lbl_info_icon, lbl_test_icon, lbl_sample_icon, lbl_why_icon;
        BoxView box_line;
        /// <summary>
        /// The item template reassigns these labels for every cell it builds, so after the list
        /// renders they point at the most recently created cell's controls.
        /// </summary>
        Label Test1, Id1, Panel, rate, Precaution, Report, why_lbl,Sample;
        Button add;
        Button btn_search;
        Picker city_picker;
        ToolbarItem new_tb;
        /// <summary>
        /// Filled by GetUserData from the local user table; Get_Data copies them into each row's
        /// Add string and GetUserCart queries the cart by User_mob.
        /// </summary>
        string User_mob, User_email, User_name;
        string cityid;
        ScrollView scr;
        string test_id;
        public Package(string city_id)
        {
            cityid = city_id;
            this.Title = "Health Packages";
            this.BackgroundColor = Color.FromHex("#efeeed");
            // package_data runs up to its first await and leaves a spinner as Content. Its
            // remaining work uses lv_List, gtotal and the user fields, all assigned further down
            // in this constructor, so that work has to resume only after the constructor has
            // finished.
            package_data();
            // GetUserData has to run before GetUserCart, because the cart query string is built
            // from User_mob.
            GetUserData();
            GetUserCart();
            // The lambda runs once for each cell, building a white card with name, sample,
            // precaution, report and note lines, a divider, and the rate beside an ADD TO CART
            // button.
            var dataTemplate0 = new DataTemplate(() =>
            {

                Test1 = new Label();
                Test1.SetBinding(Label.TextProperty, "Test");
                Test1.HorizontalOptions = LayoutOptions.StartAndExpand;
                Test1.FontSize = 20;
                Test1.TextColor = Color.FromHex("#5c92e8");
                Test1.FontAttributes = FontAttributes.Bold;
                Id1 = new Label(); Id1.SetBinding(Label.TextProperty, "Id");
                Id1.IsVisible = false;
                Panel = new Label();
                Panel.SetBinding(Label.TextProperty, "Panel"); Panel.HorizontalOptions = LayoutOptions.FillAndExpand;
                Panel.FontSize = 14;
                rate = new Label();
                rate.SetBinding(Label.TextProperty, "Rate"); rate.HorizontalOptions = LayoutOptions.StartAndExpand;
                rate.FontSize = 17;
                rate.Margin = new Thickness(0, 10, 0, 0);
                Panel.FontAttributes = FontAttributes.Bold;
                Precaution = new Label();
                Precaution.SetBinding(Label.TextProperty, "Precaution");
                Precaution.HorizontalOptions = LayoutOptions.FillAndExpand; Precaution.FontSize = 14;
                Report = new Label(); Report.SetBinding(Label.TextProperty, "Report"); Report.HorizontalOptions = LayoutOptions.FillAndExpand; Report.FontSize = 14;
                why_lbl = new Label(); why_lbl.SetBinding(Label.TextProperty, "why");
                why_lbl.HorizontalOptions = LayoutOptions.FillAndExpand;
                why_lbl.FontSize = 14;
                Sample = new Label(); Sample.SetBinding(Label.TextProperty, "Sample"); Sample.HorizontalOptions = LayoutOptions.FillAndExpand; Sample.FontSize = 14;

                add = new Button { HorizontalOptions = LayoutOptions.EndAndExpand, BackgroundColor = Color.FromHex("#f0ad4e"), TextColor=Color.White, Text = "ADD TO CART" };
                // The button's CommandParameter takes the row's Add string, so Add_ClickedAsync
                // knows which package and user to post without looking at the selected item.
                add.SetBinding(Button.CommandParameterProperty, "Add");
                add.Clicked += Add_ClickedAsync;

                this.lbl_why_icon = new Label
                {
                    FontFamily = "FontAwesome",
                    Text = "\uF0F3",
                    FontSize = 20,
                    TextColor = Color.FromHex("#5c92e8"),
                    HorizontalOptions = LayoutOptions.Start
                };
                lbl_reporting_icon = new Label
                {
                    FontFamily = "FontAwesome",
                    Text = "\uF017",
                    FontSize = 20,
                    TextColor = Color.FromHex("#5c92e8")
                };

                lbl_sample_icon = new Label
                {
                    FontFamily = "FontAwesome",
                    Text = "\uF043",
                    FontSize = 20,
                    TextColor = Color.FromHex("#5c92e8")
                };

                lbl_test_icon = new Label
                {
                    FontFamily = "FontAwesome",
                    Text = "\uF016",
                    FontSize = 20,
                    TextColor = Color.FromHex("#5c92e8")
                };

                lbl_info_icon = new Label
                {
                    FontFamily = "FontAwesome",
                    Text = "\uF05A",
                    FontSize = 20,
                    TextColor = Color.FromHex("#5c92e8")
                };

               

                stkPanel = new StackLayout { Spacing = 20, Orientation = StackOrientation.Horizontal, Children = { Test1 } };
                t1 = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { lbl_reporting_icon, Report } };
                stk_why = new StackLayout {Orientation=StackOrientation.Horizontal, Padding=new Thickness(0,0,0,5), Children = { lbl_why_icon, why_lbl } };
                stk1 = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { t1} };
                box_line = new BoxView { WidthRequest = 1, Color = Color.LightGray, HeightRequest = 1 };
                stk_lst = new StackLayout { Padding=new Thickness(0,10,0,0), Orientation = StackOrientation.Horizontal, Children = { rate, add } };
                stk_sample = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { lbl_sample_icon, Sample } };
                stk_precaution = new StackLayout { Orientation=StackOrientation.Horizontal, Children = { lbl_info_icon, Precaution } };
                stk_test = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { lbl_test_icon } };
                view = new StackLayout {BackgroundColor=Color.White, Padding=new Thickness(20,10,20,10),Margin=new Thickness(10,10,10,0), Children = { Id1, stkPanel,stk_sample,stk_precaution, stk1,stk_why,box_line,stk_lst} };
              
                return new ViewCell { View = view };
            });
            this.lv_List = new ListView { ItemTemplate = dataTemplate0, SeparatorColor = Color.FromHex("#ddd"), HasUnevenRows = true };

            lv_List.ItemSelected += (sender, e) =>
            {
                // Setting SelectedItem back to null at the end fires this handler again with a
                // null item; this return ignores that second call.
                if (e.SelectedItem == null)
                    return;
                var data = (list_data)e.SelectedItem;

                // Opens the details page for the tapped package by its Id, then clears the
                // selection so the same row can be tapped again.
                Navigation.PushAsync(new package_details(data.Id));

                ((ListView)sender).SelectedItem = null;
            };
            lbl_cart_logo = new Label
            {
                Text = "\uF07A",
                FontFamily = "FontAwesome",

                FontSize = 25,
                TextColor = Color.FromHex("#f0ad4e"),
                HorizontalOptions = LayoutOptions.Start,

                Margin = new Thickness(0, 0, 0, 0)
            };

            lbl_rupees = new Label
            {
                Text = "Rs",
                FontSize = 20,
                FontFamily = "FontAwesome",
                HorizontalOptions = LayoutOptions.Start
            };

            // Starts at "0"; Get_Data1 rewrites it with the running sum of the cart prices.
            lbl_cart_logo_rate = new Label
            {
                Text = "0",
                FontSize = 20,
                FontFamily = "FontAwesome",
                HorizontalOptions = LayoutOptions.StartAndExpand
            };

            lbl_arrow_next = new Label
            {
                Text = "\uF061",
                FontFamily = "FontAwesome",
                FontSize = 20,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };

            stk5 = new StackLayout { Orientation = StackOrientation.Horizontal, VerticalOptions = LayoutOptions.End, Padding = new Thickness(5, 5, 5, 5), Children = { lbl_cart_logo, lbl_rupees, lbl_cart_logo_rate, lbl_arrow_next } };
            // The cart bar is placed on the page only in package_data, below the list, after
            // packages load successfully; tapping anywhere on it opens the cart page.
            gtotal = new StackLayout
            {
                Margin = new Thickness(10, 0, 10, 0),
                Padding = new Thickness(10, 0, 10, 0),

                VerticalOptions = LayoutOptions.End,
                Children = { stk5 }
            };
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += Stck_cart_Click_Tapped;
            gtotal.GestureRecognizers.Add(tapGestureRecognizer);
        }
        /// <summary>
        /// Pushes the cart page onto the navigation stack, as the cart bar's tap handler does.
        /// </summary>
        void root()
        {
            Navigation.PushAsync(new Cart());
        }
        /// <summary>
        /// Reads the local user table through the platform DependencyService and keeps the mobile,
        /// email and name columns. The reader returns rows joined by "~R~" and columns by "#C#",
        /// with column names in the first row.
        /// </summary>
        void GetUserData()
        {
            iMyInterface obji = DependencyService.Get<iMyInterface>();
            string u_data = "Select * from tb_local_user";
            int id = 0, email = 0, name = 0, mobile = 0;


            string fdata = obji.db_data_reader_with_column("Polo.db3", u_data);
            string[] db_fulldata = fdata.Split(new string[] { "~R~" }, StringSplitOptions.None);
            string[] headers = db_fulldata[0].Split(new string[] { "#C#" }, StringSplitOptions.None);

            // Row 0 holds the headers and the last split element is skipped. With
            // "Id#C#Mobile#C#~R~7#C#98#C#~R~" the split gives three parts, so only i = 1 is read
            // as data.
            for (int i = 1; i < db_fulldata.Length - 1; i++)
            {

                string[] a_data1 = db_fulldata[i].Split(new string[] { "#C#" }, StringSplitOptions.None);

                // The final header element, which is the empty part after a trailing "#C#", is
                // skipped. A column whose name is not found leaves its index at 0, the first
                // column.
                for (int j = 0; j < headers.Length - 1; j++)
                {
                    if (headers[j] == "Id")
                        id = j;
                    if (headers[j] == "Name")
                        name = j;
                    if (headers[j] == "Email")
                        email = j;
                    if (headers[j] == "Mobile")
                        mobile = j;
                }
                // Every row overwrites the three fields, so the last row wins. With no data rows
                // the fields stay null.
                User_mob= a_data1[mobile];
                User_email = a_data1[email];
                User_name = a_data1[name];
            }
        }
        void Stck_cart_Click_Tapped(object sender, EventArgs e)
        {
            Navigation.PushAsync(new Cart());
        }
        /// <summary>
        /// Posts the tapped row's Add string to the add-to-cart endpoint with a Basic authorization
        /// header, then reports the outcome in an alert.
        /// </summary>
        async void Add_ClickedAsync(object sender, System.EventArgs e)
        {
            string pk_id = ((Button)sender).CommandParameter.ToString();
            HttpClient client = new HttpClient();
            var authData = string.Format("{0}:{1}", "<api-user>", "<api-password>");
            var authHeaderValue = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(authData));
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", authHeaderValue);
            string post_data = "Tb_Add_To_Cart_Panel_Insert_App~" + pk_id;
            post_data = post_data.Replace(".", "dot");
            string encoded_string_content = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(post_data));
            string url = "https://cms.example/api/lab/Post_Multiple_Data/Tb_Add_To_Cart_Panel_Insert_App";
            var theContent = new StringContent(post_data);
            HttpResponseMessage response_auth;
            // A thrown exception, for example when the device has no connection, ends the handler
            // after the alert, so the cart total is left unchanged.
            try
            {
                response_auth = await client.PostAsync(url, theContent);
            }
            catch (Exception)
            {
                await DisplayAlert("Internet Error", "Please try after some time. Make sure that you have active internet", "OK");
                return;
            }
            // Only a success status refreshes the cart total. Any other status shows the same
            // error alert, whatever the server's actual reason.
            if ((response_auth.IsSuccessStatusCode))
            {
                GetUserCart();
                await DisplayAlert("SUCCESS", "Added To Cart successfully", "OK");
            }
            else
            {
                await DisplayAlert("Error", "User already Exists", "OK");
            }

        }
        /// <summary>
        /// Item model for the package list; the property names are the binding paths the item
        /// template uses.
        /// </summary>
        public class list_data
        {
            public String Id { get; set; }
            public String Test { get; set; }

            public String Rate { get; set; }
            public String Precaution { get; set; }
            public String Report { get; set; }
            public String why { get; set; }
            public String Sample { get; set; }
            public String Panel { get; set; }
            /// <summary>
            /// Cart payload joined by "~": package Id, name, raw rate, user mobile, email, name and
            /// report text.
            /// </summary>
            public String Add { get; set; }


        }
        /// <summary>
        /// Shows a spinner, fetches all packages for cityid, then either shows the list with the
        /// cart bar or shows an alert and replaces the app's main page with MasterBasePage("1").
        /// </summary>
        async void package_data()
        {
            ActivityIndicator a = new ActivityIndicator()
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Color = Color.Black,
                IsVisible = true,
                IsRunning = true
            };
            Content = a;
            Title = "Wait";

            string search_data = "Tb_Package_Select_All_App~" + cityid;
            clWebService obji = new clWebService();
            var packagedata = obji.GetRest_Async_Main("GetData_singlevar", search_data);
            var content = await packagedata;
            string alerttitle, alertmessage;
            // The status is the two characters at index 1 and 2 of the reply, so the reply needs
            // at least three characters. "IE" and "Fa" mark failures; anything else is treated as
            // data.
            var temp_data = content.Substring(1, 2);
            if (temp_data == "IE")
            {
                string[] err_s = content.Split('~');
                // A reply whose second "~" part is "A task was canceled." is reported as a
                // connection problem; any other "IE" reply gets the generic error text.
                if (err_s.Length > 1 && err_s[1] == "A task was canceled.")
                {
                    alerttitle = "Internet Error";
                    alertmessage = "Please try after some time. Make sure that you have active internet";
                    await DisplayAlert(alerttitle, alertmessage, "Ok");
                    // Replacing MainPage leaves this page entirely, so the user lands back on the
                    // base page after any load failure.
                    App.Current.MainPage = new MasterBasePage("1");
                }
                else
                {
                    alerttitle = "Error";
                    alertmessage = "Please try after some time";
                    await DisplayAlert(alerttitle, alertmessage, "Ok");
                    App.Current.MainPage = new MasterBasePage("1");
                }

            }
            else if (temp_data == "Fa")
            {

                alerttitle = "Error";
                alertmessage = "Please try after some time. Error Text:" + content;
                await DisplayAlert(alerttitle, alertmessage, "Ok");
                App.Current.MainPage = new MasterBasePage("1");

            }
            else
            {
                // Data counts only when it contains the "$$$$" marker, which is stripped before
                // parsing. A reply without it is treated as having no packages.
                if (content.Contains("$$$$"))
                {

                    lv_List.ItemsSource = Get_Data(content.Replace("$$$$", ""));

                    Content = lv_List;
                    scr = new ScrollView();
                    var stk_list = new StackLayout();
                    stk_list.Children.Add(lv_List);
                    stk_list.Children.Add(gtotal);
                    scr.Content = stk_list;
                    Content = scr;
                    this.Title = "Health Packages";
                }
                else
                {
                    await DisplayAlert("Alert", "Sorry No Package Found", "Ok");
                    App.Current.MainPage = new MasterBasePage("1");
                }
            }


        }
        /// <summary>
        /// Turns the package reply into list rows. It maps column names to indexes from the header
        /// row, then reads each data row by those indexes.
        /// </summary>
        public List<list_data> Get_Data(string data)
        {
            List<list_data> lst_data = new List<list_data>();

            string[] db_fulldata = data.Split(new string[] { "~R~" }, StringSplitOptions.None);

            string[] headers = db_fulldata[0].Split(new string[] { "#C#" }, StringSplitOptions.None);
            int Id = 0, Test = 0, Rate = 0, Panel = 0, Precaution = 0, Report = 0, why = 0, Sample = 0;

            // Server column names map to display fields: Package_Name to Test, Constituent to
            // Panel, Temp to Precaution, Temp1 to Sample, Temp2 to Report, Temp3 to why,
            // Rate_Package to Rate. A name that is absent leaves its index at 0.
            for (int j = 0; j < headers.Length - 1; j++)
            {
                if (headers[j] == "Id")
                    Id = j;
                if (headers[j] == "Package_Name")
                    Test = j;
                if (headers[j] == "Constituent")
                    Panel = j;
                if (headers[j] == "Temp")
                    Precaution = j;
                if (headers[j] == "Temp2")
                    Report = j;
                if (headers[j] == "Temp1")
                    Sample = j;
                if (headers[j] == "Temp3")
                    why = j;
                if (headers[j] == "Rate_Package")
                    Rate = j;


            }

            // As in GetUserData, the first split part holds the headers and the final part is
            // skipped.
            for (int i = 1; i < db_fulldata.Length - 1; i++)
            {
                string[] row_data = db_fulldata[i].Split(new string[] { "#C#" }, StringSplitOptions.None);


                // A raw rate of "1500" shows as "Rs 1500/-", while the Add string keeps the raw
                // "1500". Add also copies the user fields as they stand when this runs.
                lst_data.Add(new list_data
                {
                    Id = row_data[Id],
                    Test = row_data[Test],
                    Rate = "Rs " + row_data[Rate] + "/-",
                    Panel = row_data[Panel],
                    Report = row_data[Report],
                    Precaution = row_data[Precaution],
                    Sample = row_data[Sample],

                    why = row_data[why],
                    Add = row_data[Id] + "~" + row_data[Test] + "~" + row_data[Rate] + "~" + User_mob + "~" + User_email + "~" + User_name + "~" + row_data[Report]

                });

            }
            return lst_data;
        }
        /// <summary>
        /// Fetches the cart rows for User_mob and passes them to Get_Data1, which writes the price
        /// total into the cart bar. Failures show alerts and replace the main page, as in
        /// package_data.
        /// </summary>
        async void GetUserCart()
        {
            string post_data = "Tb_Add_To_Cart_Select_By_Mob_App~" + User_mob;
            clWebService obji = new clWebService();
            var cartdata = obji.GetRest_Async_Main("GetData_singlevar", post_data);
            var content = await cartdata;
            string alerttitle, alertmessage;
            var temp_data = content.Substring(1, 2);
            if (temp_data == "IE")
            {
                string[] err_s = content.Split('~');
                // This branch reads the second "~" part directly, so an "IE" reply is expected to
                // contain at least one "~". A send failure or a cancelled task counts as a
                // connection problem.
                if (err_s[1] == "An error occurred while sending the request" || err_s[1] == "A task was canceled.")
                {
                    alerttitle = "Internet Error";
                    alertmessage = "Please try after some time. Make sure that you have active internet";
                    await DisplayAlert(alerttitle, alertmessage, "Ok");
                    App.Current.MainPage = new MasterBasePage("1");
                }
                else
                {
                    alerttitle = "Error";
                    alertmessage = "Please try after some time";
                    await DisplayAlert(alerttitle, alertmessage, "Ok");
                    App.Current.MainPage = new MasterBasePage("1");
                }

            }
            else if (temp_data == "Fa")
            {

                alerttitle = "Error";
                alertmessage = "Please try after some time. Error Text:" + content;
                await DisplayAlert(alerttitle, alertmessage, "Ok");
                App.Current.MainPage = new MasterBasePage("1");

            }
            else
            {
                // Without the "$$$$" marker nothing changes, and the cart bar keeps its previous
                // total.
                if (content.Contains("$$$$"))
                {
                    content = content.Replace("$$$$", "");
                    scr = new ScrollView();
                    Get_Data1(content);

                }
            }
        }
        /// <summary>
        /// Sums the Price column of the cart reply into lbl_cart_logo_rate. Its effect is that
        /// label text, not the returned list.
        /// </summary>
        public List<list_data> Get_Data1(string data)
        {
            List<list_data> lst_data = new List<list_data>();

            string[] db_fulldata = data.Split(new string[] { "~R~" }, StringSplitOptions.None);

            string[] headers = db_fulldata[0].Split(new string[] { "#C#" }, StringSplitOptions.None);
            int Id = 0, Item_Id = 0, Item_Name = 0, Price = 0;

            for (int j = 0; j < headers.Length - 1; j++)
            {
                if (headers[j] == "Id")
                    Id = j;
                if (headers[j] == "Item_Id")
                    Item_Id = j;
                if (headers[j] == "Item_Name")
                    Item_Name = j;
                if (headers[j] == "Price")
                    Price = j;

            }
            // The label is reset before summing, so a refresh after adding an item recounts the
            // whole cart instead of adding on top of the old total.
            lbl_cart_logo_rate.Text = "0";
            for (int i = 1; i < db_fulldata.Length - 1; i++)
            {
                string[] row_data = db_fulldata[i].Split(new string[] { "#C#" }, StringSplitOptions.None);
                // The label text is the running total. Prices 500 and 1200 take it from "0" to
                // "500" to "1700". Each price and the current text must parse as whole numbers for
                // Convert.ToInt32.
                lbl_cart_logo_rate.Text = (Convert.ToInt32(lbl_cart_logo_rate.Text) + Convert.ToInt32(row_data[Price])).ToString();
          

            }
            return lst_data;
        }

        
    }
}
