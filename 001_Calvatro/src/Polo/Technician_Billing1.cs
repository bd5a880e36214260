/*
 * Runs a billing page where a technician picks one of three payment methods, enters the amount
 * paid and, for card or wallet, a reference, then posts a Payment record for an order. The
 * constructor builds the form, reads the technician from the local database through GetUserData,
 * and starts GetOrderDetailAsync without awaiting it. That fetch fills the labels and adds up the
 * earlier payments handed in. When they equal the order total, pay_flag becomes "1" and Proceed,
 * relabelled Save, only returns home. Otherwise the click handler sets the status, posts the
 * payment and goes home on success.
 */
using System;
using System.Collections.Generic;
using Calvatro.Model;
using Plugin.RestClient;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Calvatro.Polo
{
    public class Technician_Billing1 : ContentPage
    {
        string Centre_Id;
        string User_mob;
        string User_Id, User_type;
        Label lbl_name, lbl_payment;
        Entry ent_Payment, ent_Reference;
        ListView lv_bill;
        Button btn_proceed;
        /// <summary>
        /// Set by the list selection to "COD", "Credit/Debit Card" or "M-Wallet". Proceed stays
        /// hidden until a row is picked, so a posted payment always carries one of these.
        /// </summary>
        string mode;
        string amt_status;
        /// <summary>
        /// Starts as a blank Order, so a null Total_Amount in the click handler shows that the
        /// order has not been loaded yet.
        /// </summary>
        Order MyOrder = new Order();
        List<Payment> Payment = new List<Payment>();
        /// <summary>
        /// Summed in GetOrderDetailAsync from the payments passed to the constructor, and never
        /// reset.
        /// </summary>
        double Total_paid;
        string Order_Id = "";
        string Ids = "";
        /// <summary>
        /// "1" once the earlier payments equal the order total; the click handler then posts
        /// nothing.
        /// </summary>
        string pay_flag = "0";
        /// <summary>
        /// id is the key used to fetch the order. O_Id goes into the payment record and the success
        /// message. pay lists the earlier payments and may be null.
        /// </summary>
        public Technician_Billing1(string id , string O_Id, List<Payment> pay)
        {
            Order_Id = O_Id;
            Ids = id;
            Payment = pay;

            this.BackgroundColor = Color.White;
            this.Title = "Billing";

            // Each row shows a Billing_Data's Image and Method side by side.
            DataTemplate template = new DataTemplate(() =>
            {
                Image img_method = new Image()
                {
                    HorizontalOptions = LayoutOptions.Start,
                    WidthRequest = 60,
                    HeightRequest = 60
                };
                img_method.SetBinding(Image.SourceProperty, "Image");

                Label Name_lbl = new Label()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    FontSize = 20,
                    TextColor = Color.Gray,
                    VerticalOptions = LayoutOptions.Center,
                };
                Name_lbl.SetBinding(Label.TextProperty, "Method");

                StackLayout stack = new StackLayout()
                {
                    Margin = new Thickness(4),
                    Padding = new Thickness(10),
                    BackgroundColor = Color.FromHex("#F7F7F7"),
                    Orientation = StackOrientation.Horizontal,
                    Children =
               {
                   img_method,Name_lbl
               }
                };
                return new ViewCell { View = stack };
            });

            lv_bill = new ListView
            {
                ItemTemplate = template,
                ItemsSource = Get_Data(),
                HasUnevenRows = true,
                SeparatorColor = Color.Transparent,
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
                TextColor = Color.Black,
            };
            // Hidden and disabled until a payment method is chosen.
            ent_Payment = new Entry()
            {
                Placeholder = "Enter amount paid",
                Keyboard = Keyboard.Numeric,
                IsEnabled = false,
                IsVisible = false,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };

            // Shown only for the card and wallet methods; cash hides it.
            ent_Reference = new Entry()
            {
                Placeholder = "Reference number",
                Keyboard = Keyboard.Numeric,
                IsEnabled = false,
                IsVisible = false,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };
            btn_proceed = new Button()
            {
                Text = "Proceed",
                TextColor = Color.White,
                BackgroundColor = Color.FromHex("#0076be"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsEnabled = false,
                IsVisible = false,
            };
            btn_proceed.Clicked += Btn_proceed_ClickedAsync;
            Content = new StackLayout()
            {
                Padding = new Thickness(10),
                Children =
                {
                    lbl_name,lbl_payment, lv_bill, ent_Payment, ent_Reference, btn_proceed
                }
            };
            // Each method shows Proceed and the amount entry. Only Id 2 and Id 3 also show the
            // reference entry, so picking Cash (Id 1) sets mode "COD" with the reference hidden.
            lv_bill.ItemSelected += (sender, e) =>
            {
                // Guards against the event raised with no selected item.
                if (e.SelectedItem == null)
                    return;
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
            // Fills User_Id and User_type, which go into the posted payment. It reads the local
            // database synchronously, before the order fetch starts.
            GetUserData();
            // Not awaited: the page shows empty labels until the order arrives; a Proceed tap
            // before then fetches the order itself.
            GetOrderDetailAsync(Ids, Order_Id);
        }

        /// <summary>
        /// The platform service returns the whole table as one string: rows split on "~R~", columns
        /// on "#C#", with the column names in the first row. Each column's position is found by
        /// name, then that row's values are read at those positions.
        /// </summary>
        private void GetUserData()
        {
            iMyInterface obj_Interface = DependencyService.Get<iMyInterface>();
            // A column whose name is never found keeps index 0, so its field gets the first
            // column's value.
            int I_Id = 0, Ph_no = 0, Centre = 0, Ind = 0;
            string query = "Select * from tb_local_user_Tech";
            var tabledata1 = obj_Interface.db_data_reader_with_column("Polo.db3", query);
            var tabledata = tabledata1.Split(new string[] { "~R~" }, StringSplitOptions.None);
            var clmdata = tabledata[0].Split(new string[] { "#C#" }, StringSplitOptions.None);
            // Starting at 1 skips the header row, and stopping before the last piece skips what
            // follows the final "~R~". For example, "Id#C#Phone_no#C#~R~5#C#98#C#~R~" yields one
            // data row, with User_Id "5", User_mob "98", and Centre_Id and User_type both "5"
            // through the default index.
            for (int j = 1; j < tabledata.Length - 1; j++)
            {
                var coldata = tabledata[j].Split(new string[] { "#C#" }, StringSplitOptions.None);
                for (int i = 0; i < clmdata.Length - 1; i++)
                {
                    if (clmdata[i] == "Id")
                    {
                        I_Id = i;
                    }
                    else if (clmdata[i] == "Tech_Name")
                    {

                    }
                    else if (clmdata[i] == "Indicator")
                    {
                        Ind = i;
                    }
                    else if (clmdata[i] == "Centre_Id")
                    {
                        Centre = i;
                    }
                    else if (clmdata[i] == "Phone_no")
                    {
                        Ph_no = i;
                    }
                }
                // These are overwritten for every row, so the last row's values are kept; with no
                // data rows they stay null.
                User_mob = coldata[Ph_no];
                Centre_Id = coldata[Centre];
                User_Id = coldata[I_Id];
                User_type = coldata[Ind];
            }
        }

        /// <summary>
        /// Proceed has two roles. With pay_flag "1" it leaves for the home page. Otherwise it
        /// validates the amount, posts a payment, and either restores the form on failure or goes
        /// home on success.
        /// </summary>
        private async void Btn_proceed_ClickedAsync(object sender, EventArgs e)
        {
            if(pay_flag == "1")
            {
                // The order is already fully paid, so nothing is posted.
                Application.Current.MainPage = new NavigationPage(new Technician_Home());
            }
            else
            {
                // Empty, null and non-numeric text is refused before the spinner shows, so the
                // conversion below cannot fail.
                if (ent_Payment.Text ==""||ent_Payment.Text == null || !double.TryParse(ent_Payment.Text, out _))
                {
                    await DisplayAlert("Error", "Please Enter Amount", "Ok");
                }
                else
                {
                    // Swapping the page content for a spinner removes the button, which stops a
                    // second tap from posting twice. The form is kept to be put back on a failure.
                    View form = Content;
                    ActivityIndicator indicator = new ActivityIndicator
                    {
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        Color = Color.Black,
                        IsVisible = true,
                        IsRunning = true
                    };
                    Content = indicator;
                    Title = "Wait";

                    try
                    {
                        // The order fetched at open may not have arrived yet (or the fetch failed); it
                        // is fetched here, so the amount is never compared against a blank Order.
                        if (MyOrder.Total_Amount == null)
                        {
                            MyOrder = await new RestClient<Order>().GetAsyncDataNoList("api/Orders/" + Ids);
                        }
                        // A payment is marked Complete only when this single amount equals the order
                        // total. Earlier payments are not added in, so 300 paid now against a total of
                        // 1000 with 700 already paid is still Pending. The amount was checked above to
                        // be a number.
                        if (Convert.ToDouble(MyOrder.Total_Amount) == Convert.ToDouble(ent_Payment.Text.Trim()))
                        {
                            amt_status = "Complete";
                        }
                        else
                        {
                            amt_status = "Pending";
                        }

                        // Id 0 with Rec_State "I" and Rec_Operation "Insert" marks a new record.
                        // Payment_Amount is the entry text as typed, while the comparison above
                        // trims it. Date uses the current culture's short date pattern, and
                        // Modify_On uses the full default format.
                        Payment pay = new Payment()
                        {
                            Id = 0,
                            Order_Id = Order_Id,
                            Payment_Amount = ent_Payment.Text,
                            Mode = mode,
                            Reference = ent_Reference.Text,
                            Status = amt_status,
                            Date = DateTime.Now.ToString("d"),
                            Rec_State = "I",
                            Temp = User_type,
                            Rec_Operation = "Insert",
                            Modify_By =  User_Id,
                            Modify_On = DateTime.Now.ToString(),
                        };
                        var restclient2 = new RestClient<Payment>();
                        // A refused post (an error status) or a lost network throws, and the error is
                        // shown with the form put back; only a stored payment leads to the success alert.
                        await restclient2.PostAsyncDataNo(pay, "api/Payments/");
                    }
                    catch (Exception)
                    {
                        // This also catches a failed order fetch inside the try. The user's
                        // entries survive, because the same views are put back.
                        await DisplayAlert("Error", "Please try after some time", "Ok");
                        Title = "Billing";
                        Content = form;
                        return;
                    }
                    // The message shows O_Id from the constructor, not the id used to fetch the
                    // order.
                    await DisplayAlert("Alert", "Order Placed Successfully. \nGenerated Order no. is " + Order_Id, "OK");
                    // Replacing the root page drops this page and the whole back stack.
                    Application.Current.MainPage = new NavigationPage(new Technician_Home());
                }
            }
               
        }

        /// <summary>
        /// On a failed fetch it alerts and returns with MyOrder still blank, leaving the labels
        /// empty and the form unchanged. Example: total "1000" with earlier payments 400 and 600
        /// gives Total_paid 1000, so the page switches to Save. With only 400 paid, the label reads
        /// "Payment Due: 1000", the order total rather than the remainder.
        /// </summary>
        private async void GetOrderDetailAsync(string id, string OID)
        {
            var restclient = new RestClient<Order>();
            try
            {
                MyOrder = await restclient.GetAsyncDataNoList("api/Orders/" + id);
            }
            catch (Exception)
            {
                await DisplayAlert("Error", "Please try after some time", "Ok");
                return;
            }
            // Temp of the fetched order is shown as the name label.
            lbl_name.Text = MyOrder.Temp;
            lbl_payment.Text = "Payment Due: " + MyOrder.Total_Amount;
            if(Payment != null)
            {
                foreach (Payment item in Payment)
                {
                    // A null Payment_Amount converts to 0 and adds nothing.
                    Total_paid += Convert.ToDouble(item.Payment_Amount);
                }
            }
            if(Total_paid == Convert.ToDouble(MyOrder.Total_Amount))
            {
                pay_flag = "1";
                lbl_payment.Text = "Payment of " + MyOrder.Total_Amount + "  Already Done.";
                // Hiding the list leaves no method to choose, so Save is the only action and leads
                // home.
                lv_bill.IsVisible = false;
                btn_proceed.IsEnabled = true;
                btn_proceed.IsVisible = true;
                ent_Payment.IsEnabled = false;
                ent_Payment.IsVisible = false;
                ent_Reference.IsEnabled = false;
                ent_Reference.IsVisible = false;
                btn_proceed.Text = "Save";
            }

        }

        /// <summary>
        /// The Ids 1 to 3 here must match the branches of the selection handler; any other Id would
        /// show nothing when picked.
        /// </summary>
        public List<Billing_Data> Get_Data()
        {
            return new List<Billing_Data>()
            {
                new Billing_Data()
                {
                    Id=1,Method="Cash",Image="cash.png",
                },
                new Billing_Data()
                {
                    Id=2,Method="Credit or Debit Card",Image="credit.png",
                },
                new Billing_Data()
                {
                    Id=3,Method="Mobile Wallet",Image="mwallet.png",
                },
            };
        }

        /// <summary>
        /// The row model bound by the list template, via the Image and Method property names.
        /// </summary>
        public class Billing_Data
        {
            public int Id { get; set; }
            public string Method { get; set; }
            public string Image { get; set; }
        }
    }
}
