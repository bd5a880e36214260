/*
 * Builds a Xamarin.Forms page that shows one patient's order: its date and time, contact lines,
 * order status, the ordered tests with prices, and sub-total, home-visit and total payable rows.
 * The constructor first calls GetUserData to read the technician's centre, mobile and id from the
 * local database. It then copies the items, order and payment list from the given Patient_Name,
 * builds the layout, and calls GetData to fill the test list and work out the sums. For pending
 * orders, a bottom bar with modify and accept actions is shown or hidden according to the
 * allocation status and the collection type, and each action opens a new page with the stored
 * centre id and the patient.
 */
using System;
using System.Collections.Generic;
using Calvatro.Model;
using Xamarin.Forms;

namespace Calvatro.Polo
{
    public class Technician_Center_User_Detail : ContentPage
    {
        // Defining Labels

        Label lbl_calendar, lbl_date, lbl_time, lbl_name, lbl_address, lbl_phone, lbl_payment, lbl_order_status;

        // Defining Stacks

        StackLayout stk_top, stk_date;

        // Defining Vars

        string Centre_Id, User_mob, User_Id, User_Indic;

        /// <summary>
        /// Outermost container for the page; it holds both the details stack and the bottom action
        /// bar, so long test lists can scroll.
        /// </summary>
        ScrollView scr;

        // Defining variables.

        Label lbl_sub, lbl_sub_val;
        /// <summary>
        /// These initial empty instances are replaced in the constructor by the objects carried on
        /// the Patient_Name argument.
        /// </summary>
        List<Order_Item> MyItemsLocal = new List<Order_Item>();
        Order Order = new Order();
        CollectionCentre myCentre = new CollectionCentre();
        Patient_Name PatientDetails = new Patient_Name();

        StackLayout stk_sub;
        Label lbl_home, lbl_home_val;
        List<Payment> pay = new List<Payment>();
        StackLayout stk_home;

        Label lbl_total, lbl_total_val;
        StackLayout stk_total;

        Button btn_modify, btn_accept;
        ListView lv_test;
        StackLayout stk_main;

        public Technician_Center_User_Detail(Patient_Name patient)
        {
            Title = "User Details";
            BackgroundColor = Color.White;
            // Runs before the patient data is copied because it only fills Centre_Id, User_mob and
            // User_Id, which the two tap handlers need later.
            GetUserData();
            MyItemsLocal = patient.Items;
            Order = patient.order;
            PatientDetails = patient;
            pay = patient.payment;

            // Shared 18-point style for the three summary rows, so sub-total, home charges and
            // total line up in the same size.
            var labelStyle = new Style(typeof(Label))
            {
                Setters = {
                    new Setter{
                        Property = Label.FontSizeProperty,
                        Value = 18
                    }
                }
            };


            // Calender

            lbl_calendar = new Label
            {
                Text = "\uF274",
                FontSize = 42,
                TextColor = Color.Orange,
                HorizontalOptions = LayoutOptions.Start
            };

            // DateTime

            lbl_date = new Label
            {
                Text = Order.Date,
                FontSize = 18
            };

            lbl_time = new Label
            {
                Text = Order.Time,
                FontSize = 17
            };

            stk_date = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { lbl_date, lbl_time }
            };

            // Top calendar stk

            stk_top = new StackLayout
            {
                Spacing = 20,
                Orientation = StackOrientation.Horizontal,
                Children = { lbl_calendar, stk_date }
            };

            // Name Address Phone Mode of Payment

            lbl_name = new Label
            {
                Text = PatientDetails.Address + " " + PatientDetails.Name,
                TextColor = Color.Gray,
                FontSize = 15
            };

            lbl_address = new Label
            {
                Text = Order.Collection_Address,
                TextColor = Color.Gray,
                FontSize = 15
            };

            lbl_phone = new Label
            {
                Text = Order.User_Mobile,
                TextColor = Color.Gray,
                FontSize = 15
            };

            lbl_payment = new Label
            {
                Text = "Payment Mode: " + "Pending ",
                FontAttributes = FontAttributes.Bold,
                FontSize = 15
            };

            // Shows Order.Status verbatim, which is the same value the visibility checks below
            // compare against "Pending".
            lbl_order_status = new Label
            {
                Text = "Order Status : " + Order.Status,
                FontAttributes = FontAttributes.Bold,
                FontSize = 15
            };

            // Sub Total

            lbl_sub = new Label
            {
                Text = "Sub Total",
                Style = labelStyle,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            // Placeholder only; GetData overwrites this with the summed test prices once the list
            // is built.
            lbl_sub_val = new Label
            {
                Text = "0",
                Style = labelStyle,
                HorizontalOptions = LayoutOptions.End
            };

            stk_sub = new StackLayout
            {
                Padding = new Thickness(5),
                Orientation = StackOrientation.Horizontal,
                Children = { lbl_sub, lbl_sub_val }
            };

            // Home Visit Charges

            lbl_home = new Label
            {
                Text = "Home Visit Charges",
                Style = labelStyle,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            // Nothing shown here changes this from "0", so the total payable ends up equal to the
            // sub-total.
            lbl_home_val = new Label
            {
                Text = "0",
                Style = labelStyle,
                HorizontalOptions = LayoutOptions.End
            };

            stk_home = new StackLayout
            {
                Padding = new Thickness(5),
                Orientation = StackOrientation.Horizontal,
                Children = { lbl_home, lbl_home_val }
            };

            // Test Details

            var lbl_test = new Label
            {
                Text = "Test Details",
                FontAttributes = FontAttributes.Bold,
                FontSize = 18,
                TextColor = Color.FromHex("#006193")
            };

            // Total

            lbl_total = new Label
            {
                Text = "Total Payable",
                Style = labelStyle,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            // At this point both operands are "0", so this first value is 0; GetData recomputes it
            // after the sub-total is known.
            lbl_total_val = new Label
            {
                Text = (Convert.ToInt32(lbl_sub_val.Text) + Convert.ToInt32(lbl_home_val.Text)).ToString(),
                Style = labelStyle,
                HorizontalOptions = LayoutOptions.End
            };

            stk_total = new StackLayout
            {
                Padding = new Thickness(5, 5, 5, 2),
                Orientation = StackOrientation.Horizontal,
                Children = { lbl_total, lbl_total_val }
            };

            // Each cell binds Temp as the test name and Temp1 as the price on an Order_Item, the
            // same Temp1 that GetData sums.
            var DataTemplate = new DataTemplate(() =>
            {
                var TestNameLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };

                TestNameLabel.SetBinding(Label.TextProperty, "Temp");

                var TestPriceLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.EndAndExpand
                };

                TestPriceLabel.SetBinding(Label.TextProperty, "Temp1");

                var deleteBtn = new Label
                {
                    FontFamily = "FontAwesome",
                    Text = "\uF00D",
                    VerticalOptions = LayoutOptions.Center
                };

                var sublayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Padding = new Thickness(2, 10),
                    Children =
                    {
                        TestNameLabel,
                        TestPriceLabel
                    }
                };

                return new ViewCell
                {
                    View = sublayout
                };
            });

            // Must be created before GetData runs, since GetData sets this list's HeightRequest.
            lv_test = new ListView
            {
                HasUnevenRows = true,
                ItemTemplate = DataTemplate,
                VerticalOptions = LayoutOptions.Start
            };

            // GetData also updates lbl_sub_val and lbl_total_val, so it can only be called after
            // those labels exist, which is why it sits here rather than earlier.
            lv_test.ItemsSource = GetData();
            lv_test.ItemSelected += Lv_test_ItemSelected;

            // Accept and Modification Request

            var mainStk = new StackLayout
            {
                Padding = new Thickness(6),
                BackgroundColor = Color.LightGray,
                Children = { lbl_test }
            };

            var acceptTxt = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Text = "ACCEPT AND ALLOCATE",
                TextColor = Color.White
            };

            var acceptStk = new StackLayout
            {
                Padding = new Thickness(10),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { acceptTxt },
                BackgroundColor = Color.FromHex("#0076be")
            };

            var modTxt = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Text = "MODIFICATION REQUEST"
            };

            var modStck = new StackLayout
            {
                Padding = new Thickness(10),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { modTxt },
                BackgroundColor = Color.LightGray
            };


            var click = new TapGestureRecognizer();
            click.Tapped += Tap_Accept_TappedAsync;

            var modClick = new TapGestureRecognizer();
            modClick.Tapped += Tap_Modify_TappedAsync;

            acceptStk.GestureRecognizers.Add(click);
            modStck.GestureRecognizers.Add(modClick);

            // Hidden by default; the status checks below decide whether it appears.
            var bottom_stk = new StackLayout
            {
                Spacing = 0,
                IsVisible = false,
                Orientation = StackOrientation.Horizontal,
                Children = { modStck, acceptStk }
            };

            // Main StackLayout for all content

            stk_main = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(10),
                Children = { stk_top, lbl_name, lbl_address, lbl_phone, lbl_order_status, mainStk, lv_test, stk_sub, stk_home, stk_total }
            };


            // Our Final layout

            var app = new StackLayout
            {
                Children = { stk_main, bottom_stk },
            };

            scr = new ScrollView
            {
                Content = app
            };

            // The checks run in order and later ones win. Pending/Request shows both buttons,
            // since acceptStk is visible by default. Pending/Modify shows only the modification
            // request. Pending/Pending shows both. Collection type "C" then hides the bar whatever
            // the status was.
            if (Order.Status == "Pending" && Order.Allocate_Status == "Request")
            {
                bottom_stk.IsVisible = true;
            }

            if (Order.Status == "Pending" && Order.Allocate_Status == "Modify")
            {
                bottom_stk.IsVisible = true;
                acceptStk.IsVisible = false;
            }

            if (Order.Status == "Pending" && Order.Allocate_Status == "Pending")
            {
                bottom_stk.IsVisible = true;
                acceptStk.IsVisible = true;
            }

            if (Order.Collection_Type == "C")
            {
                bottom_stk.IsVisible = false;
                acceptStk.IsVisible = false;
            }

            Content = scr;
        }

        /// <summary>
        /// Opens the date change page with the centre id read by GetUserData; if no local user row
        /// was found, Centre_Id is still null here.
        /// </summary>
        private async void Tap_Modify_TappedAsync(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new Technician_Change_Date(Centre_Id, PatientDetails));
        }

        /// <summary>
        /// Opens the technician list for this centre and patient so the order can be allocated.
        /// </summary>
        private async void Tap_Accept_TappedAsync(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new TechnicianList(Centre_Id, PatientDetails));
        }

        /// <summary>
        /// Clearing SelectedItem removes the row highlight, but it raises ItemSelected again with a
        /// null item, which the early return absorbs.
        /// </summary>
        void Lv_test_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null) return;
            var ind = (Order_Item) e.SelectedItem;

            ((ListView)sender).SelectedItem = null;
        }

        /// <summary>
        /// Reads the tb_local_user_Tech table through the platform DependencyService
        /// implementation, which returns one string. Rows in it are separated by "~R~" and columns
        /// by "#C#", and row 0 holds the column names.
        /// </summary>
        void GetUserData()
        {

            iMyInterface obj = DependencyService.Get<iMyInterface>();
            // Each index stays 0 if its column name is never found, so the field would then take
            // the first column's value.
            int id = 0, centreid = 0, mob = 0;

            string query = "Select * from tb_local_user_Tech";
            string local_user = obj.db_data_reader_with_column("Polo.db3", query);

            string[] rows = local_user.Split(new string[] { "~R~" }, StringSplitOptions.None);

            string[] columns = rows[0].Split(new string[] { "#C#" }, StringSplitOptions.None);

            // Starts at 1 to skip the header row and stops before the last piece of the split. If
            // several data rows exist, each one overwrites the fields, so the last row read wins.
            // With no data rows, all three fields stay null.
            for (int i = 1; i < rows.Length - 1; i++)
            {
                string[] row_data = rows[i].Split(new string[] { "#C#" }, StringSplitOptions.None);
                // The column indexes are looked up again for every row even though the header does
                // not change; the last piece of the header split is skipped in the same way as the
                // rows.
                for (int j = 0; j < columns.Length - 1; j++)
                {
                    if (columns[j] == "Id")
                    {
                        id = j;
                    }
                    else if (columns[j] == "Tech_Name")
                    {
                    }
                    else if (columns[j] == "Centre_Id")
                    {
                        centreid = j;
                    }
                    else if (columns[j] == "Phone_no")
                    {
                        mob = j;
                    }
                }
                User_mob = row_data[mob];
                Centre_Id = row_data[centreid];
                User_Id = row_data[id];
            }
        }


        /// <summary>
        /// Sizes the list at 50 units per item, then sums each item's Temp1 price as an integer and
        /// writes the sub-total and the total. Example: prices "200" and "350" give a height of
        /// 100, a sub-total of 550 and a total of 550 + 0 = 550. A price that is not a whole
        /// number, such as "199.50", makes Convert.ToInt32 throw a FormatException. A null price
        /// counts as 0.
        /// </summary>
        public List<Order_Item> GetData()
        {
            var newprice = "0";
            lv_test.HeightRequest = MyItemsLocal.Count * 50;
            foreach (var item in MyItemsLocal)
            {
                newprice = (Convert.ToInt32(newprice) + Convert.ToInt32(item.Temp1)).ToString();
            }
            lbl_sub_val.Text = newprice;
            lbl_total_val.Text = (Convert.ToInt32(lbl_sub_val.Text) + Convert.ToInt32(lbl_home_val.Text)).ToString();
            // Returns the same list the page holds, not a copy, so it becomes the ListView's
            // ItemsSource directly.
            return MyItemsLocal;
        }

        public class Data
        {
            public string Test { get; set; }
            public string Price { get; set; }
        }
    }
}
