/*
 * Shows a checkout summary page for one order. The order and its items are fetched from a REST
 * service, the collection charge and payable total are worked out, and the page then offers Pay
 * Online, Pay Later or Cancel. The constructor reads the user's name, email and mobile from a
 * local SQLite table, builds every view, and then starts GetAllData. GetAllData keeps an activity
 * spinner on screen until the data arrives and then swaps in the summary layout. Each action
 * clears the local order table and the server-side cart by mobile number. It then records the
 * order as pending or cancelled, or opens the payment page. Most helpers are async void and are
 * not awaited, so their requests run alongside each other.
 */
using Plugin.RestClient;
using Plugin.Share;
using System;
using System.Linq;

using Xamarin.Forms;

namespace Calvatro.Ivy
{
    /// <summary>
    /// Builds all of its UI in code. The constructor arguments are kept in fields and used later by
    /// the button handlers.
    /// </summary>
    public class Summary : ContentPage
    {
        /// <summary>
        /// Filled by GetUserData from the local user table. They stay null if that table has no
        /// data rows, and they are joined into payment, coupon and cart requests.
        /// </summary>
        string User_mob; string User_name; string User_email;
        /// <summary>
        /// Starts as an empty instance and is replaced in GetAllData by the charge fetched for the
        /// order's city. Its Id being 0 selects the fixed-threshold fallback.
        /// </summary>
        Calvatro.Model.DeliveryCharge deliveryCharge = new Calvatro.Model.DeliveryCharge();
        /// <summary>
        /// The constructor stores its arguments, loads user data and builds the views. GetAllData
        /// is started last because it fills and shows views that must already exist.
        /// </summary>
        public Summary(string usroid, string coll_typ, string Oid, string couponCode)
        {
            collection_type = coll_typ;
            BackgroundColor = Color.LightGray;
            usr_oid = usroid;
            OID = Oid;
            CouponCode = couponCode;
            // This runs before any button can be pressed, so User_mob, User_email and User_name
            // are ready for the handlers.
            GetUserData();
            // Each row binds Patient_Name, Temp and Temp1 of an order item into a 1:2:1 grid. This
            // matches the Name, Test and Amount heading layout.
            DataTemplate listHeaderTemplate = new DataTemplate(() =>
            {
                Label txt = new Label();

                txt.SetBinding(Label.TextProperty, "Patient_Name");
                Label rate = new Label();

                rate.SetBinding(Label.TextProperty, "Temp");
                Label tax = new Label
                {

                    Margin = new Thickness(10, 0, 0, 0)
                };

                tax.SetBinding(Label.TextProperty, "Temp1");
                Grid headerGrid = new Grid
                {
                    RowDefinitions =
                            {
                                   new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                            },
                    ColumnDefinitions =
                            {
                                   new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                                   new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) },
                                   new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                                  }
                };
                headerGrid.Children.Add(txt, 0, 0);

                headerGrid.Children.Add(rate, 1, 0);
                headerGrid.Children.Add(tax, 2, 0);
                StackLayout stack = new StackLayout
                {
                    Children = { headerGrid }
                };
                return new ViewCell
                {
                    View = stack
                };

            });

            // Items come from GetAllData. The fixed 220 height is placed inside scr1 so a long
            // item list scrolls within the summary card.
            listView = new ListView
            {
                ItemTemplate = listHeaderTemplate,
                SeparatorColor = Color.Transparent,
                VerticalOptions = LayoutOptions.Start,
            };
            listView.HeightRequest = 220;
            lbl_pname = new Label() { Text = "Name", FontAttributes = FontAttributes.Bold, FontSize = 20 ,TextColor=Color.FromHex("#5c92e8"), HorizontalOptions = LayoutOptions.StartAndExpand };
            lbl_test = new Label() { Text = "Test", FontAttributes = FontAttributes.Bold, FontSize = 20, HorizontalOptions = LayoutOptions.CenterAndExpand, TextColor = Color.FromHex("#5c92e8") };
            lbl_amount = new Label() { Text = "Amount", FontAttributes = FontAttributes.Bold, FontSize = 20, HorizontalOptions = LayoutOptions.End, TextColor = Color.FromHex("#5c92e8") };
            lbl_total = new Label() { Text = "Total Price: ", VerticalOptions = LayoutOptions.CenterAndExpand };
            lbl_total_val = new Label() { Text = "0", VerticalOptions = LayoutOptions.End };
            stack_total = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { lbl_total, lbl_total_val } };
            lbl_Collection = new Label() { Text = "Collection Charges: ", VerticalOptions = LayoutOptions.CenterAndExpand };
            lbl_Collection_val = new Label() { Text = "0", VerticalOptions = LayoutOptions.End };
            stack_collection = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { lbl_Collection, lbl_Collection_val } };

            lbl_payable = new Label() { Text = "Total Payable: ", VerticalOptions = LayoutOptions.CenterAndExpand };
            lbl_payable_val = new Label() { Text = " ", VerticalOptions = LayoutOptions.End };
            stack_payable = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { lbl_payable, lbl_payable_val } };
            // Total, collection charge and payable rows are stacked vertically. GetAllData writes
            // their values.
            stack_total_main = new StackLayout { Orientation = StackOrientation.Vertical, Children = { stack_total, stack_collection ,stack_payable} };
            stk_Headings = new StackLayout() { Margin = new Thickness(5,0,5,0), Padding = new Thickness(5, 5, 5, 0), Orientation = StackOrientation.Horizontal,BackgroundColor=Color.White, Children = { lbl_pname, lbl_test, lbl_amount } };
            lbl_address = new Label()
            {
                Text = "Collection Address",
                FontAttributes = FontAttributes.Bold,
                FontSize = 20,
                TextColor = Color.FromHex("#5c92e8"),
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            lbl_payment = new Label()
            {
                Text = "Payment Details",
                FontAttributes = FontAttributes.Bold,
                FontSize = 20,
                TextColor = Color.FromHex("#5c92e8"),
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };

            // These FontAwesome glyph labels need the FontAwesome font registered on each platform
            // to render as icons.
            lbl_address_collection = new Label() { Text = "\uF015", TextColor = Color.FromHex("#5c92e8"), FontFamily = "FontAwesome", FontSize = 22, HorizontalOptions = LayoutOptions.Start };
            lbl_address_collection_txt = new Label() { Text = " ", HorizontalOptions = LayoutOptions.FillAndExpand };
            stk_add = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { lbl_address_collection, lbl_address_collection_txt } };
            lbl_date = new Label() { Text = "\uF073", FontFamily = "FontAwesome", TextColor = Color.FromHex("#5c92e8"), FontSize = 22, HorizontalOptions = LayoutOptions.Start };
            lbl_date_val = new Label() { Text = " ", HorizontalOptions = LayoutOptions.Center };
            lbl_time = new Label() { Text = "\uF017", FontFamily = "FontAwesome", TextColor = Color.FromHex("#5c92e8"), FontSize = 22, HorizontalOptions = LayoutOptions.End };
            lbl_time_val = new Label() { Text = " ", HorizontalOptions = LayoutOptions.End };
            stk_time = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { lbl_time, lbl_time_val } };
            stk_date = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { lbl_date, lbl_date_val } };
            // The two payment buttons only become visible when GetAllData puts stk_btn into the
            // page content. They cannot be pressed before the payable value is set.
            btn_online = new Button { HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.FromHex("#f0ad4e"), TextColor = Color.White, Text = "Pay Online" };
            btn_online.Clicked += Btn_online_Clicked;
            btn_later = new Button { HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.FromHex("#337ab7"), TextColor = Color.White, Text = "Pay Later" };
            btn_later.Clicked += Btn_later_ClickedAsync;
            stk_btn = new StackLayout { Padding=new Thickness(5,0,5,5),Orientation= StackOrientation.Horizontal,VerticalOptions=LayoutOptions.EndAndExpand,HorizontalOptions=LayoutOptions.FillAndExpand, Children = { btn_online,  btn_later } };
            stk_collection = new StackLayout { Margin = new Thickness(5, 0, 5, 0), Padding = new Thickness(5,5,5,5),Spacing=20,BackgroundColor=Color.White,VerticalOptions=LayoutOptions.End, Children = { stk_add,  stk_date, stk_time } };
            stk_payment = new StackLayout { Margin = new Thickness(2, 0, 2, 5), Padding = new Thickness(2, 0, 2, 0), BackgroundColor = Color.White, Children = { stk_btn } };
            // The Cancel toolbar item stays available while data loads, because it is not part of
            // Content.
            new_tb = new ToolbarItem
            {
                Text = "Cancel",
                Priority = 1,
                Order = ToolbarItemOrder.Primary
            };
            new_tb.Clicked += New_tb_ClickedAsync;
            this.ToolbarItems.Add(new_tb);
            // stk is the card that holds the item list and totals. It is combined with
            // stk_collection and stk_btn whenever the summary is shown.
            scr1 = new ScrollView { Margin = new Thickness(5, 0, 5, 0), Content = listView };
            stk = new StackLayout { BackgroundColor=Color.White, Spacing=10, Margin = new Thickness(5,5,5,0), Padding = new Thickness(5, 5, 5, 5), Children = { scr1, stack_total_main } };
            // Passes usroid as GetAllData's first parameter and OID as the order id to fetch.
            GetAllData(usroid, OID);
        }

        /// <summary>
        /// After confirmation, the order is cancelled on every store. The local table is dropped,
        /// the server order is marked cancelled, and the server cart is cleared.
        /// </summary>
        private async void New_tb_ClickedAsync(object sender, EventArgs e)
        {
            if (await DisplayAlert("Alert", "Are you sure you want to cancel order ?", "Yes", "No"))
            {
                // None of these calls are awaited. The main page is replaced right away, while
                // their requests may still be running.
                DeleteUserOrderID();
                DeleteOrderAsync(OID);
                DeleteUsrCartAsync(User_mob);
                Xamarin.Forms.Application.Current.MainPage = new MasterBasePage("1");
            }
        }

        /// <summary>
        /// Used by Pay Later. A spinner replaces the content first, and UpdateOrderAsync later
        /// restores the summary on error or navigates away on success.
        /// </summary>
        private void OfflineOrderProcess()
        {
            Content = new ActivityIndicator() { HorizontalOptions = LayoutOptions.CenterAndExpand, Color = Color.Black, IsVisible = true, IsRunning = true };
            Title = "Wait";
            DeleteUserOrderID();
            DeleteUsrCartAsync(User_mob);
            // Passes usr_oid as the payment's order reference and OID as the order to set to
            // Pending.
            UpdateOrderAsync(usr_oid, OID);
            // A null or empty CouponCode means no coupon was applied, so no discount record is
            // posted.
            if (!string.IsNullOrEmpty(CouponCode))
            {
                AddCouponToUserChildAsync();
            }
        }

        /// <summary>
        /// Goes ahead only when the connectivity plugin is supported and reports a connection.
        /// Otherwise it shows an alert and changes nothing.
        /// </summary>
        private async void Btn_later_ClickedAsync(object sender, EventArgs e)
        {
            if (Plugin.Connectivity.CrossConnectivity.IsSupported && Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
            {
                OfflineOrderProcess();
            }
            else
            {
                await DisplayAlert("Internet Error", "Please try after some time. Make sure that you have active internet", "Ok");
                return;
            }
        }

        /// <summary>
        /// Reads every row of tb_local_user through the platform dependency service. That service
        /// returns rows joined by "~R~" and columns joined by "#C#", with the first row holding
        /// column names.
        /// </summary>
        void GetUserData()
        {
            var dependencyService = DependencyService.Get<Calvatro.iMyInterface>();
            string sqlQuery = "Select * from tb_local_user";
            int name = 0; int email = 0; int mobile = 0;
            // Items1 is one flat string. The column positions are found by header name, not
            // assumed.
            var Items1 = dependencyService.db_data_reader_with_column("Polo.db3", sqlQuery);


            // Row 0 is the header. The loop below goes from index 1 up to Length-2, so the final
            // segment is skipped. For "Id#C#Name#C#~R~1#C#Ann#C#~R~", only "1#C#Ann#C#" is read.
            var Items1_split = Items1.Split(new[] { "~R~" }, StringSplitOptions.None);
            var Items1_Splitx = Items1_split[0].Split(new[] { "#C#" }, StringSplitOptions.None);
            // With several data rows, each pass overwrites the fields, so the last row read wins.
            for (int i = 1; i < Items1_split.Length - 1; i++)
            {

                var Items1_Split1 = Items1_split[i].Split(new[] { "#C#" }, StringSplitOptions.None);
                // Stops at Length-1, in the same way as the rows. A column missing from the header
                // leaves its index at 0, which then reads the first column.
                for (int j = 0; j < Items1_Splitx.Length - 1; j++)
                {
                    if (Items1_Splitx[j] == "Id") { }
                    else if (Items1_Splitx[j] == "Name") { name = j; }
                    else if (Items1_Splitx[j] == "Email") { email = j; }
                    else if (Items1_Splitx[j] == "Mobile") { mobile = j; }
                }

                User_mob = Items1_Split1[mobile];
                User_email = Items1_Split1[email];
                User_name = Items1_Split1[name];

            }
        }

        /// <summary>
        /// Builds the payment request from the user fields and the displayed payable amount. It
        /// clears the local order table and the server cart, then opens the payment page. The
        /// coupon is posted before leaving.
        /// </summary>
        private async void Btn_online_Clicked(object sender, EventArgs e)
        {
            if (Plugin.Connectivity.CrossConnectivity.IsSupported && Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
            {
                string postData = User_name + "," + User_email + "," + User_mob + "," + lbl_payable_val.Text + "," + usr_oid;
                if (!string.IsNullOrEmpty(CouponCode))
                {
                    AddCouponToUserChildAsync();
                }
                DeleteUserOrderID();
                DeleteUsrCartAsync(User_mob);
                // lbl_payable_val.Text is the total GetAllData computed, including any collection
                // charge.
                string url = "https://lab-payments.example/app/payu_send_app.aspx?wid=" + postData;

                // On iOS the URL opens outside the app through CrossShare. On other platforms a
                // WebView becomes the whole page content.
                if (Device.OS == TargetPlatform.iOS)
                {
                    await CrossShare.Current.OpenBrowser(url);
                }
                else
                {
                    var browser = new WebView() { Source = url };
                    Content = browser;
                    Title = "Order";
                    ScrollView scrollView = new ScrollView() { Content = browser };
                }

            }
            else
            {
                await DisplayAlert("Internet Error", "Please try after some time. Make sure that you have active internet", "Ok");
                return;
            }


        }
        /// <summary>
        /// Set from the constructor's coll_typ argument.
        /// </summary>
        String collection_type;
        /// <summary>
        /// Posts the coupon against the user as a tilde-joined record. Network exceptions return
        /// silently, and the caller never learns the outcome.
        /// </summary>
        async void AddCouponToUserChildAsync()
        {
            var client = new System.Net.Http.HttpClient();
            //Prepare authorization. 
            var authValue = string.Format("{0}:{1}", clLogin_constant.username, clLogin_constant.password);
            var data = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(authValue));

            client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", data);
            var ApiUrl = "https://cms.example/api/lab/Post_Multiple_Data/Tb_Add_To_User_Discount_Insert_App";

            // The field order is fixed by the receiving procedure named in the prefix. Email and
            // name are repeated in the order shown.
            string postValues = User_email + "~" + User_mob + "~" + CouponCode + "~" + User_name + "~" + User_email + "~" + User_name + "~" + User_email;
            string myContent = "Tb_Add_To_User_Discount_Insert_App" + "~" + postValues;
            myContent = myContent.Replace(".", "dot");
            var contents = new System.Net.Http.StringContent(myContent);

            System.Net.Http.HttpResponseMessage response;
            // PostAsync throws on network failure or timeout, and that ends the method.
            try
            {
                response = await client.PostAsync(ApiUrl, contents);
            }
            catch (Exception)
            {
                return;
            }

            //For Response
            bool result = response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Drops the whole local order table through the dependency service's non-query call. Later
        /// code that needs tb_local_OrderTable must create it again.
        /// </summary>
        void DeleteUserOrderID()
        {
            var dependencyService = DependencyService.Get<Calvatro.iMyInterface>();
            string sqlQuery = "DROP TABLE tb_local_OrderTable";
            var Items1 = dependencyService.db_non_query("Polo.db3", sqlQuery);
        }
        /// <summary>
        /// Asks the web service to delete the cart rows for this mobile number. The result prefix
        /// decides between success, network error and failure.
        /// </summary>
        async void DeleteUsrCartAsync(string usrmob)
        {
            string uri = "Tb_Add_To_Cart_Delete_By_Mob_App~" + usrmob;
            clWebService obj = new clWebService();

            // GetRest_Async_Main returns a string. The characters at positions 1 and 2 act as a
            // status code.
            var task = obj.GetRest_Async_Main("GetData_singlevar", uri);
            var result = await task;
            // Substring(1, 2) reads characters 1 and 2, skipping position 0. A result shorter than
            // three characters makes it throw ArgumentOutOfRangeException.
            if (result.Substring(1, 2) == "IE")
            {
                var error_mst = result.Split('~');
                // "A task was canceled." is the message of a TaskCanceledException, which
                // HttpClient raises on timeout. Here it is shown as a connectivity problem.
                if (error_mst[1] == "A task was canceled.")
                {
                    var title = "Internet Error";
                    var message = "Please try after some time. Make sure that you have active internet";
                    await DisplayAlert(title, message, "Ok");
                    // Both error paths push the Sign_In page on top of the current navigation
                    // stack.
                    await Navigation.PushAsync(new Calvatro.Ivy.Sign_In());
                    return;
                }
                else
                {
                    var title = "Error";
                    var message = "Please try after some time";
                    await DisplayAlert(title, message, "Ok");
                    await Navigation.PushAsync(new Calvatro.Ivy.Sign_In());
                    return;
                }
            }
            else if (result.Substring(1, 2) == "Fa")
            {
                // The "Fa" status shows the full raw result to the user, then goes to Sign_In the
                // same way.
                var title = "Error";
                var message = "Please try after some time. Error Text:" + result;
                await DisplayAlert(title, message, "Ok");
                await Navigation.PushAsync(new Calvatro.Ivy.Sign_In());
                return;
            }
        }
        /// <summary>
        /// Comes from the constructor's usroid. It is used as the Payment.Order_Id and in the
        /// confirmation message, and is kept apart from the fetched order id.
        /// </summary>
        string usr_oid;
        /// <summary>
        /// The id used for every api/Orders/ request on this page.
        /// </summary>
        string OID;
        ListView listView;
        Label lbl_pname, lbl_test, lbl_amount, lbl_total, lbl_total_val, lbl_Collection, lbl_Collection_val, lbl_address, lbl_address_collection, lbl_address_collection_txt, lbl_date, lbl_time, lbl_date_val, lbl_time_val, lbl_payment, lbl_payable, lbl_payable_val,lbl_cash , lbl_online;
        StackLayout stack_total,stk_add,stk_time,stk_date,stack_collection,stack_payable,stack_total_main, stk, stk_btn, stk_full, stk_collection, stk_payment,stk_Headings;
        ScrollView scr1, scr;
        Button btn_online, btn_later;
        ToolbarItem new_tb;
        WebView browser;
        /// <summary>
        /// Fetches the order, fills the list and the totals, and may post the order back with a
        /// changed charge. The summary is shown only after every await finishes.
        /// </summary>
        private async void GetAllData(string Oid, string id)
        {
            // The spinner replaces all content, which keeps the payment buttons hidden until the
            // totals below are set.
            Content = new ActivityIndicator() { HorizontalOptions = LayoutOptions.CenterAndExpand, Color = Color.Black, IsVisible = true, IsRunning = true };
            Title = "Wait";
            // The order is fetched by the second parameter, id. The first parameter, Oid, is not
            // used in this method.
            string CategoryUrl = "api/Orders/" + id;
            Calvatro.Model.Order MyItems = await new RestClient<Calvatro.Model.Order>().GetAsyncDataNoList(CategoryUrl);
            // Items with Item_Type "P" choose the first branch. That branch never applies the
            // delivery-charge threshold.
            var lstOrderItm = MyItems.Items.Where(x => x.Item_Type == "P").ToList();
            scr = new ScrollView();
            listView.ItemsSource = MyItems.Items;
            // The charge is looked up by the order's City_Id. Its Id decides between the threshold
            // branch and the fixed fallback below.
            deliveryCharge = await new RestClient<Calvatro.Model.DeliveryCharge>().GetAsyncDataNoList("/DeliveryCharge/ByCityId/" + MyItems.City_Id);
            // In every branch, type "C" keeps the server's charge but does not add it to the
            // payable amount. Other types add a charge, and the order is posted back whenever the
            // charge is changed here.
            if (lstOrderItm.Count > 0)
            {
                lbl_total_val.Text = MyItems.Total_Amount;
                // For type "C", the payable equals Total_Amount. For example, total "500" with
                // charge "100" still shows payable "500".
                if (MyItems.Collection_Type == "C")
                {
                    lbl_address_collection_txt.Text = MyItems.Collection_Address;
                    lbl_time_val.Text = MyItems.Time;
                    lbl_date_val.Text = MyItems.Date;
                    lbl_Collection_val.Text = MyItems.Collection_Charges;
                    lbl_payable_val.Text = lbl_total_val.Text;
                }
                else
                {
                    lbl_address_collection_txt.Text = MyItems.Collection_Address;
                    lbl_time_val.Text = MyItems.Time;
                    lbl_date_val.Text = MyItems.Date;
                    lbl_Collection_val.Text = "0";
                    // This branch sets the charge to 0, so the payable equals the total. The order
                    // is posted back with Collection_Charges "0" and Total_Amount set to the same
                    // value.
                    lbl_payable_val.Text = (Convert.ToDouble(lbl_total_val.Text) + Convert.ToDouble(lbl_Collection_val.Text)).ToString();
                    MyItems.Collection_Charges = "0";
                    MyItems.Total_Amount = lbl_payable_val.Text;
                    await new RestClient<Calvatro.Model.Order>().PostAsyncDataUser(MyItems);
                }
            }
            else
            {
                if (deliveryCharge.Id != 0)
                {
                    lbl_total_val.Text = MyItems.Total_Amount;
                    if (MyItems.Collection_Type == "C")
                    {
                        lbl_address_collection_txt.Text = MyItems.Collection_Address;
                        lbl_time_val.Text = MyItems.Time;
                        lbl_date_val.Text = MyItems.Date;
                        lbl_Collection_val.Text = MyItems.Collection_Charges;
                        lbl_payable_val.Text = lbl_total_val.Text;
                    }
                    else
                    {
                        lbl_address_collection_txt.Text = MyItems.Collection_Address;
                        lbl_time_val.Text = MyItems.Time;
                        lbl_date_val.Text = MyItems.Date;
                        // Totals at or above the threshold keep the server's Collection_Charges.
                        // For example, total 1200 with threshold 999 and server charge 0 gives
                        // payable "1200".
                        if (Convert.ToDouble(lbl_total_val.Text) >= Convert.ToDouble(deliveryCharge.ThreshHoldAmt))
                        {
                            lbl_Collection_val.Text = MyItems.Collection_Charges;
                            lbl_payable_val.Text = (Convert.ToDouble(lbl_total_val.Text) + Convert.ToDouble(lbl_Collection_val.Text)).ToString();
                        }
                        else
                        {
                            // Below the threshold, DeliveryAmt is added. For example, total 500
                            // and DeliveryAmt 50 give payable "550", and the order is posted back
                            // with charge "50" and total "550".
                            lbl_Collection_val.Text = deliveryCharge.DeliveryAmt;
                            lbl_payable_val.Text = (Convert.ToDouble(lbl_total_val.Text) + Convert.ToDouble(lbl_Collection_val.Text)).ToString();
                            MyItems.Collection_Charges = deliveryCharge.DeliveryAmt;
                            MyItems.Total_Amount = lbl_payable_val.Text;
                            await new RestClient<Calvatro.Model.Order>().PostAsyncDataUser(MyItems);
                        }
                    }
                }
                else
                {
                    // Used when no charge rule came back for the city. It works the same way with
                    // fixed values.
                    lbl_total_val.Text = MyItems.Total_Amount;
                    if (MyItems.Collection_Type == "C")
                    {
                        lbl_address_collection_txt.Text = MyItems.Collection_Address;
                        lbl_time_val.Text = MyItems.Time;
                        lbl_date_val.Text = MyItems.Date;
                        lbl_Collection_val.Text = MyItems.Collection_Charges;
                        lbl_payable_val.Text = lbl_total_val.Text;
                    }
                    else
                    {
                        lbl_address_collection_txt.Text = MyItems.Collection_Address;
                        lbl_time_val.Text = MyItems.Time;
                        lbl_date_val.Text = MyItems.Date;
                        // With the fixed threshold of 999, a total of 999 keeps the server charge.
                        // A total of 600 goes to the else branch.
                        if (Convert.ToDouble(lbl_total_val.Text) >= 999)
                        {
                            lbl_Collection_val.Text = MyItems.Collection_Charges;
                            lbl_payable_val.Text = (Convert.ToDouble(lbl_total_val.Text) + Convert.ToDouble(lbl_Collection_val.Text)).ToString();
                        }
                        else
                        {
                            // Tracing the fixed charge: total 600 + 80 = 680, shown as "680". The
                            // order is saved with Collection_Charges "80" and Total_Amount "680".
                            lbl_Collection_val.Text = "80";
                            lbl_payable_val.Text = (Convert.ToDouble(lbl_total_val.Text) + Convert.ToDouble(lbl_Collection_val.Text)).ToString();
                            MyItems.Collection_Charges = "80";
                            MyItems.Total_Amount = lbl_payable_val.Text;
                            await new RestClient<Calvatro.Model.Order>().PostAsyncDataUser(MyItems);
                        }

                    }
                }
            }


            Title = "Summary";
            // Only stk, stk_collection and stk_btn are shown. The Collection Address heading and
            // stk_payment are not placed on the page.
            StackLayout _stack = new StackLayout
            {
                Children =
                        {
                          stk, stk_collection, stk_btn
                        },
            };
            Content = _stack;
        }
        /// <summary>
        /// Called from Pay Later with the usr_oid reference and the order id. It marks the order
        /// Pending, records a cash-on-delivery payment of 0, then asks the server to send a
        /// confirmation message.
        /// </summary>
        async void UpdateOrderAsync(string oid, string id)
        {
            System.Net.Http.HttpResponseMessage response;
            try
            {
                Calvatro.Model.Order d_order = new Calvatro.Model.Order();
                RestClient<Calvatro.Model.Order> rest = new RestClient<Calvatro.Model.Order>();
                // Reloads the order from the server rather than reusing GetAllData's copy, so the
                // charge changes posted there are included.
                d_order = await rest.GetAsyncDataNoList("api/Orders/" + id);
                d_order.Status = "Pending";
                RestClient<Calvatro.Model.Order> rest1 = new RestClient<Calvatro.Model.Order>();
                await rest1.PostAsyncDataUser(d_order);

                // The payment is recorded as an insert with mode COD, amount "0" and status
                // Pending. Its date is written as dd/MM/yyyy.
                Calvatro.Model.Payment Payment = new Calvatro.Model.Payment();
            
                    Payment.Order_Id = oid;
                    Payment.Payment_Amount = "0";
                     Payment.Mode = "COD";
                    Payment.Reference = "";
                    Payment.Status = "Pending";
                    // Modify_On uses the device culture's default format, not the fixed dd/MM/yyyy
                    // pattern used for Date.
                    Payment.Date = DateTime.Now.ToString("dd/MM/yyyy");
                    Payment.Rec_State = "I";
                    Payment.Rec_Operation = "Insert";
                    Payment.Modify_By = User_email;
                    Payment.Modify_On = DateTime.Now.ToString();
                    RestClient<Calvatro.Model.Payment> rest3 = new RestClient<Calvatro.Model.Payment>();
                    await rest3.PostAsyncDataNo(Payment, "api/Payments/");

            
                // Uses the same Basic authentication scheme as AddCouponToUserChildAsync.
                var client = new System.Net.Http.HttpClient();
                //Prepare authorization. 
                var authValue = string.Format("{0}:{1}", clLogin_constant.username, clLogin_constant.password);
                var data = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(authValue));

                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", data);

                // The "oid~mobile" pair is sent both in the URL path and as the request body.
                string postValues = oid + "~" + User_mob;
                var ApiUrl = "https://cms.example/api/lab/Send_Cnfrm_Msg_Only/" + postValues;
                var contents = new System.Net.Http.StringContent(postValues);

                response = await client.PostAsync(ApiUrl, contents);
            }
            catch (Exception)
            {
                // An exception at any step above restores the summary layout that
                // OfflineOrderProcess replaced with the spinner. Steps that already succeeded are
                // not undone.
                await DisplayAlert("Error", "Please try after some time", "OK");
                Title = "Summary";
                Content = new StackLayout { Children = { stk, stk_collection, stk_btn } };
                return;
            }

            //For Response
            bool result = response.IsSuccessStatusCode;
            // A successful status can still carry "Fail" in its body, which is reported as an
            // invalid mobile number.
            if (result == true)
            {
                var result1 = await response.Content.ReadAsStringAsync();
                if (result1.Contains("Fail"))
                {
                    await DisplayAlert("Error", "Please Enter a valid Mobile No.", "OK");
                    return;
                }
                else
                {
                    // On success, the order reference is shown and the app returns to the main
                    // page.
                    await DisplayAlert("Alert", "Order Placed Successfully. \n" + "Your Order no. is " + oid + "\nOur team will get back to you shortly. ", "OK");
                    Application.Current.MainPage = new MasterBasePage("1");
                }
            }
            else
            {
                await DisplayAlert("Error", "Please try after some time", "OK");

            }
        }
        /// <summary>
        /// Marks the fetched order as Cancelled with Rec_state "D" and saves it. It shows an error
        /// and stays on the page if fetching or saving throws.
        /// </summary>
        async void DeleteOrderAsync(string id)
        {
            Calvatro.Model.Order d_order = new Calvatro.Model.Order();
            RestClient<Calvatro.Model.Order> rest = new RestClient<Calvatro.Model.Order>();
            try
            {
                // Fetching and saving happen in one try, so a failed fetch never posts an empty
                // order.
                d_order = await rest.GetAsyncDataNoList("api/Orders/" + id);
                d_order.Status = "Cancelled";
                d_order.Rec_state = "D";
                RestClient<Calvatro.Model.Order> rest1 = new RestClient<Calvatro.Model.Order>();
                await rest1.PostAsyncDataUser(d_order);
            }
            catch (Exception)
            {
                await DisplayAlert("Error", "Please try after some time", "OK");
                return;
            }
            // This also replaces the main page, which New_tb_ClickedAsync has already done without
            // waiting for this method.
            Application.Current.MainPage = new MasterBasePage("1");

        }


        /// <summary>
        /// Passed in by the constructor. It is checked with IsNullOrEmpty before any coupon record
        /// is posted.
        /// </summary>
        String CouponCode;
    }
}
