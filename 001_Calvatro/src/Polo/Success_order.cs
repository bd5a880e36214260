/*
 * Shows the confirmation page for a placed order, and while the page is being built it starts
 * three steps: dropping the local order table, asking the web service to delete the cart for the
 * user's mobile number, and posting an order transaction update. The two network calls are async
 * void, so the constructor does not wait for them. The page renders at once, and either call may
 * later show an alert; a cart-deletion failure also pushes the sign-in page. The order number
 * appears in the second label, and the home button replaces the app's root page.
 */
using Plugin.Connectivity;
using Plugin.RestClient;
using System;
using Plugin.FirebasePushNotification;
using System.Net;
using Newtonsoft.Json;
using System.Text;
using Xamarin.Forms;
using System.Net.Http.Headers;
using System.Net.Http;
namespace Calvatro.Polo
{
    public class success_order:ContentPage
    {
        Label lbl_success, lbl_success1, lbl_success2;
        Button btn_home;
        /// <summary>
        /// Oid is both displayed and sent in the transaction update; usrmob selects which cart the
        /// service deletes.
        /// </summary>
        public success_order(string Oid,string usrmob,string coll_type)
        {
            // This step is synchronous, so the local order table is dropped before either
            // asynchronous call starts.
            DeleteUserOrderID();
            DeleteUsrCartAsync(usrmob);
            UpdateOrderAsync(Oid);
            Title = "Order Complete";
            BackgroundColor = Color.LightGray;
            lbl_success = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(0, 10, 0, 10),
                FontSize = 20,
                Text = "Order Placed Successfully !!",
                TextColor = Color.Green,
            };
            lbl_success1 = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(0, 10, 0, 10),
                FontSize = 17,
                TextColor = Color.FromHex("#337ab7")
            };
            lbl_success2 = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(0, 10, 0, 10),
                FontSize=15,
                TextColor= Color.Black,
                Text = "our team will get back to you shortly."
            };
            
            // This call must come after lbl_success1 is created, because it writes that label's
            // Text.
            GetOrderTest(Oid);
            this.btn_home = new Button { Text = "Go Back To Home"};
            btn_home.HorizontalOptions = LayoutOptions.Center;
            this.btn_home.BackgroundColor = Color.FromHex("#337ab7");
            btn_home.TextColor = Color.White;
            this.btn_home.Clicked += Btn_home_Clicked;
            var stacklayout = new StackLayout
            {
                BackgroundColor = Color.White,
                Padding = new Thickness(10, 10, 10, 10),
                Margin = new Thickness(10, 10, 10, 0),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Children =
                {
                    lbl_success,lbl_success1,lbl_success2,btn_home
                }
            };
            Content = stacklayout;
        }
        async void UpdateOrderAsync(string oid)
        {
            System.Net.Http.HttpClient httpClient = new System.Net.Http.HttpClient();
            // The Basic authentication header is the user and password joined by a colon, UTF-8
            // encoded, then Base64 encoded.
            string authInfo = string.Format("{0}:{1}", "API_USER", "API_PASSWORD");
            authInfo = Convert.ToBase64String(Encoding.UTF8.GetBytes(authInfo));
            httpClient.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", authInfo);
            // The payload is a tilde-separated command: the procedure name, then the order id, the
            // literal "no", the current time in the device culture's format and a fixed suffix.
            // For example, oid 42 gives "Tb_Order_Transaction_Update_App~42no" followed by the
            // time and "HomeCollectCollectCollect".
            string Temp = "Tb_Order_Transaction_Update_App~" + oid+"no"+DateTime.Now.ToString()+"HomeCollectCollectCollect";
            // Every "." becomes "dot", including any dots in the order id and in culture-formatted
            // time separators.
            Temp = Temp.Replace(".", "dot");
            var data = Convert.ToBase64String(Encoding.UTF8.GetBytes(Temp));
            string url = "https://orders-cms.example/api/lab/Post_Multiple_Data/" + "Tb_Order_Transaction_Update_App";
            // The request body is the Temp string sent as plain-text StringContent.
            StringContent content = new StringContent(Temp);
            System.Net.Http.HttpResponseMessage response;
            // A thrown exception, such as no network or a timeout, shows the internet alert and
            // ends the method. A non-success status shows a generic alert, and success gives no
            // feedback.
            try
            {
                response = await httpClient.PostAsync(url, content);
            }
            catch (Exception)
            {
                await DisplayAlert("Internet Error", "Please try after some time. Make sure that you have active internet", "Ok");
                return;
            }
            if (!response.IsSuccessStatusCode)
            {
                await DisplayAlert("Error", "No Data Exists", "OK");
            }
        }
        async void DeleteUsrCartAsync(string usrmob)
        {
            // This is the command for the single-variable GetData service: the procedure name, a
            // tilde, then the mobile number.
            string s_Json = "Tb_Add_To_Cart_Delete_By_Mob_App~" + usrmob;
            clWebService clWebService = new clWebService();
            var response = clWebService.GetRest_Async_Main("GetData_singlevar",s_Json);
            string response_data = await response;
            // The service reports problems in the reply text, checked at index 1–2 after skipping
            // the first character. "IE" means an error whose message follows the first "~", and
            // "Fa" means a failure. Any other reply counts as success and does nothing here.
            if (response_data.Substring(1, 2) == "IE")
            {
                // "A task was canceled." is the message of a cancelled or timed-out task, so it is
                // reported as a connectivity problem. Other IE messages get a generic alert, and
                // both branches then push the sign-in page.
                if (response_data.Split('~')[1] == "A task was canceled.")
                {
                    string title = "Internet Error";
                    string message = "Please try after some time. Make sure that you have active internet";
                    await DisplayAlert(title, message, "Ok");
                    await Navigation.PushAsync(new Calvatro.Ivy.Sign_In());
                }
                else
                {
                    string title = "Error";
                    string message = "Please try after some time";
                    await DisplayAlert(title, message, "Ok");
                    await Navigation.PushAsync(new Calvatro.Ivy.Sign_In());
                }
            }
            else if (response_data.Substring(1, 2) == "Fa")
            {
                string title = "Error";
                string message = "Please try after some time. Error Text:" + response_data;
                await DisplayAlert(title, message, "Ok");
                await Navigation.PushAsync(new Calvatro.Ivy.Sign_In());
            }
        }
        void DeleteUserOrderID()
        {
            // The whole tb_local_OrderTable is dropped from Polo.db3 rather than having its rows
            // deleted, through the implementation registered for iMyInterface.
            DependencyService.Get<iMyInterface>(DependencyFetchTarget.GlobalInstance).db_non_query("Polo.db3", "DROP TABLE tb_local_OrderTable");
        }
        void GetOrderTest(string oid)
        {
            lbl_success1.Text = "Your Order no. is " + oid;
        }
        private void Btn_home_Clicked(object sender, EventArgs e)
        {
            // This replaces the root page, discarding the whole navigation stack including this
            // page, instead of popping back.
            Application.Current.MainPage = new MasterBasePage("1");
        }
    }
}
