/*
 * Shows a page where a technician picks a new date and time for an order and sends it as a
 * modification request. The constructor takes the order from the given Patient_Name, and the
 * submit handler stamps the new values and status "Modify" onto that Order, posts it, and returns
 * to Technician_Home on success.
 */
using System;
using Calvatro.Model;
using Plugin.RestClient;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Calvatro.Polo
{
    public class Technician_Change_Date : ContentPage
    {
        DatePicker picker_date;
        TimePicker picker_time;
        Button btn_send;
        string User_mob;
        string User_email;
        string User_name;
        Order Order = new Order();
        CollectionCentre myCentre = new CollectionCentre();
        string center_Id;
        Patient_Name PatientDetails = new Patient_Name();
        Payment pay = new Payment();

        public Technician_Change_Date(string centr_id, Patient_Name patient_Name)
        {
            Title = "Select New Date & Time";
            BackgroundColor = Color.White;
            center_Id = centr_id;
            Order = patient_Name.order;
            Padding = new Thickness(20);
            // MinimumDate keeps past days out of the picker.
            picker_date = new DatePicker()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                MinimumDate = DateTime.Today,
            };
            picker_time = new TimePicker()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };
            btn_send = new Button()
            {
                Text = "SUBMIT",
                BackgroundColor = Color.FromHex("#0076be"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = Color.White,
            };
            btn_send.Clicked += Btn_send_ClickedAsync;
            Content = new StackLayout()
            {
                Spacing = 20,
                Children =
                {
                    picker_date,picker_time,btn_send
                }
            };
        }

        /// <summary>
        /// A spinner replaces the form during the post, which also removes the button and stops a
        /// second submit.
        /// </summary>
        private async void Btn_send_ClickedAsync(object sender, EventArgs e)
        {
            // The form is kept, to be put back when the request fails.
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
                // The pickers are read again on each submit, so a retry after a failure sends the
                // current choices.
                Order.Allocate_Status = "Modify";
                // The day and month are padded to two digits, in day/month/year order.
                Order.Date = picker_date.Date.ToString("dd/MM/yyyy");
                // The TimeSpan text, such as "14:30:00", is parsed as a time of day and rewritten
                // in 12-hour form, giving "02:30 PM" under an English culture.
                Order.Time = Convert.ToDateTime(picker_time.Time.ToString()).ToString("hh:mm tt");
                var restclient2 = new RestClient<Order>();
                // The server refuses a request with an error status, which throws here as a lost
                // network does.
                var response = await restclient2.PostAsyncDataUser(Order);
                response = response.Substring(1, response.Length - 2);
            }
            catch (Exception)
            {
                // Nothing is told as sent; the same request can be sent again from the form.
                await DisplayAlert("Error", "Please try after some time", "Ok");
                Title = "Select New Date & Time";
                Content = form;
                return;
            }
            await DisplayAlert("Alert", "Request For Modification Sent.", "OK");
            // Replacing the root page clears the back stack, so Back cannot return to this form.
            Application.Current.MainPage = new NavigationPage(new Technician_Home());
        }
    }
}
