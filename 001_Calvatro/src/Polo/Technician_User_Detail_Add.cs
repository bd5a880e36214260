/*
 * Shows a form where a technician enters or edits one patient's details, sees that patient's test
 * and package lines with a running price, and submits them as an order. The constructor reads the
 * logged-in user from a local database and keeps only the incoming order's items whose patient
 * name matches. It pre-fills the fields from the first of those items and sums the payments to
 * decide whether the order is fully paid, which locks adding and removing items. GetData
 * recomputes the sub total, home-visit charge and total labels whenever the item list changes.
 * Each action button runs the same field checks, copies the fields into PatientDetails and opens
 * the next page; Proceed also fetches the device position, posts the order through RestClient and
 * opens a billing page with the two values parsed from the reply.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using System.Net.Http;
using Newtonsoft.Json;
using Calvatro.Model;
using Calvatro.Ivy;
using Plugin.RestClient;

namespace Calvatro.Polo
{
    /// <summary>
    /// The page hands PatientDetails, Order1 and mySnrList on to the pages it opens: SNR_List1,
    /// PackageListAdd, TestListAdd and the two billing pages.
    /// </summary>
    public class Technician_User_Detail_Add : ContentPage
    {
        Picker pick_title;
        Entry ent_name;
        StackLayout stk_name;

        Entry ent_age;
        Picker pick_duration;
        StackLayout stk_age;

        Picker pick_gender;

        Entry ent_prefix;
        Entry ent_mobile;
        StackLayout stk_mobile;

        Entry ent_email;
        Entry ent_refer;

        /// <summary>
        /// Holds the order lines for the one patient this page edits. It is null when the order has
        /// no items or no patient name was given. The constructor, Icon_Clicked and Proceed check
        /// for null before use, but GetData itself assumes the list is not null.
        /// </summary>
        List<Order_Item> MyItemsLocal = new List<Order_Item>();

        ScrollView scr;
        Label lbl_sub;
        Label lbl_sub_val;
        StackLayout stk_sub;
        Label lbl_home;
        Label lbl_home_val;
        StackLayout stk_home;
        Label lbl_total;
        Label lbl_total_val;
        StackLayout stk_total;
        Button btn_billing;
        ListView lv_test;

        CollectionCentre myCentre = new CollectionCentre();

        Button btn_Test;
        Button btn_Packages;
        StackLayout stk_buttons;

        /// <summary>
        /// Holds the patient's fields as entered on the form. The title is kept in Address, and the
        /// item lines are kept in Items.
        /// </summary>
        Patient_Name PatientDetails = new Patient_Name();

        ToolbarItem new_tb;
        /// <summary>
        /// Each time either row template builds a cell, it overwrites this field, so after the list
        /// renders the field refers only to the last row built. Every row's button is wired to
        /// Icon_Clicked on its own, so clicks do not depend on this field.
        /// </summary>
        Button Icon;

        /// <summary>
        /// Filled by GetUserData from the local user table. These fields stay empty strings when
        /// the table has no data rows.
        /// </summary>
        string Centre_Id = "";
        string User_mob = "";

        string User_Id = "", User_Indic = "";

        string User_City_Id = "";

        /// <summary>
        /// Holds the payments already recorded on the incoming order. They are passed unchanged to
        /// the billing pages.
        /// </summary>
        List<Payment> Payments = new List<Payment>();
        /// <summary>
        /// The sum of Payments, used once in the constructor to decide pay_flag.
        /// </summary>
        double Total_paid = 0;
        List<Snr_list> mySnrList = new List<Snr_list>();

        Order Order1 = new Order();

        string CityId;
        /// <summary>
        /// Set to "1" when a saved order is fully paid and "0" otherwise. Only these two values are
        /// ever assigned, and the constructor reads the flag to lock or unlock editing.
        /// </summary>
        string pay_flag = "0";
        StackLayout stk_main;

        public Technician_User_Detail_Add(Order MyOrder, string pName, List<Snr_list> snr_List)
        {
            // Runs first so that User_City_Id, Centre_Id and the other user fields are set before
            // any button handler can read them.
            GetUserData();

            if (MyOrder.Items != null && !string.IsNullOrEmpty(pName))
            {
                // Keeps every item whose Patient_Name equals pName, so an order that holds several
                // patients yields only this patient's lines.
                MyItemsLocal = MyOrder.Items.Where(x => x.Patient_Name == pName).ToList();
            }
            else
            {
                MyItemsLocal = null;
            }
            // An empty incoming list leaves the field's own new empty list in place.
            if (snr_List.Count != 0)
            {
                mySnrList = snr_List;
            }
            if (MyOrder != null)
            {
                Order1 = MyOrder;
            }
            else
            {
                Order1 = null;
            }
            if (MyItemsLocal != null)
            {
                // The first line supplies the personal details. Proceed writes the same patient
                // fields onto every line it posts.
                var MyItemsLocal1 = MyItemsLocal.FirstOrDefault();
                // Address holds the title (Mr., Dr. and so on) and Rec_Operation holds the email.
                // Proceed writes the lines that way, and this code reads them back the same way.
                PatientDetails.Address = MyItemsLocal1.Address;
                // Age is stored as "number,duration". For example, "25,Years" splits into Age "25"
                // and age_duration "Years". The value must contain a comma, or the read at index 1
                // has nothing to take.
                PatientDetails.Age = MyItemsLocal1.Age.Split(',')[0];
                PatientDetails.age_duration = MyItemsLocal1.Age.Split(',')[1];
                PatientDetails.Gender = MyItemsLocal1.Gender;
                PatientDetails.Email = MyItemsLocal1.Rec_Operation;
                PatientDetails.Mobile = MyItemsLocal1.Mobile;
                PatientDetails.Name = MyItemsLocal1.Patient_Name;
            }
            // Items may be null here. Each button handler sets Items again from MyItemsLocal
            // before it navigates.
            PatientDetails.Items = MyItemsLocal;

            // The payments already made on the incoming order.
            Payments = MyOrder.payment;
            if (Payments != null)
            {
                foreach (var item in Payments)
                {
                    Total_paid = Total_paid + Convert.ToDouble(item.Payment_Amount);
                }
            }
            // For example, payments of 300 and 200 give Total_paid 500, and with Total_Amount
            // "500" on a saved order (Id not 0) the flag becomes "1". A new order with Id 0 is
            // never treated as paid, and the sums must be exactly equal.
            if (Order1.Id != 0 && Total_paid == Convert.ToDouble(Order1.Total_Amount))
            {
                pay_flag = "1";
            }

            this.Title = "User Details";
            this.BackgroundColor = Color.White;
            // A shared 18-point style used by the six price labels below.
            var style = new Style(typeof(Label))
            {
                Setters = {
                    new Setter {Property = Label.FontSizeProperty,Value=18 }}
            };
            new_tb = new ToolbarItem { Text = "Home", Priority = 1, Order = ToolbarItemOrder.Secondary };
            new_tb.Clicked += New_tb_Clicked;
            this.ToolbarItems.Add(new_tb);

            pick_title = new Picker { WidthRequest = 60, Title = "Title" };
            pick_title.Items.Add("Mr.");
            pick_title.Items.Add("Dr.");
            pick_title.Items.Add("Mrs.");
            pick_title.Items.Add("Ms.");
            // Index 0 is preselected on each of the three pickers, so SelectedItem starts with a
            // value and the validation's ToString calls have something to work on.
            pick_title.SelectedIndex = 0;

            ent_name = new Entry { HorizontalOptions = LayoutOptions.FillAndExpand, Placeholder = "Enter Name" };

            stk_name = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = {
                        pick_title,
                        ent_name
                    }
            };
            ent_age = new Entry { WidthRequest = 60, Placeholder = "Age", Keyboard = Keyboard.Numeric, };
            pick_duration = new Picker { HorizontalOptions = LayoutOptions.FillAndExpand, Title = "Age Duration" };
            pick_duration.Items.Add("Years");
            pick_duration.Items.Add("Months");
            pick_duration.Items.Add("Days");
            pick_duration.SelectedIndex = 0;

            stk_age = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = {
                        ent_age,
                        pick_duration
                    }
            };
            pick_gender = new Picker { HorizontalOptions = LayoutOptions.FillAndExpand, Title = "Gender" };
            pick_gender.Items.Add("Male");
            pick_gender.Items.Add("Female");
            pick_gender.SelectedIndex = 0;

            // The prefix entry is disabled and only shows its placeholder. Its text is never read,
            // so the mobile number is stored without it.
            ent_prefix = new Entry { WidthRequest = 60, Placeholder = "+91", Keyboard = Keyboard.Numeric, IsEnabled = false };
            ent_mobile = new Entry { HorizontalOptions = LayoutOptions.FillAndExpand, Keyboard = Keyboard.Numeric, Placeholder = "Enter Mobile" };
            stk_mobile = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = {
                        ent_prefix,
                        ent_mobile
                    }
            };
            ent_email = new Entry { HorizontalOptions = LayoutOptions.FillAndExpand, Keyboard = Keyboard.Email, Placeholder = "Enter Email" };
            // Hidden, and never read by any handler.
            ent_refer = new Entry { HorizontalOptions = LayoutOptions.FillAndExpand, Placeholder = "Referred By", IsVisible = false };

            btn_Test = new Button { HorizontalOptions = LayoutOptions.FillAndExpand, Text = "Add Tests", TextColor = Color.White, BackgroundColor = Color.FromHex("#0076be") };
            btn_Test.Clicked += Btn_Test_ClickedAsync;
            btn_Packages = new Button { HorizontalOptions = LayoutOptions.FillAndExpand, Text = "Add Packages", TextColor = Color.White, BackgroundColor = Color.FromHex("#0076be") };
            btn_Packages.Clicked += Btn_Packages_ClickedAsync;

            stk_buttons = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = {
                        btn_Test,
                        btn_Packages
                    }
            };

            // Pre-fills the form only when an existing line supplied a name. A brand-new patient
            // keeps the picker defaults and empty entries.
            if (PatientDetails.Name != null)
            {
                // Puts the title back into the title picker from Address, matching how Proceed
                // stores it.
                pick_title.SelectedItem = PatientDetails.Address;
                pick_gender.SelectedItem = PatientDetails.Gender;
                pick_duration.SelectedItem = PatientDetails.age_duration;
                ent_name.Text = PatientDetails.Name;
                ent_mobile.Text = PatientDetails.Mobile;
                ent_email.Text = PatientDetails.Email;
                ent_age.Text = PatientDetails.Age;
            }
            // These values start at "0" and are rewritten by GetData.
            lbl_sub = new Label { Text = "Sub Total", Style = style, HorizontalOptions = LayoutOptions.FillAndExpand };
            lbl_sub_val = new Label { Text = "0", Style = style, HorizontalOptions = LayoutOptions.End };

            stk_sub = new StackLayout
            {
                Padding = new Thickness(5),
                Orientation = StackOrientation.Horizontal,
                Children = { lbl_sub, lbl_sub_val }
            };

            lbl_home = new Label { Text = "Home Visit Charges", Style = style, HorizontalOptions = LayoutOptions.FillAndExpand };
            lbl_home_val = new Label { Text = "0", Style = style, HorizontalOptions = LayoutOptions.End };

            stk_home = new StackLayout
            {
                Padding = new Thickness(5),
                Orientation = StackOrientation.Horizontal,
                Children = { lbl_home, lbl_home_val }
            };

            Label detail = new Label
            {
                Text = "Test Details",
                FontAttributes = FontAttributes.Bold,
                FontSize = 18,
                TextColor = Color.FromHex("#006193"),
            };
            lbl_total = new Label { Text = "Total Payable", Style = style, HorizontalOptions = LayoutOptions.FillAndExpand };
            // Both values are still "0" at this point, so the total starts as "0". GetData runs
            // further down and overwrites all three labels, so these labels must be created before
            // ItemsSource is assigned.
            lbl_total_val = new Label { Text = (Convert.ToInt32(lbl_sub_val.Text) + Convert.ToInt32(lbl_home_val.Text)).ToString(), Style = style, HorizontalOptions = LayoutOptions.End };

            stk_total = new StackLayout
            {
                Padding = new Thickness(5),
                Orientation = StackOrientation.Horizontal,
                Children = { lbl_total, lbl_total_val }
            };

            // Row template for an order that is not fully paid. Each row shows the item name
            // (Temp), its price (Temp1) and a button whose CommandParameter is the item name.
            var cellTemplate = new DataTemplate(() =>
            {
                Label lbl_title = new Label { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.Center };
                lbl_title.SetBinding(Label.TextProperty, "Temp");
                Label lbl_disprice = new Label { HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Center };
                lbl_disprice.SetBinding(Label.TextProperty, "Temp1");

                // The button's text is a FontAwesome glyph code. Clicking the button runs
                // Icon_Clicked, which removes the row's item.
                Icon = new Button { FontFamily = "FontAwesome", Text = "\uf00d", BackgroundColor = Color.Transparent, HorizontalOptions = LayoutOptions.End, WidthRequest = 50 };
                Icon.SetBinding(Button.CommandParameterProperty, "Temp");
                Icon.Clicked += Icon_Clicked;

                StackLayout stk_value = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Padding = new Thickness(2, 10),
                    Children = {
                        lbl_title,
                        lbl_disprice,
                        Icon

                    }
                };
                return new ViewCell { View = stk_value };
            });
            // Row template for a fully paid order. The button is created and wired but never
            // placed in the row's layout, so rows show only a name and a price and cannot be
            // removed.
            var cellTemplate1 = new DataTemplate(() =>
            {
                Label lbl_title = new Label { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.Center };
                lbl_title.SetBinding(Label.TextProperty, "Temp");
                Label lbl_disprice = new Label { HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Center };
                lbl_disprice.SetBinding(Label.TextProperty, "Temp1");
                Icon = new Button { FontFamily = "FontAwesome", Text = "\uf00d", BackgroundColor = Color.Transparent, HorizontalOptions = LayoutOptions.End, WidthRequest = 50 };
                Icon.SetBinding(Button.CommandParameterProperty, "Temp");
                Icon.Clicked += Icon_Clicked;

                StackLayout stk_value = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Padding = new Thickness(2, 10),
                    Children = {
                        lbl_title,
                        lbl_disprice
                    }
                };
                return new ViewCell { View = stk_value };
            });

            // GetData sets this list's height explicitly, at 70 per item.
            lv_test = new ListView { HasUnevenRows = true, VerticalOptions = LayoutOptions.Start };
            lv_test.ItemSelected += Lv_test_ItemSelectedAsync;
            // Without items the list gets no source and collapses to zero height, while the sub,
            // home and total labels keep "0".
            if (MyItemsLocal != null)
            {
                lv_test.ItemsSource = GetData();
            }
            else
            {
                lv_test.ItemsSource = null;
                lv_test.HeightRequest = 0;
            }
            var stk_lbl = new StackLayout
            {
                Padding = new Thickness(6),
                BackgroundColor = Color.LightGray,
                Children = { detail }
            };

            btn_billing = new Button { HorizontalOptions = LayoutOptions.FillAndExpand, Text = "Proceed", TextColor = Color.White, BackgroundColor = Color.FromHex("#0076be") };
            btn_billing.Clicked += Btn_billing_ClickedAsync;

            // The order of the children is the top-to-bottom order on screen.
            stk_main = new StackLayout
            {
                Padding = new Thickness(10),
                Children = {
                        stk_name,
                        stk_age,
                        pick_gender,
                        stk_mobile,
                        ent_email,
                        ent_refer,
                        stk_buttons,
                        stk_lbl,
                        lv_test,
                        stk_sub,
                        stk_home,
                        stk_total,
                        btn_billing
                    }
            };
            // scr is kept in a field because Proceed swaps Content for a spinner and puts scr back
            // on every path that leaves it.
            scr = new ScrollView { Content = stk_main };
            this.Content = scr;
            // Only one branch runs, since pay_flag is only "0" or "1". A fully paid order disables
            // both add buttons and uses the template without remove buttons.
            if (pay_flag == "1")
            {
                btn_Test.IsEnabled = false;
                btn_Packages.IsEnabled = false;
                lv_test.ItemTemplate = cellTemplate1;
            }
            if (pay_flag == "0")
            {
                btn_Test.IsEnabled = true;
                btn_Packages.IsEnabled = true;
                lv_test.ItemTemplate = cellTemplate;
            }
        }

        /// <summary>
        /// A tapped row runs the same form checks as the buttons, then opens SNR_List1 for a
        /// package line.
        /// </summary>
        async void Lv_test_ItemSelectedAsync(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection at the end of this handler raises the event again with a null
            // item, which returns here. That lets the same row be tapped twice in a row.
            if (e.SelectedItem == null)
            {
                return;
            }
            Order_Item MyItemLocal = (Order_Item)e.SelectedItem;

            // The checks run in a fixed order and stop at the first one that fails, showing a
            // single alert.
            if (ent_name.Text == "" || ent_name.Text == null)
            {
                await DisplayAlert("Alert", "Please Enter Name", "Ok");
            }
            else if (pick_title.SelectedItem.ToString() == "Title" || pick_title.SelectedItem.ToString() == null)
            {
                await DisplayAlert("Alert", "Please Select Title", "Ok");
            }
            else if (pick_duration.SelectedItem.ToString() == "Age Duration" || pick_duration.SelectedItem.ToString() == null)
            {
                await DisplayAlert("Alert", "Please Select Age Duration", "Ok");
            }
            else if (pick_gender.SelectedItem.ToString() == "Gender" || pick_gender.SelectedItem.ToString() == null)
            {
                await DisplayAlert("Alert", "Please Select Gender", "Ok");
            }
            else if (ent_age.Text == "" || ent_age.Text == null)
            {
                await DisplayAlert("Alert", "Please Enter Age", "Ok");
            }
            else if (ent_mobile.Text == "" || ent_mobile.Text == null)
            {
                await DisplayAlert("Alert", "Please Enter 10-digit Number", "Ok");
            }
            else if (ent_mobile.Text.Length > 10 || ent_mobile.Text.Length < 10)
            {
                // Reached only with non-empty text. Any length other than 10 fails, for example 9
                // or 11 characters, and only the count is checked, not the digits.
                await DisplayAlert("Alert", "Please Enter 10-digit Number", "Ok");
            }
            else if (ent_email.Text == "" || ent_email.Text == null)
            {
                await DisplayAlert("Alert", "Please Enter email ID", "Ok");
            }
            else
            {
                if (PatientDetails == null)
                {
                    PatientDetails.Name = ent_name.Text;
                    PatientDetails.Address = pick_title.SelectedItem.ToString();
                    PatientDetails.Age = ent_age.Text;
                    PatientDetails.Gender = pick_gender.SelectedItem.ToString();
                    PatientDetails.Mobile = ent_mobile.Text;
                    PatientDetails.age_duration = pick_duration.SelectedItem.ToString();
                    PatientDetails.Email = ent_email.Text;
                    PatientDetails.Items = MyItemsLocal;
                }
                // Only when every check above passed, items of type "P" open the detail list, with
                // or without the "Customized Package" name. Other rows just have their selection
                // cleared.
                if (MyItemLocal.Item_Type == "P" && MyItemLocal.Temp == "Customized Package")
                {
                    await Navigation.PushAsync(new SNR_List1(PatientDetails, Order1,MyItemLocal, MyItemLocal.Item_Type, mySnrList));
                }
                else if (MyItemLocal.Item_Type == "P" && MyItemLocal.Temp != "Customized Package")
                {
                    await Navigation.PushAsync(new SNR_List1(PatientDetails, Order1, MyItemLocal, MyItemLocal.Item_Type,mySnrList));
                }
            }

            ((ListView)sender).SelectedItem = null;
        }

        /// <summary>
        /// Opens the package picker for the user's city once the form passes its checks.
        /// </summary>
        async void Btn_Packages_ClickedAsync(object sender, EventArgs e)
        {
            if (ent_name.Text == "" || ent_name.Text == null)
            {
                await DisplayAlert("Alert", "Please Enter Name", "Ok");
            }
            else if (pick_title.SelectedItem.ToString() == "Title" || pick_title.SelectedItem.ToString() == null)
            {
                await DisplayAlert("Alert", "Please Select Title", "Ok");
            }
            else if (pick_duration.SelectedItem.ToString() == "Age Duration" || pick_duration.SelectedItem.ToString() == null)
            {
                await DisplayAlert("Alert", "Please Select Age Duration", "Ok");
            }
            else if (pick_gender.SelectedItem.ToString() == "Gender" || pick_gender.SelectedItem.ToString() == null)
            {
                await DisplayAlert("Alert", "Please Select Gender", "Ok");
            }
            else if (ent_age.Text == "" || ent_age.Text == null)
            {
                await DisplayAlert("Alert", "Please Enter Age", "Ok");
            }
            else if (ent_mobile.Text == "" || ent_mobile.Text == null)
            {
                await DisplayAlert("Alert", "Please Enter 10-digit Number", "Ok");
            }
            else if (ent_mobile.Text.Length > 10 || ent_mobile.Text.Length < 10)
            {
                await DisplayAlert("Alert", "Please Enter 10-digit Number", "Ok");
            }
            else if (ent_email.Text == "" || ent_email.Text == null)
            {
                await DisplayAlert("Alert", "Please Enter email ID", "Ok");
            }
            else
            {
                // The fields are copied only after every check passes, so PatientDetails keeps its
                // earlier values when an alert stops the user.
                PatientDetails.Name = ent_name.Text;
                PatientDetails.Address = pick_title.SelectedItem.ToString();
                PatientDetails.Age = ent_age.Text;
                PatientDetails.Gender = pick_gender.SelectedItem.ToString();
                PatientDetails.Mobile = ent_mobile.Text;
                PatientDetails.age_duration = pick_duration.SelectedItem.ToString();
                PatientDetails.Email = ent_email.Text;
                PatientDetails.Items = MyItemsLocal;

                // User_City_Id comes from GetUserData and is empty when no user row exists.
                await Navigation.PushAsync(new PackageListAdd(User_City_Id, PatientDetails, Order1));
            }
        }

        /// <summary>
        /// Runs the same checks and the same copy into PatientDetails as the packages button, then
        /// opens TestListAdd.
        /// </summary>
        async void Btn_Test_ClickedAsync(object sender, EventArgs e)
        {
            if (ent_name.Text == "" || ent_name.Text == null)
            {
                await DisplayAlert("Alert", "Please Enter Name", "Ok");
            }
            else if (pick_title.SelectedItem.ToString() == "Title" || pick_title.SelectedItem.ToString() == null)
            {
                await DisplayAlert("Alert", "Please Select Title", "Ok");
            }
            else if (pick_duration.SelectedItem.ToString() == "Age Duration" || pick_duration.SelectedItem.ToString() == null)
            {
                await DisplayAlert("Alert", "Please Select Age Duration", "Ok");
            }
            else if (pick_gender.SelectedItem.ToString() == "Gender" || pick_gender.SelectedItem.ToString() == null)
            {
                await DisplayAlert("Alert", "Please Select Gender", "Ok");
            }
            else if (ent_age.Text == "" || ent_age.Text == null)
            {
                await DisplayAlert("Alert", "Please Enter Age", "Ok");
            }
            else if (ent_mobile.Text == "" || ent_mobile.Text == null)
            {
                await DisplayAlert("Alert", "Please Enter 10-digit Number", "Ok");
            }
            else if (ent_mobile.Text.Length > 10 || ent_mobile.Text.Length < 10)
            {
                await DisplayAlert("Alert", "Please Enter 10-digit Number", "Ok");
            }
            else if (ent_email.Text == "" || ent_email.Text == null)
            {
                await DisplayAlert("Alert", "Please Enter email ID", "Ok");
            }
            else
            {
                PatientDetails.Name = ent_name.Text;
                PatientDetails.Address = pick_title.SelectedItem.ToString();
                PatientDetails.Age = ent_age.Text;
                PatientDetails.Gender = pick_gender.SelectedItem.ToString();
                PatientDetails.Mobile = ent_mobile.Text;
                PatientDetails.age_duration = pick_duration.SelectedItem.ToString();
                PatientDetails.Email = ent_email.Text;
                PatientDetails.Items = MyItemsLocal;
                await Navigation.PushAsync(new TestListAdd(User_City_Id, PatientDetails, Order1));
            }

        }

        /// <summary>
        /// Removes every line whose Temp equals the tapped row's name, so two lines with the same
        /// name both go. GetData then recomputes the totals and the list height. When there is no
        /// item list, the tap is ignored.
        /// </summary>
        void Icon_Clicked(object sender, EventArgs e)
        {
            var button = (Button)sender;
            var temp = button.CommandParameter.ToString();
            if (MyItemsLocal != null)
            {
                MyItemsLocal = MyItemsLocal.Where(x => x.Temp != temp).ToList();
                // Where builds a new list, so ItemsSource receives a new object.
                // PatientDetails.Items still refers to the earlier list until a button handler
                // assigns it again.
                lv_test.ItemsSource = GetData();
            }
        }
        /// <summary>
        /// The Home item replaces the whole navigation stack with a new root on Technician_Home, so
        /// back navigation cannot return to this page.
        /// </summary>
        private void New_tb_Clicked(object sender, EventArgs e)
        {
            Application.Current.MainPage = new NavigationPage(new Technician_Home());
        }

        /// <summary>
        /// Loads the logged-in user's ids, mobile and city from the tb_local_user_Tech table
        /// through the platform service, which returns the whole result as one delimited string.
        /// </summary>
        void GetUserData()
        {
            iMyInterface IMyInterface = DependencyService.Get<iMyInterface>();
            int i_Id = 0;
            int i_Indicator = 0;
            int i_Mobile = 0;
            int i_Centre_Id = 0;
            int i_City_Id = 0;
            string SelQuery = "Select * from tb_local_user_Tech";
            // In the reply, rows are separated by "~R~" and columns by "#C#", and the first row
            // holds the column names.
            string RetData = IMyInterface.db_data_reader_with_column("Polo.db3", SelQuery);
            var str = RetData.Split(new string[] { "~R~" }, StringSplitOptions.None);
            var col = str[0].Split(new string[] { "#C#" }, StringSplitOptions.None);
            // The loop starts at 1 to skip the header and stops before the last piece, which is
            // never read. With several rows the last row read wins, and with none every user field
            // stays empty.
            for (int i = 1; i < (str.Length - 1); i++)
            {
                var str1 = str[i].Split(new string[] { "#C#" }, StringSplitOptions.None);
                // The last header piece is not examined either. A column name that is not found
                // leaves its index at 0, so that field takes the first column's value.
                for (int j = 0; j < (col.Length - 1); j++)
                {
                    // The column positions are looked up again for each row, with the same result
                    // every time.
                    if (col[j] == "Id")
                    {
                        i_Id = j;
                    }
                    else if (col[j] == "Centre_Id")
                    {
                        i_Centre_Id = j;
                    }
                    else if (col[j] == "Indicator")
                    {
                        i_Indicator = j;
                    }
                    else if (col[j] == "Phone_no")
                    {
                        i_Mobile = j;
                    }
                    else if (col[j] == "City_Id")
                    {
                        i_City_Id = j;
                    }
                }
                User_mob = str1[i_Mobile];
                Centre_Id = str1[i_Centre_Id];
                User_Id = str1[i_Id];
                User_Indic = str1[i_Indicator];
                User_City_Id = str1[i_City_Id];
            }
        }
        /// <summary>
        /// The Proceed button checks the form and the item list, fetches the device position and
        /// posts the order. It then opens a billing page with the ids returned by the server.
        /// </summary>
        async void Btn_billing_ClickedAsync(object sender, EventArgs e)
        {
            if (ent_name.Text == "" || ent_name.Text == null)
            {
                await DisplayAlert("Alert", "Please Enter Name", "Ok");
            }
            else if (pick_title.SelectedItem.ToString() == "Title" || pick_title.SelectedItem.ToString() == null)
            {
                await DisplayAlert("Alert", "Please Select Title", "Ok");
            }
            else if (pick_duration.SelectedItem.ToString() == "Age Duration" || pick_duration.SelectedItem.ToString() == null)
            {
                await DisplayAlert("Alert", "Please Select Age Duration", "Ok");
            }
            else if (pick_gender.SelectedItem.ToString() == "Gender" || pick_gender.SelectedItem.ToString() == null)
            {
                await DisplayAlert("Alert", "Please Select Gender", "Ok");
            }
            else if (ent_age.Text == "" || ent_age.Text == null)
            {
                await DisplayAlert("Alert", "Please Enter Age", "Ok");
            }
            else if (ent_mobile.Text == "" || ent_mobile.Text == null)
            {
                await DisplayAlert("Alert", "Please Enter 10-digit Number", "Ok");
            }
            else if (ent_mobile.Text.Length > 10 || ent_mobile.Text.Length < 10)
            {
                await DisplayAlert("Alert", "Please Enter 10-digit Number", "Ok");
            }
            else if (ent_email.Text == "" || ent_email.Text == null)
            {
                await DisplayAlert("Alert", "Please Enter email ID", "Ok");
            }
            else if (ent_email.Text == "" || ent_email.Text == null)
            {
                await DisplayAlert("Alert", "Please Enter email ID", "Ok");
            }
            else if (MyItemsLocal == null)
            {
                await DisplayAlert("Alert", "Please Add one Test or Package Atleast", "Ok");
            }
            else if (lbl_total_val.Text == null || lbl_total_val.Text == "0")
            {
                // The total is "0" only when GetData never ran. When GetData runs on an empty
                // list, it still adds the 50 home charge.
                await DisplayAlert("Alert", "Please Add one Test or Package Atleast", "Ok");
            }
            else if (MyItemsLocal.Count == 0)
            {
                // After every line is removed, GetData leaves a sub total of 0 but a total of 50,
                // so the previous check passes and this count check is what stops an empty order.
                await DisplayAlert("Alert", "Please Add one Test or Package Atleast", "Ok");
            }
            else
            {
                // A spinner replaces the form while the location is read and the order is posted.
                // Every exit path below puts scr back and resets the title.
                var indicator = new Xamarin.Forms.ActivityIndicator
                {
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    Color = Color.Black,
                    IsVisible = true,
                    IsRunning = true,
                };
                Content = indicator;
                this.Title = "Wait";

                var locator = Plugin.Geolocator.CrossGeolocator.Current;
                // Sets the accuracy requested from the geolocator plugin. The position call below
                // waits at most 30 seconds.
                locator.DesiredAccuracy = 50;

                // Location must be both supported and switched on. Otherwise the else branch shows
                // the location alert without trying.
                if (locator.IsGeolocationAvailable && locator.IsGeolocationEnabled)
                {
                    try
                    {
                        var position = await locator.GetPositionAsync(TimeSpan.FromSeconds(30));
                        if (position != null)
                        {
                            // Joins name, mobile and email with ", ". The result becomes
                            // Collection_Address on new orders.
                            string temp = (ent_name.Text) + ", " + (ent_mobile.Text) + ", " + (ent_email.Text);
                            Order MyOrder = new Order();
                            List<Order_Item> Items = new List<Order_Item>();
                            // There are three outcomes: a technician user ("T") creating a new
                            // order, a technician user updating the loaded order, and any other
                            // user creating a centre order when PatientDetails.order is null.
                            if (User_Indic == "T")
                            {
                                // The order is treated as new when the loaded order has no Id or
                                // no Order_Id.
                                if (Order1.Id == 0 || Order1.Order_Id == null)
                                {
                                    foreach (var item in MyItemsLocal)
                                    {
                                        // Each posted line repeats the patient fields, with Age
                                        // rebuilt as "age,duration" in the form the constructor
                                        // splits. Rec_Count "0" gives the line no discount in
                                        // GetData's formula.
                                        Items.Add(new Order_Item()
                                        {
                                            Id = 0,
                                            Item_Id = item.Item_Id,
                                            Temp = item.Temp,
                                            Item_Type = item.Item_Type,
                                            Patient_Name = ent_name.Text,
                                            Gender = pick_gender.SelectedItem.ToString(),
                                            Age = ent_age.Text + "," + pick_duration.SelectedItem?.ToString(),
                                            Address = pick_title.SelectedItem.ToString(),
                                            Mobile = ent_mobile.Text,
                                            Rec_State = "I",
                                            Rec_Operation = ent_email.Text,
                                            Modify_By = User_Id,
                                            Modify_On = DateTime.Now.ToString(),
                                            Order_Id = "",
                                            Rec_Count = "0",
                                            Temp1 = item.Temp1,
                                            Temp2 = "P"
                                        });
                                    }

                                    // The money fields below come straight from the labels GetData
                                    // filled, so the posted order matches what the screen shows.
                                    MyOrder.Id = 0;
                                    MyOrder.Order_Id = "nothing";
                                    MyOrder.Collection_Address = temp;
                                    MyOrder.Center_Id = Centre_Id;
                                    MyOrder.City_Id = User_City_Id;
                                    MyOrder.Collection_Type = "H";
                                    MyOrder.User_Mobile = User_mob;
                                    MyOrder.Modify_By = User_Id;
                                    MyOrder.Collection_Charges = lbl_home_val.Text;
                                    MyOrder.Modify_On = DateTime.Now.ToString();
                                    MyOrder.Origin = "TechApp";
                                    MyOrder.Status = "Complete";
                                    MyOrder.Allocate_Status = "Approved";
                                    MyOrder.Origin_Id = Centre_Id;
                                    MyOrder.Technician = User_Id;
                                    // The fetched position is stored on the order as text.
                                    MyOrder.LAT = position.Latitude.ToString();
                                    MyOrder.LONG = position.Longitude.ToString();
                                    MyOrder.Temp = ent_name.Text;
                                    // The date is local "dd/MM/yyyy". The time uses "hh:mm tt", a
                                    // 12-hour clock with an AM/PM designator.
                                    MyOrder.Date = DateTime.Now.ToString("dd/MM/yyyy");
                                    MyOrder.Time = DateTime.Now.ToString("hh:mm tt");
                                    MyOrder.Collection_Date = DateTime.Now.ToString("dd/MM/yyyy");
                                    MyOrder.Collection_Time = DateTime.Now.ToString("hh:mm tt");
                                    MyOrder.Sub_Total = lbl_sub_val.Text;
                                    MyOrder.Discount_Amount = "0";
                                    MyOrder.Collection_Charges = lbl_home_val.Text;
                                    MyOrder.Total_Amount = lbl_total_val.Text;
                                    MyOrder.Items = Items;


                                    var client = new RestClient<Order>();
                                    var id = await client.PostAsyncData(MyOrder);
                                    // Drops the first and last character of the reply, then splits
                                    // on a comma into two values. For example, a reply of "12,34"
                                    // wrapped in quotes gives "12" and "34". A reply with no comma
                                    // throws at index 1 and lands in the general catch below.
                                    id = id.Substring(1, id.Length - 2);
                                    // Technician_Billing receives both parts, the payments read in
                                    // the constructor, the SNR list and the loaded Order1.
                                    await Navigation.PushAsync(new Technician_Billing(id.Split(',')[0], id.Split(',')[1].ToString(), Payments, mySnrList, Order1));
                                    // Billing is pushed on top of this page; the form is put back
                                    // for when the technician comes back to it.
                                    this.Title = "User Details";
                                    // Runs after the billing page has been pushed.
                                    this.Content = scr;
                                }
                                else
                                {
                                    // Builds the same lines as for a new order, except that
                                    // Rec_Count keeps each line's own value and turns null into
                                    // "0", so an existing discount stays on the line.
                                    foreach (var item in MyItemsLocal)
                                    {
                                        Items.Add(new Order_Item()
                                        {
                                            Id = 0,
                                            Item_Id = item.Item_Id,
                                            Temp = item.Temp,
                                            Item_Type = item.Item_Type,
                                            Patient_Name = ent_name.Text,
                                            Gender = pick_gender.SelectedItem.ToString(),
                                            Age = ent_age.Text + "," + pick_duration.SelectedItem?.ToString(),
                                            Address = pick_title.SelectedItem.ToString(),
                                            Mobile = ent_mobile.Text,
                                            Rec_State = "I",
                                            Rec_Operation = ent_email.Text,
                                            Modify_By = User_Id,
                                            Modify_On = DateTime.Now.ToString(),
                                            Order_Id = "",
                                            Rec_Count = item.Rec_Count == null ? "0" : item.Rec_Count,
                                            Temp1 = item.Temp1,
                                            Temp2 = "P"
                                        });
                                    }
                                    // The loaded Order1 gets status "Pending", the new position,
                                    // the collection date and time, the totals and the rebuilt
                                    // lines. Its other header fields keep their loaded values.
                                    MyOrder = Order1;
                                    MyOrder.Status = "Pending";
                                    MyOrder.Allocate_Status = "Approved";
                                    MyOrder.LAT = position.Latitude.ToString();
                                    MyOrder.LONG = position.Longitude.ToString();
                                    MyOrder.Collection_Date = DateTime.Now.ToString("dd/MM/yyyy");
                                    MyOrder.Collection_Time = DateTime.Now.ToString("hh:mm tt");
                                    MyOrder.Total_Amount = lbl_total_val.Text;
                                    MyOrder.Items = Items;
                                    MyOrder.Temp = ent_name.Text;
                                    MyOrder.Collection_Charges = lbl_home_val.Text;
                                    var client = new RestClient<Order>();
                                    var id = await client.PostAsyncData(MyOrder);
                                    // The reply is parsed the same way as for a new order.
                                    id = id.Substring(1, id.Length - 2);
                                    await Navigation.PushAsync(new Technician_Billing(id.Split(',')[0], id.Split(',')[1].ToString(), Payments, mySnrList, Order1));
                                    this.Title = "User Details";
                                    this.Content = scr;
                                }
                            }
                            else
                            {
                                // Other users build a centre order: collection type "C", origin
                                // "CenterApp", no position, no technician and charges "0". The
                                // reply goes to Technician_Billing1 with only the payments.
                                if (PatientDetails.order == null)
                                {
                                    foreach (var item in MyItemsLocal)
                                    {
                                        // The lines posted here carry empty Temp2 and Rec_Count
                                        // instead of "P" and "0".
                                        Items.Add(new Order_Item()
                                        {
                                            Id = 0,
                                            Item_Id = item.Item_Id,
                                            Temp = item.Temp,
                                            Item_Type = item.Item_Type,
                                            Patient_Name = ent_name.Text,
                                            Gender = pick_gender.SelectedItem.ToString(),
                                            Age = ent_age.Text + "," + pick_duration.SelectedItem?.ToString(),
                                            Address = pick_title.SelectedItem.ToString(),
                                            Mobile = ent_mobile.Text,
                                            Rec_State = "I",
                                            Rec_Operation = ent_email.Text,
                                            Modify_By = User_Id,
                                            Modify_On = DateTime.Now.ToString(),
                                            Order_Id = "",
                                            Temp1 = item.Temp1,
                                            Temp2 = "",
                                            Rec_Count = ""
                                        });
                                    }
                                    MyOrder.Id = 0;
                                    MyOrder.Order_Id = "nothing";
                                    MyOrder.Collection_Address = temp;
                                    MyOrder.Center_Id = Centre_Id;
                                    MyOrder.City_Id = User_City_Id;
                                    MyOrder.Collection_Type = "C";
                                    MyOrder.User_Mobile = ent_mobile.Text;
                                    // On this path Modify_By takes the centre id, and User_Mobile
                                    // takes the patient's mobile from the form.
                                    MyOrder.Modify_By = Centre_Id;
                                    MyOrder.Collection_Charges = "0";
                                    MyOrder.Modify_On = DateTime.Now.ToString();
                                    MyOrder.Origin = "CenterApp";
                                    MyOrder.Status = "Pending";
                                    MyOrder.Allocate_Status = "Approved";
                                    MyOrder.Origin_Id = Centre_Id;
                                    MyOrder.Technician = "";
                                    MyOrder.LAT = "";
                                    MyOrder.LONG = "";
                                    MyOrder.Temp = ent_name.Text;
                                    MyOrder.Date = DateTime.Now.ToString("dd/MM/yyyy");
                                    MyOrder.Time = DateTime.Now.ToString("hh:mm tt");
                                    MyOrder.Total_Amount = lbl_total_val.Text;
                                    MyOrder.Items = Items;


                                    var client = new RestClient<Order>();
                                    var id = await client.PostAsyncData(MyOrder);
                                    // The reply is parsed the same way as in the technician
                                    // branches.
                                    id = id.Substring(1, id.Length - 2);
                                    await Navigation.PushAsync(new Technician_Billing1(id.Split(',')[0], id.Split(',')[1].ToString(), Payments));
                                    this.Title = "User Details";
                                    this.Content = scr;
                                }
                            }

                        }
                        else
                        {
                            // A null position, a location error and unavailable location all show
                            // the same message and restore the form, so the user can retry with the
                            // entered data intact.
                            await DisplayAlert("Alert", "Unable to get your location. Please enable location services and try again.", "Ok");
                            // This branch covers the case where the position call returned null.
                            this.Title = "User Details ";

                            this.Content = scr;
                        }
                    }
                    catch (HttpRequestException)
                    {
                        // The order could not be posted (a lost network or an error status): that
                        // is told as such, not as a location failure, and the form comes back.
                        await DisplayAlert("Error", "Please try after some time", "Ok");
                        this.Title = "User Details";

                        this.Content = scr;
                    }
                    catch (Exception ex)
                    {
                        // Any other failure lands here and shows the location message, whether it
                        // is a position error, a reply that does not split into two parts or a
                        // navigation error.
                        await DisplayAlert("Alert", "Unable to get your location. Please enable location services and try again.", "Ok");
                        this.Title = "User Details";

                        this.Content = scr;
                    }
                }
                else
                {
                    // Reached when location is not supported or is switched off.
                    await DisplayAlert("Alert", "Unable to get your location. Please enable location services and try again.", "Ok");
                    this.Title = "User Details";

                    this.Content = scr;
                }

            }

        }
        /// <summary>
        /// Recomputes the price labels and the list height from MyItemsLocal and returns that list
        /// for use as ItemsSource. For example, lines with Temp1 "500" and Rec_Count "10", and
        /// Temp1 "300" with a null Rec_Count, give 450 + 300 = 750. Because 750 is under 1000, the
        /// home charge is 50 and the total is 800.
        /// </summary>
        public List<Order_Item> GetData()
        {
            string Total = "0";
            // Each row is given 70 units of height, so three lines make the list 210 high. An
            // empty list makes the height 0.
            lv_test.HeightRequest = (MyItemsLocal.Count() * 70);
            foreach (var item in MyItemsLocal)
            {
                Total = (Convert.ToDouble(Total) + Convert.ToDouble(item.Temp1) - (Convert.ToDouble(item.Temp1) * (Convert.ToDouble(item.Rec_Count)/100))).ToString();
            }
            // Math.Round sends halves to the even number, so 450.5 becomes 450 and 451.5 becomes
            // 452.
            lbl_sub_val.Text = Math.Round(Convert.ToDouble(Total)).ToString();
            // A sub total of 1000 or more waives the home charge. A sub total of 999 gets 50
            // added, for a total of 1049, while 1000 stays at a total of 1000.
            if (Convert.ToDouble(lbl_sub_val.Text) >= 1000)
            {
                lbl_home_val.Text = "0";
            }
            else
            {
                lbl_home_val.Text = "50";
            }

            lbl_total_val.Text = (Convert.ToDouble(lbl_sub_val.Text) + Convert.ToDouble(lbl_home_val.Text)).ToString();
            // Returns the same list instance it just measured and summed.
            return MyItemsLocal;
        }
    }
}
