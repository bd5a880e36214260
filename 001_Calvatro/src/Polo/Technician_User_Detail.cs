/*
 * Runs the technician's patient form for one patient of an order: it collects name, title, age,
 * gender, mobile and email, lists that patient's tests and packages with their prices, and totals
 * them. GetUserData fills the signed-in user's ids from the local database before anything else,
 * and the constructor then builds the items and the paid-state from the order it is given. The Add
 * buttons copy the form into the shared PatientDetails and open the test or package pickers.
 * Proceed gets a location fix, posts the order and opens billing, while Cancel Order rewrites the
 * order's items and opens the cancel-reason page as the new root. GetData keeps the list height,
 * sub total, home visit charge and total in step with MyItemsLocal.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;

using Xamarin.Forms;
using ImageCircle.Forms.Plugin.Abstractions;
using Plugin.Connectivity;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Plugin.Media;
using Plugin.Media.Abstractions;


using Calvatro.Model;
using Newtonsoft.Json;
using Calvatro.Ivy;
using Plugin.Share;
using Plugin.Share.Abstractions;
using Newtonsoft.Json.Linq;



namespace Calvatro.Polo
{
    /// <summary>
    /// A code-built page; every control is created in the constructor, and the click handlers read
    /// their values back when the user acts.
    /// </summary>
    public class Technician_User_Detail : ContentPage
    {
        Picker pick_title, pick_duration, pick_gender;
        Entry ent_name, ent_age, ent_prefix, ent_mobile, ent_email, ent_refer;
        StackLayout stk_name, stk_age, stk_mobile;
        ScrollView scr;
        Label lbl_sub, lbl_sub_val, lbl_home, lbl_home_val, lbl_total, lbl_total_val;
        StackLayout stk_sub, stk_home, stk_total;
        Button btn_billing, btn_cancel;
        ListView lv_test;

        Button btn_Test, btn_Packages;
        StackLayout stk_buttons;

        ToolbarItem new_tb;
        Button Icon;

        /// <summary>
        /// Set by GetUserData from the last row of the local user table; they stay null if that
        /// table has no data rows.
        /// </summary>
        string Centre_Id, User_mob, User_Id, User_Indic, User_City_Id;

        /// <summary>
        /// Sum of the payments already on the incoming order; the constructor compares it with the
        /// order total to lock the item list.
        /// </summary>
        double Total_paid = 0;

        /// <summary>
        /// Items for the patient shown on this page; null when the incoming order has Id 0, so each
        /// handler checks for null before reading it.
        /// </summary>
        List<Order_Item> MyItemsLocal = new List<Order_Item>();
        CollectionCentre myCentre = new CollectionCentre();
        /// <summary>
        /// Shared with the TestList, PackageList and SNR_List pages, which receive this same
        /// object; Address holds the title and Email the email, matching how items store them.
        /// </summary>
        Patient_Name PatientDetails = new Patient_Name();
        List<Payment> Payments = new List<Payment>();
        /// <summary>
        /// Passed on to SNR_List and Technician_Billing; it is replaced only when the caller's list
        /// has entries, otherwise the empty list from this initializer is kept.
        /// </summary>
        List<Snr_list> mySnrList = new List<Snr_list>();

        string CityId;
        /// <summary>
        /// "1" when the order is fully paid; it disables the Add buttons and selects the row
        /// template that has no remove button.
        /// </summary>
        string pay_flag = "0";

        StackLayout stk_main;
        /// <summary>
        /// The order passed to the constructor. The Proceed and Cancel Order paths assign it to
        /// MyOrder and then change that same object, so the caller's order is altered too.
        /// </summary>
        Order Order1 = new Order();

        public Technician_User_Detail(Order MyOrder, string pName,List<Snr_list> snr_List)
        {
            // Runs first so User_Id, Centre_Id, User_Indic and User_City_Id are filled before any
            // handler uses them.
            GetUserData();
            if (MyOrder.Id != 0)
            {
                // Only items whose Patient_Name equals pName are kept, so one order can hold
                // several patients and this page edits one.
                MyItemsLocal = MyOrder.Items.Where(x => x.Patient_Name == pName).ToList();
            }
            else
            {
                MyItemsLocal = null;
            }
            if(snr_List.Count != 0)
            {
                mySnrList = snr_List;
            }
            Order1 = MyOrder;
            if (MyItemsLocal != null)
            {
                // Items store patient fields on every row, so the first matching row supplies the
                // form values.
                Order_Item details = MyItemsLocal.FirstOrDefault();
                PatientDetails.Address = details.Address;
                // Age is saved as "number,duration", so "30,Years" gives Age "30" here and
                // age_duration "Years" on the next line; the Proceed and Cancel paths write it
                // back in the same form.
                PatientDetails.Age = details.Age.Split(',')[0];
                PatientDetails.age_duration = details.Age.Split(',')[1];
                PatientDetails.Gender = details.Gender;
                // Items keep the email in Rec_Operation, and the title in Address as read above.
                PatientDetails.Email = details.Rec_Operation;
                PatientDetails.Mobile = details.Mobile;
                PatientDetails.Name = details.Patient_Name;
            }
            PatientDetails.Items = MyItemsLocal;
            // Payments are the incoming order's, so Total_paid adds up what was already paid on it
            // and billing is given the same list.
            Payments = MyOrder.payment;
            if (Payments != null)
            {
                foreach (Payment Item in Payments)
                {
                    Total_paid += Convert.ToDouble(Item.Payment_Amount);
                }
            }
            // Both amounts are compared exactly as doubles; for example payments of 300 and 200
            // against a Total_Amount of "500" set pay_flag to "1", while 499.5 would not.
            if (Order1.Id != 0 && Total_paid == Convert.ToDouble(Order1.Total_Amount))
            {
                pay_flag = "1";
            }
            Title = "User Details";
          
            BackgroundColor = Color.White;

            new_tb = new ToolbarItem();
            new_tb.Text = "Home";
            new_tb.Priority = 1;
            new_tb.Order = ToolbarItemOrder.Primary;
            new_tb.Clicked += New_tb_Clicked;
            ToolbarItems.Add(new_tb);


            // Shared 18-point style for the sub total, home charge and total labels and their
            // values.
            Style Field_Values = new Style(typeof(Label))
            {
                Setters = {
                    new Setter{Property=Label.FontSizeProperty,Value=18}
                }
            };
            pick_title = new Picker
            {
                WidthRequest = 60,
                Title = "Title",
            };
            pick_title.Items.Add("Mr.");
            pick_title.Items.Add("Dr.");
            pick_title.Items.Add("Mrs.");
            pick_title.Items.Add("Ms.");
            // Selecting index 0 here (and for duration and gender below) means each picker always
            // has a SelectedItem, so the handlers' ToString calls on it have a value.
            pick_title.SelectedIndex = 0;

            ent_name = new Entry
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Placeholder = "Enter Name"
            };
            stk_name = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { pick_title, ent_name }
            };

            ent_age = new Entry
            {
                WidthRequest = 60,
                Placeholder = "Age",
                Keyboard = Keyboard.Numeric
            };
            pick_duration = new Picker
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Title = "Age Duration"
            };
            pick_duration.Items.Add("Years");
            pick_duration.Items.Add("Months");
            pick_duration.Items.Add("Days");
            pick_duration.SelectedIndex = 0;
            stk_age = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { ent_age, pick_duration }
            };

            pick_gender = new Picker
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Title = "Gender"
            };
            pick_gender.Items.Add("Male");
            pick_gender.Items.Add("Female");
            pick_gender.SelectedIndex = 0;

            // Shows the country code only; it is disabled and its text is not part of the saved
            // mobile number.
            ent_prefix = new Entry
            {
                WidthRequest = 60,
                Placeholder = "+91",
                Keyboard = Keyboard.Numeric,
                IsEnabled = false
            };
            ent_mobile = new Entry
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Keyboard = Keyboard.Numeric,
                Placeholder = "Enter Mobile"
            };
          

            stk_mobile = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { ent_prefix, ent_mobile }
            };

            ent_email = new Entry
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Keyboard = Keyboard.Email,
                Placeholder = "Enter Email"
            };

            ent_refer = new Entry
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Placeholder = "Referred By",
                IsVisible=false
            };

            
            btn_Test = new Button
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = "Add Tests",
                TextColor = Color.White,
                BackgroundColor=Color.FromHex("#0076be")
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
                Children = { btn_Test, btn_Packages}
            };

            // The form is prefilled only when an existing patient's items were found; a new order
            // leaves the defaults.
            if (PatientDetails.Name != null)
            {
                // The title is read back from Address because that is where the save paths put it.
                pick_title.SelectedItem = PatientDetails.Address;
                pick_gender.SelectedItem = PatientDetails.Gender;
                pick_duration.SelectedItem = PatientDetails.age_duration;
                ent_name.Text = PatientDetails.Name;
                ent_mobile.Text = PatientDetails.Mobile;
                ent_email.Text = PatientDetails.Email;
                ent_age.Text = PatientDetails.Age;
            }


            lbl_sub = new Label
            {
                Text = "Sub Total",
                Style = Field_Values,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            lbl_sub_val = new Label
            {
                Text = "0",
                Style = Field_Values,
                HorizontalOptions = LayoutOptions.End
            };
            stk_sub = new StackLayout
            {
                Padding = new Thickness(5),
                Orientation = StackOrientation.Horizontal,
                Children = { lbl_sub, lbl_sub_val }
            };
            lbl_home = new Label
            {
                Text = "Home Visit Charges",
                Style = Field_Values,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            lbl_home_val = new Label
            {
                Text = "0",
                Style = Field_Values,
                HorizontalOptions = LayoutOptions.End
            };
            stk_home = new StackLayout
            {
                Padding = new Thickness(5),
                Orientation = StackOrientation.Horizontal,
                Children = { lbl_home, lbl_home_val }
            };

            Label lbl_test = new Label
            {
                Text = "Test Details",
                FontAttributes = FontAttributes.Bold,
                FontSize = 18,
                TextColor=Color.FromHex("#006193")
            };
            

            lbl_total = new Label
            {
                Text = "Total Payable",
                Style = Field_Values,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // Starts at 0 + 0; GetData overwrites it once items are present.
            lbl_total_val = new Label
            {
                Text = (Convert.ToInt32(lbl_sub_val.Text) + Convert.ToInt32(lbl_home_val.Text)).ToString(),
                Style = Field_Values,
                HorizontalOptions = LayoutOptions.End
            };
            stk_total = new StackLayout
            {
                Padding = new Thickness(5),
                Orientation = StackOrientation.Horizontal,
                Children = { lbl_total, lbl_total_val }
            };

            // Row template for an order that is not fully paid: name and price bound to Temp and
            // Temp1, plus a remove button whose CommandParameter is the row's Temp.
            DataTemplate data = new DataTemplate(() =>
            {
                Label lbl_name = new Label
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Center
                };

                lbl_name.SetBinding(Label.TextProperty, "Temp");
                Label lbl_price = new Label
                {
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Center
                };

                lbl_price.SetBinding(Label.TextProperty, "Temp1");
                // Each created cell reassigns this field, so after the list renders it refers to
                // the last cell's button; removal relies on the sender, not on this field.
                Icon = new Button
                {
                    FontFamily = "FontAwesome",
                    Text = "\uF00D",
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.End,
                    WidthRequest = 50
                };
                Icon.SetBinding(Button.CommandParameterProperty, "Temp");
                Icon.Clicked += Icon_Clicked;
                StackLayout stk_Main = new StackLayout
                {
                    Padding = new Thickness(2, 10),
                    Orientation = StackOrientation.Horizontal,
                    Children = { lbl_name, lbl_price, Icon }
                };
                return new ViewCell { View = stk_Main };
            });


            // Row template for a fully paid order; its rows show only the name and price.
            DataTemplate data2 = new DataTemplate(() =>
            {
                Label lbl_name = new Label
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Center
                };

                lbl_name.SetBinding(Label.TextProperty, "Temp");
                Label lbl_price = new Label
                {
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Center
                };

                lbl_price.SetBinding(Label.TextProperty, "Temp1");
                Icon = new Button
                {
                    FontFamily = "FontAwesome",
                    Text = "\uF00D",
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.End,
                    WidthRequest = 50
                };
                Icon.SetBinding(Button.CommandParameterProperty, "Temp");
                Icon.Clicked += Icon_Clicked;
                StackLayout stk_Main = new StackLayout
                {
                    Padding = new Thickness(2, 10),
                    Orientation = StackOrientation.Horizontal,
                    Children = { lbl_name, lbl_price }
                };
                return new ViewCell { View = stk_Main };
            });

            lv_test = new ListView
            {
                HasUnevenRows = true,
                VerticalOptions = LayoutOptions.Start,
            };

            lv_test.ItemSelected += Lv_test_ItemSelectedAsync;
            // GetData writes the sub total, home charge and total labels and the list height, so
            // it can only run here, after all those controls exist.
            if (MyItemsLocal != null)
            {
                lv_test.ItemsSource = GetData();
            }
            else
            {
                lv_test.ItemsSource = null;
                // A height of 0 collapses the empty list for a new order.
                lv_test.HeightRequest = 0;
            }
            StackLayout stk_test = new StackLayout
            {
                Padding = new Thickness(6),
                BackgroundColor = Color.LightGray,
                Children = { lbl_test }
            };


            btn_billing = new Button
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = "Proceed",
                TextColor = Color.White,
                BackgroundColor=Color.FromHex("#0076be")
            };
            btn_billing.Clicked += Btn_billing_ClickedAsync;
            btn_cancel = new Button
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = "Cancel Order",
                TextColor = Color.White,
                BackgroundColor=Color.LightGray
            };
            btn_cancel.Clicked += Btn_cancel_ClickedAsync;

            stk_main = new StackLayout
            {
                Padding=new Thickness(10),
                Children = {
                    stk_name, stk_age,
                    pick_gender, stk_mobile,
                    ent_email, ent_refer,
                    stk_buttons,stk_test,lv_test,
                    stk_sub,stk_home, stk_total,
                    btn_billing, btn_cancel
                }
            };

            scr = new ScrollView
            {
                Content = stk_main
            };
            Content = scr;
            // The template is chosen after ItemsSource is set; both flag values are checked, and
            // pay_flag is only ever "0" or "1".
            if (pay_flag == "1")
            {
                btn_Test.IsEnabled = false;
                btn_Packages.IsEnabled = false;
                lv_test.ItemTemplate = data2;
            }
            if (pay_flag == "0")
            {
                btn_Test.IsEnabled = true;
                btn_Packages.IsEnabled = true;
                lv_test.ItemTemplate = data;
            }
        }

        /// <summary>
        /// Cancel Order uses the same checks as Proceed, then rebuilds the patient's items from the
        /// form and hands the order to CancelReason.
        /// </summary>
        private async void Btn_cancel_ClickedAsync(object sender, EventArgs e)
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
                await DisplayAlert("Alert", "Please Add one Test or Package Atleast", "Ok");
            }
            else if (MyItemsLocal.Count == 0)
            {
                await DisplayAlert("Alert", "Please Add Atleast one Test or Package", "Ok");
            }
          
            else
            {
                // The spinner replaces the whole form; this path does not put the form back
                // because it ends by replacing the app's main page.
                ActivityIndicator ai1 = new ActivityIndicator
                {
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    Color = Color.Black,
                    IsVisible = true,
                    IsRunning = true
                };
                Content = ai1;
                Title = "Wait";

                Order MyOrder = new Order();
                List<Order_Item> MyItems = new List<Order_Item>();
                List<CartList> MyOrderList = new List<CartList>();
                // Only a user whose Indicator column is "T" gets past this point; for others the
                // method ends with the spinner still shown.
                if (User_Indic == "T")
                {
                    if (Order1 != null)
                    {
                        foreach (Order_Item Item in MyItemsLocal)
                        {

                            // Each row is rebuilt from the form rather than copied, so edits to
                            // name, age or contact apply to every item; Rec_State "D" and Temp2
                            // "A" mark rows of this path, and a missing Rec_Count becomes "0".
                            MyItems.Add(new Order_Item
                            {
                                Id = 0,
                                Item_Id = Item.Item_Id,
                                Temp = Item.Temp,
                                Item_Type = Item.Item_Type,
                                Patient_Name = ent_name.Text,
                                Gender = pick_gender.SelectedItem.ToString(),
                                Age = ent_age.Text + "," + pick_duration.SelectedItem?.ToString(),
                                Address = pick_title.SelectedItem.ToString(),
                                Mobile = ent_mobile.Text,
                                Rec_State = "D",
                                Rec_Operation = ent_email.Text,
                                Modify_By = User_Id,
                                Modify_On = DateTime.Now.ToString(),
                                Order_Id = "",
                                Rec_Count = Item.Rec_Count == null ? "0" : Item.Rec_Count,
                                Temp1 = Item.Temp1,
                                Temp2 = "A"
                            });
                        }
                        // MyOrder now refers to Order1 itself, so the Items and Date changes below
                        // apply to the caller's order object.
                        MyOrder = Order1;
                        MyOrder.Items = MyItems;
                        // The stored date is parsed and then reformatted as dd/MM/yyyy. A date this
                        // app already wrote as dd/MM/yyyy (a Proceed on this page does) is read in
                        // that form; any other form is parsed with a fixed time of day appended,
                        // which depends on the device culture accepting it.
                        DateTime convert = DateTime.TryParseExact(MyOrder.Date, "dd/MM/yyyy", null, DateTimeStyles.None, out DateTime parsed) ? parsed : Convert.ToDateTime(MyOrder.Date + " 3:30:00 PM");
                        MyOrder.Date = convert.ToString("dd/MM/yyyy");


                        
                        // A new NavigationPage as MainPage drops the current navigation stack, so
                        // Back does not return here.
                        Application.Current.MainPage = new NavigationPage(new CancelReason(MyOrder));
                    }
                }
            }
        }

        /// <summary>
        /// Returns to the technician home as a new root page, discarding this page and its unsaved
        /// edits.
        /// </summary>
        void New_tb_Clicked(object sender, EventArgs e)
        {
            Application.Current.MainPage = new NavigationPage(new Technician_Home());
        }

        /// <summary>
        /// Tapping a package row (Item_Type "P") opens SNR_List for that item with the shared
        /// patient details and order; other rows do nothing.
        /// </summary>
        async void Lv_test_ItemSelectedAsync(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null)
            {
                return;
            }
            Order_Item SelectedItem = (Order_Item)e.SelectedItem;
           
            // Both branches together cover every "P" row and open the same page with the same
            // arguments.
            if (SelectedItem.Item_Type == "P" && SelectedItem.Temp == "Customized Package")
            {
                await Navigation.PushAsync(new SNR_List(PatientDetails, Order1, SelectedItem.Item_Id, SelectedItem.Item_Type,mySnrList));
            }
            else if (SelectedItem.Item_Type == "P" && SelectedItem.Temp != "Customized Package")
            {
                await Navigation.PushAsync(new SNR_List(PatientDetails, Order1, SelectedItem.Item_Id, SelectedItem.Item_Type,mySnrList));
            }

            ((ListView)sender).SelectedItem = null;
        }

        void Icon_Clicked(object sender, EventArgs e)
        {
            // The button's CommandParameter is bound to the row's Temp, which identifies the item
            // to remove.
            Button senderButton = (Button)sender;
            String data = ((String)senderButton.CommandParameter);
            int Count = 0;
            if (MyItemsLocal != null)
            {
                foreach (Order_Item MyCart in MyItemsLocal)
                {
                    if (MyCart.Temp == data)
                    {
                        Count = 1;
                    }
                }
            }

            if (Count == 1)
            {
                // Every item whose Temp equals the tapped value is removed, so two rows with the
                // same Temp go together; a new list is made rather than the old one changed.
                MyItemsLocal = MyItemsLocal.Where(x => x.Temp != data).ToList();
            }
            // GetData recalculates totals and height from the reduced list; rebinding refreshes
            // the rows.
            lv_test.ItemsSource = GetData();
        }

        /// <summary>
        /// Validates the form and stores it in PatientDetails before opening PackageList, so the
        /// picker page receives the current values and the current item list.
        /// </summary>
        private async void Btn_Packages_ClickedAsync(object sender, EventArgs e)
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
                // The same list instance is handed on, so the package page receives the items as
                // they stand, including null for a new order.
                PatientDetails.Items = MyItemsLocal;
                // PackageList is given the user's city from the local user table and the incoming
                // order.
                await Navigation.PushAsync(new PackageList(User_City_Id, PatientDetails,Order1));
            }
        }
        /// <summary>
        /// Same validation and copy-to-PatientDetails as the packages button, then opens TestList
        /// with the city id and the incoming order.
        /// </summary>
        private async void Btn_Test_ClickedAsync(object sender, EventArgs e)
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
                await Navigation.PushAsync(new TestList(User_City_Id, PatientDetails, Order1));
            }
        }

        /// <summary>
        /// Reads the local technician user row through the platform database service registered
        /// with DependencyService.
        /// </summary>
        private void GetUserData()
        {
            iMyInterface db_connection = DependencyService.Get<iMyInterface>();

            int Indx_Id = 0, Indx_Indic = 0, Indx_Centre = 0, Indx_Name = 0, Indx_col_price = 0, Indx_mob = 0, Indx_city_id = 0;


            // The whole table is read; when it holds several rows, the fields end up with the last
            // row's values.
            string strSQL1 = "Select * from tb_local_user_Tech";

            string local_user = db_connection.db_data_reader_with_column("Polo.db3", strSQL1);

            // The reader returns one string: rows separated by "~R~" and columns by "#C#", with
            // the column names as the first row.
            string[] Local_User_Data = local_user.Split(new string[] { "~R~" }, StringSplitOptions.None);

            string[] User_Columns = Local_User_Data[0].Split(new string[] { "#C#" }, StringSplitOptions.None);



            // Starts at 1 to skip the header row and stops before the last segment; for
            // "hdr~R~row1~R~" this visits only row1.
            for (int i = 1; i < Local_User_Data.Length - 1; i++)
            {
                string[] list = Local_User_Data[i].Split(new string[] { "#C#" }, StringSplitOptions.None);

                // Column positions are looked up again for every row; a name that is not found
                // leaves its index at 0, so that field takes the first column's value.
                for (int k = 0; k < User_Columns.Length - 1; k++)
                {
                    if (User_Columns[k] == "Id")
                    {
                        Indx_Id = k;
                    }
                    else if (User_Columns[k] == "Tech_Name")
                    {
                        Indx_Name = k;
                    }
                    else if (User_Columns[k] == "Centre_Id")
                    {
                        Indx_Centre = k;
                    }
                    else if (User_Columns[k] == "Indicator")
                    {
                        Indx_Indic = k;
                    }
                    else if (User_Columns[k] == "Phone_no")
                    {
                        Indx_mob = k;
                    }
                    else if (User_Columns[k] == "City_Id")
                    {
                        Indx_city_id = k;
                    }

                }
                User_mob = list[Indx_mob];
                Centre_Id = list[Indx_Centre];
                User_Id = list[Indx_Id];
                User_Indic = list[Indx_Indic];
                User_City_Id = list[Indx_city_id];
            }

        }

        /// <summary>
        /// Proceed: validates the form, gets a location fix, posts the order, then pushes a billing
        /// page, restoring the form afterwards or on any failure.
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
                await DisplayAlert("Alert", "Please Add one Test or Package Atleast", "Ok");
            }
            else if (MyItemsLocal.Count == 0)
            {
                await DisplayAlert("Alert", "Please Add Atleast one Test or Package", "Ok");
            }

            else
            {

                // The spinner replaces the form while the location and post calls run; each
                // outcome below puts scr back as Content.
                ActivityIndicator ai1 = new ActivityIndicator
                {
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    Color = Color.Black,
                    IsVisible = true,
                    IsRunning = true
                };
                Content = ai1;
                Title = "Wait";

                IGeolocator locator = CrossGeolocator.Current;
                // Plugin.Geolocator takes this accuracy in metres.
                locator.DesiredAccuracy = 50;

                if (locator.IsGeolocationAvailable && locator.IsGeolocationEnabled)
                {
                    try
                    {
                        // Waits up to 30 seconds for a fix, with no cancellation token and without
                        // heading.
                        var position = await CrossGeolocator.Current.GetPositionAsync(TimeSpan.FromSeconds(30), null, false);

                        if (position != null)
                        {
                            string Address = ent_name.Text + ", " + ent_mobile.Text + ", " + ent_email.Text;

                            Order MyOrder = new Order();
                            List<Order_Item> MyItems = new List<Order_Item>();
                            List<CartList> MyOrderList = new List<CartList>();
                            if (User_Indic == "T")
                            {
                                // Order1 is the order passed to the constructor. A new order (no
                                // server Id yet) is posted as new, as Technician_User_Detail_Add
                                // does.
                                if (Order1 == null || Order1.Id == 0)
                                {
                                    foreach (Order_Item Item in MyItemsLocal)
                                    {

                                        // New rows are inserted with Rec_State "I", an empty
                                        // Rec_Count and empty Temp2, so no percentage is sent with
                                        // them.
                                        MyItems.Add(new Order_Item
                                        {
                                            Id = 0,
                                            Item_Id = Item.Item_Id,
                                            Temp = Item.Temp,
                                            Item_Type = Item.Item_Type,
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
                                            Temp1 = Item.Temp1,
                                            Temp2 = ""
                                        });
                                    }
                                    // A new order is sent with Id 0 and the fixed Order_Id text,
                                    // and marked as a home ("H") collection done by this
                                    // technician from the app.
                                    MyOrder.Id = 0;
                                    MyOrder.Order_Id = "nothing";

                                    MyOrder.Collection_Address = Address;
                                    MyOrder.Center_Id = Centre_Id;
                                    MyOrder.City_Id = User_City_Id;
                                    MyOrder.Collection_Type = "H";
                                    MyOrder.User_Mobile = User_mob;
                                    MyOrder.Modify_By = User_Id;
                                    // The server receives the home charge and total that GetData
                                    // last put in the labels.
                                    MyOrder.Collection_Charges = lbl_home_val.Text;
                                    MyOrder.Modify_On = DateTime.Now.ToString();
                                    MyOrder.Origin = "TechApp"; 
                                    MyOrder.Status = "Complete";
                                    MyOrder.Allocate_Status = "Approved";
                                    MyOrder.Origin_Id = Centre_Id;

                                    MyOrder.Technician = User_Id;
                                    MyOrder.LAT = position.Latitude.ToString();
                                    MyOrder.LONG = position.Longitude.ToString();
                                    MyOrder.Temp = ent_name.Text;
                                    // Date and time are written in the dd/MM/yyyy and hh:mm tt
                                    // forms that the Cancel and existing-order paths read back.
                                    MyOrder.Date = DateTime.Now.ToString("dd/MM/yyyy");
                                    MyOrder.Time = DateTime.Now.ToString("hh:mm tt");
                                    MyOrder.Collection_Date = DateTime.Now.ToString("dd/MM/yyyy");
                                    MyOrder.Collection_Time = DateTime.Now.ToString("hh:mm tt");
                                    MyOrder.Total_Amount = lbl_total_val.Text;
                                    MyOrder.Items = MyItems;

                                    var client2 = new Plugin.RestClient.RestClient<Order>();
                                    // The post returns the reply as one string, which is then
                                    // parsed on the following line.
                                    String id = await client2.PostAsyncData(MyOrder);

                                    // The first and last characters are dropped and the rest split
                                    // on a comma; a reply of "12,AB" inside quotes gives "12" and
                                    // "AB" for the two billing arguments.
                                    id = id.Substring(1, id.Length - 2);
                                    // Billing receives the payments and SNR list built in the
                                    // constructor and the incoming order, not the posted one.
                                    await Navigation.PushAsync(new Technician_Billing(id.Split(',')[0], id.Split(',')[1].ToString(), Payments,mySnrList, Order1));
                                    // Billing is pushed on top of this page; the form is put back
                                    // for when the technician comes back to it.
                                    Title = "User Details";
                                    Content = scr;

                                }
                                else
                                {
                                    foreach (Order_Item Item in MyItemsLocal)
                                    {

                                        // Rows for an existing order keep their Rec_Count (or "0"
                                        // when missing) and are marked with Temp2 "P".
                                        MyItems.Add(new Order_Item
                                        {
                                            Id = 0,
                                            Item_Id = Item.Item_Id,
                                            Temp = Item.Temp,
                                            Item_Type = Item.Item_Type,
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
                                            Rec_Count = Item.Rec_Count == null ? "0" : Item.Rec_Count,
                                            Temp1 = Item.Temp1,
                                            Temp2 = "P"
                                        });
                                    }
                                    // Order1 is updated in place and posted again with status
                                    // Pending and the new location.
                                    MyOrder = Order1;
                                    MyOrder.Status = "Pending";
                                    MyOrder.Allocate_Status = "Approved";
                                    MyOrder.LAT = position.Latitude.ToString();
                                    MyOrder.LONG = position.Longitude.ToString();
                                    String dt = MyOrder.Date;
                                    // The order date is normalised to dd/MM/yyyy. A date already
                                    // in that form (an earlier Proceed wrote it) is read as such;
                                    // any other form is parsed with midnight appended, which
                                    // depends on the device culture.
                                    MyOrder.Date = (DateTime.TryParseExact(dt, "dd/MM/yyyy", null, DateTimeStyles.None, out DateTime parsed) ? parsed : Convert.ToDateTime(dt+" 12:00:00 AM")).ToString("dd/MM/yyyy");
                                    // Collection date and time are set to now, while the order
                                    // date keeps its original day.
                                    MyOrder.Collection_Date = DateTime.Now.ToString("dd/MM/yyyy");
                                    MyOrder.Collection_Time = DateTime.Now.ToString("hh:mm tt");
                                    MyOrder.Total_Amount = lbl_total_val.Text;
                                    MyOrder.Items = MyItems;
                                    MyOrder.Temp = ent_name.Text;
                                    MyOrder.Collection_Charges = lbl_home_val.Text;

                                    var client2 = new Plugin.RestClient.RestClient<Order>();
                                    String id = await client2.PostAsyncData(MyOrder);

                                    id = id.Substring(1, id.Length - 2);

                                    // The first two comma parts of the reply go to
                                    // Technician_Billing as for a new order.
                                    await Navigation.PushAsync(new Technician_Billing(id.Split(',')[0], id.Split(',')[1].ToString(), Payments, mySnrList,Order1));
                                    Title = "User Details";
                                    Content = scr;

                                }
                            }
                            else 
                            {
                                // For a non-"T" user only an order not yet on PatientDetails is
                                // posted; otherwise the method ends with the spinner still shown.
                                if (PatientDetails.order == null)
                                {
                                    foreach (Order_Item Item in MyItemsLocal)
                                    {

                                        MyItems.Add(new Order_Item
                                        {
                                            Id = 0,
                                            Item_Id = Item.Item_Id,
                                            Temp = Item.Temp,
                                            Item_Type = Item.Item_Type,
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
                                            Temp1 = Item.Temp1,
                                            Temp2 = ""
                                        });
                                    }
                                    // A centre order: collection type "C", charges "0", the
                                    // patient's own mobile, Modify_By set to the centre, and empty
                                    // technician and coordinates even though a fix was taken.
                                    MyOrder.Id = 0;
                                    MyOrder.Order_Id = "nothing";

                                    MyOrder.Collection_Address = Address;
                                    MyOrder.Center_Id = Centre_Id;
                                    MyOrder.City_Id = User_City_Id;
                                    MyOrder.Collection_Type = "C";
                                    MyOrder.User_Mobile = ent_mobile.Text;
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
                                    MyOrder.Items = MyItems;

                                    var client2 = new Plugin.RestClient.RestClient<Order>();
                                    String id = await client2.PostAsyncData(MyOrder);

                                    id = id.Substring(1, id.Length - 2);

                                    // This path opens Technician_Billing1 with only the parsed
                                    // reply and payments.
                                    await Navigation.PushAsync(new Technician_Billing1(id.Split(',')[0], id.Split(',')[1].ToString(),Payments));
                                    Title = "User Details";
                                    Content = scr;
                                }
                            }
                        }
                        else
                        {
                            // Reached when the locator returns no position.
                            await DisplayAlert("Alert", "Unable to get your location. Please enable location services and try again.", "Ok");
                            Title = "User Details ";
                            Content = scr;

                        }
                    }
                    catch (HttpRequestException)
                    {
                        // The order could not be posted (a lost network or an error status): that
                        // is told as such, not as a location failure, and the form comes back.
                        await DisplayAlert("Error", "Please try after some time", "Ok");
                        Title = "User Details";
                        Content = scr;
                    }
                    catch (Exception ex)
                    {
                        // Any other exception, including one from parsing the reply, shows this
                        // location message and restores the form.
                        await DisplayAlert("Alert", "Unable to get your location. Please enable location services and try again.", "Ok");
                        Title = "User Details";
                        Content = scr;

                    }
                }
                else
                {
                    // Reached when location is unavailable or turned off on the device; nothing is
                    // posted.
                    await DisplayAlert("Alert", "Unable to get your location. Please enable location services and try again.", "Ok");
                    Title = "User Details";
                    Content = scr;
                }
            }
        }
        
        /// <summary>
        /// Recomputes totals from MyItemsLocal and returns that same list for the caller to bind;
        /// it must not be called while MyItemsLocal is null.
        /// </summary>
        public List<Order_Item> GetData()
        {
            String Sub_Tot = "0";
            // Each row is given 70 units, so three items make the list 210 high.
            lv_test.HeightRequest = MyItemsLocal.Count * 70;

            foreach (var Lst in MyItemsLocal)
            {
                // Temp1 is the price and Rec_Count a percentage taken off it; a price of 500 with
                // Rec_Count 10 adds 450, and an empty Rec_Count adds the full price.
                Sub_Tot = (Convert.ToDouble(Sub_Tot) + Convert.ToDouble(Lst.Temp1) - Convert.ToDouble(Lst.Temp1) * (Convert.ToDouble(Lst.Rec_Count) / 100)).ToString();
            }

            // The sub total is rounded to a whole number, so 449.5 and 450.4 both show 450 under
            // banker's rounding via Math.Round.
            lbl_sub_val.Text = Math.Round(Convert.ToDouble(Sub_Tot)).ToString();
            // A sub total of 1000 or more removes the home visit charge; 950 gets 50 added for a
            // total of 1000, while 1000 stays at 1000.
            if (Convert.ToDouble(lbl_sub_val.Text) >= 1000)
            {
                 lbl_home_val.Text = "0";
            }
            else
            {
                 lbl_home_val.Text = "50";
            }
            // The total is always the rounded sub total plus the home charge shown above.
            lbl_total_val.Text = (Convert.ToDouble(lbl_sub_val.Text) + Convert.ToDouble(lbl_home_val.Text)).ToString();

            return MyItemsLocal;
        }


    }
}
