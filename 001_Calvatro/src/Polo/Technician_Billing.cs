/*
 * Runs the technician's billing step for one order. The constructor reads the technician's record
 * from the local database, builds the page, and starts three lookups without awaiting them. One
 * turns the order items into lab test IDs, one finds or creates the patient's user record, and one
 * fetches the order. Each lookup fills fields that Proceed reads later, so Proceed fetches the
 * order and the test IDs again if they are still missing. Proceed posts a form-encoded
 * registration to the lab API. On success it saves the user, payment, registration return and
 * order, then goes home; on a reply containing "Fail" it logs the reply and pushes a fresh billing
 * page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calvatro.Model;
using Plugin.RestClient;
using Xamarin.Forms;

namespace Calvatro.Polo
{
    /// <summary>
    /// A page built for one order. The barcode panel shows first, and the payment panel replaces it
    /// once a barcode is submitted.
    /// </summary>
    public class Technician_Billing : ContentPage
    {
        /// <summary>
        /// Title1 through Password1 hold the values of the lab registration form that Proceed
        /// builds. They are filled just before the request, except UHID1, which the user lookup
        /// sets earlier.
        /// </summary>
        string Title1;
        string PName1;
        string Age1;
        string Gender1;
        string Mobile1;
        string Address1;
        string EmailID1;
        string TestIDs1;
        string City1;
        string SNRTestID1;
        string BarcodeNo1;
        string PaymentDetail1;
        string UHID1;
        string UserID1;
        string Password1;
        /// <summary>
        /// These six technician fields are filled by GetUserData from the local table and are sent
        /// with payments, user records and the lab form.
        /// </summary>
        string CentreCode;
        string Centre_Id;
        string User_mob;
        string User_City_Name;
        string User_Id;
        string User_type;
        /// <summary>
        /// Comma-separated ID lists built by GetTestPackLISIDAsync. Each becomes "0" when no item
        /// fills it, so the lookup URL never has an empty segment.
        /// </summary>
        private string testids;
        private string packageids;
        /// <summary>
        /// MyOrder is the order handed in by the caller. MyOrder1 is the copy fetched by ID, used
        /// whenever MyOrder lacks its Temp name or its Total_Amount.
        /// </summary>
        Order MyOrder = new Order();
        Order MyOrder1 = new Order();
        /// <summary>
        /// Payments already made on this order. GetOrderDetailAsync sums them to decide whether
        /// anything is still due.
        /// </summary>
        List<Payment> Payment = new List<Payment>();
        List<Order_Item> order_Items = new List<Order_Item>();
        Tb_Registration_Return tb_Registration_Return = new Tb_Registration_Return();
        Order_Item order_Item1 = new Order_Item();
        Label lbl_name, lbl_payment;
        Entry ent_Payment, ent_Reference,entry_barcode;
        Button btn_barcode;
        ListView lv_bill;
        Button btn_proceed;
        string mode;
        string amt_status;
        /// <summary>
        /// Set to "1" when earlier payments already cover the total. Proceed then skips payment and
        /// just returns to the home page.
        /// </summary>
        string pay_flag = "0";
        double Total_paid;
        /// <summary>
        /// Raw reply of the package/test lookup. Proceed strips its first and last character before
        /// sending it as TestIDs.
        /// </summary>
        string tb_lisid;
        string New_User_Id;
        StackLayout stk_barcode,stk_main;
        string Order_Id;
        string Ids;
        double toatal_sum;
        List<Snr_list> snr_Lists = new List<Snr_list>();
        Tb_User tb_User = new Tb_User();
        List<TestsAll> lst_Test_All = new List<TestsAll>();

        /// <summary>
        /// GetUserData runs first and synchronously, because the user lookup started below writes
        /// User_Id into a new record's Modify_By. The patient's name, mobile, gender, age and
        /// address are all taken from the first order item.
        /// </summary>
        public Technician_Billing(string id,string O_Id, List<Payment> pay, List<Snr_list> lastsnr_Lists, Order myorder)
        {
            Order_Id = O_Id;
            Ids = id;
            Payment = pay;
            snr_Lists = lastsnr_Lists;
            order_Items = myorder.Items;
            order_Item1 = order_Items.FirstOrDefault();
            MyOrder = myorder;
            GetUserData();
            GetTestPackLISIDAsync(order_Items);
            
            // Content is not set in the constructor. GetUserUHIDAsync shows a spinner and then
            // installs the barcode and payment panels when its lookup ends.
            BackgroundColor = Color.White;
            Title = "Billing";
            entry_barcode = new Entry() { Placeholder = "Enter Barcode", HorizontalOptions = LayoutOptions.FillAndExpand};
            btn_barcode = new Button()
            {
                Text = "Submit",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = Color.White,
                BackgroundColor = Color.FromHex("#0076be"),
                IsEnabled = true,
                IsVisible = true
            };
            
            btn_barcode.Clicked += Btn_barcode_Clicked;

            stk_barcode = new StackLayout()
            {
                Children ={
                       entry_barcode,btn_barcode
                },
                Padding = new Thickness(10),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = true
            };

            // Each payment method row shows the Image and Method properties of a Billing_Data
            // item.
            DataTemplate mytemplate = new DataTemplate(() =>
            {
                Image img1 = new Image
                {
                    HorizontalOptions = LayoutOptions.Start,
                    WidthRequest = 60,
                    HeightRequest = 60,
                };
                img1.SetBinding(Image.SourceProperty, "Image");
                Label title = new Label
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    FontSize = 20,
                    TextColor = Color.Gray,
                    VerticalOptions = LayoutOptions.Center
                };

                title.SetBinding(Label.TextProperty, "Method");

                StackLayout stk_main = new StackLayout()
                {
                    Children ={
                       img1,title
                    },
                    Margin = new Thickness(4),
                    Padding = new Thickness(10),
                    BackgroundColor = Color.FromHex("#F7F7F7"),
                    Orientation = StackOrientation.Horizontal

                };
                return new ViewCell { View=stk_main};
            });
            // The three rows come from Get_Data. The Id of the selected row picks the payment
            // mode.
            lv_bill = new ListView
            {
                HasUnevenRows = true,
                ItemTemplate = mytemplate,
                ItemsSource = Get_Data(),
               
                SeparatorColor = Color.Transparent
            };

            lbl_name = new Label()
            {
              
                Text = "",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontSize = 18,
                TextColor = Color.Black,
                
            };
            lbl_payment = new Label()
            {

                Text = "",
                FontSize = 17,
                TextColor = Color.Black
            };
            ent_Payment = new Entry()
            {
                Placeholder = "Enter amount paid",
                Keyboard = Keyboard.Numeric,
                IsEnabled = false,
                IsVisible = false,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            ent_Reference = new Entry()
            {
                Placeholder = "Reference number",
                Keyboard = Keyboard.Numeric,
                IsEnabled = false,
                IsVisible = false,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            btn_proceed = new Button()
            {
                Text = "Proceed",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = Color.White,

                BackgroundColor = Color.FromHex("#0076be"),
                IsEnabled = false,
                IsVisible = false
            };

            btn_proceed.Clicked += Btn_proceed_ClickedAsync;
            // Hidden until Btn_barcode_Clicked accepts a barcode, so no payment can be entered
            // without one.
            stk_main = new StackLayout()
            {
              
                Padding=new Thickness(10),
                Children = {
                    lbl_name,
                    lbl_payment,
                     lv_bill,
                      ent_Payment,
                      ent_Reference,
                      btn_proceed,
                },
                IsVisible = false
            };
            // Selection sets the mode string sent with the payment. Cash (Id 1) shows only the
            // amount field, while card (2) and cheque (3) also show the reference field. Clearing
            // the selection is ignored.
            lv_bill.ItemSelected += (sender, e) =>
            {
                if (e.SelectedItem == null) return;
                Billing_Data Mybill = ((Billing_Data)e.SelectedItem);

                if (Mybill.Id == 1)
                {
                    mode = "CASH";
                    btn_proceed.IsEnabled = true;
                    btn_proceed.IsVisible = true;
                    ent_Payment.IsEnabled = true;
                    ent_Payment.IsVisible = true;
                    ent_Reference.IsEnabled = false;
                    ent_Reference.IsVisible = false;
                }
                else if (Mybill.Id == 2)
                {
                    mode = "CC";
                    btn_proceed.IsEnabled = true;
                    btn_proceed.IsVisible = true;
                    ent_Payment.IsEnabled = true;
                    ent_Payment.IsVisible = true;
                    ent_Reference.IsEnabled = true;
                    ent_Reference.IsVisible = true;
                }
                else if (Mybill.Id == 3)
                {
                    mode = "CHEQUE";
                    btn_proceed.IsEnabled = true;
                    btn_proceed.IsVisible = true;
                    ent_Payment.IsEnabled = true;
                    ent_Payment.IsVisible = true;
                    ent_Reference.IsEnabled = true;
                    ent_Reference.IsVisible = true;
                }
            };
            // These two lookups are started after the panels exist. GetUserUHIDAsync puts
            // stk_barcode and stk_main on screen when it finishes, and GetOrderDetailAsync writes
            // into the labels and buttons built above.
            GetUserUHIDAsync(order_Item1);
            GetOrderDetailAsync(Ids, Order_Id);
        }

        /// <summary>
        /// Splits items into plain tests and packages. Customized packages count as tests, because
        /// their Item_Id already lists test IDs. For example, a test "12", a customized package
        /// ",34,35" and a package "7" give testids "12,34,35" and packageids "7". The request then
        /// asks for "Package/Test_By_Pid/7/12,34,35".
        /// </summary>
        private async void GetTestPackLISIDAsync(List<Order_Item> order_Items)
        {
            foreach (Order_Item item in order_Items)
            {
                // This check must come before the Item_Type != "P" branch, so that a customized
                // package is not sent to the package list below.
                if (item.Item_Type == "P" && item.Temp == "Customized Package")
                {
                    // A customized package's ID list can start with a comma. It is trimmed so that
                    // joining does not produce ",,".
                    if (item.Item_Id.Substring(0, 1) == ",")
                    {
                        item.Item_Id = item.Item_Id.TrimStart(',');
                    }
                    if (string.IsNullOrEmpty(testids))
                    {
                        testids = item.Item_Id;
                    }
                    else
                    {
                        testids = testids + "," + item.Item_Id;
                    }
                }
                else if (item.Item_Type != "P")
                {
                    if (string.IsNullOrEmpty(testids))
                    {
                        testids = item.Item_Id;
                    }
                    else
                    {
                        testids = testids + "," + item.Item_Id;
                    }
                }
                else if (item.Item_Type == "P" && item.Temp != "Customized Package")
                {
                    if (string.IsNullOrEmpty(packageids))
                    {
                        packageids = item.Item_Id;
                    }
                    else
                    {
                        packageids = packageids + "," + item.Item_Id;
                    }
                }
            }
            // An empty list becomes "0" so that both URL segments stay present.
            if (string.IsNullOrEmpty(packageids))
            {
                packageids = "0";
            }
            if (string.IsNullOrEmpty(testids))
            {
                testids = "0";
            }
            
            // async void means callers cannot await this. tb_lisid stays null until the response
            // arrives; a failed lookup leaves it null too, and Proceed then asks again.
            try
            {
                tb_lisid = await new RestClient<Tb_Package>().GetAsyncDataString("Package/Test_By_Pid/" + packageids + "/" + testids);
            }
            catch (Exception)
            {
            }
            
        }

        /// <summary>
        /// Looks the patient up by "name,mobile,gender". If no user is found, it creates one and
        /// keeps the new Id in tb_User. If a user is found, it reuses that record and takes its
        /// Rec_Operation as the UHID. Proceed later updates this same tb_User, so a new patient is
        /// created only once here.
        /// </summary>
        private async void GetUserUHIDAsync(Order_Item patient_item)
        {
            // A spinner replaces the page while the lookup runs. The panels are put back at the
            // end, on success or error.
            Content = new ActivityIndicator { HorizontalOptions = LayoutOptions.CenterAndExpand, Color = Color.Black, IsVisible = true, IsRunning = true };
    
            Title = "Wait";

            // For example, patient "Ravi", mobile "9000000000" and gender "Male" give the path
            // segment "Ravi,9000000000,Male".
            string UserDetails = patient_item.Patient_Name + "," + patient_item.Mobile + "," + patient_item.Gender;

            Tb_User tb_User1 = new Tb_User();
            try
            {
                tb_User1 = await new RestClient<Tb_User>().GetAsyncDataNoList("User/GetByName/" + UserDetails);
                if (tb_User1 == null)
                {
                    UHID1 = "";
                    // A new user starts with UHID1 empty. Proceed then takes the UHID from the
                    // lab's reply and stores it in Rec_Operation.
                    tb_User.Name = patient_item.Patient_Name;
                    tb_User.Age = patient_item.Age;
                    tb_User.City = "";
                    tb_User.Email = patient_item.Patient_Name;
                    tb_User.Gender = patient_item.Gender;
                    tb_User.Mobile = patient_item.Mobile;
                    tb_User.Modify_By = "Technician id =" + User_Id;
                    tb_User.Modify_On = DateTime.Now.ToString();
                    tb_User.OTP = "Technician App";
                    tb_User.Password = "";
                    tb_User.Rec_Count = "no";
                    tb_User.Rec_Operation = null;
                    tb_User.Rec_State = "I";
                    tb_User.Temp = "A";
                    tb_User.Temp1 = patient_item.Address;
                    tb_User.Temp2 = "Temp2";
                    Tb_User newUser = await new RestClient<Tb_User>().PostAsyncDataNewUser(tb_User);
                    // Only the Id is kept from the server's reply. The other fields stay as filled
                    // above for the later update.
                    tb_User.Id = Convert.ToInt64(newUser.Id);
                }
                else if (tb_User1 != null)
                {
                    // Rec_Operation of a stored user is where Proceed saves the UHID, so it is
                    // read back from there.
                    tb_User = tb_User1;
                    if (tb_User1.Rec_Operation != null || tb_User1.Rec_Operation != "")
                    {
                        UHID1 = tb_User1.Rec_Operation;
                    }
                    else
                    {
                        UHID1 = "";
                    }
                }

            }
            catch (Exception ex)
            {
                // On any failure the user is told to retry, and the panels below are still shown.
                ex.Message.ToString();
                await DisplayAlert("Error", "Please try after some time", "Ok");
            }

            Title = "Billing";
            Content = new StackLayout()
            {
                Children = { stk_barcode, stk_main}
            };

        }

        /// <summary>
        /// A barcode is required before the payment panel appears. Any non-empty text is accepted,
        /// whitespace included.
        /// </summary>
        private void Btn_barcode_Clicked(object sender, EventArgs e)
        {
            if (entry_barcode.Text != "" && entry_barcode.Text!=null)
            {
                stk_barcode.IsVisible = false;
                stk_main.IsVisible = true;
            }
            else
            {
                DisplayAlert("Alter", "Please Enter Barcode No.", "Ok");
            }
        }

        /// <summary>
        /// Reads the technician's row from the local table. The reader returns rows joined by "~R~"
        /// and columns joined by "#C#", with column names in the first row. Each row's values are
        /// picked by column name, so if several rows exist the last one wins. A missing column
        /// leaves its index at 0, and the first column's value is used in its place.
        /// </summary>
        private void GetUserData()
        {
            iMyInterface database = DependencyService.Get<iMyInterface>();

            int id_index = 0;
            int centre_index = 0;
            int mobile_index = 0;
            int indicator_index = 0;
            int centre_code_index = 0;
            int city_name_index = 0;
            string GetUser_Detail = "Select * from tb_local_user_Tech";
            string[] get_data = database.db_data_reader_with_column("Polo.db3", GetUser_Detail).Split(new string[] { "~R~" }, StringSplitOptions.None);
            string[] Column = get_data[0].Split(new string[] { "#C#" }, StringSplitOptions.None);
            // The row loop starts at 1 to skip the header. Both loops stop one short of the last
            // segment.
            for (int j = 1; j < get_data.Length - 1; j++)
            {
                string[] Column_Data = get_data[j].Split(new string[] { "#C#" }, StringSplitOptions.None);
                for (int i = 0; i < Column.Length - 1; i++)
                {
                    if (Column[i] == "Id")
                    {
                        id_index = i;
                    }
                    else if (Column[i] == "Tech_Name")
                    {
                    }

                    else if (Column[i] == "Indicator")
                    {
                        indicator_index = i;
                    }
                    else if (Column[i] == "Centre_Id")
                    {
                        centre_index = i;
                    }
                    else if (Column[i] == "Phone_no")
                    {
                        mobile_index = i;
                    }
                    else if (Column[i] == "Centre_code")
                    {
                        centre_code_index = i;
                    }
                    else if (Column[i] == "City_Name")
                    {
                        city_name_index = i;
                    }
                }

                User_mob = Column_Data[mobile_index];
                Centre_Id = Column_Data[centre_index];
                User_Id = Column_Data[id_index];

                User_type = Column_Data[indicator_index];

                CentreCode = Column_Data[centre_code_index];
                User_City_Name = Column_Data[city_name_index];
            }
        }
        /// <summary>
        /// Proceed. If the order is already paid, it only returns home. Otherwise it checks the
        /// amount, builds the payment and the lab form, and posts the registration. On success it
        /// saves the user, payment, registration return and order, in that order. A reply
        /// containing "Fail" is logged and the page reopens fresh. Any exception brings the form
        /// back.
        /// </summary>
        private async void Btn_proceed_ClickedAsync(object sender, EventArgs e)
        {

            if (pay_flag == "1")
            {
                Application.Current.MainPage = new NavigationPage(new Technician_Home());
            }
            else
            {
                // The amount must parse as a double, so "abc" or an empty field stops here before
                // any network call.
                if (ent_Payment.Text == "" || ent_Payment.Text == null || !double.TryParse(ent_Payment.Text, out _))
                {
                    await DisplayAlert("Error", "Please Enter Amount", "Ok");
                    return;
                }
                Content = new ActivityIndicator { HorizontalOptions = LayoutOptions.CenterAndExpand, Color = Color.Black, IsVisible = true, IsRunning = true };
                Title = "Wait";
                try
                {
                    // SNRTestID1 is a field and starts empty on each press, so pressing Proceed again
                    // on this page (after a failed call) does not append the same LIS IDs twice.
                    SNRTestID1 = null;
                    // The SNR list's LISIds are joined with commas. For example, "A1" and "B2"
                    // give "A1,B2", and an empty list leaves the value null, which FormValue sends
                    // as empty.
                    foreach (var item in snr_Lists)
                    {
                        if (SNRTestID1 == null)
                        {
                            SNRTestID1 = item.LISId;
                        }
                        else
                        {
                            SNRTestID1 = SNRTestID1 + "," + item.LISId;
                        }
                    }
                    // MyOrder1 is used when the passed order lacks a name or total. It is the copy
                    // fetched in GetOrderDetailAsync; if that fetch has not finished (or failed), the
                    // order is fetched here.
                    if (MyOrder == null || MyOrder.Temp == null || MyOrder.Total_Amount == null)
                    {
                        if (MyOrder1.Total_Amount == null)
                        {
                            MyOrder1 = await new RestClient<Order>().GetAsyncDataNoList("api/Orders/" + Ids);
                        }
                        // Both amounts are compared as numbers, decimals included (the amount was
                        // checked above). A payment equal to the total marks the payment "Complete"
                        // and anything else marks it "Pending".
                        if (Convert.ToDouble(MyOrder1.Total_Amount) == Convert.ToDouble(ent_Payment.Text.Trim()))
                        {
                            amt_status = "Complete";
                        }
                        else
                        {
                            amt_status = "Pending";
                        }
                    }
                    else
                    {
                        if (Convert.ToDouble(MyOrder.Total_Amount) == Convert.ToDouble(ent_Payment.Text.Trim()))
                        {
                            amt_status = "Complete";
                        }
                        else
                        {
                            amt_status = "Pending";
                        }
                    }

                    // Id 0 and Rec_Operation "Insert" mark this as a new payment. Rec_Count
                    // receives the UHID only after the lab accepts the registration.
                    Payment payment = new Payment();

                    payment.Id = 0;

                    payment.Order_Id = Order_Id;
                    payment.Payment_Amount = ent_Payment.Text;
                    payment.Mode = mode;
                    payment.Reference = ent_Reference.Text;
                    payment.Status = amt_status;
                    payment.Date = DateTime.Now.ToString("d");
                    payment.Rec_State = "I";
                    payment.Temp = User_type;
                    payment.Rec_Operation = "Insert";
                    payment.Modify_By = User_Id;
                    payment.Modify_On = DateTime.Now.ToString();

                    Title1 = order_Item1.Address;
                    PName1 = order_Item1.Patient_Name;

                    // Age is stored as "number,unit". For example, "5,Years" becomes "5 Y 0 M 0 D"
                    // and "3,Months" becomes "0 Y 3 M 0 D". Another unit leaves Age1 unchanged,
                    // and an Age without a comma throws and falls into the catch below.
                    if (order_Item1.Age.Split(',')[1].ToString() == "Years")
                    {
                        Age1 = order_Item1.Age.Split(',')[0] + " Y 0 M 0 D";
                    }
                    else if (order_Item1.Age.Split(',')[1].ToString() == "Months")
                    {
                        Age1 = "0 Y " + order_Item1.Age.Split(',')[0] + " M 0 D";
                    }
                    else if (order_Item1.Age.Split(',')[1].ToString() == "Days")
                    {
                        Age1 = "0 Y 0 M " + order_Item1.Age.Split(',')[0] + " D";
                    }

                    Gender1 = order_Item1.Gender;
                    Mobile1 = order_Item1.Mobile;
                    Address1 = MyOrder.Collection_Address;
                    EmailID1 = order_Item1.Rec_Operation;
                    BarcodeNo1 = entry_barcode.Text;
                    // The package lookup started at open may not have answered yet (or failed); it is
                    // asked again here. Its first and last character are dropped, so the lab
                    // receives only the inner list. A response shorter than two characters throws.
                    if (tb_lisid == null)
                    {
                        tb_lisid = await new RestClient<Tb_Package>().GetAsyncDataString("Package/Test_By_Pid/" + packageids + "/" + testids);
                    }
                    TestIDs1 = tb_lisid.Substring(1, tb_lisid.Length-2);
                    City1 = User_City_Name;

                    toatal_sum = 0;
                    foreach (Order_Item item in order_Items)
                    {

                        // toatal_sum is a field, reset above, so a second press within the same page
                        // does not add the items again.
                        toatal_sum = toatal_sum + Convert.ToDouble(item.Temp1);
                    }
                    // For example, cash with items priced "500" and "1000" gives "CASH:1500".
                    PaymentDetail1 = mode + ":" + toatal_sum.ToString();

                    UserID1 = "YOUR_LAB_API_USER_ID";
                    Password1 = "YOUR_LAB_API_PASSWORD";
                





                    // Each value is escaped by FormValue, so a name like "A B" is sent as "A%20B"
                    // and an "&" inside a value cannot split a field.
                    string pm = "Title=" + FormValue(Title1) + "&PName=" + FormValue(PName1) + "&Age=" + FormValue(Age1) + "&Gender="
                                  + FormValue(Gender1) + "&Mobile=" + FormValue(Mobile1) + "&Address=" + FormValue(Address1) + "&EmailID="
                                  + FormValue(EmailID1) + "&TestIDs=" + FormValue(TestIDs1) + "&City=" + FormValue(City1) + "&SNRTestID="
                                  + FormValue(SNRTestID1) + "&BarcodeNo=" + FormValue(BarcodeNo1) + "&PaymentDetail=" + FormValue(PaymentDetail1)
                                  + "&UHID=" + FormValue(UHID1) + "&CentreId=" + FormValue(CentreCode) + "&UserID=" + FormValue(UserID1) + "&Password=" + FormValue(Password1);

                    RestClient<PoloReturn> Rest2 = new RestClient<PoloReturn>();

                    string Returned_id = await Rest2.PostAsyncDataPoloApi(pm);
                
                    // Any reply containing "Fail" counts as a rejection. Its full text is stored
                    // as the registration return's message and UHID, and VisitID is set to "null".
                    if (Returned_id.Contains("Fail"))
                    {
                        if (string.IsNullOrEmpty(UHID1))
                        {
                            UHID1 = Returned_id;
                        }
                        tb_Registration_Return.Order_Id = Order_Id;
                        tb_Registration_Return.Message = Returned_id;
                        tb_Registration_Return.VisitID = "null";
                        tb_Registration_Return.UHID = Returned_id.ToString();
                        tb_Registration_Return.User_Mobile = order_Item1.Mobile;
                        tb_Registration_Return.Modify_By = User_Id;
                        tb_Registration_Return.Modify_On = DateTime.Now.ToString();
                        tb_Registration_Return.Rec_Operation = "Insert";
                        tb_Registration_Return.Rec_State = "I";

                        RestClient<Tb_Registration_Return> Rest9 = new RestClient<Tb_Registration_Return>();

                        await Rest9.PostAsyncDataRegis(tb_Registration_Return);

                        // A failure that mentions the barcode is shown word for word, so the
                        // technician can correct it. Other failures get a generic message.
                        if (Returned_id.Contains("Barcode"))
                        {
                            await DisplayAlert("Alert", Returned_id.ToString(), "OK");
                        }
                        else
                        {
                            await DisplayAlert("Alert", "The action couldn't be completed. Please try again.", "OK");
                        }

                        // The new page repeats every lookup and starts again at the barcode step.
                        // This page, still showing the spinner, stays beneath it on the stack.
                        await Navigation.PushAsync(new Technician_Billing(Ids, Order_Id, Payment, snr_Lists, MyOrder), true);
                    }
                    else
                    {
                        // A successful reply is read as "message,visit,UHID". For example, "a,b,c"
                        // gives Message "a", VisitID "b", and UHID "c" when no UHID was known. A
                        // reply with fewer than three parts throws into the catch.
                        if (string.IsNullOrEmpty(UHID1))
                        {
                            UHID1 = Returned_id.Split(',')[2].ToString();
                        }
                    
                  
                        // The UHID is stored in the user's Rec_Operation, which is where
                        // GetUserUHIDAsync reads it back for the next order of this patient.
                        tb_User.Rec_State = "U";
                        tb_User.Rec_Operation = UHID1;
                        RestClient<Tb_User> Rest6 = new RestClient<Tb_User>();

                        await Rest6.PostAsyncDataUpdUser(tb_User);

                        payment.Rec_Count = UHID1;

                        RestClient<Payment> Rest3 = new RestClient<Payment>();

                        await Rest3.PostAsyncDataNo(payment, "api/Payments/");

                        tb_Registration_Return.Order_Id = Order_Id;
                        tb_Registration_Return.Message = Returned_id.Split(',')[0].ToString();
                        tb_Registration_Return.VisitID = Returned_id.Split(',')[1].ToString();
                        tb_Registration_Return.UHID = UHID1;
                        tb_Registration_Return.User_Mobile = order_Item1.Mobile;
                        tb_Registration_Return.Modify_By = User_Id;
                        tb_Registration_Return.Modify_On = DateTime.Now.ToString();
                        tb_Registration_Return.Rec_Operation = "Insert";
                        tb_Registration_Return.Rec_State = "I";

                        RestClient<Tb_Registration_Return> Rest8 = new RestClient<Tb_Registration_Return>();

                        await Rest8.PostAsyncDataRegis(tb_Registration_Return);

                        // Items are copied with the technician as modifier and Temp2 set to "A".
                        // The copy is attached to whichever order the checks above chose.
                        List<Order_Item> orderItemsList = new List<Order_Item>();
                        Order orderNew = new Order();

                        foreach (var item in order_Items)
                        {
                            orderItemsList.Add(new Order_Item()
                            {
                                Id = item.Id,
                                Item_Id = item.Item_Id,
                                Temp = item.Temp,
                                Item_Type = item.Item_Type,
                                Patient_Name = item.Patient_Name,
                                Gender = item.Gender,
                                Age = item.Age,
                                Address = item.Address,
                                Mobile = item.Mobile,
                                Rec_State = item.Rec_State,
                                Rec_Operation = item.Rec_Operation,
                                Modify_By = User_Id,
                                Modify_On = DateTime.Now.ToString(),
                                Order_Id = item.Order_Id,
                                Rec_Count = item.Rec_Count,
                                Temp1 = item.Temp1,
                                Temp2 = "A"
                            });
                            if (item.Rec_State != "D")
                            {
                                double temp = Convert.ToDouble(item.Temp1);
                            }
                        }
                        // The same choice as for the amount check: MyOrder1 stands in when the
                        // passed order lacks a name or total.
                        if (MyOrder == null || MyOrder.Temp == null || MyOrder.Total_Amount == null)
                        {
                            orderNew = MyOrder1;
                        }
                        else
                        {
                            orderNew = MyOrder;
                        }
                        orderNew.Items = orderItemsList;

                        RestClient<Order> Rest1 = new RestClient<Order>();
                        await Rest1.PostAsyncData(orderNew);

                        await DisplayAlert("Alert", "Order Placed Successfully.", "OK");

                        // Replacing the main page clears the navigation stack, so Back cannot
                        // return to this order.
                        Application.Current.MainPage = new NavigationPage(new Technician_Home());
                    }
                }
                catch (Exception)
                {
                    // A lost network or a server error is shown as an error, not as success, and the
                    // payment form comes back so the technician can press Proceed again.
                    await DisplayAlert("Error", "Please try after some time", "Ok");
                    Title = "Billing";
                    Content = new StackLayout()
                    {
                        Children = { stk_barcode, stk_main}
                    };
                }
            }
        }

        /// <summary>
        /// Null becomes an empty value. Anything else is percent-encoded for use in a form body.
        /// </summary>
        private static string FormValue(string value)
        {
            return value == null ? "" : Uri.EscapeDataString(value);
        }

        /// <summary>
        /// Ids 1 to 3 are the values the ItemSelected handler matches against to set the mode.
        /// </summary>
        public List<Billing_Data> Get_Data()
        {
            return new List<Billing_Data>
            {
                new Billing_Data { Id = 1, Method = "Cash", Image = "cash.png" },
                new Billing_Data { Id = 2, Method = "Credit or Debit Card", Image = "credit.png" },
                new Billing_Data { Id = 3, Method = "CHEQUE", Image = "mwallet.png" },
            };
        }
        /// <summary>
        /// Fetches the order by ID and shows its name and amount due. The labels use the passed
        /// order unless it lacks a name or total. It then sums earlier payments and, when they
        /// equal the fetched total, switches the page to a Save button that only returns home.
        /// </summary>
        private async void GetOrderDetailAsync(string id, string OID)
        {
            // A failed fetch leaves MyOrder1 blank and the labels empty (the lookups started with it
            // fail alike, and GetUserUHIDAsync says so); Proceed fetches the order again if needed.
            try
            {
                MyOrder1 = await new RestClient<Order>().GetAsyncDataNoList("api/Orders/" + id);
            }
            catch (Exception)
            {
                return;
            }
            if (MyOrder == null || MyOrder.Temp == null || MyOrder.Total_Amount == null)
            {
                lbl_name.Text = MyOrder1.Temp;
                lbl_payment.Text = "Payment Due: " + MyOrder1.Total_Amount;
            }
            else
            {
                lbl_name.Text = MyOrder.Temp;
                lbl_payment.Text = "Payment Due: " + MyOrder.Total_Amount;
            }

            // Each Payment_Amount is parsed as a double. For example, payments "500" and "1000"
            // give 1500.
            if (Payment != null)
            {
                foreach (Payment pay in Payment)
                {
                    Total_paid = Total_paid + Convert.ToDouble(pay.Payment_Amount);
                }
            }

            // The check uses the fetched total, even when the labels show the passed order. For
            // example, 1500 paid against "1500" marks the order as paid, and with no payments a
            // total of "0" matches as well.
            if (Total_paid == Convert.ToDouble(MyOrder1.Total_Amount))
            {
                pay_flag = "1";
                lbl_payment.Text = "Payment of " + MyOrder1.Total_Amount + "  Already Done.";
                lv_bill.IsVisible = false;
                btn_proceed.IsEnabled = true;
                btn_proceed.IsVisible = true;
                ent_Payment.IsEnabled = false;
                ent_Payment.IsVisible = false;
                ent_Reference.IsEnabled = false;
                ent_Reference.IsVisible = false;
                // Proceed now carries the "Save" label and, with pay_flag "1", goes straight to
                // the home page.
                btn_proceed.Text = "Save";
            }
        }

        /// <summary>
        /// One payment method row. Image and Method are bound by the list template, and Id selects
        /// the mode.
        /// </summary>
        public class Billing_Data
        {
            public int Id { get; set; }
            public string Method { get; set; }
            public string Image { get; set; }
        }

    }

}
