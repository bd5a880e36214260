/*
 * Shows a patient's details and the tests or packages picked for them, lets a technician edit
 * them, and then posts them as an order tagged with the device's location. The constructor reads a
 * technician row from a local table through GetUserData and copies the passed patient's items,
 * order and payments into fields. It also marks the order as fully paid when the payments add up
 * to its total. The Add Tests and Add Packages buttons validate the form, fetch the centre's city
 * over REST, write the form back into the shared patient object and open a list page. Removing a
 * row goes through GetData, which redraws the list and recomputes the totals, and billing swaps
 * the form for a spinner, gets a location fix, posts the order and opens the billing page with the
 * reply.
 */
using Calvatro.Ivy;
using Calvatro.Model;
using Calvatro.Polo;
using Plugin.Geolocator;
using Plugin.RestClient;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Calvatro.old
{
    public class Technician__Detail : ContentPage
    {
        /// <summary>
        /// Items shown in the list and summed into the totals. It starts as the patient's own list,
        /// but removing a row replaces it with a new filtered list, so after a removal it is no
        /// longer the same object as PatientDetails.Items.
        /// </summary>
        List<Order_Item> MyItemsLocal = new List<Order_Item>();
        CollectionCentre myCentre = new CollectionCentre();
        /// <summary>
        /// Holds the caller's patient object. The add buttons write the form into it and pass it
        /// on, so the caller sees those changes.
        /// </summary>
        Patient_Name PatientDetails = new Patient_Name();
        Order Order = new Order();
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
        Button btn_Test;
        Button btn_Packages;
        StackLayout stk_buttons;
        ToolbarItem new_tb;
        Button Icon;
        /// <summary>
        /// These three are filled by GetUserData from the local table and stay null when it has no
        /// data rows. Centre_Id is used for the centre lookup and Origin_Id, User_Id for Modify_By
        /// and Technician, and User_mob for User_Mobile.
        /// </summary>
        string Centre_Id;
        string User_mob;
        string User_Id;
        /// <summary>
        /// Running sum of every payment amount, compared with the order total below.
        /// </summary>
        double Total_paid = 0;
        List<Payment> Payments = new List<Payment>();
        /// <summary>
        /// Set to "1" only when the payments exactly equal the order total. It then disables both
        /// add buttons and hides the remove buttons; in every other case it stays "0".
        /// </summary>
        string pay_flag = "0";
        StackLayout stk_main;
        public Technician__Detail(Patient_Name patient)
        {
            // Loads the centre, user id and phone before the page is built, since all three
            // buttons rely on them.
            GetUserData();
            MyItemsLocal = patient.Items;
            Order = patient.order;
            PatientDetails = patient;
            Payments = patient.payment;
            if (Payments != null)
            {
                foreach (var pay in Payments)
                {
                    // Each Payment_Amount is text converted to a double; for example, payments
                    // "300" and "200" give Total_paid 500.
                    Total_paid = Total_paid + Convert.ToDouble(pay.Payment_Amount);
                }
            }

            Order = patient.order;
            if (Order != null)
            {
                // The comparison is exact. With a total of "500" and 500 paid, the flag becomes
                // "1"; with 450 or 550 paid, it stays "0".
                if (Total_paid == Convert.ToDouble(Order.Total_Amount))
                {
                    pay_flag = "1";
                }
            }

            Title = "User Details";
            BackgroundColor = Color.White;

            // One size-18 label style, shared by the six summary labels.
            Style style_name = new Style(typeof(Label))
            {
                Setters =
                {
                   new Setter {
                       Property = Label.FontSizeProperty,
                       Value = 18
                   }
                }
            };

            pick_title = new Picker()
            {
                WidthRequest = 60,
                Title = "Title"
            };

            pick_title.Items.Add("Mr");
            pick_title.Items.Add("Mrs");
            pick_title.Items.Add("Dr");

            ent_name = new Entry()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Placeholder = "Enter Name"
            };

            stk_name = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    pick_title,
                    ent_name,
                }
            };

            ent_age = new Entry()
            {
                WidthRequest = 60,
                Placeholder = "Age",
            };

            pick_duration = new Picker
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Title = "Age",
            };

            pick_duration.Items.Add("Years");
            pick_duration.Items.Add("Months");
            pick_duration.Items.Add("Days");

            stk_age = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    ent_age,
                    pick_duration
                }
            };

            pick_gender = new Picker
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Title = "Gender",
            };

            pick_gender.Items.Add("Male");
            pick_gender.Items.Add("Female");

            ent_prefix = new Entry()
            {
                WidthRequest = 60,
                Placeholder = "+91",
                Keyboard = Keyboard.Numeric,
            };

            ent_mobile = new Entry()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Keyboard = Keyboard.Numeric,
                Placeholder = "Enter Mobile"
            };

            stk_mobile = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    ent_prefix,
                    ent_mobile
                }
            };

            ent_email = new Entry()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Keyboard = Keyboard.Email,
                Placeholder = "Enter Email"
            };

            ent_refer = new Entry()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Placeholder = "Referred By"
            };

            btn_Test = new Button
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = "Add Tests",
                TextColor = Color.White,
                BackgroundColor = Color.FromHex("#0076be")
            };

            btn_Test.Clicked += Btn_Test_ClickedAsync;

            btn_Packages = new Button
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = "Add Packages",
                TextColor = Color.White,
                BackgroundColor = Color.FromHex("#0076be")
            };

            btn_Packages.Clicked += Btn_Packages_ClickedAsync;

            stk_buttons = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    btn_Test,
                    btn_Packages,
                }
            };

            if (PatientDetails != null)
            {
                // The title picker is filled from Address, because the button handlers store the
                // chosen title in Address.
                pick_title.SelectedItem = PatientDetails.Address;
                pick_gender.SelectedItem = PatientDetails.Gender;
                pick_duration.SelectedItem = PatientDetails.age_duration;
                ent_name.Text = PatientDetails.Name;
                ent_mobile.Text = PatientDetails.Mobile;
                ent_email.Text = PatientDetails.Email;
                ent_age.Text = PatientDetails.Age;
            }

            lbl_sub = new Label()
            {
                Text = "Sub Total",
                Style = style_name,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            lbl_sub_val = new Label()
            {
                Text = "0",
                Style = style_name,
                HorizontalOptions = LayoutOptions.End
            };

            stk_sub = new StackLayout
            {
                Padding = new Thickness(5),
                Orientation = StackOrientation.Horizontal,
                Children = {
                       lbl_sub, lbl_sub_val
                   }
            };

            lbl_home = new Label()
            {
                Text = "Home Visit Charges",
                Style = style_name,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            lbl_home_val = new Label()
            {
                Text = "0",
                Style = style_name,
                HorizontalOptions = LayoutOptions.End
            };

            stk_home = new StackLayout
            {
                Padding = new Thickness(5),
                Orientation = StackOrientation.Horizontal,
                Children = {
                       lbl_home, lbl_home_val
                   }
            };

            var lbl_head = new Label()
            {
                Text = "Test Details",
                FontAttributes = FontAttributes.Bold,
                FontSize = 18,
                TextColor = Color.FromHex("#006193")
            };

            lbl_total = new Label()
            {
                Text = "Total Payable",
                Style = style_name,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            lbl_total_val = new Label()
            {
                Text = (Convert.ToInt32(lbl_sub_val.Text) + Convert.ToInt32(lbl_home_val.Text)).ToString(),
                Style = style_name,
                HorizontalOptions = LayoutOptions.End
            };

            stk_total = new StackLayout
            {
                Padding = new Thickness(5),
                Orientation = StackOrientation.Horizontal,
                Children = {
                       lbl_total, lbl_total_val
                   }
            };

           

            // Each row shows Temp and Temp1 side by side, with a remove button at the end.
            var dataTemplate = new DataTemplate(() =>
            {
                Label lbl_grp = new Label()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                };
                lbl_grp.SetBinding(Label.TextProperty, "Temp");

                Label centerlabel = new Label()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 100
                };
                centerlabel.SetBinding(Label.TextProperty, "Temp1");

                // Icon is reassigned every time a cell is created, so the field ends up pointing
                // at the last cell built, not at every row; each cell hides its own button when
                // the order is fully paid.
                Icon = new Button
                {
                    FontFamily = "FontAwesome",
                    Text = "\uf00d",
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.End,
                    IsVisible = pay_flag != "1",
                };
                // Binding Temp to CommandParameter is how Icon_Clicked learns which row's key was
                // tapped.
                Icon.SetBinding(Button.CommandParameterProperty, "Temp");
                Icon.Clicked += Icon_Clicked;

                StackLayout _RealLay = new StackLayout()
                {
                    Padding = new Thickness(2, 10),
                    Orientation = StackOrientation.Horizontal,
                    Children = { lbl_grp, centerlabel, Icon }
                };

                return new ViewCell()
                {
                    View = _RealLay
                };
            });

            lv_test = new ListView
            {
                HasUnevenRows = true,
                ItemTemplate = dataTemplate,
                VerticalOptions = LayoutOptions.Start
            };

            lv_test.ItemSelected += Lv_test_ItemSelected;
            // Without patient items the list collapses to zero height, and because GetData is not
            // called, the totals stay at 0.
            if (MyItemsLocal != null)
            {
                lv_test.ItemsSource = GetData();
            }
            else
            {
                lv_test.ItemsSource = null;
                lv_test.HeightRequest = 0;
            }

            StackLayout stack = new StackLayout
            {
                Padding = new Thickness(6),
                BackgroundColor = Color.LightGray,
                Children =
                {
                    lbl_head,
                }
            };

            btn_billing = new Button()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = "Proceed to billing",
                TextColor = Color.White,
                BackgroundColor = Color.FromHex("#0076be")
            };

            btn_billing.Clicked += Btn_billing_ClickedAsync;

            // The order of these children is the order on screen, from the name row down to the
            // billing button.
            stk_main = new StackLayout()
            {
                Padding = new Thickness(10),
                Children =
                {
                    stk_name,
                    stk_age,
                    pick_gender,
                    stk_mobile,
                    ent_email,
                    ent_refer,
                    stk_buttons,
                    stack,
                    lv_test,
                    stk_sub,
                    stk_home,
                    stk_total,
                    btn_billing
                }
            };

            // scr is kept in a field so that billing can put the form back after replacing it with
            // the spinner.
            scr = new ScrollView
            {
                Content = stk_main
            };
            Content = scr;

            // A fully paid order cannot get new tests or packages.
            if (pay_flag == "1")
            {
                btn_Test.IsEnabled = false;
                btn_Packages.IsEnabled = false;
            }
        }

        private void Lv_test_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {

            // Setting SelectedItem to null below raises this event again with a null item, and
            // this check ends that second call.
            if (e.SelectedItem == null)
            {
                return;
            }
            Order_Item item = (Order_Item)e.SelectedItem;
           
            ((ListView)sender).SelectedItem = null;


        }

        private void Icon_Clicked(object sender, EventArgs e)
        {
            var btn = (Button)sender;

            // This is the tapped row's Temp, supplied by the binding in the template.
            var data = btn.CommandParameter.ToString();
           
            // res becomes 1 when any item matches. All items with that Temp are removed together,
            // so items "A", "B", "A" reduce to just "B" when "A" is tapped.
            int res = 0;
            if (MyItemsLocal != null)
            {
                foreach (var item in MyItemsLocal)
                {
                    if (item.Temp == data)
                    {
                        res = 1;
                    }
                   
                }
            }
            if (res == 1)
            {
                MyItemsLocal = MyItemsLocal.Where((x) => x.Temp != data).ToList();

            }
            // Reassigning ItemsSource redraws the list, and GetData recomputes its height and the
            // totals.
            lv_test.ItemsSource = GetData();

        }

        private async void Btn_Packages_ClickedAsync(object sender, EventArgs e)
        {
            // The checks run in order and stop at the first failure: name, age, mobile present,
            // mobile length, email, then the three pickers. Each text check treats "" and null
            // alike.
            if (ent_name.Text == "" || ent_name.Text == null)
            {
                await DisplayAlert("Error", "Please Enter Name", "Ok");
                return;
            }
            if (ent_age.Text == "" || ent_age.Text == null)
            {
                await DisplayAlert("Error", "Please Enter Age", "Ok");
                return;
            }
            if (ent_mobile.Text == "" || ent_mobile.Text == null)
            {
                await DisplayAlert("Error", "Please Enter 10-digit Number", "Ok");
                return;
            }

            // Only the length is checked, so "12345" and "12345678901" fail while any ten
            // characters pass.
            if (ent_mobile.Text.Length > 10 || ent_mobile.Text.Length < 10)
            {
                await DisplayAlert("Error", "Please Enter 10-digit Number", "Ok");
                return;
            }
            if (ent_email.Text == "" || ent_email.Text == null)
            {
                await DisplayAlert("Error", "Please Enter email ID", "Ok");
                return;
            }
            if (pick_title.SelectedItem == null || pick_gender.SelectedItem == null || pick_duration.SelectedItem == null)
            {
                await DisplayAlert("Error", "Please Select Title, Gender and Age in Years, Months or Days", "Ok");
                return;
            }
            try
            {
                // The centre is fetched by Centre_Id to get the City_Id that the next page needs.
                // On any exception PatientDetails is left unchanged.
                myCentre = await new RestClient<CollectionCentre>().GetAsyncDataNoList("Center/By_Id/" + Centre_Id);
            }
            catch (Exception)
            {
                await DisplayAlert("Error", "Please try after some time", "Ok");
                return;
            }

            // The form is copied into the shared patient only after validation and the centre
            // lookup have both succeeded.
            PatientDetails.Name = ent_name.Text;
            // The title, gender and age unit pickers were checked above.
            PatientDetails.Address = pick_title.SelectedItem.ToString();
            PatientDetails.Age = ent_age.Text;
            PatientDetails.Gender = pick_gender.SelectedItem.ToString();
            PatientDetails.Mobile = ent_mobile.Text;
            PatientDetails.age_duration = pick_duration.SelectedItem.ToString();
            PatientDetails.Email = ent_email.Text;

            // The package list receives the centre's city, the updated patient and the current
            // order.
            await Navigation.PushAsync(new PackageList(myCentre.City_Id, PatientDetails, Order));
        }

        /// <summary>
        /// Runs the same validation, lookup and copy as the packages button and ends by opening the
        /// test list, so a change to one handler belongs in both.
        /// </summary>
        private async void Btn_Test_ClickedAsync(object sender, EventArgs e)
        {
            if (ent_name.Text == "" || ent_name.Text == null)
            {
                await DisplayAlert("Error", "Please Enter Name", "Ok");
                return;
            }
            if (ent_age.Text == "" || ent_age.Text == null)
            {
                await DisplayAlert("Error", "Please Enter Age", "Ok");
                return;
            }
            if (ent_mobile.Text == "" || ent_mobile.Text == null)
            {
                await DisplayAlert("Error", "Please Enter 10-digit Number", "Ok");
                return;
            }
            if (ent_mobile.Text.Length > 10 || ent_mobile.Text.Length < 10)
            {
                await DisplayAlert("Error", "Please Enter 10-digit Number", "Ok");
                return;
            }
            if (ent_email.Text == "" || ent_email.Text == null)
            {
                await DisplayAlert("Error", "Please Enter email ID", "Ok");
                return;
            }
            if (pick_title.SelectedItem == null || pick_gender.SelectedItem == null || pick_duration.SelectedItem == null)
            {
                await DisplayAlert("Error", "Please Select Title, Gender and Age in Years, Months or Days", "Ok");
                return;
            }
            try
            {
                myCentre = await new RestClient<CollectionCentre>().GetAsyncDataNoList("Center/By_Id/" + Centre_Id);
            }
            catch (Exception)
            {
                await DisplayAlert("Error", "Please try after some time", "Ok");
                return;
            }

            PatientDetails.Name = ent_name.Text;
            // The title, gender and age unit pickers were checked above.
            PatientDetails.Address = pick_title.SelectedItem.ToString();
            PatientDetails.Age = ent_age.Text;
            PatientDetails.Gender = pick_gender.SelectedItem.ToString();
            PatientDetails.Mobile = ent_mobile.Text;
            PatientDetails.age_duration = pick_duration.SelectedItem.ToString();
            PatientDetails.Email = ent_email.Text;

            await Navigation.PushAsync(new TestList(myCentre.City_Id, PatientDetails, Order));
        }

        private void GetUserData()
        {
            iMyInterface DB_Connection = DependencyService.Get<iMyInterface>();
            int Id = 0, Center_Id = 0, Mobile = 0;
            // Reads every row of tb_local_user_Tech from Polo.db3 as a single string. Rows are
            // split on "~R~" and columns on "#C#", and the first row supplies the column names.
            string query = "Select * from tb_local_user_Tech";
            string CounterS = DB_Connection.db_data_reader_with_column("Polo.db3", query);
            string[] CM = CounterS.Split(new string[] { "~R~" }, StringSplitOptions.None);
            string[] C = CM[0].Split(new string[] { "#C#" }, StringSplitOptions.None);

            // Rows are read from the second segment up to but not including the last one; with
            // four segments, segments 1 and 2 are read. Each row overwrites the three fields, so
            // the last row read wins.
            for (int i = 1; i < CM.Length - 1; i++)
            {
                string[] customer = CM[i].Split(new string[] { "#C#" }, StringSplitOptions.None);
                // The header's last segment is never checked. A column that is not found leaves
                // its index at 0, so the first column is read in its place. Tech_Name is matched
                // but not used.
                for (int j = 0; j < C.Length - 1; j++)
                {
                    if (C[j] == "Id")
                    {
                        Id = j;
                    }
                    else if (C[j] == "Tech_Name")
                    {

                    }
                    else if (C[j] == "Centre_Id")
                    {
                        Center_Id = j;
                    }
                    else if (C[j] == "Phone_no")
                    {
                        Mobile = j;
                    }

                }
                // For example, a header split into "Id", "Tech_Name", "Centre_Id", "Phone_no", ""
                // gives indexes 0, 2 and 3 for id, centre and phone.
                User_mob = customer[Mobile];
                Centre_Id = customer[Center_Id];
                User_Id = customer[Id];
            }
        }

        private async void Btn_billing_ClickedAsync(object sender, EventArgs e)
        {
            // Billing needs at least one item plus a title and a gender. The age unit is not
            // checked here.
            if (MyItemsLocal == null || MyItemsLocal.Count == 0)
            {
                await DisplayAlert("Error", "Please Add one Test or Package Atleast", "Ok");
                return;
            }
            if (pick_title.SelectedItem == null || pick_gender.SelectedItem == null)
            {
                await DisplayAlert("Error", "Please Select Title and Gender", "Ok");
                return;
            }
            ActivityIndicator activityIndicator = new ActivityIndicator
            {

                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Color = Color.Black,
                IsVisible = true,
                IsRunning = true

            };
            // The spinner replaces the form while the location is fetched and the order posted.
            // Every failure branch puts scr back and resets the title.
            Content = activityIndicator;
            this.Title = "Wait";
            var locator = CrossGeolocator.Current;
            locator.DesiredAccuracy = 50;

            // Location is tried only when the device has it and it is turned on; otherwise the
            // alert at the end is shown.
            if (locator.IsGeolocationAvailable && locator.IsGeolocationEnabled)
            {
                // Waits up to 20 seconds for a fix. A timeout or a refused location leaves Position
                // null, so the alert below is shown and the form put back.
                Plugin.Geolocator.Abstractions.Position Position = null;
                try
                {
                    Position = await CrossGeolocator.Current.GetPositionAsync(TimeSpan.FromSeconds(20));
                }
                catch (Exception)
                {
                }

                if (Position != null)
                {
                    string add = ent_name.Text + "," + ent_mobile.Text + "," + ent_email.Text;



                    Order order = new Order();
                    List<Order_Item> item = new List<Order_Item>();
                    // MyItemsLocal, the title and the gender were checked above; every item is
                    // resent with Id 0 and state "I".
                    foreach (var fill in MyItemsLocal)
                    {
                        // Each item carries the form values. Age joins the number and the unit, so
                        // "5" and "Months" give "5,Months", and with no unit picked it becomes
                        // "5,". The email goes into Rec_Operation and the title into Address.
                        item.Add(new Order_Item
                        {
                            Id = 0,
                            Item_Id = fill.Item_Id,

                            Temp = fill.Temp,
                            Item_Type = fill.Item_Type,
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
                            Rec_Count = "",
                            Temp1 = fill.Temp1,
                            Temp2 = "",

                        });

                    }

                    // New orders use Id 0 and a collection charge of "0". Origin_Id is set to the
                    // centre and Technician to User_Id.
                    order.Id = 0;
                    order.Order_Id = "nothing";
                    order.Collection_Address = add;
                    order.Collection_Type = "H";
                    order.User_Mobile = User_mob;
                    order.Modify_By = User_Id;
                    order.Collection_Charges = "0";
                    order.Modify_On = DateTime.Now.ToString();
                    order.Origin = "TechApp";
                    order.Status = "Complete";
                    order.Allocate_Status = "Approved";
                    order.Origin_Id = Centre_Id;
                    order.Technician = User_Id;
                    order.LAT = Position.Latitude.ToString();
                    order.LONG = Position.Longitude.ToString();
                    // Both values come from the device clock. "d" gives the culture's short date,
                    // and the time looks like "3:07:09 PM".
                    order.Collection_Date = DateTime.Now.ToString("d");
                    order.Collection_Time = DateTime.Now.ToString("h:mm:ss tt");
                    // The total is the text of the total label as last set by GetData.
                    order.Total_Amount = lbl_total_val.Text;
                    order.Items = item;

                    RestClient<Order> restClient = new RestClient<Order>();

                    string result;
                    try
                    {
                        result = await restClient.PostAsyncData(order);
                    }
                    catch (Exception)
                    {
                        await DisplayAlert("Error", "Please try after some time", "Ok");
                        this.Title = "User Details";
                        Content = scr;
                        return;
                    }

                    // The reply is read as a comma pair with one wrapping character at each end,
                    // so "\"F12,450\"" gives form_no1 "F12" and total_cost "450". Any fields after
                    // the second are ignored.
                    result = result.Substring(1, result.Length - 2);
                    string form_no1 = result.Split(',')[0];
                    string total_cost = result.Split(',')[1];


                    // The existing payments are passed on to the billing page together with the
                    // form number and cost.
                    await Navigation.PushAsync(new Technician_Billing1(form_no1, total_cost, Payments));
                }
                else
                {

                    // Reached when no fix arrives within 20 seconds or the request throws.
                    await DisplayAlert("Alert", "Unable to get your location. Please enable location services and try again.", "Ok");
                    this.Title = "User Details ";
                    Content = scr;
                }
            }
            else
            {

                // Reached when geolocation is missing or turned off on the device.
                await DisplayAlert("Alert", "Unable to get your location. Please enable location services and try again.", "Ok");
                this.Title = "User Details";
                Content = scr;
            }
        }
        /// <summary>
        /// Recomputes the list height and the totals and returns MyItemsLocal, the same list
        /// object, for use as ItemsSource.
        /// </summary>
        public List<Order_Item> GetData()
        {
            string total_sum = "0";

            // Each row is given 70 units of height, so three items give 210.
            lv_test.HeightRequest = MyItemsLocal.Count * 70;

            foreach (var fill in MyItemsLocal)
            {
                // Temp1 is summed as whole numbers: "250" and "400" give "650". Convert.ToInt32
                // throws on text such as "250.5", and a null Temp1 counts as 0.
                total_sum = (Convert.ToInt32(total_sum) + Convert.ToInt32(fill.Temp1)).ToString();
            }
            lbl_sub_val.Text = total_sum;
            // Nothing on this page changes the home charge label from "0", so the total equals the
            // sub total.
            lbl_total_val.Text = (Convert.ToInt32(lbl_sub_val.Text) + Convert.ToInt32(lbl_home_val.Text)).ToString();

            // Icon holds only the button from the most recently built list cell; the template
            // already hides every cell's remove button on a fully paid order.
            if (pay_flag == "1" && Icon != null)
            {
                Icon.IsVisible = false;
            }

            return MyItemsLocal;
        }
    }
}
