/*
 * Collects patient details for a booking, turns the account's cart into an order posted to the
 * server, and then moves to another page. Add_ClickedAsync and Proceed_ClickedAsync share one
 * flow. They read tb_local_OrderTable to see whether an order Id is stored, take the account's
 * mobile and email from tb_local_user through getUSerValues, fetch the cart lines for that mobile,
 * copy the form's patient details onto every line and post the order. With no stored order, the
 * server's reply supplies the new Id and O_Id, which are written back as the only row of a
 * recreated tb_local_OrderTable so later saves reuse them. The self-booking switch fills and locks
 * the form through GetUserValueAsync and Get_Data1 and skips the form checks. Add ends on
 * MasterBasePage("1") and Proceed on the Collection page with the totals.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using System.Net.Http;
using Plugin.RestClient;
using System.Threading.Tasks;
using Calvatro.Model;
using System.Windows.Input;
using Xamarin.Forms.Internals;

namespace Calvatro.Ivy
{
    /// <summary>
    /// The controls live in fields so that the click handlers and the switch handler can read and
    /// change them after the constructor has built the layout.
    /// </summary>
    public class Book_Me : ContentPage
    {
        /// <summary>
        /// title's choice is sent as each order item's Address, and age_picker's choice is appended
        /// to the age after a comma.
        /// </summary>
        Picker title, age_picker,mob_code, gender;
        Entry name, age, mobile, email, txt_rate;
        Button add, proceed;
        /// <summary>
        /// check is the self-booking switch: when it is on, the form is filled from the server and
        /// both handlers skip the form checks.
        /// </summary>
        Switch check;
        Label lbl_heading, check1;
        StackLayout stk, stk_age, stk0, stk1, stk2, stk3,stk_mob;
        ListView lv_CartList;
        List<Order_Item> nitems = new List<Order_Item>();
        /// <summary>
        /// SubTotal, Discount, TotalAmount and CouponCode come from the caller and are sent
        /// unchanged. User_mob, User_Oid, User_Id and User_email hold the last row read from
        /// tb_local_OrderTable. user_values keeps the last "mobile~email" pair built by getUSerValues.
        /// </summary>
        string user_values, SubTotal, Discount, TotalAmount, CouponCode, User_mob, User_Oid, User_Id, User_email;
        ScrollView scr;
        /// <summary>
        /// The four amounts arrive as strings and are never parsed here. They are copied onto the
        /// order, and Proceed also passes them on to the Collection page.
        /// </summary>
        public Book_Me(string subtotal, string discount, string total, string couponCode)
        {
            SubTotal = subtotal;
            Discount = discount;
            TotalAmount = total;
            CouponCode = couponCode;
            Title = "Patient Details";
            BackgroundColor = Color.White;
            lbl_heading = new Label { Text = "Please enter the patient details", FontSize = 20, FontAttributes = FontAttributes.Bold, HorizontalOptions = LayoutOptions.CenterAndExpand };
            title = new Picker { HorizontalOptions = LayoutOptions.Start, WidthRequest = 60 };
            title.Items.Add("Mr.");
            title.Items.Add("Dr.");
            title.Items.Add("Mrs.");
            title.Items.Add("Ms.");
            // Index 0 selects "Mr.", so title.SelectedItem.ToString() in the order items has a
            // value from the start; a title loaded by Get_Data1 replaces it.
            title.SelectedIndex = 0;
            mob_code = new Picker { HorizontalOptions = LayoutOptions.Start, WidthRequest = 60 };
            mob_code.Items.Add("+91");
            // "+91" is the only choice, and the mobile check later counts only the characters
            // typed into mobile.
            mob_code.SelectedIndex = 0;
            name = new Entry { HorizontalOptions = LayoutOptions.FillAndExpand, Placeholder = "Name" };
            age = new Entry { HorizontalOptions = LayoutOptions.Start, WidthRequest = 60, Placeholder = "Age",Keyboard=Keyboard.Numeric };

            // age_picker starts with no selection. An untouched picker therefore gives an Age such
            // as "25," in the order items, because the null-conditional yields null and string
            // concatenation treats null as empty.
            age_picker = new Picker { HorizontalOptions = LayoutOptions.FillAndExpand, Title = "Select Value" };
            age_picker.Items.Add("Years");
            age_picker.Items.Add("Days");

            // Gender defaults to "Male", as toggling self-booking off resets it, so
            // gender.SelectedItem.ToString() in the order items always has a selection unless
            // Get_Data1 sets a value that is not in the list.
            gender = new Picker { HorizontalOptions = LayoutOptions.FillAndExpand, Title = "Select Gender" };
            gender.Items.Add("Male");
            gender.Items.Add("Female");
            gender.SelectedIndex = 0;
            mobile = new Entry { HorizontalOptions = LayoutOptions.FillAndExpand, Placeholder = "Mobile", Keyboard = Keyboard.Telephone };
            email = new Entry { HorizontalOptions = LayoutOptions.FillAndExpand, Placeholder = "Email", Keyboard = Keyboard.Email };
            txt_rate = new Entry { HorizontalOptions = LayoutOptions.FillAndExpand };
            proceed = new Button { Text = "Proceed", HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.FromHex("#f0ad4e"), TextColor = Color.White };
            proceed.Clicked += Proceed_ClickedAsync;
            add = new Button { Text = "Add Tests For Else", HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.FromHex("#58cff3"), TextColor = Color.White };
            add.Clicked += Add_ClickedAsync;
            check = new Switch { HorizontalOptions = LayoutOptions.End };
            // Toggled fires on every change: switching on starts a profile load, and switching off
            // clears the form.
            check.Toggled += Check_Toggled;
            check1 = new Label
            {
                Margin = new Thickness(0, 5, 0, 0),
                Text = "Booking for Self",
                HorizontalOptions = LayoutOptions.EndAndExpand
            };

            stk0 = new StackLayout() { Padding = new Thickness(20, 20, 20, 10), Orientation = StackOrientation.Horizontal, Children = { lbl_heading } };
            stk3 = new StackLayout() { Padding = new Thickness(20, 0, 20, 0), Spacing = 1, Orientation = StackOrientation.Horizontal, Children = { check1, check } };
            stk = new StackLayout() { Padding = new Thickness(20, 10, 20, 0), Orientation = StackOrientation.Horizontal, Children = { title, name } };
            // stk1 holds the two buttons, and EndAndExpand pushes them toward the bottom of their
            // parent.
            stk1 = new StackLayout() { Padding = new Thickness(10, 0, 10, 10), Orientation = StackOrientation.Horizontal, Children = { add, proceed }, VerticalOptions = LayoutOptions.EndAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand };
            stk_age = new StackLayout() { Orientation = StackOrientation.Horizontal, Children = { age, age_picker } };
            stk_mob = new StackLayout() { Orientation = StackOrientation.Horizontal, Children = { mob_code, mobile } };
            stk2 = new StackLayout() { Padding = new Thickness(20, 0, 20, 0), Children = { stk, stk_age, gender, stk_mob,email, stk1 } };
            // The root stack shows the heading, the self-booking switch, the name row, the form
            // and the button row in that order. The busy paths later replace this Content with an
            // activity indicator and put it back only when a web call fails.
            this.Content = new StackLayout { Children = { stk0, stk3, stk, stk2, stk1 } };
        }
        void ChaeckOrderId()
        {
            var db_local = DependencyService.Get<iMyInterface>();
            string Flag = "0";
            string qr = "Select * from tb_local_OrderTable";
            var SQL_data_output = db_local.db_data_reader_with_column("Polo.db3", qr);
            var _list = (SQL_data_output.Split(new string[] { "~R~" }, StringSplitOptions.None));
            var split0 = _list[0].Split(new string[] { "#C#" }, StringSplitOptions.None);
            for (int i = 1; i < _list.Length - 1; i++)
            {
                var row = _list[i].Split(new string[] { "#C#" }, StringSplitOptions.None);
                for (int b = 0; b < (split0.Length - 1); ++b)
                {
                    if (split0[b] == "Id")
                    {
                        Flag = "1";
                    }
                    else if (split0[b] == "O_Id")
                    {
                    }
                    else if (split0[b] == "Email")
                    {
                    }
                    else if (split0[b] == "Mobile")
                    {
                    }
                }
            }
            if (Flag== "1")
            {

            }
        }
        /// <summary>
        /// Saves the cart as an order for the patient on the form and then shows
        /// MasterBasePage("1"). It is async void, so the caller does not wait for it, and each
        /// await lets the UI run while the spinner is shown. The self-booking branch and the manual
        /// branch run the same save steps; the manual one runs them only after the form checks
        /// pass.
        /// </summary>
        async void Add_ClickedAsync(object sender, EventArgs e)
        {
            // The form is kept so that a failed call can put it back in place of the spinner.
            View form = Content;
            // Only HttpRequestException and TaskCanceledException pass the filter below. For
            // those, the alert is awaited before the form comes back.
            try
            {
                // With self-booking on, the fields came from the user's profile, so no form checks
                // run.
                if(check.IsToggled)
                {
                    ActivityIndicator indicator = new ActivityIndicator
                    {
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        Color = Color.Black,
                        IsVisible = true,
                        IsRunning = true
                    };
                    // The page content is swapped for a spinner while the database and network calls
                    // run. Only a failed web call puts the form back (the catch at the end).
                    Content = indicator;
                    Title = "Wait";
                    // The same platform database service reads the order table here and does the
                    // bulk insert at the end of the new-order branch.
                    var db_local = DependencyService.Get<iMyInterface>();
                    string Flag = "0";
                    // The column positions for Id, O_Id, Email and Mobile default to 0, so a
                    // missing header name reads column 0.
                    int id_index = 0, oid_index = 0, email_index = 0, mobile_index = 0;

                    // The reader's output is parsed as text: segments split at "~R~" are rows, the
                    // first holding the column names, and each row splits at "#C#" into cells. For
                    // "Id#C#O_Id#C#Mobile#C#Email#C#~R~7#C#K9#C#M#C#E#C#~R~", the split gives the
                    // header, one data row and an empty tail, so i takes only the value 1.
                    string qr = "Select * from tb_local_OrderTable";
                    var SQL_data_output = db_local.db_data_reader_with_column("Polo.db3", qr);
                    var _list = (SQL_data_output.Split(new string[] { "~R~" }, StringSplitOptions.None));
                    var split0 = _list[0].Split(new string[] { "#C#" }, StringSplitOptions.None);
                    // The loop stops before the last segment, the empty text after the closing
                    // "~R~". With no data rows it never runs, so Flag stays "0".
                    for (int i = 1; i < _list.Length - 1; i++)
                    {
                        var row = _list[i].Split(new string[] { "#C#" }, StringSplitOptions.None);
                        // Likewise, b stops before the last header piece, the empty text after the
                        // final "#C#". The header is rescanned for every row and gives the same
                        // indexes each time.
                        for (int b = 0; b < (split0.Length - 1); ++b)
                        {
                            // Flag becomes "1" only when a data row exists and the header names an
                            // Id column. It then selects the update path below.
                            if (split0[b] == "Id")
                            {
                                id_index = b;
                                Flag = "1";
                            }
                            else if (split0[b] == "O_Id")
                            {
                                oid_index = b;
                            }
                            else if (split0[b] == "Email")
                            {
                                email_index = b;
                            }
                            else if (split0[b] == "Mobile")
                            {
                                mobile_index = b;
                            }
                        }
                        // Each row overwrites these fields, so after the loop they hold the last
                        // row's values; User_email is later copied into each item's Modify_By.
                        User_mob = row[mobile_index];
                        User_email = row[email_index];
                        User_Oid = row[oid_index];
                        User_Id = row[id_index];
                    }
                    // Flag "1" means an order Id is stored locally. The order is posted with that
                    // Id and O_Id, and the server's reply is not read.
                    if (Flag == "1")
                    {
                        Order myorder = new Order();
                        List<Order_Item> new_item = new List<Order_Item>();
                        List<CartList> _page = new List<CartList>();
                        // uservalues is "mobile~email" from tb_local_user, with index 0 the mobile
                        // and index 1 the email. For "M~E", str_mobile is "M" and str_email is
                        // "E".
                        String uservalues = getUSerValues();
                        string str_email = uservalues.Split('~')[1].ToString();

                        string str_mobile = uservalues.Split('~')[0].ToString();

                        string Query = str_email + "~" + str_mobile + "~" + str_mobile + "~" + str_mobile + "~" + str_mobile + "~" + str_mobile;
                        RestClient<CartList> _restClient2 = new RestClient<CartList>();
                        // The cart is fetched by the account's mobile, not by the patient mobile
                        // typed on the form. One Order_Item is built per cart line, so an empty
                        // cart list yields an order whose Items list is empty.
                        foreach (var _items in await _restClient2.GetAsyncData("Cart/By_Mobile/" + str_mobile))
                        {
                            // Every item carries the same patient details from the form (name,
                            // gender, age with its unit, title, mobile and email), plus the cart
                            // line's id, name and prices. For age "25" and unit "Years", Age
                            // becomes "25,Years", which Get_Data1 splits back at the comma.
                            new_item.Add(new Order_Item
                            {
                                Id = 0,
                                Item_Id = _items.Item_Id,
                                Temp = _items.Item_Name,
                                Item_Type = _items.Total_Price,
                                Patient_Name = name.Text,
                                Gender = gender.SelectedItem.ToString(),
                                Age = age.Text+","+age_picker.SelectedItem?.ToString(),
                                Address = title.SelectedItem.ToString(),
                                Mobile = mobile.Text,
                                Rec_State = "I",
                                Rec_Operation = email.Text,
                                Modify_By = User_email,
                                Modify_On = DateTime.Now.ToString(),
                                Order_Id = "",
                                Rec_Count = "",
                                Temp1 = _items.Price,
                                Temp2 = "P"
                            });
                        }
                        // Convert.ToInt32 turns the stored Id text into the order Id: "7" gives 7,
                        // non-numeric text throws FormatException, and values beyond the int range
                        // throw OverflowException.
                        myorder.Id = Convert.ToInt32(User_Id);
                        myorder.Order_Id = User_Oid;
                        myorder.User_Mobile = str_mobile;
                        myorder.Modify_By = str_email;
                        myorder.Modify_On = DateTime.Now.ToString();
                        // Collection_Charges is fixed at "0" and Origin at "UserApp" on all four
                        // save paths of both handlers.
                        myorder.Collection_Charges = "0";
                        myorder.Origin = "UserApp";
                        // The totals are the strings passed to the constructor, sent as they came.
                        myorder.Sub_Total = SubTotal;
                        myorder.Discount_Amount = Discount;
                        myorder.Total_Amount = TotalAmount;
                        myorder.Temp = name.Text;
                        myorder.Items = new_item;
                        RestClient<Order> _restClient3 = new RestClient<Order>();
                        // The reply to this update post is discarded; the step counts as done once
                        // the awaited call finishes without an exception.
                        await _restClient3.PostAsyncDataUser(myorder);
                    }
                    else if (Flag == "0")
                    {
                        // Flag "0" means no order is stored yet. The order goes out with Id 0 and
                        // Order_Id "nothing", and the reply supplies the new keys.
                        Order myorder = new Order();
                        List<Order_Item> new_item = new List<Order_Item>();
                        List<CartList> _page = new List<CartList>();
                        String uservalues = getUSerValues();
                        string str_email = uservalues.Split('~')[1].ToString();

                        string str_mobile = uservalues.Split('~')[0].ToString();

                        string Query = str_email + "~" + str_mobile + "~" + str_mobile + "~" + str_mobile + "~" + str_mobile + "~" + str_mobile;
                        RestClient<CartList> _restClient = new RestClient<CartList>();
                        foreach (var _items in await _restClient.GetAsyncData("Cart/By_Mobile/" + str_mobile))
                        {
                            new_item.Add(new Order_Item
                            {
                                Id = 0,
                                Item_Id = _items.Item_Id,
                                Temp = _items.Item_Name,
                                Item_Type = _items.Total_Price,
                                Patient_Name = name.Text,
                                Gender = gender.SelectedItem.ToString(),
                                Age = age.Text+","+age_picker.SelectedItem?.ToString(),
                                Address = title.SelectedItem.ToString(),
                                Mobile = mobile.Text,
                                Rec_State = "I",
                                Rec_Operation = email.Text,
                                Modify_By = User_email,
                                Modify_On = DateTime.Now.ToString(),
                                Order_Id = "",
                                Rec_Count = "",
                                Temp1 = _items.Price,
                                Temp2 = "P"
                            });
                        }
                        myorder.Id = 0;
                        myorder.Order_Id = "nothing";
                        myorder.Sub_Total = SubTotal;
                        myorder.Discount_Amount = Discount;
                        myorder.Total_Amount = TotalAmount;
                        myorder.User_Mobile = str_mobile;
                        myorder.Modify_By = str_email;
                        myorder.Collection_Charges = "0";
                        myorder.Modify_On = DateTime.Now.ToString();
                        myorder.Origin = "UserApp";
                        myorder.Items = new_item;
                        myorder.Temp = name.Text;
                        RestClient<Order> _restClient3 = new RestClient<Order>();
                        // The reply is read, its quotes stripped, as comma-separated text: part 0 is the new Id and part 1
                        // the new O_Id. A reply without a comma makes Split(',')[1] throw.
                        var obj_order = await _restClient3.PostAsyncDataUser(myorder);
                        // For a reply of "\"12,K9\"", this leaves "12,K9", which gives Id "12" and
                        // O_Id "K9" below. A reply shorter than two characters makes Substring
                        // throw.
                        obj_order = obj_order.Substring(1, obj_order.Length - 2);

                        // Data3 is a quoted header and one data row in the same "#C#" and "~R~"
                        // layout the reader produces, with columns in table order: Id, O_Id,
                        // Mobile, Email. For the values above it reads
                        // "\"Id#C#O_Id#C#Mobile#C#Email#C#~R~12#C#K9#C#M#C#E #C#~R~\"".
                        string Data3 = "\"Id#C#O_Id#C#Mobile#C#Email#C#~R~" + obj_order.Split(',')[0] + "#C#" + obj_order.Split(',')[1].ToString() + "#C#" + str_mobile + "#C#" + str_email + " #C#~R~\"";
                        var db_order_table = DependencyService.Get<iMyInterface>();
                        // Dropping and recreating the table leaves it holding only the new order,
                        // so the next save reads exactly this row and takes the Flag "1" path with
                        // the server's Id and O_Id. The drop must come first because the CREATE
                        // statement has no IF NOT EXISTS.
                        db_order_table.db_non_query("Polo.db3", "DROP TABLE tb_local_OrderTable");
                        Query = "";
                        Query =
                        "CREATE TABLE [tb_local_OrderTable]( " +
                        "[Id] [bigint] PRIMARY KEY NOT NULL," +
                        "[O_Id] [varchar](300) NULL," +
                        "[Mobile] [varchar](300) NULL," +
                        "[Email] [varchar](300) NULL)";

                        // Id is the bigint primary key, and the other three columns are declared
                        // varchar(300) and may be null.
                        db_order_table.db_non_query("Polo.db3", Query);
                        string values = Data3;
                        Query = "INSERT INTO [tb_local_OrderTable] VALUES (";
                        // db_insert_bulk receives the statement start "INSERT INTO
                        // [tb_local_OrderTable] VALUES (" together with the Data3 text, against
                        // the same Polo.db3 file the reads used.
                        db_local.db_insert_bulk("Polo.db3", Query, values);
                    }
                    // Setting MainPage replaces the whole page stack, so this page, spinner
                    // included, is no longer shown after a successful save.
                    Application.Current.MainPage = new MasterBasePage("1");
                }
                else
                {
                    // The checks run in this order and stop at the first failure, so each tap
                    // shows one alert. DisplayAlert is not awaited here, so the handler returns at
                    // once and the form stays as it was.
                    if (name.Text == "" || name.Text == null)
                    {
                        DisplayAlert("Error", "Please Enter Name", "Ok");
                    }
                    else if (age.Text == "" || age.Text == null)
                    {
                        DisplayAlert("Error", "Please Enter Age", "Ok");
                    }
                    else if (mobile.Text == "" || mobile.Text == null)
                    {
                        DisplayAlert("Error", "Please Enter 10-digit Number", "Ok");
                    }
                    else if (mobile.Text.Length > 10 || mobile.Text.Length < 10)
                    {
                        DisplayAlert("Error", "Please Enter 10-digit Number", "Ok");
                    }
                    else if (email.Text == "" || email.Text == null)
                    {
                        DisplayAlert("Error", "Please Enter email ID", "Ok");
                    }
                    else
                    {
                        // From here the steps repeat the self-booking branch: spinner, order table
                        // read, cart fetch, post and, for a new order, the rewrite of
                        // tb_local_OrderTable.
                        ActivityIndicator indicator = new ActivityIndicator
                        {
                            HorizontalOptions = LayoutOptions.CenterAndExpand,
                            Color = Color.Black,
                            IsVisible = true,
                            IsRunning = true
                        };
                        Content = indicator;
                        Title = "Wait";
                        var db_local = DependencyService.Get<iMyInterface>();
                        string Flag = "0";
                        int id_index = 0, oid_index = 0, email_index = 0, mobile_index = 0;

                        string qr = "Select * from tb_local_OrderTable";
                        var SQL_data_output = db_local.db_data_reader_with_column("Polo.db3", qr);
                        var _list = (SQL_data_output.Split(new string[] { "~R~" }, StringSplitOptions.None));
                        var split0 = _list[0].Split(new string[] { "#C#" }, StringSplitOptions.None);
                        // As above, with no stored row Flag stays "0" and the new-order path runs.
                        for (int i = 1; i < _list.Length - 1; i++)
                        {
                            var row = _list[i].Split(new string[] { "#C#" }, StringSplitOptions.None);
                            for (int b = 0; b < (split0.Length - 1); ++b)
                            {
                                if (split0[b] == "Id")
                                {
                                    id_index = b;
                                    Flag = "1";
                                }
                                else if (split0[b] == "O_Id")
                                {
                                    oid_index = b;
                                }
                                else if (split0[b] == "Email")
                                {
                                    email_index = b;
                                }
                                else if (split0[b] == "Mobile")
                                {
                                    mobile_index = b;
                                }
                            }
                            User_mob = row[mobile_index];
                            User_email = row[email_index];
                            User_Oid = row[oid_index];
                            User_Id = row[id_index];
                        }
                        // This is the same update path as the self-booking branch: the stored Id
                        // and O_Id go out, and the reply is ignored.
                        if (Flag == "1")
                        {
                            Order myorder = new Order();
                            List<Order_Item> new_item = new List<Order_Item>();
                            List<CartList> _page = new List<CartList>();
                            String uservalues = getUSerValues();
                            string str_email = uservalues.Split('~')[1].ToString();

                            string str_mobile = uservalues.Split('~')[0].ToString();

                            string Query = str_email + "~" + str_mobile + "~" + str_mobile + "~" + str_mobile + "~" + str_mobile + "~" + str_mobile;
                            RestClient<CartList> _restClient2 = new RestClient<CartList>();
                            foreach (var _items in await _restClient2.GetAsyncData("Cart/By_Mobile/" + str_mobile))
                            {
                                // Here the patient fields are what the user typed, already checked
                                // above for name, age, mobile and email.
                                new_item.Add(new Order_Item
                                {
                                    Id = 0,
                                    Item_Id = _items.Item_Id,
                                    Temp = _items.Item_Name,
                                    Item_Type = _items.Total_Price,
                                    Patient_Name = name.Text,
                                    Gender = gender.SelectedItem.ToString(),
                                    Age = age.Text+","+age_picker.SelectedItem?.ToString(),
                                    Address = title.SelectedItem.ToString(),
                                    Mobile = mobile.Text,
                                    Rec_State = "I",
                                    Rec_Operation = email.Text,
                                    Modify_By = User_email,
                                    Modify_On = DateTime.Now.ToString(),
                                    Order_Id = "",
                                    Rec_Count = "",
                                    Temp1 = _items.Price,
                                    Temp2 = "P"
                                });
                            }

                            myorder.Id = Convert.ToInt32(User_Id);
                            myorder.Order_Id = User_Oid;
                            myorder.User_Mobile = str_mobile;
                            myorder.Modify_By = str_email;
                            myorder.Modify_On = DateTime.Now.ToString();
                            myorder.Collection_Charges = "0";
                            myorder.Origin = "UserApp";
                            myorder.Sub_Total = SubTotal;
                            myorder.Discount_Amount = Discount;
                            myorder.Total_Amount = TotalAmount;
                            myorder.Temp = name.Text;
                            myorder.Items = new_item;
                            RestClient<Order> _restClient3 = new RestClient<Order>();
                            await _restClient3.PostAsyncDataUser(myorder);
                        }
                        else if (Flag == "0")
                        {

                            Order myorder = new Order();
                            List<Order_Item> new_item = new List<Order_Item>();
                            List<CartList> _page = new List<CartList>();
                            String uservalues = getUSerValues();
                            string str_email = uservalues.Split('~')[1].ToString();

                            string str_mobile = uservalues.Split('~')[0].ToString();

                            string Query = str_email + "~" + str_mobile + "~" + str_mobile + "~" + str_mobile + "~" + str_mobile + "~" + str_mobile;
                            RestClient<CartList> _restClient = new RestClient<CartList>();
                            foreach (var _items in await _restClient.GetAsyncData("Cart/By_Mobile/" + str_mobile))
                            {
                                new_item.Add(new Order_Item
                                {
                                    Id = 0,
                                    Item_Id = _items.Item_Id,
                                    Temp = _items.Item_Name,
                                    Item_Type = _items.Total_Price,
                                    Patient_Name = name.Text,
                                    Gender = gender.SelectedItem.ToString(),
                                    Age = age.Text+","+age_picker.SelectedItem?.ToString(),
                                    Address = title.SelectedItem.ToString(),
                                    Mobile = mobile.Text,
                                    Rec_State = "I",
                                    Rec_Operation = email.Text,
                                    Modify_By = User_email,
                                    Modify_On = DateTime.Now.ToString(),
                                    Order_Id = "",
                                    Rec_Count = "",
                                    Temp1 = _items.Price,
                                    Temp2 = "P"
                                });
                            }
                            // A new order is marked by Id 0 and Order_Id "nothing", as in the
                            // self-booking branch.
                            myorder.Id = 0;
                            myorder.Order_Id = "nothing";
                            myorder.Sub_Total = SubTotal;
                            myorder.Discount_Amount = Discount;
                            myorder.Total_Amount = TotalAmount;
                            myorder.User_Mobile = str_mobile;
                            myorder.Modify_By = str_email;
                            myorder.Collection_Charges = "0";
                            myorder.Modify_On = DateTime.Now.ToString();
                            myorder.Origin = "UserApp";
                            myorder.Items = new_item;
                            myorder.Temp = name.Text;
                            RestClient<Order> _restClient3 = new RestClient<Order>();
                            var obj_order = await _restClient3.PostAsyncDataUser(myorder);
                            // The reply is handled as above: the outer characters are stripped,
                            // then parts 0 and 1 of a split at commas become Id and O_Id.
                            obj_order = obj_order.Substring(1, obj_order.Length - 2);

                            string Data3 = "\"Id#C#O_Id#C#Mobile#C#Email#C#~R~" + obj_order.Split(',')[0] + "#C#" + obj_order.Split(',')[1].ToString() + "#C#" + str_mobile + "#C#" + str_email + " #C#~R~\"";
                            var db_order_table = DependencyService.Get<iMyInterface>();
                            // This replaces the stored order with the one just created, so the
                            // next save on either button takes the update path.
                            db_order_table.db_non_query("Polo.db3", "DROP TABLE tb_local_OrderTable");
                            Query = "";
                            Query =
                            "CREATE TABLE [tb_local_OrderTable]( " +
                            "[Id] [bigint] PRIMARY KEY NOT NULL," +
                            "[O_Id] [varchar](300) NULL," +
                            "[Mobile] [varchar](300) NULL," +
                            "[Email] [varchar](300) NULL)";

                            db_order_table.db_non_query("Polo.db3", Query);
                            string values = Data3;
                            Query = "INSERT INTO [tb_local_OrderTable] VALUES (";
                            db_local.db_insert_bulk("Polo.db3", Query, values);
                        }
                        // Both branches of this handler end on MasterBasePage("1").
                        Application.Current.MainPage = new MasterBasePage("1");
                    }
                }
            }
            catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException)
            {
                // The alert is awaited, so the form returns only after the user closes it, and
                // Title goes back to the one the constructor set.
                await DisplayAlert("Internet Error", "Please try after some time. Make sure that you have active internet", "Ok");
                Content = form;
                Title = "Patient Details";
            }
        }

        async Task<string> getCartTotalPriceAsync(string str_mobile)
        {
            string rate1 = "0";
            string message = "Tb_Add_To_Cart_Select_By_Mob_App" + "~" + str_mobile;
            clWebService _webservice = new clWebService();
            Task<string> task = _webservice.GetRest_Async_Main("GetData_singlevar", message);
            string json = await task;
            if (json.Substring(1, 2) == "IE")
            {
                if (json.Split('~')[1] == "A task was canceled.")
                {
                    await DisplayAlert("Internet Error", "Please try after some time. Make sure that you have active internet", "Ok");
                }
                else
                {
                    await DisplayAlert("Error", "Please try after some time", "Ok");
                }
            }
            else if (json.Substring(1, 2) == "Fa")
            {
                await DisplayAlert("Error", "Please try after some time. Error Text:" + json, "Ok");
            }
            else if (json.Contains("$$$$"))
            {
                json = json.Replace("$$$$", "");
                scr = new ScrollView();
                string[] _list = (json.Split(new string[] { "~R~" }, StringSplitOptions.None));
                string[] split0 = _list[0].Split(new string[] { "#C#" }, StringSplitOptions.None);

                int price_index = 0;
                for (int j3 = 0; j3 < split0.Length - 1; ++j3)
                {
                    if (split0[j3] == "Id")
                    {
                    }
                    else if (split0[j3] == "Item_Id")
                    {
                    }
                    else if (split0[j3] == "Item_Name")
                    {
                    }
                    else if (split0[j3] == "Price")
                    {
                        price_index = j3;
                    }
                }
                for (int i = 1; i < _list.Length - 1; i++)
                {
                    var row = _list[i].Split(new string[] { "#C#" }, StringSplitOptions.None);
                    rate1 = (Convert.ToInt32(rate1) + Convert.ToInt32(row[price_index])).ToString();
                }
            }
            else
            {
                await DisplayAlert("Message", "Your Cart is Empty", "Ok");
                Application.Current.MainPage = new MasterBasePage("1");
            }
            return rate1;
        }

        /// <summary>
        /// Reads tb_local_user and returns "mobile~email" from its last row. With no data rows it
        /// returns whatever user_values held before, which is null on first use.
        /// </summary>
        String getUSerValues()
        {
            var db_local = DependencyService.Get<iMyInterface>();

            int email_index = 0, mobile_index = 0;
            // This table is parsed in the same row and cell layout. For
            // "Id#C#Name#C#Mobile#C#Email#C#~R~3#C#N#C#M#C#E#C#~R~", the Mobile index is 2 and the
            // Email index is 3.
            string qr = "Select * from tb_local_user";
            var SQL_data_output = db_local.db_data_reader_with_column("Polo.db3", qr);
            var _list = (SQL_data_output.Split(new string[] { "~R~" }, StringSplitOptions.None));
            var split0 = _list[0].Split(new string[] { "#C#" }, StringSplitOptions.None);
            for (int i = 1; i < _list.Length - 1; i++)
            {
                var row = _list[i].Split(new string[] { "#C#" }, StringSplitOptions.None);
                for (int b = 0; b < (split0.Length - 1); ++b)
                {
                    if (split0[b] == "Id")
                    {
                    }
                    else if (split0[b] == "Name")
                    {
                    }
                    else if (split0[b] == "Mobile")
                    {
                        // mobile_index and email_index both default to column 0 if the header
                        // lacks them.
                        mobile_index = b;
                    }
                    else if (split0[b] == "Email")
                    {
                        email_index = b;
                    }
                }
                // For the example row, user_values becomes "M~E". Mobile comes first, which is the
                // order every caller relies on when splitting at '~'.
                user_values = row[mobile_index] + "~" + row[email_index];
            }
            return user_values;
        }
        /// <summary>
        /// e.Value is the switch's new state. Switching on locks every field so the loaded profile
        /// can't be edited. Switching off clears the typed values, unlocks the fields and
        /// re-enables both buttons, which also lifts the lock left by a profile load that failed.
        /// </summary>
        void Check_Toggled(object sender, ToggledEventArgs e)
        {
            if (e.Value == true)
            {
                // This call is not awaited. The fields are disabled at once, and the values arrive
                // when the request finishes; the two buttons stay disabled until they do.
                GetUserValueAsync();
                // The buttons are disabled right after the load starts; only the success path of
                // GetUserValueAsync turns them back on.
                proceed.IsEnabled = false;
                add.IsEnabled = false;
                title.IsEnabled = false;
                name.IsEnabled = false;
                age.IsEnabled = false;
                gender.IsEnabled = false;
                email.IsEnabled = false;
                mobile.IsEnabled = false;
                age_picker.IsEnabled = false;
                mob_code.IsEnabled = false;

            }
            else
            {
                // Index 0 puts title back to "Mr." and gender back to "Male", the same defaults
                // the constructor set.
                title.SelectedIndex = 0;
                name.Text = "";
                age.Text = "";
                gender.SelectedIndex = 0;
                email.Text = "";
                mobile.Text = "";
                title.IsEnabled = true;
                name.IsEnabled = true;
                age.IsEnabled = true;
                gender.IsEnabled = true;
                email.IsEnabled = true;
                mobile.IsEnabled = true;
                age_picker.IsEnabled = true;
                mob_code.IsEnabled = true;
                proceed.IsEnabled = true;
                add.IsEnabled = true;
            }
        }

        /// <summary>
        /// Loads the account's profile by mobile and, when data comes back, writes it into the form
        /// through Get_Data1 and re-enables the buttons. It is async void and Check_Toggled does
        /// not wait for it, so the switch handler finishes first.
        /// </summary>
        async void GetUserValueAsync()
        {
            // The mobile is the first part of getUSerValues' "mobile~email", and the request text
            // is "Tb_User_Select_By_Pk_App~" followed by it, for example
            // "Tb_User_Select_By_Pk_App~M".
            string User_mob = getUSerValues().Split('~')[0].ToString();
            string message = "Tb_User_Select_By_Pk_App" + "~" + User_mob;
            clWebService _webservice = new clWebService();
            Task<string> task = _webservice.GetRest_Async_Main("GetData_singlevar", message);
            string json = await task;
            // The reply is classified by its characters at positions 1 and 2, so it must be at
            // least three characters long. "IE" marks an error whose text follows the first '~',
            // and "A task was canceled." there is shown as a connection problem.
            if (json.Substring(1, 2) == "IE")
            {
                if (json.Split('~')[1] == "A task was canceled.")
                {
                    await DisplayAlert("Internet Error", "Please try after some time. Make sure that you have active internet", "Ok");
                }
                else
                {
                    await DisplayAlert("Error", "Please try after some time", "Ok");
                }
            }
            else if (json.Substring(1, 2) == "Fa")
            {
                await DisplayAlert("Error", "Please try after some time. Error Text:" + json, "Ok");
            }
            else if (json.Contains("$$$$"))
            {
                json = json.Replace("$$$$", "");
                scr = new ScrollView();
                Get_Data1(json);
                // Only this path re-enables the buttons. After an error alert they stay disabled
                // until the switch is turned off.
                proceed.IsEnabled = true;
                add.IsEnabled = true;
            }
            else
            {
                // A reply with no marker means no profile was found. Home is pushed onto the
                // navigation stack, and the switch keeps its state.
                await DisplayAlert("Message", "No data found !", "Ok");
                await Navigation.PushAsync(new Home());
            }

        }
        /// <summary>
        /// Parses a profile reply in the "~R~" and "#C#" layout and copies its fields into the form
        /// controls. Columns are found by header name: Temp1 supplies the title, and Name, Age,
        /// Gender, Email and Mobile fill the matching controls. Any of these names missing from the
        /// header reads cell 0.
        /// </summary>
        public List<Book_Me.list_data> Get_Data1(string data)
        {
            List<Book_Me.list_data> _elements = new List<Book_Me.list_data>();

            string[] _list = (data.Split(new string[] { "~R~" }, StringSplitOptions.None));
            string[] split0 = _list[0].Split(new string[] { "#C#" }, StringSplitOptions.None);

            int title_index = 0, nm = 0, age_ = 0, gndr = 0, email_ = 0, moob_ = 0;
            // j2 stops before the last header piece, the empty text after the final "#C#".
            for (int j2 = 0; j2 < split0.Length - 1; ++j2)
            {
                if (split0[j2] == "Id")
                {
                }
                else if (split0[j2] == "Name")
                {
                    nm = j2;
                }
                else if (split0[j2] == "Age")
                {
                    age_ = j2;
                }
                else if (split0[j2] == "Gender")
                {
                    gndr = j2;
                }
                else if (split0[j2] == "Email")
                {
                    email_ = j2;
                }
                else if (split0[j2] == "Temp1")
                {
                    title_index = j2;
                }
                else if (split0[j2] == "Mobile")
                {
                    moob_ = j2;
                }

            }
            // Each data row is written into the same controls, so with several rows the form shows
            // the last one.
            for (int i = 1; i < _list.Length - 1; i++)
            {
                var row = _list[i].Split(new string[] { "#C#" }, StringSplitOptions.None);
                title.SelectedItem = row[title_index];
                name.Text = row[nm];
                // The stored age holds the number and unit separated by a comma, the same shape
                // the order items use: "25,Years" puts "25" in age and selects "Years". An age
                // with no comma makes Split(',')[1] throw IndexOutOfRangeException.
                age.Text = row[age_].Split(',')[0].ToString();
                age_picker.SelectedItem = (row[age_].Split(',')[1].ToString());
                gender.SelectedItem = row[gndr];
                email.Text = row[email_];
                mobile.Text = row[moob_];
            }
            return _elements;
        }
        /// <summary>
        /// Runs the same save flow as Add_ClickedAsync, step for step, and differs only at the end.
        /// On success it shows the Collection page inside a new NavigationPage, passing three empty
        /// strings and then the subtotal, discount, total and coupon code this page received.
        /// </summary>
        async void Proceed_ClickedAsync(object sender, EventArgs e)
        {
            // The form is kept so that a failed call can put it back in place of the spinner.
            View form = Content;
            try
            {
                // Self-booking skips the form checks, as in Add_ClickedAsync.
                if (check.IsToggled)
                {
                    ActivityIndicator indicator = new ActivityIndicator
                    {
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        Color = Color.Black,
                        IsVisible = true,
                        IsRunning = true
                    };
                    // The spinner replaces the form while the local reads and web calls run, and
                    // the catch at the end puts the form back for network failures.
                    Content = indicator;
                    Title = "Wait";
                    var db_local = DependencyService.Get<iMyInterface>();
                    string Flag = "0";
                    int id_index = 0, oid_index = 0, email_index = 0, mobile_index = 0;

                    string qr = "Select * from tb_local_OrderTable";
                    var SQL_data_output = db_local.db_data_reader_with_column("Polo.db3", qr);
                    // Rows split at "~R~" and cells at "#C#", with the first segment holding the
                    // column names. With no data rows the loop does not run, and Flag stays "0".
                    var _list = (SQL_data_output.Split(new string[] { "~R~" }, StringSplitOptions.None));
                    var split0 = _list[0].Split(new string[] { "#C#" }, StringSplitOptions.None);
                    for (int i = 1; i < _list.Length - 1; i++)
                    {
                        var row = _list[i].Split(new string[] { "#C#" }, StringSplitOptions.None);
                        for (int b = 0; b < (split0.Length - 1); ++b)
                        {
                            if (split0[b] == "Id")
                            {
                                id_index = b;
                                Flag = "1";
                            }
                            else if (split0[b] == "O_Id")
                            {
                                oid_index = b;
                            }
                            else if (split0[b] == "Email")
                            {
                                email_index = b;
                            }
                            else if (split0[b] == "Mobile")
                            {
                                mobile_index = b;
                            }
                        }
                        // After the loop these fields hold the last stored row.
                        User_mob = row[mobile_index];
                        User_email = row[email_index];
                        User_Oid = row[oid_index];
                        User_Id = row[id_index];
                    }
                    // For a stored order, the post carries its Id and O_Id, and the reply is
                    // ignored.
                    if (Flag == "1")
                    {
                        Order myorder = new Order();
                        List<Order_Item> new_item = new List<Order_Item>();
                        List<CartList> _page = new List<CartList>();
                        String uservalues = getUSerValues();
                        string str_email = uservalues.Split('~')[1].ToString();

                        string str_mobile = uservalues.Split('~')[0].ToString();

                        string Query = str_email + "~" + str_mobile + "~" + str_mobile + "~" + str_mobile + "~" + str_mobile + "~" + str_mobile;
                        RestClient<CartList> _restClient2 = new RestClient<CartList>();
                        // Each cart line for the account's mobile becomes one item, tagged with
                        // the form's patient details.
                        foreach (var _items in await _restClient2.GetAsyncData("Cart/By_Mobile/" + str_mobile))
                        {
                            new_item.Add(new Order_Item
                            {
                                Id = 0,
                                Item_Id = _items.Item_Id,
                                Temp = _items.Item_Name,
                                Item_Type = _items.Total_Price,
                                Patient_Name = name.Text,
                                Gender = gender.SelectedItem.ToString(),
                                Age = age.Text+","+age_picker.SelectedItem?.ToString(),
                                Address = title.SelectedItem.ToString(),
                                Mobile = mobile.Text,
                                Rec_State = "I",
                                Rec_Operation = email.Text,
                                Modify_By = User_email,
                                Modify_On = DateTime.Now.ToString(),
                                Order_Id = "",
                                Rec_Count = "",
                                Temp1 = _items.Price,
                                Temp2 = "P"
                            });
                        }
                        // The stored Id must be numeric text within the int range, or
                        // Convert.ToInt32 throws.
                        myorder.Id = Convert.ToInt32(User_Id);
                        myorder.Order_Id = User_Oid;
                        myorder.User_Mobile = str_mobile;
                        myorder.Modify_By = str_email;
                        myorder.Modify_On = DateTime.Now.ToString();
                        myorder.Collection_Charges = "0";
                        myorder.Origin = "UserApp";
                        myorder.Sub_Total = SubTotal;
                        myorder.Discount_Amount = Discount;
                        myorder.Total_Amount = TotalAmount;
                        myorder.Temp = name.Text;
                        myorder.Items = new_item;
                        RestClient<Order> _restClient3 = new RestClient<Order>();
                        await _restClient3.PostAsyncDataUser(myorder);
                    }
                    else if (Flag == "0")
                    {

                        // With no stored order, the post goes out with Id 0 and Order_Id
                        // "nothing", and the keys the server returns are kept.
                        Order myorder = new Order();
                        List<Order_Item> new_item = new List<Order_Item>();
                        List<CartList> _page = new List<CartList>();
                        String uservalues = getUSerValues();
                        string str_email = uservalues.Split('~')[1].ToString();

                        string str_mobile = uservalues.Split('~')[0].ToString();

                        string Query = str_email + "~" + str_mobile + "~" + str_mobile + "~" + str_mobile + "~" + str_mobile + "~" + str_mobile;
                        RestClient<CartList> _restClient = new RestClient<CartList>();
                        foreach (var _items in await _restClient.GetAsyncData("Cart/By_Mobile/" + str_mobile))
                        {
                            new_item.Add(new Order_Item
                            {
                                Id = 0,
                                Item_Id = _items.Item_Id,
                                Temp = _items.Item_Name,
                                Item_Type = _items.Total_Price,
                                Patient_Name = name.Text,
                                Gender = gender.SelectedItem.ToString(),
                                Age = age.Text+","+age_picker.SelectedItem?.ToString(),
                                Address = title.SelectedItem.ToString(),
                                Mobile = mobile.Text,
                                Rec_State = "I",
                                Rec_Operation = email.Text,
                                Modify_By = User_email,
                                Modify_On = DateTime.Now.ToString(),
                                Order_Id = "",
                                Rec_Count = "",
                                Temp1 = _items.Price,
                                Temp2 = "P"
                            });
                        }
                        myorder.Id = 0;
                        myorder.Order_Id = "nothing";
                        myorder.Sub_Total = SubTotal;
                        myorder.Discount_Amount = Discount;
                        myorder.Total_Amount = TotalAmount;
                        myorder.User_Mobile = str_mobile;
                        myorder.Modify_By = str_email;
                        myorder.Collection_Charges = "0";
                        myorder.Modify_On = DateTime.Now.ToString();
                        myorder.Origin = "UserApp";
                        myorder.Items = new_item;
                        myorder.Temp = name.Text;
                        RestClient<Order> _restClient3 = new RestClient<Order>();
                        // The reply is expected as "Id,O_Id" in quotes, which are stripped first.
                        var obj_order = await _restClient3.PostAsyncDataUser(myorder);
                        // For a reply of "\"12,K9\"", this keeps "12,K9", so the comma split below
                        // yields Id "12" and O_Id "K9".
                        obj_order = obj_order.Substring(1, obj_order.Length - 2);

                        // The new keys go back into tb_local_OrderTable as its only row, under a
                        // header naming Id, O_Id, Mobile and Email, so the next save takes the
                        // stored-order path.
                        string Data3 = "\"Id#C#O_Id#C#Mobile#C#Email#C#~R~" + obj_order.Split(',')[0] + "#C#" + obj_order.Split(',')[1].ToString() + "#C#" + str_mobile + "#C#" + str_email + " #C#~R~\"";
                        var db_order_table = DependencyService.Get<iMyInterface>();
                        // The drop comes before the create, as in Add_ClickedAsync, so the CREATE
                        // statement runs against a missing table.
                        db_order_table.db_non_query("Polo.db3", "DROP TABLE tb_local_OrderTable");
                        Query = "";
                        Query =
                        "CREATE TABLE [tb_local_OrderTable]( " +
                        "[Id] [bigint] PRIMARY KEY NOT NULL," +
                        "[O_Id] [varchar](300) NULL," +
                        "[Mobile] [varchar](300) NULL," +
                        "[Email] [varchar](300) NULL)";

                        db_order_table.db_non_query("Polo.db3", Query);
                        string values = Data3;
                        Query = "INSERT INTO [tb_local_OrderTable] VALUES (";
                        db_local.db_insert_bulk("Polo.db3", Query, values);
                    }
                    // The Collection page receives the amounts as the constructor got them, and
                    // replacing MainPage drops this page.
                    Application.Current.MainPage = new NavigationPage(new Collection("", "", "", SubTotal, Discount, TotalAmount, CouponCode));
                }
                else
                {
                    // These are the same checks, order and messages as in Add_ClickedAsync; the
                    // first empty or wrongly sized field stops the save.
                    if (name.Text == "" || name.Text == null)
                    {
                        DisplayAlert("Error", "Please Enter Name", "Ok");
                    }
                    else if (age.Text == "" || age.Text == null)
                    {
                        DisplayAlert("Error", "Please Enter Age", "Ok");
                    }
                    else if (mobile.Text == "" || mobile.Text == null)
                    {
                        DisplayAlert("Error", "Please Enter 10-digit Number", "Ok");
                    }
                    else if (mobile.Text.Length > 10 || mobile.Text.Length < 10)
                    {
                        DisplayAlert("Error", "Please Enter 10-digit Number", "Ok");
                    }
                    else if (email.Text == "" || email.Text == null)
                    {
                        DisplayAlert("Error", "Please Enter email ID", "Ok");
                    }
                    else
                    {
                        ActivityIndicator indicator = new ActivityIndicator
                        {
                            HorizontalOptions = LayoutOptions.CenterAndExpand,
                            Color = Color.Black,
                            IsVisible = true,
                            IsRunning = true
                        };
                        // The manual branch repeats the self-booking steps with the values the
                        // user typed.
                        Content = indicator;
                        Title = "Wait";
                        var db_local = DependencyService.Get<iMyInterface>();
                        string Flag = "0";
                        int id_index = 0, oid_index = 0, email_index = 0, mobile_index = 0;

                        string qr = "Select * from tb_local_OrderTable";
                        var SQL_data_output = db_local.db_data_reader_with_column("Polo.db3", qr);
                        var _list = (SQL_data_output.Split(new string[] { "~R~" }, StringSplitOptions.None));
                        var split0 = _list[0].Split(new string[] { "#C#" }, StringSplitOptions.None);
                        // With no rows stored, Flag stays "0" and the new-order path below runs.
                        for (int i = 1; i < _list.Length - 1; i++)
                        {
                            var row = _list[i].Split(new string[] { "#C#" }, StringSplitOptions.None);
                            for (int b = 0; b < (split0.Length - 1); ++b)
                            {
                                if (split0[b] == "Id")
                                {
                                    id_index = b;
                                    Flag = "1";
                                }
                                else if (split0[b] == "O_Id")
                                {
                                    oid_index = b;
                                }
                                else if (split0[b] == "Email")
                                {
                                    email_index = b;
                                }
                                else if (split0[b] == "Mobile")
                                {
                                    mobile_index = b;
                                }
                            }
                            User_mob = row[mobile_index];
                            User_email = row[email_index];
                            User_Oid = row[oid_index];
                            User_Id = row[id_index];
                        }
                        if (Flag == "1")
                        {
                            Order myorder = new Order();
                            List<Order_Item> new_item = new List<Order_Item>();
                            List<CartList> _page = new List<CartList>();
                            String uservalues = getUSerValues();
                            string str_email = uservalues.Split('~')[1].ToString();

                            string str_mobile = uservalues.Split('~')[0].ToString();

                            string Query = str_email + "~" + str_mobile + "~" + str_mobile + "~" + str_mobile + "~" + str_mobile + "~" + str_mobile;
                            RestClient<CartList> _restClient2 = new RestClient<CartList>();
                            foreach (var _items in await _restClient2.GetAsyncData("Cart/By_Mobile/" + str_mobile))
                            {
                                new_item.Add(new Order_Item
                                {
                                    Id = 0,
                                    Item_Id = _items.Item_Id,
                                    Temp = _items.Item_Name,
                                    Item_Type = _items.Total_Price,
                                    Patient_Name = name.Text,
                                    Gender = gender.SelectedItem.ToString(),
                                    Age = age.Text+","+age_picker.SelectedItem?.ToString(),
                                    Address = title.SelectedItem.ToString(),
                                    Mobile = mobile.Text,
                                    Rec_State = "I",
                                    Rec_Operation = email.Text,
                                    Modify_By = User_email,
                                    Modify_On = DateTime.Now.ToString(),
                                    Order_Id = "",
                                    Rec_Count = "",
                                    Temp1 = _items.Price,
                                    Temp2 = "P"
                                });
                            }

                            // The stored Id and O_Id are reused for the update post.
                            myorder.Id = Convert.ToInt32(User_Id);
                            myorder.Order_Id = User_Oid;
                            myorder.User_Mobile = str_mobile;
                            myorder.Modify_By = str_email;
                            myorder.Modify_On = DateTime.Now.ToString();
                            myorder.Collection_Charges = "0";
                            myorder.Origin = "UserApp";
                            myorder.Sub_Total = SubTotal;
                            myorder.Discount_Amount = Discount;
                            myorder.Total_Amount = TotalAmount;
                            myorder.Temp = name.Text;
                            myorder.Items = new_item;
                            RestClient<Order> _restClient3 = new RestClient<Order>();
                            await _restClient3.PostAsyncDataUser(myorder);
                        }
                        else if (Flag == "0")
                        {

                            Order myorder = new Order();
                            List<Order_Item> new_item = new List<Order_Item>();
                            List<CartList> _page = new List<CartList>();
                            String uservalues = getUSerValues();
                            string str_email = uservalues.Split('~')[1].ToString();

                            string str_mobile = uservalues.Split('~')[0].ToString();

                            string Query = str_email + "~" + str_mobile + "~" + str_mobile + "~" + str_mobile + "~" + str_mobile + "~" + str_mobile;
                            RestClient<CartList> _restClient = new RestClient<CartList>();
                            // The cart is looked up by the account mobile from tb_local_user, not
                            // by the patient mobile on the form.
                            foreach (var _items in await _restClient.GetAsyncData("Cart/By_Mobile/" + str_mobile))
                            {
                                new_item.Add(new Order_Item
                                {
                                    Id = 0,
                                    Item_Id = _items.Item_Id,
                                    Temp = _items.Item_Name,
                                    Item_Type = _items.Total_Price,
                                    Patient_Name = name.Text,
                                    Gender = gender.SelectedItem.ToString(),
                                    Age = age.Text+","+age_picker.SelectedItem?.ToString(),
                                    Address = title.SelectedItem.ToString(),
                                    Mobile = mobile.Text,
                                    Rec_State = "I",
                                    Rec_Operation = email.Text,
                                    Modify_By = User_email,
                                    Modify_On = DateTime.Now.ToString(),
                                    Order_Id = "",
                                    Rec_Count = "",
                                    Temp1 = _items.Price,
                                    Temp2 = "P"
                                });
                            }
                            myorder.Id = 0;
                            myorder.Order_Id = "nothing";
                            myorder.Sub_Total = SubTotal;
                            myorder.Discount_Amount = Discount;
                            myorder.Total_Amount = TotalAmount;
                            myorder.User_Mobile = str_mobile;
                            myorder.Modify_By = str_email;
                            myorder.Collection_Charges = "0";
                            myorder.Modify_On = DateTime.Now.ToString();
                            myorder.Origin = "UserApp";
                            myorder.Items = new_item;
                            myorder.Temp = name.Text;
                            RestClient<Order> _restClient3 = new RestClient<Order>();
                            var obj_order = await _restClient3.PostAsyncDataUser(myorder);
                            // For a reply of "\"12,K9\"", this keeps "12,K9", and the comma split
                            // then yields Id "12" and O_Id "K9".
                            obj_order = obj_order.Substring(1, obj_order.Length - 2);

                            string Data3 = "\"Id#C#O_Id#C#Mobile#C#Email#C#~R~" + obj_order.Split(',')[0] + "#C#" + obj_order.Split(',')[1].ToString() + "#C#" + str_mobile + "#C#" + str_email + " #C#~R~\"";
                            var db_order_table = DependencyService.Get<iMyInterface>();
                            // The stored order is replaced with the new keys, so the next save
                            // reuses them.
                            db_order_table.db_non_query("Polo.db3", "DROP TABLE tb_local_OrderTable");
                            Query = "";
                            Query =
                            "CREATE TABLE [tb_local_OrderTable]( " +
                            "[Id] [bigint] PRIMARY KEY NOT NULL," +
                            "[O_Id] [varchar](300) NULL," +
                            "[Mobile] [varchar](300) NULL," +
                            "[Email] [varchar](300) NULL)";

                            db_order_table.db_non_query("Polo.db3", Query);
                            string values = Data3;
                            Query = "INSERT INTO [tb_local_OrderTable] VALUES (";
                            db_local.db_insert_bulk("Polo.db3", Query, values);
                        }
                        // Both branches of this handler end on the Collection page with the same
                        // arguments.
                        Application.Current.MainPage = new NavigationPage(new Collection("", "", "", SubTotal, Discount, TotalAmount, CouponCode));
                    }
                }
            }
            catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException)
            {
                // For HttpRequestException or TaskCanceledException only, the alert is awaited,
                // then the saved form and the constructor's title come back so the user can try
                // again.
                await DisplayAlert("Internet Error", "Please try after some time. Make sure that you have active internet", "Ok");
                Content = form;
                Title = "Patient Details";
            }
        }
        /// <summary>
        /// A holder of string properties that Get_Data1 declares as the element type of the list it
        /// returns.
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


        }
    }
}
