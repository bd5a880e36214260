/*
 * Lets a technician record a payment against one pending payment. The constructor keeps the
 * Order_Id and Id of the Pending_Payments passed in, shows its name and amount due, and lists
 * three payment methods. Picking a method sets the mode string and reveals the amount entry and
 * the Proceed button; card and wallet also reveal the reference entry. Proceed checks the amount
 * and marks the payment Complete or Pending by comparing it with the amount due. It then posts a
 * Payment carrying the technician's id and type from the local database, and on success replaces
 * the app's main page with the technician home.
 */
namespace Calvatro.Polo
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

     
    using Plugin.RestClient;

    using Xamarin.Forms;
    using Calvatro.Model;
    public class Technician_Pending_Billing : ContentPage
    {


       
        /// <summary>
        /// GetUserData sets these at the end of the constructor; User_Id and User_type go into the
        /// posted Payment as Modify_By and Temp.
        /// </summary>
        private string Centre_Id, User_mob, User_Id,User_type;

       

        
        Label lbl_name, lbl_payment;
        Entry ent_Payment, ent_Reference;
        ListView lv_bill;

        Button btn_proceed;
        /// <summary>
        /// mode stays null until a method is picked. Proceed is hidden and disabled until then, and
        /// every branch that enables it also sets mode, so a post always carries one of the three
        /// mode strings.
        /// </summary>
        string mode, amt_status,Order_Id,Id;
        Order MyOrder = new Order();
        Pending_Payments mypending_Payments = new Pending_Payments();
        public Technician_Pending_Billing(Pending_Payments pending_Payments)
        {
            Order_Id = pending_Payments.Order_Id;
            Id = pending_Payments.Id.ToString();
            mypending_Payments = pending_Payments;
           this.BackgroundColor = Color.White;
            Title = "Billing";
            // Each row shows the method's image at 60 by 60 next to its Method text on a light
            // grey strip.
            DataTemplate da = new DataTemplate(() =>
            {




                {




                    Image image_check = new Image()
                    {
                        HorizontalOptions = LayoutOptions.Start,
                    };
                    image_check.WidthRequest = 60;
                    image_check.HeightRequest = 60;
                    image_check.SetBinding(Image.SourceProperty, "Image");


                    Label lbl_type = new Label
                    {    
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        FontSize = 20,
                        TextColor= Color.Gray,
                        VerticalOptions=LayoutOptions.Center
                    };

                    lbl_type.SetBinding(Label.TextProperty, "Method");

                    StackLayout sl2 = new StackLayout

                    {
                        Margin = new Thickness(4),
                        Padding = new Thickness(10),
                        BackgroundColor = Color.FromHex("#F7F7F7"),
                        Orientation = StackOrientation.Horizontal,
                        Children = { image_check, lbl_type }

                    };


                    return new ViewCell { View = sl2 };
                };
            });
            // ItemsSource is the fixed list from Get_Data, so the rows are always Cash, Credit or
            // Debit Card and Mobile Wallet, in that order.
            lv_bill = new ListView()
            {
                HasUnevenRows = true,
                ItemTemplate = da,
                ItemsSource = Get_Data(),
                SeparatorColor = Color.Transparent
            };
            lbl_name = new Label
            {
                Text = "",

                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontSize = 18,
                TextColor=Color.Black,
            };
            lbl_payment = new Label
            {
                Text = "",

                FontSize = 17,
                TextColor = Color.Black
            };
            // The numeric keyboard only changes what the device offers for typing; the text is
            // still checked when Proceed is pressed.
            ent_Payment = new Entry
            {

                HorizontalOptions = LayoutOptions.FillAndExpand,
                Placeholder="Enter amount paid",
                Keyboard=Keyboard.Numeric,
                IsEnabled=false,IsVisible=false
            };
            // Switching back to Cash hides this entry but keeps its text, and that text is sent as
            // Reference whatever the mode.
            ent_Reference = new Entry
            {

                HorizontalOptions = LayoutOptions.FillAndExpand,
                Placeholder = "Reference number",
                Keyboard = Keyboard.Numeric,
                IsEnabled = false,
                IsVisible = false
            };
            
            btn_proceed = new Button
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = "Proceed",
                TextColor = Color.White,
                BackgroundColor = Color.FromHex("#0076be"),
                IsEnabled=false,IsVisible=false
            };
            btn_proceed.Clicked += Btn_proceed_ClickedAsync;

            this.Content = new StackLayout()
            {
                Padding=new Thickness(10),
                Children =
                {
                   
                    lbl_name,lbl_payment,lv_bill,ent_Payment,ent_Reference,btn_proceed
                }
            };
            // The Id of the picked row chooses the mode string that is sent, which differs from
            // the shown label. Cash sends COD, the card row sends Credit/Debit Card and the wallet
            // row sends M-Wallet. Any other id changes nothing. The selection is not cleared, so
            // the chosen row stays selected.
            lv_bill.ItemSelected += (sender, e) =>
            {


                if (e.SelectedItem == null) return;
                var Mybill = (Billing_Data)e.SelectedItem;
                if (Mybill.Id == 1)
                {
                    mode = "COD";
                    btn_proceed.IsEnabled = true;
                    btn_proceed.IsVisible = true;
                    ent_Payment.IsEnabled = true;
                    ent_Payment.IsVisible = true;
                    ent_Reference.IsEnabled = false;
                    ent_Reference.IsVisible = false;
                }
                else if (Mybill.Id == 2)
                {
                    mode = "Credit/Debit Card";
                    btn_proceed.IsEnabled = true;
                    btn_proceed.IsVisible = true;
                    ent_Payment.IsEnabled = true;
                    ent_Payment.IsVisible = true;
                    ent_Reference.IsEnabled = true;
                    ent_Reference.IsVisible = true;
                }
                else if (Mybill.Id == 3)
                {
                    mode = "M-Wallet";
                    btn_proceed.IsEnabled = true;
                    btn_proceed.IsVisible = true;
                    ent_Payment.IsEnabled = true;
                    ent_Payment.IsVisible = true;
                    ent_Reference.IsEnabled = true;
                    ent_Reference.IsVisible = true;
                }
            };
            // Both calls come after the controls are created. GetOrderDetailAsync writes to
            // lbl_name and lbl_payment, so it needs them to exist. GetUserData finishes before any
            // tap can reach Proceed.
            GetUserData();
            GetOrderDetailAsync(Id);
        }
        /// <summary>
        /// Uses the same reader and split format as the package list page. Here the Indicator
        /// column is kept as the user type instead of the technician name. The last data row wins,
        /// and a missing column defaults to index 0.
        /// </summary>
        private void GetUserData()
        {


                iMyInterface imy = DependencyService.Get<iMyInterface>(DependencyFetchTarget.GlobalInstance);
                int cl1 = 0, cl2 = 0, cl3 = 0, cl4 = 0;

                string query = "Select * from tb_local_user_Tech";

                
                    string local_user = imy.db_data_reader_with_column("Polo.db3", query);
                    string[] rows = local_user.Split(new string[] { "~R~" }, StringSplitOptions.None);
                    string[] columns = rows[0].Split(new string[] { "#C#" }, StringSplitOptions.None);
                    for (int j = 1; j < rows.Length - 1; j++)
                    {
                        string[] row_data = rows[j].Split(new string[] { "#C#" }, StringSplitOptions.None);
                        for (int i = 0; i < columns.Length - 1; i++)
                        {

                            if (columns[i] == "Id")
                            {
                                cl1 = i;
                            }
                            else if (columns[i] == "Centre_Id")
                            {
                                cl3 = i;
                            }
                            else if (columns[i] == "Indicator")
                            {
                                cl2 = i;
                            }
                            else if (columns[i] == "Phone_no")
                            {
                                cl4 = i;
                            }
                        }

                        User_mob = row_data[cl4];
                        Centre_Id = row_data[cl3];
                        User_Id = row_data[cl1];
                    User_type = row_data[cl2];

                }

        }
        /// <summary>
        /// Empty text, whitespace and text that is not a number are rejected before anything is
        /// sent.
        /// </summary>
        private async void Btn_proceed_ClickedAsync(object sender, EventArgs e)
        {
            if(ent_Payment.Text=="" || ent_Payment.Text == null || !double.TryParse(ent_Payment.Text, out _))
            {
                await DisplayAlert("Error", "Please Enter Amount", "Ok");
            }
            else
            {
                var mIndicator = new ActivityIndicator
                {
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    Color = Color.Black,
                    IsVisible = true,
                    IsRunning = true
                };

                // The spinner replaces the whole page. Afterwards the page is either swapped for a
                // new MainPage or, when the post fails, the form is put back.
                View form = this.Content;
                this.Content = mIndicator;
                Title = "Wait";
                // Both values are compared as numbers, so "150.50" works as well. Due 500 and paid
                // 500 gives "Complete"; paid 300 gives "Pending". Overpaying also gives "Pending".
                if (Convert.ToDouble(mypending_Payments.Pending_Amount)== Convert.ToDouble(ent_Payment.Text.Trim()))
                {
                    amt_status = "Complete";
                }
                else
                {
                    amt_status = "Pending";
                }
                // Id, Rec_State and Rec_Operation are the same on every post; only the amount,
                // mode, reference, status, dates and technician fields vary.
                Payment MyPayment = new Payment();
                MyPayment.Id = 0;
                MyPayment.Order_Id = Order_Id;
                // The raw entry text is sent untrimmed, while the status comparison above parsed
                // the trimmed text.
                MyPayment.Payment_Amount = ent_Payment.Text;
                MyPayment.Mode = mode;
                MyPayment.Reference = ent_Reference.Text;
                MyPayment.Status = amt_status;
                // The d format gives the short date in the device's current culture, so its layout
                // depends on locale; Modify_On uses the default date and time string.
                MyPayment.Date = DateTime.Now.ToString("d");
                MyPayment.Rec_State = "I";
                MyPayment.Temp = User_type;
                MyPayment.Rec_Operation = "Update";
                MyPayment.Modify_By = User_Id;
                MyPayment.Modify_On = DateTime.Now.ToString();

                
                RestClient<Payment> restClient = new RestClient<Payment>();
                   // The result of the post is not checked. The success alert below is shown
                   // whenever the call returns without throwing; a lost network or an error
                   // status shows the error and puts the form back.
                   try
                   {
                       // The payment is posted to api/Payments/ relative to the RestClient's base
                       // address.
                       await restClient.PostAsyncDataNo(MyPayment,  "api/Payments/");
                   }
                   catch (Exception)
                   {
                       await DisplayAlert("Error", "Please try after some time", "Ok");
                       Title = "Billing";
                       this.Content = form;
                       return;
                   }



                await DisplayAlert("Alert", "Payment Done Successfully. \nFor Order no. " + Order_Id, "OK");
                // Replacing MainPage discards this page and the navigation stack behind it, so
                // Back cannot return to the billing form.
                Application.Current.MainPage = new NavigationPage(new Polo.Technician_Home());
            }
        }

        /// <summary>
        /// Contains no await, so it runs synchronously. The labels come from the stored
        /// Pending_Payments; a due amount of 500 shows Payment Due: 500.
        /// </summary>
        private async void GetOrderDetailAsync(string id)
        {
            lbl_name.Text = mypending_Payments.Name;
            lbl_payment.Text = "Payment Due: "+mypending_Payments.Pending_Amount;
        }

        /// <summary>
        /// Ids 1 to 3 here must match the branches in the ItemSelected handler. The Image strings
        /// are file names bound to each row's Image source.
        /// </summary>
        public List<Billing_Data> Get_Data()
        {


            return new List<Billing_Data>()
            {
                new Billing_Data(){Id=1,Method="Cash",Image="cash.png"},
                new Billing_Data(){Id=2,Method="Credit or Debit Card",Image="credit.png"},
                new Billing_Data(){Id=3,Method="Mobile Wallet",Image="mwallet.png"},


            };



        }
        /// <summary>
        /// Row model for the method list: Id chooses the mode string, Method is the shown text and
        /// Image names the picture file.
        /// </summary>
        public class Billing_Data
        {
            public int Id { get; set; }
            public string Method { get; set; }
            public string Image { get; set; }
        }
    }
}
