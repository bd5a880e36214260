/*
 * Builds a page that collects a name, age and gender, asks eight yes/no health questions, and
 * assembles a priced test package that the user can add to a cart. The constructor creates the
 * controls for every step up front but shows only the first form. Proceed_ClickedAsync validates
 * that form, fetches a base package for the age band and swaps in the question view.
 * Submit_Clicked turns the toggled switches into test IDs and swaps in the result view. Web and
 * local query results arrive as text where "~R~" separates rows and "#C#" separates columns, with
 * the first row holding column names, and each parser locates its columns by name. Fields pass
 * state between the steps: pkg_rate, Test_pack_lbl.Text and Test_Ids feed testAsync and tes1Async,
 * which set finalrate and all_test_id for Add_Clicked1Async, while User_mob from GetUserData keys
 * the cart lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ImageCircle.Forms.Plugin.Abstractions;
using Plugin.Geolocator.Abstractions;
using Plugin.Geolocator;
using System.Net.Http;
namespace Calvatro.Ivy
{
    /// <summary>
    /// A single page whose Content is replaced wholesale at each step, so every control that a
    /// later handler shows or updates is kept in a field rather than a local.
    /// </summary>
    public class Customize : ContentPage
    {
        #region ---------------------------------------------Global Variable----------------------------------------------
        /// <summary>
        /// Text entries on the first form; age uses a numeric keyboard, but Proceed_ClickedAsync
        /// still checks it against a digits-only pattern before parsing.
        /// </summary>
        Entry name, age;
        Picker age1, gender,city_picker;
        /// <summary>
        /// p1 to p8 are the question texts, each paired with the switch of the same number; lbl_hi
        /// is the greeting; Test_pack_lbl is hidden and only carries the base package's constituent
        /// text from Get_Data to Submit_Clicked.
        /// </summary>
        Label p1, p2, p3, p4, p5, p6, p7, p8,lbl_hi,Test_pack_lbl;
       
        /// <summary>
        /// Submit_Clicked reads these in order, and each switch adds its own test IDs to Test_Ids
        /// when it is on.
        /// </summary>
        Switch s1, s2, s3, s4, s5, s6, s7, s8;
        Button proceed,submit,btn_search,add;
        ScrollView scr;
        ListView lv_List;
        StackLayout customize,stk,stk1,stk2,stk3,stk4,stk5,stk6,stk7,stk51;
        /// <summary>
        /// City_id comes from the constructor and is the last value of every package and test
        /// query. Test_Ids starts null and keeps growing across Submit presses.
        /// </summary>
        string City_id, Test_Ids;
        StackLayout stks1, gtotal, stkPanel, stks, t1, stk_lst, stk_lst1, view, stk_sample, stk_precaution, stk_test, stk_test_heading;
        Entry entSearch;
        Label lbl_reporting_icon, lbl_info_icon, lbl_test_icon, lbl_sample_icon;
        BoxView box_line;
        /// <summary>
        /// Test1 (hidden) collects panel names from testAsync and Test2 collects them from
        /// tes1Async; rate shows tes1Async's total and rates1 shows finalrate.
        /// </summary>
        Label Test1, Test2, lbl_test_head, Id1, Panel, rate, rates1, Precaution, Report, Sample;
        /// <summary>
        /// lbl_cart_logo_rate holds the cart total as integer text, which Get_Data1 parses back and
        /// adds to, so it has to stay a plain number.
        /// </summary>
        Label lbl_cart_logo, lbl_rupees, lbl_cart_logo_rate, lbl_arrow_next;
        ToolbarItem new_tb;
        string Str_City_Id;
        /// <summary>
        /// Row shape for base package rows built by Get_Data; only Id and Test_pack are filled
        /// there.
        /// </summary>
        public class list_data1
        {
            public string Id { get; set; }
            public string Test_pack { get; set; }
            public string Rate { get; set; }
        }
        /// <summary>
        /// Row shape named in Get_Data1's return type; that method returns the list without adding
        /// rows.
        /// </summary>
        public class list_data
        {
            public string Id { get; set; }
            public string Test { get; set; }
            public string Rate { get; set; }
        }
        #endregion
        #region ------------------------------------------Constructor---------------------------------------------------
        /// <summary>
        /// Stores city as City_id, builds the first form, the question rows and the result card,
        /// and shows only the first form. It ends by calling GetUserData before GetUserCart,
        /// because the cart query is keyed by the User_mob that GetUserData fills.
        /// </summary>
        public Customize(string city)
        {
            Title = "Customize My Package";
            BackgroundColor = Color.FromHex("#ddd");
            City_id = city;
            name = new Entry()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Placeholder = "Your Name"
            };
            age = new Entry()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Placeholder = "Age in Years",
                Keyboard = Keyboard.Numeric

            };
            gender = new Picker()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,

            };
            // The picker has only these two items and starts at index 0, so SelectedItem is "Male"
            // unless changed, and each gender comparison in the handlers matches one of the two.
            gender.Items.Add("Male");
            gender.Items.Add("Female");
            gender.SelectedIndex = 0;
            StackLayout stk_age_gender = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
            };
            // Only the age entry sits in this horizontal row; gender is placed below it in
            // customize.
            stk_age_gender.Children.Add(age);
            
           
            customize = new StackLayout()
            {
                Children = { name, stk_age_gender, gender }
            };
            p1 = new Label()
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Text = "Do you have joint Pains ?",
                FontSize = 12,
                
            };
            p2 = new Label()
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Text = "Do you feel weak & lethargic ?",
                FontSize = 12,
               

            };
            p3 = new Label()
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Text = "Are you having weight loss with increased urination?",
                FontSize = 12,
                
            };
            p4 = new Label()
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Text = "Do you have recurrent rashes, itching, sneezing, stomach upset & other allergy symptoms?",
                FontSize = 12,
               
            };
            p5 = new Label()
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Text = "Are you having weight loss, restlessness, sweating?",
                FontSize = 12,
               
            };
            p6 = new Label()
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Text = "Are you having weight gain with lethargy?",
                FontSize = 12,
             
            };
            p7 = new Label()
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Text = "Do you feel uneasiness after eating food?",
                FontSize = 12,
             
            };
            p8 = new Label()
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Text = "Do you feel breathless while walking & climbing stairs or palpitations?",
                FontSize = 12,
               
            };
            // Text is filled in by Proceed_ClickedAsync after validation, and the label heads the
            // question view.
            lbl_hi = new Label()
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontAttributes = FontAttributes.Bold,
                FontSize = 15,
            };
            // Never shown; Get_Data sets its text and Submit_Clicked passes that text to
            // tes1Async.
            Test_pack_lbl = new Label()
            {
                IsVisible = false
            };
            // Switches start off; Submit_Clicked refuses to continue while all eight are still
            // off.
            s1 = new Switch()
            {
                HorizontalOptions = LayoutOptions.End,
            };
            s2 = new Switch()
            {
                HorizontalOptions = LayoutOptions.End,
            };
            s3 = new Switch()
            {
                HorizontalOptions = LayoutOptions.End,
            };
            s4 = new Switch()
            {
                HorizontalOptions = LayoutOptions.End,
            };
            s5 = new Switch()
            {
                HorizontalOptions = LayoutOptions.End,
            };
            s6 = new Switch()
            {
                HorizontalOptions = LayoutOptions.End,
            };
            s7 = new Switch()
            {
                HorizontalOptions = LayoutOptions.End,
            };
            s8 = new Switch()
            {
                HorizontalOptions = LayoutOptions.End,
            };
          
            proceed = new Button()
            {
                Text = "Proceed",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromHex("#f0ad4e"),
                TextColor = Color.White
            };
            // Proceed validates the first form and loads the base package before the questions
            // appear.
            proceed.Clicked += Proceed_ClickedAsync;
            submit = new Button()
            {
                Text = "Submit",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromHex("#f0ad4e"),
                TextColor = Color.White
            };
            // Submit is only reachable from the question view that Proceed_ClickedAsync builds.
            submit.Clicked += Submit_Clicked;
            // stk to stk7 each pair a question label with its switch, in the same order as s1 to
            // s8.
            stk = new StackLayout()
            {
                Padding = new Thickness(0, 20, 0, 0),
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    p1,s1
                }
            };
            stk1 = new StackLayout()
            {   
                Padding = new Thickness(0, 15, 0, 0),
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    p2,s2
                }
            };

            stk2 = new StackLayout()
            {
                Padding = new Thickness(0, 15, 0, 0),
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    p3,s3
                }
            };
            stk3 = new StackLayout()
            {
                Padding = new Thickness(0, 15, 0, 0),
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    p4,s4
                }
            };
            stk4 = new StackLayout()
            {
                Padding = new Thickness(0, 15, 0, 0),
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    p5,s5
                }
            };
            stk5 = new StackLayout()
            {
                Padding = new Thickness(0, 15, 0, 0),
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    p6,s6
                }
            };
            stk6 = new StackLayout()
            {
                Padding = new Thickness(0, 15, 0, 0),
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    p7,s7
                }
            };
            // The larger bottom padding on the last row separates it from the Submit button.
            stk7 = new StackLayout()
            {
                Padding = new Thickness(0, 15, 0, 30),
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    p8,s8
                }
            };
            // Initial card: the entry form, the hidden package label and Proceed.
            StackLayout tt = new StackLayout()
            {
                BackgroundColor = Color.White,
                Margin = new Thickness(7,7,7,7),
                Padding = new Thickness(20, 20, 20, 20),
                Children =
                {
                    customize,
                    Test_pack_lbl,
                    proceed,
                    
                   
                } 

            };
            scr = new ScrollView()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = tt
            };
            // The first visible content; Proceed_ClickedAsync replaces it with the question view
            // on a successful lookup.
            Content = scr;

            #endregion
            #region-----------------------------------GLobal Custmize Package--------------------------------------
            // Kept invisible; testAsync still appends panel names to it.
            Test1 = new Label()
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                IsVisible = false,
                FontSize = 14
            };
            // tes1Async appends a comma-separated list of panel names here, so its text grows with
            // each response.
            Test2 = new Label()
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                FontSize = 14
            };
            Id1 = new Label()
            {
                IsVisible = false
            };
            Panel = new Label()
            {  
                HorizontalOptions = LayoutOptions.FillAndExpand, 
                FontSize = 20,
                Text = "Customized Package ",
                TextColor = Color.FromHex("#5c92e8"),
                FontAttributes = FontAttributes.Bold
            };
            // tes1Async fills this with the summed test rates as "Rs N/-".
            rate = new Label()
            {

                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontSize = 12,
                Margin = new Thickness(0, 10, 0, 0),
            };
            // testAsync fills this with finalrate, the package rate plus the custom tests' rates.
            rates1 = new Label()
            {

                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontSize = 17,
                Margin = new Thickness(0, 10, 0, 0),
                FontAttributes = FontAttributes.Bold,
            };
            // Precaution, Report and Sample hold fixed text; Report.Text is also the last field of
            // the cart record sent by Add_Clicked1Async.
            Precaution = new Label()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = "10- 12 hrs fasting required",
                FontSize = 14,
            };
            Report = new Label()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = "4 Days",
                FontSize = 14,
            };
            Sample = new Label()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = "Blood and Urine",
                FontSize = 14,
            };
           
            add = new Button()
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                BackgroundColor = Color.FromHex("#f0ad4e"),
                TextColor = Color.White,
               Text= "ADD TO CART"
            };
            // Posts the current package as a cart record and then refreshes the cart total.
            add.Clicked += Add_Clicked1Async;
            // These icon labels draw a glyph from the FontAwesome font family, so that font must
            // be available on each platform for them to render.
            lbl_reporting_icon = new Label()
            {
                FontFamily = "FontAwesome",
                Text = "\uF017",
                FontSize = 20,
               TextColor = Color.FromHex("#5c92e8"),
            };
             lbl_sample_icon = new Label()
            {
                FontFamily = "FontAwesome",
                Text = "\uF043",
                FontSize = 20,
               TextColor = Color.FromHex("#5c92e8"),
            };
            lbl_test_icon = new Label()
            {
                FontFamily = "FontAwesome",
                Text = "\uF016",
                FontSize = 20,
                TextColor = Color.FromHex("#5c92e8"),
                HorizontalOptions = LayoutOptions.Start
            };
            lbl_test_head = new Label()
            {
                Text = "Tests Under Package",
                FontSize = 14,
                TextColor = Color.Gray,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
           
            lbl_info_icon = new Label()
            {
                FontFamily = "FontAwesome",
                Text = "\uF05A",
                FontSize = 20,
               TextColor = Color.FromHex("#5c92e8"),
            };
            stkPanel = new StackLayout()
            {
                Spacing = 20,
                Orientation = StackOrientation.Horizontal,
                Children = { Panel }
            };
           
            t1 = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                Padding=new Thickness(0,0,0,5),
                Children = {lbl_reporting_icon,Report }
            };
            stks1 = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                Children = { t1}
            };
            
            // A 1-unit light gray BoxView used as a divider above the price row.
            box_line = new BoxView()
            {
                WidthRequest=1,
                Color = Color.LightGray,
                HeightRequest=1
               
            };
            stk_lst1 = new StackLayout()
            {
                Padding = new Thickness(0, 10, 0, 0),
                Orientation = StackOrientation.Horizontal,
                Children = { rate }
            };
            stk_lst = new StackLayout()
            {
                Padding = new Thickness(0,10,0,0),
                Orientation = StackOrientation.Horizontal,
                Children = { rates1,add}
            };
            stk_sample = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                Children = {lbl_sample_icon, Sample }
            };
            stk_precaution = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                Children = {lbl_info_icon, Precaution }
            };

            stk_test_heading = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                Children = { lbl_test_icon, lbl_test_head, Test1, Test2 }
            };
            stk_test = new StackLayout()
            {

                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children = {Test1,Test2 }
            };
            lbl_cart_logo = new Label()
            {
                Text = "\uF07A",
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
                Text = "\uF061",
                FontSize = 20,
                FontFamily = "FontAwesome",
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            // Bottom cart bar: icon, "Rs", the running cart total and an arrow.
            stk51 = new StackLayout()
            {
                VerticalOptions = LayoutOptions.End,
                Padding = new Thickness(5, 5, 5, 5),
                Orientation = StackOrientation.Horizontal,
                Children = { lbl_cart_logo, lbl_rupees,lbl_cart_logo_rate,lbl_arrow_next }
            };
            // Wrapper for the cart bar; the tap recognizer added below goes on this wrapper, so a
            // tap anywhere on it opens the cart.
            gtotal = new StackLayout()
            {
                Margin=new Thickness(10,0,10,0),
                Padding=new Thickness(10,0,10,0),
                VerticalOptions = LayoutOptions.End,
                Children = { stk51 }
            };
            // Result card shown after Submit: hidden carriers, heading, sample, precaution, test
            // list, report time, divider and the price row with ADD TO CART.
            view = new StackLayout
            {
                BackgroundColor = Color.White,
                Padding = new Thickness(10, 10, 10, 10),
                Margin=new Thickness(10,10,10,0),
                Children = {Test_pack_lbl,Id1,stkPanel,stk_sample,stk_precaution,stk_test_heading,stk_test,stks1,box_line,stk_lst
            }
        };
            //Go to cart from customized package page
            var tap_go_next_level =new TapGestureRecognizer();
            tap_go_next_level.Tapped += Stck_cart_Click_Tapped;
            // Only the cart bar wrapper gets the tap; the result card itself does not navigate.
            gtotal.GestureRecognizers.Add(tap_go_next_level);
            // GetUserData runs synchronously and sets User_mob before GetUserCart builds its query
            // from it.
            GetUserData();
            GetUserCart();
        }

        /// <summary>
        /// Pushes a new Cart page onto the navigation stack without waiting for the push to finish.
        /// </summary>
        private void Stck_cart_Click_Tapped(object sender, EventArgs e)
        {
            Navigation.PushAsync(new Cart());
        }

        /// <summary>
        /// Reads the local user record through the platform's iMyInterface service and keeps its
        /// mobile, email and name in fields. The first row gives the column positions and each
        /// later row is read at those positions.
        /// </summary>
        private void GetUserData()
        {
            iMyInterface dependency_service_get = DependencyService.Get<iMyInterface>();

            string selectQuery = "Select * from tb_local_user";
            int Name_int = 0;
            int Email_int = 0;
            int Mob_int = 0;

            // For example, header text "Id#C#Name#C#Email#C#Mobile#C#" splits into five parts with
            // an empty last one, and the loop below looks only at the first four.
            string[] data = dependency_service_get.db_data_reader_with_column("Polo.db3", selectQuery).Split(new string[] { "~R~" }, StringSplitOptions.None);
            string[] k1 = data[0].Split(new string[] { "#C#" }, StringSplitOptions.None);

            // Rows run from index 1 to Length-2; the part after the final "~R~" is not read.
            for (int y = 1; y < data.Length - 1; y++)
            {
                string[] k = data[y].Split(new string[] { "#C#" }, StringSplitOptions.None);
                // The last part, the text after the final "#C#", is not compared against the
                // column names.
                for (int i = 0; i < k1.Length - 1; i++)
                {
                    // Id is recognised but its position is not needed.
                    if (k1[i] == "Id")
                    {

                    }
                    else if (k1[i] == "Name")
                    {
                        Name_int = i;
                    }
                    else if (k1[i] == "Email")
                    {
                        Email_int = i;
                    }
                    else if (k1[i] == "Mobile")
                    {
                        Mob_int = i;
                    }
                }
                // A column that is not found leaves its index at 0, so the first column is read
                // instead. With several rows the last one wins, and with none the fields stay
                // null, which string concatenation later turns into empty text.
                User_mob = k[Mob_int];
                User_email = k[Email_int];
                User_name = k[Name_int];
            }
        }

        #region----------------Add to cart---------------------
        /// <summary>
        /// User_* come from GetUserData; all_test_id is set by tes1Async and finalrate by
        /// testAsync, and Add_Clicked1Async reads all of them.
        /// </summary>
        string User_mob, User_email, User_name, all_test_id, finalrate;

        /// <summary>
        /// Sends one cart record built from the package state to the web API with Basic
        /// authentication. On success it refreshes the cart total, and otherwise it shows an alert.
        /// </summary>
        private async void Add_Clicked1Async(object sender, EventArgs e)
        {

            // Fields are joined with "~" in this order: test IDs, the literal package name, price,
            // mobile, email, name and report time. all_test_id is set as soon as tes1Async starts,
            // but finalrate only once testAsync's response has been parsed.
            string cart_values = all_test_id + "~Customized Package~" + finalrate + "~" + User_mob + "~" + User_email + "~" + User_name + "~" + Report.Text;


            HttpClient client = new HttpClient();
            var Username1 = "<API_USER>";
            var Pass1 = "<API_PASSWORD>";
            var pass1 = String.Format("{0}:{1}", Username1, Pass1);
            var usernameandpassbytes1 = System.Text.Encoding.UTF8.GetBytes(pass1);
            // HTTP Basic credentials are the UTF-8 bytes of "user:password" encoded as Base64.
            var credentials = Convert.ToBase64String(usernameandpassbytes1);
            client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", credentials);

            // The procedure name goes in front of the record, separated by "~", in the same format
            // the GET queries use.
            string totals1 = "Tb_Add_To_Cart_Panel_Insert_App" + "~" + cart_values;
            totals1 = totals1.Replace(".", "dot");

            string url = "https://labcart-cms.example/api/polo/Post_Multiple_Data/Tb_Add_To_Cart_Panel_Insert_App";
            // StringContent with no media type is sent as text/plain in UTF-8.
            var content1 = new StringContent(totals1);
            HttpResponseMessage response;
            // Only exceptions thrown by PostAsync, such as a failed connection, are caught here;
            // an HTTP error status is handled below.
            try
            {
                response = await client.PostAsync(url, content1);
            }
            catch (Exception)
            {
                await DisplayAlert("Internet Error", "Please try after some time. Make sure that you have active internet", "Ok");
                return;
            }

            if (response.IsSuccessStatusCode)
            {
                // GetUserCart is async void, so the success alert can appear before the cart total
                // updates.
                GetUserCart();
                await DisplayAlert("SUCCESS", "Added To Cart", "OK");
            }
            else
            {
                await DisplayAlert("Error", "User already exists", "OK");
            }
        }

        /// <summary>
        /// Fetches the user's cart rows by mobile number and shows their summed price in the cart
        /// bar. The constructor calls it without waiting, and Add_Clicked1Async calls it again
        /// after each successful add.
        /// </summary>
        private async void GetUserCart()
        {
            string totals = "Tb_Add_To_Cart_Select_By_Mob_App~" + User_mob;

            clWebService _Login_WebService_ = new clWebService();
            // "GetData_singlevar" matches the single value placed after the procedure name.
            var service_data = _Login_WebService_.GetRest_Async_Main("GetData_singlevar", totals);
            string result = await service_data;

            string Header;
            string message;
            // Characters at positions 1 and 2 hold the status marker, "IE" or "Fa"; a response
            // shorter than three characters makes Substring throw ArgumentOutOfRangeException.
            string check = result.Substring(1, 2);

            if (check == "IE")
            {
                // The text after the first "~" is the error message; these two messages are shown
                // as a connection problem and any other as a general error.
                string IE = result.Split('~')[1];
                if (IE == "An error occurred while sending the request" || IE == "A task was canceled.")
                {
                    Header = "Internet Error";
                    message = "Please try after some time. Make sure that you have active internet";
                    await DisplayAlert(Header, message, "Ok");
                    // Each error path replaces the app's MainPage with MasterBasePage("1"), which
                    // leaves this page entirely.
                    Application.Current.MainPage = new MasterBasePage("1");
                }
                else
                {
                    Header = "Error";
                    message = "Please try after some time";
                    await DisplayAlert(Header, message, "Ok");
                    Application.Current.MainPage = new MasterBasePage("1");
                }
            }
            else if (check == "Fa")
            {
                Header = "Error";
                message = "Please try after some time. Error Text:" + result;
                await DisplayAlert(Header, message, "Ok");
                Application.Current.MainPage = new MasterBasePage("1");
            }
            else if (result.Contains("$$$$"))
            {
                result = result.Replace("$$$$", "");
                scr = new ScrollView();
                Get_Data1(result);

            }
        }

        /// <summary>
        /// Sums the Price column of the cart rows into lbl_cart_logo_rate and returns an empty
        /// list. For example, prices 500 and 750 turn the label from "0" into "500" and then
        /// "1250". A price that is not an integer makes Convert.ToInt32 throw FormatException.
        /// </summary>
        public List<list_data> Get_Data1(string data)
        {
            List<list_data> item_list = new List<list_data>();
            string[] view_data = data.Split(new string[] { "~R~" }, StringSplitOptions.None);
            string[] k = view_data[0].Split(new string[] { "#C#" }, StringSplitOptions.None);

            int Final_rate = 0;
            // The last header part, after the final "#C#", is skipped; if there is no Price
            // column, index 0 is used.
            for (int i = 0; i < k.Length - 1; i++)
            {
                if (k[i] == "Id")
                {

                }
                else if (k[i] == "Item_Id")
                {

                }
                else if (k[i] == "Item_Name")
                {

                }
                else if (k[i] == "Price")
                {
                    Final_rate = i;

                }
            }
            // Reset before summing so a refresh after an add does not count the earlier rows
            // twice.
            lbl_cart_logo_rate.Text = "0";
            for (int y = 1; y < view_data.Length - 1; y++)
            {
                string[] k1 = view_data[y].Split(new string[] { "#C#" }, StringSplitOptions.None);
                lbl_cart_logo_rate.Text = (Convert.ToInt32(lbl_cart_logo_rate.Text) + Convert.ToInt32(k1[Final_rate])).ToString();
            }
            return item_list;
        }
        #endregion

        /// <summary>
        /// Running base package price as integer text. Get_Data adds to it and testAsync reads it.
        /// It is set to "0" only here, so each successful Proceed adds the package rate again.
        /// </summary>
        string pkg_rate = "0";
        #region-------------------------------------Proceed Button clicked-----------------------------------------------
        /// <summary>
        /// Validates name and age, picks a base package ID for the age band, loads it for City_id
        /// and, on success, replaces the page with the question view. Each failure shows one alert
        /// and stops.
        /// </summary>
        private async void Proceed_ClickedAsync(object sender, EventArgs e)
        {


            // Only ASCII digits with no sign, space or decimal point pass, so "-3", "4.5" and "
            // 30" are rejected. A very long digit string still passes and then overflows in
            // Convert.ToInt32.
            Regex digitsOnly = new Regex(@"^[0-9]+$");
            if (name.Text == "" || name.Text == null)
            {
                await DisplayAlert("Error", "Please Enter Name", "Ok");
            }
            else if (age.Text == "" || age.Text == null)
            {
                await DisplayAlert("Error", "Please Enter Age", "Ok");
            }
            else if (!digitsOnly.IsMatch(age.Text))
            {
                await DisplayAlert("Error", "Please Enter Valid Age", "Ok");
                // The invalid age is cleared so the user retypes it.
                age.Text = "";
            }
            else
            {

                lbl_hi.Text = "Hi " + name.Text + ". Please answer the following questions for us to design a package for you";
                int age1 = Convert.ToInt32(age.Text);
                string Test_ids = "";

                // Age bands: up to 15 gives package "8", 16 to 60 gives "3" and over 60 gives "5".
                // Both genders get the same ID in each band, so age 60 gives "3" and age 61 gives
                // "5".
                if (age1 <= 15)
                {
                    Test_ids = "8";
                }
                else if (age1 > 15 && age1 <= 60 && gender.SelectedItem.ToString() == "Male")
                {
                    Test_ids = "3";
                }
                else if (age1 > 15 && age1 <= 60 && gender.SelectedItem.ToString() == "Female")
                {
                    Test_ids = "3";
                }
                else if (age1 > 60 && gender.SelectedItem.ToString() == "Female")
                {
                    Test_ids = "5";
                }
                else if (age1 > 60 && gender.SelectedItem.ToString() == "Male")
                {
                    Test_ids = "5";
                }
                // For age 30 this sends "Tb_Package_Select_By_Id_App~3~" followed by City_id.
                string totals = "Tb_Package_Select_By_Id_App~" + Test_ids + "~" + City_id;
               
                clWebService _Login_WebService_ = new clWebService();
                // "GetData_twovar" matches the two values after the procedure name: the package ID
                // and the city.
                var data = _Login_WebService_.GetRest_Async_Main("GetData_twovar", totals);
                string result = await data;

                string Header;
                string message;
                string check = result.Substring(1, 2);

                if (check == "IE")
                {
                    string IE = result.Split('~')[1];
                    if (IE == "An error occurred while sending the request" || IE == "A task was canceled.")
                    {
                        Header = "Internet Error";
                        message = "Please try after some time. Make sure that you have active internet";
                        await DisplayAlert(Header, message, "Ok");
                        Application.Current.MainPage = new MasterBasePage("1");
                    }
                    else
                    {
                        Header = "Error";
                        message = "Please try after some time";
                        await DisplayAlert(Header, message, "Ok");
                        Application.Current.MainPage = new MasterBasePage("1");
                    }
                }
                else if (check == "Fa")
                {
                    Header = "Error";
                    message = "Please try after some time. Error Text:" + result;
                    await DisplayAlert(Header, message, "Ok");
                    Application.Current.MainPage = new MasterBasePage("1");
                }
                else if (result.Contains("$$$$"))
                {
                    result = result.Replace("$$$$", "");
                    scr = new ScrollView();
                    // Get_Data is called for its side effects of adding to pkg_rate and setting
                    // Test_pack_lbl.Text; its returned list is discarded.
                    Get_Data(result);
                    // Question view: greeting, the eight question rows in switch order and Submit.
                    StackLayout content = new StackLayout()
                    {
                        Margin = new Thickness(10, 10, 10, 10),
                        BackgroundColor = Color.White,
                        Padding = new Thickness(10, 10, 10, 10),
                        Children =
                                    {
                                          lbl_hi,
                                        stk,
                                                        stk1,
                                                        stk2,
                                                        stk3,
                                                        stk4,
                                                        stk5,
                                                        stk6,
                                                        stk7,

                                      submit
                                    }
                    };

                    scr = new ScrollView()
                    {
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        Content = content
                    };
                    Content = scr;
                }
                else
                {
                    // A response with no status marker and no "$$$$" is treated as a failure and
                    // also leaves the page.
                    await DisplayAlert("Error", "Sorry an error occured", "OK");
                    Application.Current.MainPage = new MasterBasePage("1");
                }

            }
           

        }
        #endregion
        #region----------------------------------------Get_Data--------------------------------------------------
        /// <summary>
        /// Parses base package rows into list_data1 items while adding each row's Rate_Package to
        /// pkg_rate and copying Package_Constituent into Test_pack_lbl.
        /// </summary>
        public List<list_data1> Get_Data(string data)
        {
            List<list_data1> item_list = new List<list_data1>();
            string[] view_data = data.Split(new string[] { "~R~" }, StringSplitOptions.None);
            string[] k = view_data[0].Split(new string[] { "#C#" }, StringSplitOptions.None);
            int item_pos = 0;
            int postition_ids = 0;
            int Final_rate = 0;
            // Columns are found by header name; a missing one leaves its index at 0, and the text
            // after the final "#C#" is not examined.
            for (int i = 0; i < k.Length - 1; i++)
            {
                if (k[i] == "Id")
                {
                    item_pos = i;
                }
                else if (k[i] == "Package_Constituent")
                {
                    postition_ids = i;
                }
                else if (k[i] == "Rate_Package")
                {
                    Final_rate = i;
                }
            }


            for (int y = 1; y < view_data.Length - 1; y++)
            {
                string[] k1 = view_data[y].Split(new string[] { "#C#" }, StringSplitOptions.None);
                list_data1 list_data = new list_data1()
                {
                    Id = k1[item_pos],
                    Test_pack = k1[postition_ids]
                };
                item_list.Add(list_data);
                // Overwritten for every row, so with several rows only the last row's constituents
                // go on to Submit_Clicked.
                Test_pack_lbl.Text = k1[postition_ids];
                // For example, with pkg_rate "0" and one row at rate 1200 the result is "1200";
                // pressing Proceed again with the same response gives "2400".
                pkg_rate = (Convert.ToInt32(pkg_rate) + Convert.ToInt32(k1[Final_rate])).ToString();

            }

            return item_list;
        }
        #endregion
        #region----------------------------------------Submit_Button Click-------------------------------------
        /// <summary>
        /// Requires at least one switch on, turns the answers into a deduplicated list of test IDs,
        /// starts both price lookups and shows the result card with the cart bar.
        /// </summary>
        private void Submit_Clicked(object sender, EventArgs e)
        {
            if (s1.IsToggled == false && s2.IsToggled == false && s3.IsToggled == false && s4.IsToggled == false && s5.IsToggled == false && s6.IsToggled == false && s7.IsToggled == false && s8.IsToggled == false)
            {
                // The alert is not awaited, and the page is left unchanged.
                DisplayAlert("Error", "Please select atleast one condition", "Ok");

            }
            else
            {
                var indicator = new ActivityIndicator
                {
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    Color = Color.Black,
                    IsVisible = true,
                    IsRunning = true,
                };
                // The indicator and the "Wait" title stay until the same handler sets the result
                // view and the original title below.
                Content = indicator;

                Title = "Wait";

                #region----------------------------------Conditions & Dates---------------------------------
                // The first question adds the same IDs for every age and gender.
                if (s1.IsToggled == true)
                {
                    Test_Ids += ",2,44,29,436";
                }

                if (s2.IsToggled == true)
                {
                    // The age was already validated by Proceed_ClickedAsync; each later switch
                    // parses it again and adds IDs by age band, and some bands add nothing.
                    int age1 = Convert.ToInt32(age.Text);
                    if (age1 <= 15)
                    {
                        Test_Ids += ",457,459,333,235,483,527,244";
                    }
                    else if (age1 > 15 && age1 <= 60 && gender.SelectedItem.ToString() == "Male")
                    {
                        Test_Ids += "";
                    }
                    else if (age1 > 15 && age1 <= 60 && gender.SelectedItem.ToString() == "Female")
                    {
                        Test_Ids += "";
                    }
                    else if (age1 > 60 && gender.SelectedItem.ToString() == "Male")
                    {
                        Test_Ids += ",244";
                    }
                    else if (age1 > 60 && gender.SelectedItem.ToString() == "Female")
                    {
                        Test_Ids += ",244";
                    }
                }
                if (s3.IsToggled == true)
                {

                    int age1 = Convert.ToInt32(age.Text);
                    if (age1 <= 15)
                    {
                        Test_Ids += ",256,274,356,372,404";
                    }
                    else if (age1 > 15 && age1 <= 60 && gender.SelectedItem.ToString() == "Male")
                    {
                        Test_Ids += ",372";
                    }
                    else if (age1 > 15 && age1 <= 60 && gender.SelectedItem.ToString() == "Female")
                    {
                        Test_Ids += ",372";
                    }
                    else if (age1 > 60 && gender.SelectedItem.ToString() == "Male")
                    {
                        Test_Ids += ",372";
                    }
                    else if (age1 > 60 && gender.SelectedItem.ToString() == "Female")
                    {
                        Test_Ids += ",372";
                    }
                }
                if (s4.IsToggled == true)
                {
                    int age1 = Convert.ToInt32(age.Text);
                    if (age1 <= 15)
                    {
                        Test_Ids += ",22";
                    }
                    else if (age1 > 15 && age1 <= 60 && gender.SelectedItem.ToString() == "Male")
                    {
                        Test_Ids += ",22";
                    }
                    else if (age1 > 15 && age1 <= 60 && gender.SelectedItem.ToString() == "Female")
                    {
                        Test_Ids += ",22";
                    }
                    else if (age1 > 60 && gender.SelectedItem.ToString() == "Male")
                    {
                        Test_Ids += ",22";
                    }
                    else if (age1 > 60 && gender.SelectedItem.ToString() == "Female")
                    {
                        Test_Ids += ",22";
                    }
                }
                if (s5.IsToggled == true)
                {
                    int age1 = Convert.ToInt32(age.Text);
                    if (age1 <= 15)
                    {
                        Test_Ids += ",459,457";
                    }
                    else if (age1 > 15 && age1 <= 60 && gender.SelectedItem.ToString() == "Male")
                    {
                        Test_Ids += "";
                    }
                    else if (age1 > 15 && age1 <= 60 && gender.SelectedItem.ToString() == "Female")
                    {
                        Test_Ids += "";
                    }
                    else if (age1 > 60 && gender.SelectedItem.ToString() == "Male")
                    {
                        Test_Ids += "";
                    }
                    else if (age1 > 60 && gender.SelectedItem.ToString() == "Female")
                    {
                        Test_Ids += "";
                    }
                }
                if (s6.IsToggled == true)
                {
                    int age1 = Convert.ToInt32(age.Text);
                    if (age1 <= 15)
                    {
                        Test_Ids += ",459,457";
                    }
                    else if (age1 > 15 && age1 <= 60 && gender.SelectedItem.ToString() == "Male")
                    {
                        Test_Ids += "";
                    }
                    else if (age1 > 15 && age1 <= 60 && gender.SelectedItem.ToString() == "Female")
                    {
                        Test_Ids += "";
                    }
                    else if (age1 > 60 && gender.SelectedItem.ToString() == "Male")
                    {
                        Test_Ids += "";
                    }
                    else if (age1 > 60 && gender.SelectedItem.ToString() == "Female")
                    {
                        Test_Ids += "";
                    }
                }
                if (s7.IsToggled == true)
                {
                    int age1 = Convert.ToInt32(age.Text);
                    if (age1 <= 15)
                    {
                        Test_Ids += ",124";
                    }
                    else if (age1 > 15 && age1 <= 60 && gender.SelectedItem.ToString() == "Male")
                    {
                        Test_Ids += ",124";
                    }
                    else if (age1 > 15 && age1 <= 60 && gender.SelectedItem.ToString() == "Female")
                    {
                        Test_Ids += ",124";
                    }
                    else if (age1 > 60 && gender.SelectedItem.ToString() == "Male")
                    {
                        Test_Ids += ",124";
                    }
                    else if (age1 > 60 && gender.SelectedItem.ToString() == "Female")
                    {
                        Test_Ids += ",124";
                    }
                }
                if (s8.IsToggled == true)
                {
                    int age1 = Convert.ToInt32(age.Text);
                    if (age1 <= 15)
                    {
                        Test_Ids += "";
                    }
                    else if (age1 > 15 && age1 <= 60 && gender.SelectedItem.ToString() == "Male")
                    {
                        Test_Ids += ",129,358,301";
                    }
                    else if (age1 > 15 && age1 <= 60 && gender.SelectedItem.ToString() == "Female")
                    {
                        Test_Ids += ",129,358,301";
                    }
                    else if (age1 > 60 && gender.SelectedItem.ToString() == "Male")
                    {
                        Test_Ids += ",129,358,301";
                    }
                    else if (age1 > 60 && gender.SelectedItem.ToString() == "Female")
                    {
                        Test_Ids += ",129,358,301";
                    }
                }

                #endregion
                // For example, s5 and s6 on at age 10, starting from null, give
                // ",459,457,459,457". Splitting yields an empty first part followed by the IDs,
                // and Distinct keeps the first of each, so the joined result is ",459,457".
                List<string> distinct_ids = Test_Ids.Split(',').ToList().Distinct().ToList();
                Test_Ids = string.Join(",", distinct_ids);
                // Both lookups are async void and start without being awaited, so they run at the
                // same time and fill their labels whenever their responses arrive.
                testAsync(Test_Ids);
                // The base package constituents from Get_Data are passed along so that the cart
                // record covers the custom tests and the package together.
                tes1Async(Test_Ids, Test_pack_lbl.Text);
                scr = new ScrollView();

                Title = "Customize My Package";
                // Result page: the result card with the cart bar below it.
                StackLayout tt = new StackLayout
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Children = { view, gtotal }
                };
                scr = new ScrollView()
                {
                    Content = tt
                };
               
                Content = scr;
            }
        }
        #endregion
        #region---------------------------------Webservice to get data test wise---------------------------------


        /// <summary>
        /// Looks up the custom tests plus the base package constituents, appends their panel names
        /// to Test2 and shows their summed rate in the rate label. It also sets all_test_id for
        /// Add_Clicked1Async.
        /// </summary>
        private async void tes1Async(string Test_Ids1, string Test_packs)
        {
            // all_test_id is assigned before the first await, so it is already set when
            // Submit_Clicked continues, for example ",2,44,29,436" + "," + the constituent text.
            all_test_id = Test_Ids1 + "," + Test_packs;
            string totals = "Tb_Tests_Select_By_Id_App_Tstonly~" + all_test_id + "~" + City_id;

            clWebService _Login_WebService_ = new clWebService();
            var data =  _Login_WebService_.GetRest_Async_Main("GetData_twovar", totals);
            string result = await data;

            string Header;
            string message;
            string check = result.Substring(1, 2);

            if (check == "IE")
            {
                string IE = result.Split('~')[1];
                if (IE == "An error occurred while sending the request" || IE == "A task was canceled.")
                {
                    Header = "Internet Error";
                    message = "Please try after some time. Make sure that you have active internet";
                    await DisplayAlert(Header, message, "Ok");
                    Application.Current.MainPage = new MasterBasePage("1");
                }
                else
                {
                    Header = "Error";
                    message = "Please try after some time";
                    await DisplayAlert(Header, message, "Ok");
                    Application.Current.MainPage = new MasterBasePage("1");
                }
            }
            else if (check == "Fa")
            {
                Header = "Error";
                message = "Please try after some time. Error Text:" + result;
                await DisplayAlert(Header, message, "Ok");
                Application.Current.MainPage = new MasterBasePage("1");
            }
            else if (result.Contains("$$$$"))
            {
                result = result.Replace("$$$$", "");
                scr = new ScrollView();
                string[] test = result.Split(new string[] { "~R~" }, StringSplitOptions.None);
                string[] k = test[0].Split(new string[] { "#C#" }, StringSplitOptions.None);
                int panel = 0;
                int rate = 0;

                int FinalRate = 0;
                // Panel_Name and Rate_Test positions come from the header row; Id is matched but
                // not used.
                for (int i = 0; i < k.Length - 1; i++)
                {
                    if (k[i] == "Panel_Name")
                    {
                        panel = i;
                    }
                    else if (k[i] == "Id")
                    {

                    }
                    else if (k[i] == "Rate_Test")
                    {
                        rate = i;
                    }
                }
                for (int y = 1; y < test.Length - 1; y++)
                {
                    string[] k1 = test[y].Split(new string[] { "#C#" }, StringSplitOptions.None);

                    // Panel's text is set to "Customized Package " in the constructor, so here
                    // each name is added with a ", " prefix.
                    if (Panel.Text == "")
                    {
                        Test2.Text += k1[panel];
                    }
                    else
                    {
                        Test2.Text += ", " + k1[panel];
                    }
                    // For example, rows at 300 and 450 sum to 750, shown as "Rs 750/-".
                    FinalRate += Convert.ToInt32(k1[rate]);
                }
                // this.rate names the label field, because the local int rate holds the column
                // index.
                this.rate.Text = "Rs " + FinalRate.ToString() + "/-";


            }
            else
            {
                await DisplayAlert("Error", "Sorry an error occured", "OK");
                Application.Current.MainPage = new MasterBasePage("1");
            }

        }
        /// <summary>
        /// Looks up only the custom test IDs, appends their panel names to the hidden Test1 label
        /// and sets finalrate to pkg_rate plus their rates, which is the price used by the cart.
        /// </summary>
        private async void testAsync(string Test_Ids1)
        {
            // The package constituents are left out here, so the package is priced once through
            // pkg_rate.
            string totals = "Tb_Tests_Select_By_Id_App_Tstonly~" + Test_Ids1 + "~" + City_id;

            clWebService _Login_WebService_ = new clWebService();
            var data =  _Login_WebService_.GetRest_Async_Main("GetData_twovar", totals);
            string result = await data;

            string Header;
            string message;
            string check = result.Substring(1, 2);

            if (check == "IE")
            {
                string IE = result.Split('~')[1];
                if (IE == "An error occurred while sending the request" || IE == "A task was canceled.")
                {
                    Header = "Internet Error";
                    message = "Please try after some time. Make sure that you have active internet";
                    await DisplayAlert(Header, message, "Ok");
                    Application.Current.MainPage = new MasterBasePage("1");
                }
                else
                {
                    Header = "Error";
                    message = "Please try after some time";
                    await DisplayAlert(Header, message, "Ok");
                    Application.Current.MainPage = new MasterBasePage("1");
                }
            }
            else if (check == "Fa")
            {
                Header = "Error";
                message = "Please try after some time. Error Text:" + result;
                await DisplayAlert(Header, message, "Ok");
                Application.Current.MainPage = new MasterBasePage("1");
            }
            else if (result.Contains("$$$$"))
            {
                result = result.Replace("$$$$", "");
                scr = new ScrollView();
                string[] test = result.Split(new string[] { "~R~" }, StringSplitOptions.None);
                string[] k = test[0].Split(new string[] { "#C#" }, StringSplitOptions.None);
                int panel = 0;
                int rate = 0;

                int FinalRate = 0;
                for (int i = 0; i < k.Length - 1; i++)
                {
                    if (k[i] == "Panel_Name")
                    {
                        panel = i;
                    }
                    else if (k[i] == "Rate_Test")
                    {
                        rate = i;
                    }
                }
                for (int y = 1; y < test.Length - 1; y++)
                {
                    string[] k1 = test[y].Split(new string[] { "#C#" }, StringSplitOptions.None);

                    // Because Panel's text is non-empty, the else branch runs, and that is where
                    // each row's rate is added.
                    if (Panel.Text == "")
                    {
                        Test1.Text += k1[panel];
                    }
                    else
                    {
                        Test1.Text += ", " + k1[panel];
                        FinalRate += Convert.ToInt32(k1[rate]);
                    }
                    // Recomputed after every row, so the value after the last row counts all of
                    // them. For example, pkg_rate "1200" with rows at 300 and 450 gives 1500 and
                    // then 1950, shown as "Rs 1950/-". With no data rows, finalrate is not set
                    // here.
                    finalrate = (Convert.ToInt32(pkg_rate) + FinalRate).ToString();
                    rates1.Text = "Rs " + finalrate + "/-";
                }

            }
            else
            {
                // A response with no status marker and no "$$$$" prices the package alone at
                // pkg_rate, with no alert.
                finalrate = Convert.ToInt32(pkg_rate).ToString();
                rates1.Text = "Rs " + finalrate + "/-";
            }
           
        }


        #endregion
        #endregion
    }
}
