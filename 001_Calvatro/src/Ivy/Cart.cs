/*
 * Shows the user's cart as a list with sub-total, discount and total, and lets the user remove
 * items, apply or cancel a coupon, add more tests or check out. The constructor first reads the
 * city and user rows from the local Polo.db3 tables, because every cart query is built from the
 * mobile number and city id those reads store in fields. Server replies are strings: "IE" or "Fa"
 * in characters 1–2 lead to error alerts, "$$$$" marks data, and data is a header row then value
 * rows split by "~R~", with columns split by "#C#". Each parser finds its columns by name in the
 * header row. Coupon handling chains Btn_coupon_ClickedAsync, CheckAppliedCouponCodeAsync and
 * GetUserCartWithDiscount, which pass state to each other through fields.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Calvatro.Ivy
{
    /// <summary>
    /// Cart page. Each cart load swaps Content for a spinner, then rebuilds the same shared
    /// lv_List, gtotal and stk1 views into a new StackLayout, so those views are created once in
    /// the constructor and reused on every refresh.
    /// </summary>
    public class Cart : ContentPage
    {
        /// <summary>
        /// One cart row bound to the list template. Every value is kept as display text, including
        /// Rate, which is already formatted as "Rs &lt;price&gt;/-".
        /// </summary>
        public class list_data
        {
            public string Id { get; set; }
            public string Test { get; set; }
            public string Report { get; set; }
            public string Username { get; set; }
            public string Rate { get; set; }
            /// <summary>
            /// Packed value used as the Remove button's CommandParameter:
            /// Id~Item_Id~Temp1~mobile~email~name~email, joined with '~'. Add_ClickedAsync splits
            /// it on '~' by position, so the order of these parts must not change.
            /// </summary>
            public string delete { get; set; }

        }
        BoxView box_line;
        /// <summary>
        /// These label fields are reassigned every time the DataTemplate builds a cell, so after
        /// the list renders they point only at the most recently created cell's views.
        /// </summary>
        Label Test, Id, Panel, rate, Precaution, Report, Sample;
        Label lbl_del, lbl_User_icon, lbl_Username_text;
        Button btn_del;
        StackLayout t1, stks, stk1, stk_main, username_sec, stk5, stk6, stk7, gtotal, report_sec;
        Button proceed, add_btn;
        Label sub, lbl_discount, total, sub1, txt_discount, total1;
        /// <summary>
        /// User values filled by GetUserData from tb_local_user. Usr_mob is the key for the cart,
        /// count and coupon-usage queries.
        /// </summary>
        string Usr_mob, Usr_email, Usr_name;
        Label lbl_reporting_icon, lbl_report_text;
        /// <summary>
        /// Amounts and discount percentages are held as strings. Add_ClickedAsync resets the rate
        /// and discount-value fields to "0" after a successful delete.
        /// </summary>
        string Test_Rates = "0", Package_Rates = "0", Test_Discount, Package_Discount, Test_Discount_Val, Package_Discount_Val, Total_Discount = "0", Total = "0";
        /// <summary>
        /// Set by DefaultCitySelect. City_ids is appended to the cart and discount queries.
        /// </summary>
        string City, City_ids;
        Entry entry_coupon;
        Button btn_coupon;
        StackLayout stk_coupon;
        ScrollView scr;
        ListView lv_List;
        /// <summary>
        /// Filled from the coupon lookup's Usage_Type and Coupon columns. They start as "no", and
        /// they keep their earlier values when a lookup reply has no data rows.
        /// </summary>
        string usetype = "no", couponcode = "no";
        /// <summary>
        /// True when the applied-coupon check for this mobile number returned data. Combined with
        /// usetype "onetime", it rejects the coupon.
        /// </summary>
        bool CouponFlag;
        /// <summary>
        /// Last "cnt" value from the count query in Proceed_ClickedAsync. It stays null if that
        /// reply had no data rows, and null does not equal "0".
        /// </summary>
        string count_cart;

        /// <summary>
        /// Values from tb_local_OrderTable, filled by check_O_Id. User_Oid is what the item-delete
        /// request sends in several positions.
        /// </summary>
        string User_mob, User_Oid, User_email, usr_name;

        /// <summary>
        /// Builds the page. Order matters: the city and user reads must run before GetUserCart,
        /// because that method composes its query from City_ids and Usr_mob at once.
        /// </summary>
        public Cart()
        {
            Title = "Cart";
            BackgroundColor = Color.FromHex("#f2f2f2");
            DefaultCitySelect();
            GetUserData();
            // GetUserCart is async void and is not awaited. It puts up the spinner now and resumes
            // after its web call. When it resumes, it uses lv_List, gtotal and stk1, which this
            // constructor assigns further down.
            GetUserCart();
            // Template for each cart cell. Layout, top to bottom: hidden Id, item name, reporting
            // row (clock icon, label, bound Report), bound Username, 1-pixel spacer, then rate
            // with the Remove button on the right.
            DataTemplate dataTemplate = new DataTemplate(() =>
            {
                Test = new Label();
                Test.SetBinding(Label.TextProperty, "Test");
                Test.HorizontalOptions = LayoutOptions.StartAndExpand;
                Test.FontSize = 20;
                Test.TextColor = Color.FromHex("#5c92e8");
                Test.FontAttributes = FontAttributes.Bold;

                Id = new Label();
                Id.SetBinding(Label.TextProperty, "Id");
                Id.IsVisible = false;
                Panel = new Label();
                Panel.SetBinding(Label.TextProperty, "Panel");
                Panel.HorizontalOptions = LayoutOptions.StartAndExpand;
                Panel.FontSize = 14;
                rate = new Label();
                rate.SetBinding(Label.TextProperty, "Rate");
                rate.HorizontalOptions = LayoutOptions.StartAndExpand;
                rate.FontSize = 17;
                rate.Margin = new Thickness(0, 7, 0, 0);
                Precaution = new Label();
                Precaution.SetBinding(Label.TextProperty, "Precaution");
                Precaution.HorizontalOptions = LayoutOptions.FillAndExpand;
                Precaution.FontSize = 14;
                Report = new Label();
                Report.SetBinding(Label.TextProperty, "Report");
                Report.HorizontalOptions = LayoutOptions.Center;
                Report.FontSize = 14;
                Sample = new Label();
                Sample.SetBinding(Label.TextProperty, "Sample");
                Sample.HorizontalOptions = LayoutOptions.FillAndExpand;
                Sample.FontSize = 14;

                btn_del = new Button();
                // The Remove button carries the row's packed delete string, which Add_ClickedAsync
                // reads back from the sender's CommandParameter.
                btn_del.SetBinding(Button.CommandParameterProperty, "delete");
                btn_del.HorizontalOptions = LayoutOptions.EndAndExpand;
                btn_del.BackgroundColor = Color.Transparent;
                btn_del.TextColor = Color.Gray;
                btn_del.FontSize = 10;
                btn_del.HeightRequest = 35;
                btn_del.Text = "Remove";
                btn_del.Margin = new Thickness(0, 0, 0, 0);
                // Every cell's Remove button shares the same handler. The clicked row is told
                // apart only by the bound CommandParameter.
                btn_del.Clicked += Add_ClickedAsync;
                box_line = new BoxView
                {
                    WidthRequest = 1,
                    Color = Color.Transparent,
                    HeightRequest = 1,
                };

                stks = new StackLayout { Orientation = StackOrientation.Horizontal };
                stks.Children.Add(Test);
                lbl_reporting_icon = new Label { FontFamily = "FontAwesome", Text = "\uf017", FontSize = 20, TextColor = Color.FromHex("#5c92e8"), HorizontalOptions = LayoutOptions.Start };
                lbl_report_text = new Label { Text = "Reporting TAT ", FontSize = 14, TextColor = Color.Gray, HorizontalOptions = LayoutOptions.Center, FontAttributes = FontAttributes.Bold };
                lbl_User_icon = new Label { FontFamily = "FontAwesome", Text = "\uf007", FontSize = 20, TextColor = Color.FromHex("#5c92e8"), HorizontalOptions = LayoutOptions.Start };
                lbl_Username_text = new Label { FontSize = 14, TextColor = Color.DarkGray, HorizontalOptions = LayoutOptions.Center };
                // Shows the row's Username, which Get_Data sets to a single space when Temp1 is
                // "user", so that text is blank.
                lbl_Username_text.SetBinding(Label.TextProperty, "Username");
                report_sec = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Padding = new Thickness(0, 0, 0, 2),
                };
                report_sec.Children.Add(lbl_reporting_icon);
                report_sec.Children.Add(lbl_report_text);
                report_sec.Children.Add(Report);

                username_sec = new StackLayout { Orientation = StackOrientation.Horizontal, IsVisible = true };
                username_sec.Children.Add(lbl_Username_text);

                t1 = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Padding = new Thickness(0, 1, 0, 0),
                };
                t1.Children.Add(rate);
                t1.Children.Add(btn_del);


                // White card with a top margin of 10, so cards appear separated on the grey page
                // background.
                StackLayout mainStkViews = new StackLayout
                {
                    BackgroundColor = Color.White,
                    Padding = new Thickness(20, 10),
                    Margin = new Thickness(0,10,0,0),
                };

                
                // Id is bound but hidden. It keeps the row id in the cell without showing it.
                mainStkViews.Children.Add(Id);
                mainStkViews.Children.Add(stks);
                mainStkViews.Children.Add(report_sec);
                mainStkViews.Children.Add(username_sec);
                mainStkViews.Children.Add(box_line);
                mainStkViews.Children.Add(t1);
               
                return new ViewCell { View = mainStkViews };
            });

            sub = new Label { Text = "SUB TOTAL", HorizontalOptions = LayoutOptions.StartAndExpand, FontSize = 14 };
            lbl_discount = new Label { Text = "DISCOUNT" , HorizontalOptions = LayoutOptions.StartAndExpand, FontSize = 14 };
            total = new Label { Text = "TOTAL" , HorizontalOptions = LayoutOptions.StartAndExpand, FontSize = 14 };
            // Total values start at "0". Get_Data and Get_Discounted_Data overwrite them as text,
            // and Proceed_ClickedAsync passes that text on to the next page.
            sub1 = new Label { Text = "0", HorizontalOptions = LayoutOptions.EndAndExpand, FontSize = 14 };
            txt_discount = new Label { Text = "0", HorizontalOptions = LayoutOptions.EndAndExpand, FontSize = 14 };
            total1 = new Label { Text = "0", HorizontalOptions = LayoutOptions.EndAndExpand, FontSize = 14 };

            stk5 = new StackLayout { Orientation = StackOrientation.Horizontal };
            stk5.Children.Add(sub);
            stk5.Children.Add(sub1);
            stk6 = new StackLayout { Orientation = StackOrientation.Horizontal };
            stk6.Children.Add(lbl_discount);
            stk6.Children.Add(txt_discount);
            stk7 = new StackLayout { Orientation = StackOrientation.Horizontal };
            stk7.Children.Add(total);
            stk7.Children.Add(total1);

            // Coupon entry. GetUserCartWithDiscount disables it once a discounted cart is shown,
            // and Cancel re-enables it.
            entry_coupon = new Entry { Placeholder = "Have a Coupon ?", HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.White, TextColor = Color.Black, PlaceholderColor = Color.Gray, HorizontalTextAlignment = TextAlignment.Center };
            // The button's Text doubles as state: "Apply" submits the coupon, and "Cancel", set by
            // GetUserCartWithDiscount, clears it.
            btn_coupon = new Button { Text = "Apply", HorizontalOptions = LayoutOptions.End, BackgroundColor = Color.FromHex("#f0ad4e"), TextColor = Color.White };
            btn_coupon.Clicked += Btn_coupon_ClickedAsync;
            stk_coupon = new StackLayout { VerticalOptions=LayoutOptions.EndAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, HeightRequest = 40, Orientation = StackOrientation.Horizontal, Padding = new Thickness(0, 0, 0, 2) };
            stk_coupon.Children.Add(entry_coupon);
            stk_coupon.Children.Add(btn_coupon);
            // Footer block holding the coupon row and the sub-total, discount and total rows. It
            // is re-added under the list on each refresh.
            gtotal = new StackLayout { Padding = new Thickness(10, 0, 10, 0) };
            gtotal.Children.Add(stk_coupon);
            gtotal.Children.Add(stk5);
            gtotal.Children.Add(stk6);
            gtotal.Children.Add(stk7);
            proceed = new Button { Text = "CHECKOUT", HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.FromHex("#f0ad4e"), TextColor = Color.White };
            proceed.Clicked += Proceed_ClickedAsync;
            add_btn = new Button { Text = "ADD MORE TESTS", HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.FromHex("#58cff3"), TextColor = Color.White };
            add_btn.Clicked += Add_btn_Clicked;
            stk1 = new StackLayout { Orientation = StackOrientation.Horizontal, VerticalOptions = LayoutOptions.EndAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, Padding = new Thickness(10, 0, 10, 10) };
            stk1.Children.Add(add_btn);
            stk1.Children.Add(proceed);
            // HasUnevenRows lets each ViewCell take its own measured height, since cards differ,
            // for example in whether the Username row has text.
            lv_List = new ListView
            {
                ItemTemplate = dataTemplate,
                SeparatorColor = Color.FromHex("#9a9a9a"),
                HasUnevenRows = true
            };
            // Clears the selection right away, so tapping a row gives no lasting highlight.
            lv_List.ItemSelected += (sender, e) => {
                // Setting SelectedItem to null raises ItemSelected again with a null item. This
                // return stops that second call.
                if (e.SelectedItem == null) return;
                var data = (list_data)e.SelectedItem;
                ((ListView)sender).SelectedItem = null; // de-select the row
            };

            // The bool result is discarded. The call runs for its side effect of filling User_mob,
            // User_email and User_Oid from the local order table.
            check_O_Id();
        }

        /// <summary>
        /// Reloads the undiscounted cart when the coupon entry loses focus while empty.
        /// </summary>
        private void Entry_coupon_Unfocused(object sender, FocusEventArgs e)
        {
            if (String.IsNullOrEmpty(entry_coupon.Text))
            {
                GetUserCart();
            }
        }

        /// <summary>
        /// Toggles on the button text. "Cancel" restores an editable, empty entry and reloads the
        /// undiscounted cart. Otherwise it validates the entered code with the server and, on a
        /// match, continues to CheckAppliedCouponCodeAsync. The spinner set here stays up until a
        /// later step replaces Content or leaves the page.
        /// </summary>
        private async void Btn_coupon_ClickedAsync(object sender, EventArgs e)
        {
            if (btn_coupon.Text == "Cancel")
            {
                entry_coupon.IsEnabled = true;
                entry_coupon.Text = string.Empty;
                btn_coupon.Text = "Apply";
                GetUserCart();
            }
            else
            {
                // An empty or null entry only raises an alert. No request is sent and the page
                // content is left as is.
                if (!String.IsNullOrEmpty(entry_coupon.Text))
                {
                    ActivityIndicator act = new ActivityIndicator { HorizontalOptions = LayoutOptions.CenterAndExpand, Color = Color.Black, IsVisible = true, IsRunning = true };

                    this.Content = act;
                    this.Title = "Wait";

                    // Query string: procedure name and coupon text joined by '~', sent through the
                    // single-variable endpoint.
                    string Main = "Tb_Coupon_Code_Check_App~" + entry_coupon.Text;
                    clWebService obj = new clWebService();
                    Task<string> t = obj.GetRest_Async_Main("GetData_singlevar", Main);
                    string result = await t;
                    // Reads characters at index 1 and 2. The reply must be at least three
                    // characters long, or Substring throws.
                    string sType = result.Substring(1, 2);
                    if (sType == "IE")
                    {
                        // Compares the text after the first '~' with two transport failure
                        // messages to choose between the internet alert and the general one. Both
                        // paths reset the app to MasterBasePage("1").
                        if (result.Split('~')[1] == "An error occurred while sending the request" || result.Split('~')[1] == "A task was canceled.")
                        {
                            await DisplayAlert("Internet Error", "Please try after some time. Make sure that you have active internet", "Ok");
                            Application.Current.MainPage = new MasterBasePage("1");
                        }
                        else
                        {
                            await DisplayAlert("Error", "Please try after some time", "Ok");
                            Application.Current.MainPage = new MasterBasePage("1");
                        }
                    }
                    else if (sType == "Fa")
                    {
                        // Shows the raw reply text to the user and then leaves the cart.
                        await DisplayAlert("Error", "Please try after some time. Error Text:" + result, "Ok");
                        Application.Current.MainPage = new MasterBasePage("1");
                    }
                    else if (result.Contains("$$$$"))
                    {
                        // Strips the marker before splitting, so "$$$$" can't end up inside a
                        // header or value.
                        result = result.Replace("$$$$", "");
                        string[] lines = result.Split(new string[] { "~R~" }, StringSplitOptions.None);
                        string[] split = lines[0].Split(new string[] { "#C#" }, StringSplitOptions.None);
                        // Both indexes default to 0. If a column name is missing from the header,
                        // column 0 is read in its place.
                        int pk_usage_type = 0, pk_coupon = 0;
                        // Stops before the last header cell. With a header
                        // "Usage_Type#C#Coupon#C#", the split gives ["Usage_Type","Coupon",""], so
                        // j runs 0..1 and the empty trailing cell is skipped.
                        for (int j = 0; j < split.Length - 1; j++)
                        {
                            if (split[j] == "Usage_Type")
                            {
                                pk_usage_type = j;
                            }
                            else if (split[j] == "Coupon")
                            {
                                pk_coupon = j;
                            }
                        }
                        // Skips the header (index 0) and the empty piece after the final "~R~".
                        // With several rows, the last row's values are the ones kept.
                        for (int i = 1; i < lines.Length - 1; i++)
                        {
                            string[] field_data = lines[i].Split(new string[] { "#C#" }, StringSplitOptions.None);

                            usetype = field_data[pk_usage_type];
                                couponcode = field_data[pk_coupon];
                        }
                        // Not awaited. This handler returns while the usage check continues, and
                        // that check decides whether the discounted cart is loaded.
                        CheckAppliedCouponCodeAsync();
                    }
                    else
                    {
                        // A reply without "$$$$" is treated as an unknown coupon, and the user is
                        // sent back to the main page.
                        await DisplayAlert("Message", "Invalid Coupon Code", "Ok");
                        Application.Current.MainPage = new MasterBasePage("1");
                    }
                    

                }
                else
                {
                    // A blank code only raises an alert. The button stays "Apply".
                    await DisplayAlert("Alert", "Coupon Code cannot be blank", "Ok");
                }
            }

        }

        /// <summary>
        /// Asks whether this mobile number has already had the entered coupon applied. Any data in
        /// the reply sets CouponFlag. A "onetime" coupon with CouponFlag set is refused; every
        /// other case loads the discounted cart.
        /// </summary>
        private async void CheckAppliedCouponCodeAsync()
        {
            // Two values joined by '~': the coupon text, then Usr_mob. These are sent through the
            // two-variable endpoint.
            string Main = "Tb_User_Discount_Applied_Check_App~" + entry_coupon.Text + "~" + Usr_mob;
            clWebService obj = new clWebService();
            Task<string> t = obj.GetRest_Async_Main("GetData_twovar", Main);
            string result = await t;
            // Same reply check as the other web calls: characters 1–2 pick the error branches.
            string sType = result.Substring(1, 2);
            if (sType == "IE")
            {
                if (result.Split('~')[1] == "An error occurred while sending the request" || result.Split('~')[1] == "A task was canceled.")
                {
                    await DisplayAlert("Internet Error", "Please try after some time. Make sure that you have active internet", "Ok");
                    Application.Current.MainPage = new MasterBasePage("1");
                }
                else
                {
                    await DisplayAlert("Error", "Please try after some time", "Ok");
                    Application.Current.MainPage = new MasterBasePage("1");
                }
            }
            else if (sType == "Fa")
            {
                await DisplayAlert("Error", "Please try after some time. Error Text:" + result, "Ok");
                Application.Current.MainPage = new MasterBasePage("1");
            }
            else
            {
                // Only whether the marker is present matters here. The row contents are not
                // parsed.
                if (result.Contains("$$$$"))
                {
                    result = result.Replace("$$$$", "");
                    CouponFlag = true;
                }
                else
                {
                    CouponFlag = false;
                }

                // usetype comes from the earlier coupon lookup. Example: "onetime" with a prior
                // use shows the new-users-only message. "onetime" without a prior use, or any
                // other usage type, goes on to GetUserCartWithDiscount.
                if (usetype == "onetime")
                {
                    if (CouponFlag == true)
                    {
                        await DisplayAlert("Message", "Invalid Coupon Code. " + couponcode + " works for new users only. Since you have already placed orders, this coupon is not valid for you.", "Ok");
                        Application.Current.MainPage = new MasterBasePage("1");
                    }
                    else
                    {
                        GetUserCartWithDiscount();
                    }
                }
                else
                {
                    GetUserCartWithDiscount();
                }
            }

        }

        /// <summary>
        /// Reads tb_local_CityTable and stores City and City_ids from the last row. With no data
        /// rows, both fields stay null.
        /// </summary>
        private void DefaultCitySelect()
        {

            // Column indexes default to 0, so a missing column name reads column 0.
            int Pk_City = 0, location = 0;
            iMyInterface db_local = DependencyService.Get<iMyInterface>();
            string Main = "Select * from tb_local_CityTable";
            string result = db_local.db_data_reader_with_column("Polo.db3", Main);
            string[] lines = result.Split(new string[] { "~R~" }, StringSplitOptions.None);
            string[] split = lines[0].Split(new string[] { "#C#" }, StringSplitOptions.None);
            // The header indexes are recomputed for every row. The result is the same each time,
            // because the header doesn't change.
            for (int i = 1; i < lines.Length - 1; i++)
            {
                string[] field_data = lines[i].Split(new string[] { "#C#" }, StringSplitOptions.None);

                for (int j = 0; j < split.Length - 1; j++)
                {
                    if (split[j] == "Id")
                    {
                    }
                    else if (split[j] == "City_Name")
                    {
                        Pk_City = j;
                    }
                    else if (split[j] == "City_Id")
                    {
                        location = j;
                    }

                }
                // Each row overwrites both fields, so the last row in the table decides the city.
                City_ids = field_data[location];
                City = field_data[Pk_City];
            }
        }

        /// <summary>
        /// Checkout. It asks the server for the cart count for Usr_mob. A count of "0" replaces the
        /// app root with a NavigationPage on Collection. Any other value, including null when no
        /// rows came back, pushes Book_Me. Both receive the current sub-total, discount, total and
        /// coupon texts. Afterwards the cart layout is rebuilt in place of the spinner, so the page
        /// is intact when the user navigates back.
        /// </summary>
        private async void Proceed_ClickedAsync(object sender, EventArgs e)
        {
            ActivityIndicator act = new ActivityIndicator { HorizontalOptions = LayoutOptions.CenterAndExpand, Color = Color.Black, IsVisible = true, IsRunning = true };

            this.Content = act;
            this.Title = "Wait";

            // Count query keyed only by the mobile number, not by city.
            string Main = "Tb_Add_To_Cart_count_By_Mob_App~" + Usr_mob;
            clWebService obj = new clWebService();
            Task<string> t = obj.GetRest_Async_Main("GetData_singlevar", Main);
            string result = await t;
            string sType = result.Substring(1, 2);
            if (sType == "IE")
            {
                if (result.Split('~')[1] == "An error occurred while sending the request" || result.Split('~')[1] == "A task was canceled.")
                {
                    await DisplayAlert("Internet Error", "Please try after some time. Make sure that you have active internet", "Ok");
                    Application.Current.MainPage = new MasterBasePage("1");
                }
                else
                {
                    await DisplayAlert("Error", "Please try after some time", "Ok");
                    Application.Current.MainPage = new MasterBasePage("1");
                }
            }
            else if (sType == "Fa")
            {
                await DisplayAlert("Error", "Please try after some time. Error Text:" + result, "Ok");
                Application.Current.MainPage = new MasterBasePage("1");
            }
            else if (result.Contains("$$$$"))
            {
                result = result.Replace("$$$$", "");
                // This new ScrollView is assigned to the field but not added to the page.
                scr = new ScrollView();
                string[] lines = result.Split(new string[] { "~R~" }, StringSplitOptions.None);
                string[] split = lines[0].Split(new string[] { "#C#" }, StringSplitOptions.None);
                // Defaults to column 0 if no "cnt" header is present.
                int cnt=0;
                for (int j = 0; j < split.Length - 1; j++)
                {
                    if (split[j] == "cnt")
                    {
                        cnt = j;
                    }
                    
                }
                // Keeps the last row's count, as a string.
                for (int i = 1; i < lines.Length - 1; i++)
                {
                    string[] field_data = lines[i].Split(new string[] { "#C#" }, StringSplitOptions.None);

                    count_cart = field_data[cnt];
                    
                }
                // When no discount is shown, the coupon text is cleared so that no coupon code is
                // passed on.
                if (txt_discount.Text == "0")
                {
                    entry_coupon.Text = string.Empty;
                }
                if (count_cart == "0")
                {
                    // Replaces the whole app root with a new navigation stack. The two pushed
                    // pages get only the displayed amount strings, not the cart rows.
                    Application.Current.MainPage = new NavigationPage(new Collection("", "", "", sub1.Text, txt_discount.Text, total1.Text, entry_coupon.Text));
                }
                else
                {
                    // Pushes onto this page's navigation stack. Execution continues after the push
                    // completes, and the code below then restores the cart layout.
                    await Navigation.PushAsync(new Book_Me(sub1.Text, txt_discount.Text, total1.Text, entry_coupon.Text));
                }

                Title = "Cart";
                StackLayout stackLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };

                stackLayout.Children.Add(lv_List);
                stackLayout.Children.Add(gtotal);
                stackLayout.Children.Add(stk1);
                this.Content = stackLayout;
            }
            else
            {
                // A count reply without "$$$$" is reported as an empty cart.
                await DisplayAlert("Message", "Your cart is Empty", "Ok");
                Application.Current.MainPage = new MasterBasePage("1");
            }
        }

        /// <summary>
        /// Replaces the app root with MasterBasePage("1"), leaving the cart.
        /// </summary>
        private void Add_btn_Clicked(object sender, EventArgs e)
        {
            Application.Current.MainPage = new MasterBasePage("1");
        }

        /// <summary>
        /// Reads tb_local_user and stores Usr_mob, Usr_email and Usr_name from the last row. With
        /// no rows they stay null, and the cart queries then carry an empty value in that position.
        /// </summary>
        private void GetUserData()
        {
            iMyInterface db_local = DependencyService.Get<iMyInterface>();
            string Main = "Select * from tb_local_user";
            // Indexes default to 0, so a missing column name reads column 0.
            int Pk_name = 0, pk_email = 0, pk_mob = 0;

            string result = db_local.db_data_reader_with_column("Polo.db3", Main);
            string[] lines = result.Split(new string[] { "~R~" }, StringSplitOptions.None);
            string[] split = lines[0].Split(new string[] { "#C#" }, StringSplitOptions.None);
            // Row loop over the data rows. The index bounds skip the header and the empty trailing
            // piece.
            for (int i = 1; i < lines.Length - 1; i++)
            {
                string[] field_data = lines[i].Split(new string[] { "#C#" }, StringSplitOptions.None);
                for (int j = 0; j < split.Length - 1; j++)
                {
                    if (split[j] == "Id")
                    {
                    }
                    else if (split[j] == "Name")
                    {
                        Pk_name = j;
                    }
                    else if (split[j] == "Email")
                    {
                        pk_email = j;
                    }
                    else if (split[j] == "Mobile")
                    {
                        pk_mob = j;
                    }
                }
                // Each row overwrites these, so the last row wins.
                Usr_mob = field_data[pk_mob];
                Usr_email = field_data[pk_email];
                Usr_name = field_data[Pk_name];
            }
        }


        /// <summary>
        /// Returns true only when the header has an "Id" column and there is at least one data row,
        /// because the flag is set inside the row loop. It also copies mobile, email and O_Id from
        /// the last row into the User_ fields.
        /// </summary>
        private bool check_O_Id()
        {

            iMyInterface db_local = DependencyService.Get<iMyInterface>();

            // Flag kept as a string: "1" means an "Id" column was seen while a data row was being
            // processed.
            string flag = "0";
            int Pk_O_Id = 0, pk_email = 0, pk_mob = 0;
            string Main = "Select * from tb_local_OrderTable";

            string result = db_local.db_data_reader_with_column("Polo.db3", Main);
            string[] lines = result.Split(new string[] { "~R~" }, StringSplitOptions.None);
            string[] split = lines[0].Split(new string[] { "#C#" }, StringSplitOptions.None);
            // With no data rows this loop does not run, so the flag stays "0" and the method
            // returns false.
            for (int i = 1; i < lines.Length - 1; i++)
            {
                string[] field_data = lines[i].Split(new string[] { "#C#" }, StringSplitOptions.None);
                for (int j = 0; j < split.Length - 1; j++)
                {
                    if (split[j] == "Id")
                    {
                        // The flag depends only on the header, but it is set only once a data row
                        // is present.
                        flag = "1";
                    }
                    else if (split[j] == "O_Id")
                    {
                        Pk_O_Id = j;
                    }
                    else if (split[j] == "Email")
                    {
                        pk_email = j;
                    }
                    else if (split[j] == "Mobile")
                    {
                        pk_mob = j;
                    }
                }
                // The last row's values remain. These feed Add_ClickedAsync's item-delete request.
                User_mob = field_data[pk_mob];
                User_email = field_data[pk_email];
                User_Oid = field_data[Pk_O_Id];
            }
            if (flag == "1")
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Loads the cart without any coupon. It shows the spinner, queries by Usr_mob and
        /// City_ids, fills lv_List through Get_Data (which also sets the totals), then rebuilds the
        /// page. Constructor, Cancel, the empty-entry handler and both delete branches call it,
        /// each without awaiting.
        /// </summary>
        private async void GetUserCart()
        {
            // Content is swapped for the spinner before the first await, so it appears at once.
            // Title shows "Wait" until the reload finishes.
            ActivityIndicator act = new ActivityIndicator { HorizontalOptions = LayoutOptions.CenterAndExpand, Color = Color.Black, IsVisible = true, IsRunning = true };

            this.Content = act;
            this.Title = "Wait";

            // Two values: mobile number, then city id. Both come from the local reads done in the
            // constructor.
            string Main = "Tb_Add_To_Cart_Select_By_Mob_App1_No_Discount~" + Usr_mob + "~" + City_ids;
            clWebService obj = new clWebService();
            Task<string> t = obj.GetRest_Async_Main("GetData_twovar", Main);
            string result = await t;
            string sType = result.Substring(1, 2);
            if (sType == "IE")
            {
                if (result.Split('~')[1] == "An error occurred while sending the request" || result.Split('~')[1] == "A task was canceled.")
                {
                    await DisplayAlert("Internet Error", "Please try after some time. Make sure that you have active internet", "Ok");
                    Application.Current.MainPage = new MasterBasePage("1");
                }
                else
                {
                    await DisplayAlert("Error", "Please try after some time", "Ok");
                    Application.Current.MainPage = new MasterBasePage("1");
                }
            }
            else if (sType == "Fa")
            {
                await DisplayAlert("Error", "Please try after some time. Error Text:" + result, "Ok");
                Application.Current.MainPage = new MasterBasePage("1");
            }
            else if (result.Contains("$$$$"))
            {
                // Strips the marker so that Get_Data sees only the header and rows.
                result = result.Replace("$$$$", "");
                scr = new ScrollView();
                // Get_Data also writes sub1, txt_discount and total1 as it parses, so the footer
                // totals are updated together with the list.
                lv_List.ItemsSource = Get_Data(result);
                Title = "Cart";
                StackLayout stackLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                
                stackLayout.Children.Add(lv_List);
                stackLayout.Children.Add(gtotal);
                stackLayout.Children.Add(stk1);
                this.Content = stackLayout;
            }
            else
            {
                // A reply without "$$$$" means no cart rows. The user is returned to the main
                // page.
                await DisplayAlert("Message", "Your Cart is Empty", "Ok");
                Application.Current.MainPage = new MasterBasePage("1");
            }
        }

        /// <summary>
        /// Parses an undiscounted cart reply into rows and sums the Price column into sub1.
        /// Discount is fixed at "0", so total equals sub-total. Example: prices "300" and "450"
        /// give sub1 "750", txt_discount "0" and total1 "750".
        /// </summary>
        public List<list_data> Get_Data(string data)
        {
            // The local variable shares the nested type's name. Inside this method, list_data in
            // the object initializer below still refers to the type.
            List<list_data> list_data = new List<list_data>();
            // Example reply: "Id#C#Item_Name#C#~R~7#C#CBC#C#~R~" splits into a header, one row and
            // an empty tail. Only index 1 is treated as data.
            string[] lines = data.Split(new string[] { "~R~" }, StringSplitOptions.None);
            string[] split = lines[0].Split(new string[] { "#C#" }, StringSplitOptions.None);
            // Indexes default to 0, so a missing column reads column 0.
            int Pk_Id = 0, Pk_prcId = 0, Pk_Item_Name = 0, Pk_Rates = 0, Pk_Collection_Charge = 0, pk_temp1 = 0;
            for (int j = 0; j < split.Length - 1; j++)
            {
                if (split[j] == "Id")
                {
                    Pk_Id = j;
                }
                else if (split[j] == "Item_Id")
                {
                    Pk_prcId = j;
                }
                else if (split[j] == "Item_Name")
                {
                    Pk_Item_Name = j;
                }
                else if (split[j] == "Price")
                {
                    Pk_Rates = j;
                }
                else if (split[j] == "Collection_Charge")
                {
                    Pk_Collection_Charge = j;
                }
                else if (split[j] == "Temp1")
                {
                    pk_temp1 = j;
                }
                else if (split[j] == "Total_Price")
                {
                }
                else if (split[j] == "Discount_package")
                {
                }
                else if (split[j] == "Discount_test")
                {
                }
            }
            // Reset before summing, because sub1.Text is itself the accumulator in the loop.
            sub1.Text = "0";
            total1.Text = "0";
            // Data rows only: index 0 is the header, and the last piece after the final "~R~" is
            // skipped.
            for (int i = 1; i < lines.Length - 1; i++)
            {
                string[] field_data = lines[i].Split(new string[] { "#C#" }, StringSplitOptions.None);
                
                // Username is blank (a single space) when Temp1 is "user", and otherwise Temp1
                // upper-cased. Report shows the Collection_Charge column under the reporting
                // label.
                list_data.Add(new list_data()
                {
                    Id = field_data[Pk_Id],
                    Test = field_data[Pk_Item_Name],
                    Rate = "Rs " + field_data[Pk_Rates] + "/-",
                    Username = (field_data[pk_temp1] == "user") ? " " : field_data[pk_temp1].ToUpper(),
                    Report = field_data[Pk_Collection_Charge],
                    delete = field_data[Pk_Id] + "~" + field_data[Pk_prcId] + "~" + field_data[pk_temp1] + "~" + Usr_mob + "~" + Usr_email + "~" + Usr_name + "~" + Usr_email
                });

                sub1.Text = (Convert.ToDouble(sub1.Text) + Convert.ToDouble(field_data[Pk_Rates])).ToString();
            }
            // No coupon in this path, so the total is the sub-total minus zero.
            txt_discount.Text = "0";
            total1.Text = (Convert.ToDouble(sub1.Text) - Convert.ToDouble(txt_discount.Text)).ToString();
            return list_data;
        }

        /// <summary>
        /// Remove handler. It rebuilds the request from the button's packed CommandParameter and
        /// posts it with Basic authorization. The request depends on check_O_Id. When the local
        /// order table has rows, the item-delete procedure is called with Id, Item_Id, Temp1 and
        /// User_Oid. Otherwise the whole packed string goes to the cart-delete procedure. On
        /// success, discount state is reset and the cart reloads without a coupon.
        /// </summary>
        private async void Add_ClickedAsync(object sender, EventArgs e)
        {
            // Calling check_O_Id here also refreshes User_Oid from the order table before it is
            // used below.
            if (check_O_Id() == true)
            {
                var button = (Button)sender;
                // Packed as Id~Item_Id~Temp1~mobile~email~name~email. Parts 0–2 are used in this
                // branch.
                string delete_values = button.CommandParameter.ToString();
                HttpClient httpClient = new HttpClient();
                // The user:password pair is UTF-8 encoded to base64 for the Basic Authorization
                // header.
                var username = $"{"<API_USER>"}:{"<API_PASSWORD>"}";
                var base64String = Convert.ToBase64String(Encoding.UTF8.GetBytes(username));
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(
                   "Basic", base64String);
                // Parts 0, 1 and 2 of the packed value are interleaved with User_Oid, which
                // appears four times.
                string data = "Tb_Add_To_Cart_Item_Delete_By_Pk_App~" + delete_values.Split('~')[0] + "~" + User_Oid + "~" + delete_values.Split('~')[1] + "~" + delete_values.Split('~')[2] + "~" + User_Oid + "~" + User_Oid + "~" + User_Oid;
                data = data.Replace(".", "dot");
                var base64String1 = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(data));


                HttpResponseMessage responseContent;
                // Any exception from PostAsync shows the internet alert and returns without
                // reloading the cart.
                try
                {
                    responseContent = await httpClient.PostAsync("https://cart-cms.example/api/polo/Post_Multiple_Data_Void/Tb_Add_To_Cart_Item_Delete_By_Pk_App", new StringContent(data));
                }
                catch (Exception)
                {
                    await DisplayAlert("Internet Error", "Please try after some time. Make sure that you have active internet", "Ok");
                    return;
                }
                // Only a success status reloads. Any other status shows "No Data Exists" and
                // leaves the list unchanged.
                if (responseContent.IsSuccessStatusCode)
                {
                    // Discount state is zeroed before GetUserCart, which rebuilds the list and
                    // totals without a coupon.
                    txt_discount.Text = "0";
                    Test_Discount_Val = "0";
                    Package_Discount_Val = "0";
                    Test_Rates = "0";
                    Package_Rates = "0";
                    GetUserCart();
                }
                else
                {
                    await DisplayAlert("Error", "No Data Exists", "Ok");
                }
            }
            else
            {
                // Used when the local order table has no rows. The whole packed delete value is
                // sent as is, after the procedure name.
                var button = (Button)sender;
                string delete_values = button.CommandParameter.ToString();
                HttpClient httpClient = new HttpClient();
                var username = $"{"<API_USER>"}:{"<API_PASSWORD>"}";
                var base64String = Convert.ToBase64String(Encoding.UTF8.GetBytes(username));
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(
                   "Basic", base64String);
                // All seven packed parts follow the procedure name, in their original order.
                string data = "Tb_Add_To_Cart_Delete_By_Pk_App~" + delete_values;
                data = data.Replace(".", "dot");
                var base64String1 = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(data));


                HttpResponseMessage responseContent;
                try
                {
                    responseContent = await httpClient.PostAsync("https://cart-cms.example/api/polo/Post_Multiple_Data_Void/Tb_Add_To_Cart_Delete_By_Pk_App", new StringContent(data));
                }
                catch (Exception)
                {
                    await DisplayAlert("Internet Error", "Please try after some time. Make sure that you have active internet", "Ok");
                    return;
                }
                // On a success status, the same reset and reload are done as in the other branch.
                if (responseContent.IsSuccessStatusCode)
                {
                    txt_discount.Text = "0";
                    Test_Discount_Val = "0";
                    Package_Discount_Val = "0";
                    Test_Rates = "0";
                    Package_Rates = "0";
                    GetUserCart();
                   
                }
                else
                {
                    await DisplayAlert("Error", "No Data Exists", "Ok");
                }
            }
        }

        /// <summary>
        /// Loads the cart with the entered coupon. It locks the entry, switches the button to
        /// "Cancel", and fills the list and totals through Get_Discounted_Data. If the resulting
        /// discount text is "0", it tells the user the coupon is not applicable and clears the
        /// entry text. The entry stays locked, so Cancel is the way back.
        /// </summary>
        private async void GetUserCartWithDiscount()
        {
            ActivityIndicator act = new ActivityIndicator { HorizontalOptions = LayoutOptions.CenterAndExpand, Color = Color.Black, IsVisible = true, IsRunning = true };

            this.Content = act;
            this.Title = "Wait";

            // Mobile number and coupon text. Unlike GetUserCart, this query does not include the
            // city id.
            string Main = "Tb_Add_To_Cart_Select_By_Mob_App1_New_Coupon_Apply~" + Usr_mob + "~" + entry_coupon.Text;
            clWebService obj = new clWebService();
            Task<string> t = obj.GetRest_Async_Main("GetData_twovar", Main);
            string result = await t;
            string sType = result.Substring(1, 2);
            if (sType == "IE")
            {
                if (result.Split('~')[1] == "An error occurred while sending the request" || result.Split('~')[1] == "A task was canceled.")
                {
                    await DisplayAlert("Internet Error", "Please try after some time. Make sure that you have active internet", "Ok");
                    Application.Current.MainPage = new MasterBasePage("1");
                }
                else
                {
                    await DisplayAlert("Error", "Please try after some time", "Ok");
                    Application.Current.MainPage = new MasterBasePage("1");
                }
            }
            else if (sType == "Fa")
            {
                await DisplayAlert("Error", "Please try after some time. Error Text:" + result, "Ok");
                Application.Current.MainPage = new MasterBasePage("1");
            }
            else if (result.Contains("$$$$"))
            {
                result = result.Replace("$$$$", "");
                scr = new ScrollView();
                // Get_Discounted_Data sets sub1, txt_discount and total1 from the reply, and these
                // are checked below.
                lv_List.ItemsSource = Get_Discounted_Data(result);
                Title = "Cart";
                // Locked so the code can't be edited while the discounted totals are shown.
                // Btn_coupon_ClickedAsync unlocks it on Cancel.
                entry_coupon.IsEnabled = false;
                btn_coupon.Text = "Cancel";
                StackLayout stackLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };

                stackLayout.Children.Add(lv_List);
                stackLayout.Children.Add(gtotal);
                stackLayout.Children.Add(stk1);
                this.Content = stackLayout;
                // A discount of exactly "0" is treated as the coupon not applying. Clearing the
                // entry also means Proceed will pass no coupon text.
                if (txt_discount.Text == "0")
                {
                    await DisplayAlert("Message", "Coupon Code Not Applicable.", "Ok");
                    entry_coupon.Text = string.Empty;
                }
            }
            else
            {
                await DisplayAlert("Message", "Your Cart is Empty", "Ok");
                Application.Current.MainPage = new MasterBasePage("1");
            }
        }

        /// <summary>
        /// Parses a coupon cart reply. Rows are built as in Get_Data, and sub1 is summed from
        /// Price, but discount and total are copied from the TotalDiscount and Total columns rather
        /// than computed. Example: rows priced 300 and 450, each with TotalDiscount "75" and Total
        /// "675", give sub1 "750", txt_discount "75" and total1 "675".
        /// </summary>
        public List<list_data> Get_Discounted_Data(string data)
        {
            List<list_data> list_data = new List<list_data>();
            string[] lines = data.Split(new string[] { "~R~" }, StringSplitOptions.None);
            string[] split = lines[0].Split(new string[] { "#C#" }, StringSplitOptions.None);
            // Indexes default to 0, so a missing TotalDiscount or Total column reads column 0.
            int Pk_Id = 0, Pk_prcId = 0, Pk_Item_Name = 0, Pk_Rates = 0, Pk_Collection_Charge = 0, pk_temp1 = 0, pk_toatlDisc = 0, pk_total = 0;
            for (int j = 0; j < split.Length - 1; j++)
            {
                if (split[j] == "Id")
                {
                    Pk_Id = j;
                }
                else if (split[j] == "Item_Id")
                {
                    Pk_prcId = j;
                }
                else if (split[j] == "Item_Name")
                {
                    Pk_Item_Name = j;
                }
                else if (split[j] == "Price")
                {
                    Pk_Rates = j;
                }
                else if (split[j] == "Collection_Charge")
                {
                    Pk_Collection_Charge = j;
                }
                else if (split[j] == "Temp1")
                {
                    pk_temp1 = j;
                }
                else if (split[j] == "Total_Price")
                {
                }
                else if (split[j] == "packDiscount")
                {
                }
                else if (split[j] == "testDescount")
                {
                }
                else if (split[j] == "TotalDiscount")
                {
                    pk_toatlDisc = j;
                }
                else if (split[j] == "Total")
                {
                    pk_total = j;
                }
            }
            // txt_discount is not reset here. With no data rows, it keeps its previous text while
            // sub1 and total1 show "0".
            sub1.Text = "0";
            total1.Text = "0";
            // Each data row is parsed in turn. The header and the empty trailing piece are
            // skipped.
            for (int i = 1; i < lines.Length - 1; i++)
            {
                string[] field_data = lines[i].Split(new string[] { "#C#" }, StringSplitOptions.None);

                list_data.Add(new list_data()
                {
                    Id = field_data[Pk_Id],
                    Test = field_data[Pk_Item_Name],
                    Rate = "Rs " + field_data[Pk_Rates] + "/-",
                    Username = (field_data[pk_temp1] == "user") ? " " : field_data[pk_temp1].ToUpper(),
                    Report = field_data[Pk_Collection_Charge],
                    delete = field_data[Pk_Id] + "~" + field_data[Pk_prcId] + "~" + field_data[pk_temp1] + "~" + Usr_mob + "~" + Usr_email + "~" + Usr_name + "~" + Usr_email
                });

                // Same culture-dependent running sum as Get_Data.
                sub1.Text = (Convert.ToDouble(sub1.Text) + Convert.ToDouble(field_data[Pk_Rates])).ToString();
                // Overwritten on every row, so the last row's TotalDiscount and Total are what the
                // footer shows.
                txt_discount.Text = field_data[pk_toatlDisc].ToString();
                total1.Text = field_data[pk_total].ToString();
            }
            return list_data;
        }

        /// <summary>
        /// Fetches discount settings for City_ids and passes them to Get_Discount_Data. It uses the
        /// same reply checks and error navigation as the other web calls.
        /// </summary>
        private async void GetDiscountsAsync()
        {
            // Query keyed only by city id, through the single-variable endpoint.
            string Main = "Tb_Discount_Select_By_Loc_Id_App~" + City_ids;
            clWebService obj = new clWebService();
            Task<string> t = obj.GetRest_Async_Main("GetData_singlevar", Main);
            string result = await t;
            string sType = result.Substring(1, 2);
            if (sType == "IE")
            {
                if (result.Split('~')[1] == "An error occurred while sending the request" || result.Split('~')[1] == "A task was canceled.")
                {
                    await DisplayAlert("Internet Error", "Please try after some time. Make sure that you have active internet", "Ok");
                    Application.Current.MainPage = new MasterBasePage("1");
                }
                else
                {
                    await DisplayAlert("Error", "Please try after some time", "Ok");
                    Application.Current.MainPage = new MasterBasePage("1");
                }
            }
            else if (sType == "Fa")
            {
                await DisplayAlert("Error", "Please try after some time. Error Text:" + result, "Ok");
                Application.Current.MainPage = new MasterBasePage("1");
            }
            else if (result.Contains("$$$$"))
            {
                result = result.Replace("$$$$", "");
                scr = new ScrollView();

                // Called only when the reply carries "$$$$". A reply without the marker changes
                // nothing.
                Get_Discount_Data(result);
            }
        }

        /// <summary>
        /// Reads Category and Discount_Percent columns into percentage fields. A row whose category
        /// is "Package" sets Package_Discount, and any other category sets Test_Discount. When
        /// several rows match, the last one wins.
        /// </summary>
        public void Get_Discount_Data(string data)
        {
            string[] lines = data.Split(new string[] { "~R~" }, StringSplitOptions.None);
            string[] split = lines[0].Split(new string[] { "#C#" }, StringSplitOptions.None);
            // Both indexes default to 0, so a missing header makes that value read column 0.
            int category = 0, Discount_percent = 0;
            for (int j = 0; j < split.Length - 1; j++)
            {
                if (split[j] == "Category")
                {
                    category = j;
                }
                else if (split[j] == "Discount_Percent")
                {
                    Discount_percent = j;
                }
            }
            // Data rows only, skipping the header and the empty trailing piece.
            for (int i = 1; i < lines.Length - 1; i++)
            {
                string[] field_data = lines[i].Split(new string[] { "#C#" }, StringSplitOptions.None);
                // Matching is exact and case-sensitive, so "package" falls into the test branch.
                if (field_data[category] == "Package")
                {
                    if (field_data[category] != null || !String.IsNullOrEmpty(field_data[category]))
                    {
                        Package_Discount = field_data[Discount_percent];
                    }
                    else
                    {
                        Package_Discount = "0";
                    }
                }
                else
                {
                    // Every non-Package category overwrites Test_Discount, so the last such row
                    // decides it.
                    if (field_data[category] != null || !String.IsNullOrEmpty(field_data[category]))
                    {
                        Test_Discount = field_data[Discount_percent];
                    }
                    else
                    {
                        Test_Discount = "0";
                    }
                }
            }
        }
    }
}
