/*
 * Shows a login form, sends the mobile number and password to a web service, and branches on the
 * reply. Log_Clicked checks that both fields are filled, swaps the form for a spinner, then reads
 * a two-character status from the response. Error statuses and unmatched replies show an alert and
 * put a new Calvatro.Ivy.Sign_In page at the root. A reply holding "$$$$" goes to Retrieve_data,
 * which rebuilds the tb_local_user_ffs table in Polo.db3 through the DependencyService
 * implementation of iMyInterface, fills it from the reply and opens MasterBasePage.
 */
using System;
using Xamarin.Forms;

namespace Calvatro.IxteZo
{

    public class Sign_In : ContentPage
    {

        Label welcome, welcome1;
        Entry name, pass;
        Label forgot;
        Button log_btn, sign;
        StackLayout stk, stk1, stk2;

        public Sign_In()
        {

            Title = "Sign In";
            BackgroundColor = Color.White;
            welcome = new Label { Text = "Welcome to Sample Diagnostics", HorizontalOptions = LayoutOptions.Center, FontSize = 20 };
            welcome1 = new Label { Text = "Use your credentials to login", HorizontalOptions = LayoutOptions.Center };
            name = new Entry { Placeholder = "Your Registered Mobile", HorizontalOptions = LayoutOptions.FillAndExpand, Keyboard = Keyboard.Telephone };
            name.TextChanged += Name_TextChanged;
            pass = new Entry { IsPassword=true,Placeholder = "Password", HorizontalOptions = LayoutOptions.FillAndExpand };
            log_btn = new Button { BackgroundColor = Color.FromHex("#f0ad4e"), Text = "LOG IN", HorizontalOptions = LayoutOptions.Fill, TextColor = Color.White };
            log_btn.Clicked += Log_Clicked;
            forgot = new Label { Text = "Forgot Password?", HorizontalOptions = LayoutOptions.Center };
            var tap_forgot = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            // Tapping the label only shows a message; no request is sent.
            tap_forgot.Tapped += (sender, e) =>
            {
                DisplayAlert("Alert", "Please Contact Your Administrator.", "Ok");
            };
            forgot.GestureRecognizers.Add(tap_forgot);
            sign = new Button { Text = "Not Registered Yet? Sign Up Now", HorizontalOptions = LayoutOptions.Fill, BackgroundColor = Color.FromHex("#337ab7"), TextColor = Color.White };
            sign.Clicked += Sign_Clicked;

            stk = new StackLayout { Padding = new Thickness(0, 50, 0, 0), Children = { welcome, welcome1 } };
            stk1 = new StackLayout { Padding = new Thickness(40, 80, 40, 0), Children = { name, pass, log_btn, forgot } };
            

            Content = new StackLayout { Children = { stk, stk1 } };
        }
        /// <summary>
        /// Input longer than 10 characters raises an alert and empties the entry. For example,
        /// typing an 11th digit clears all of them. Clearing raises TextChanged again with length
        /// 0, which passes the check, so only one alert appears.
        /// </summary>
        private void Name_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (name.Text.Length > 10)
            {
                DisplayAlert("Error", "Please enter a valid mobile number", "ok");
                name.Text = string.Empty;
            }
        }

        private async void Log_Clicked(object sender, EventArgs e)
        {
            // The spinner is built up front but is shown only after both fields pass the blank
            // checks.
            ActivityIndicator activityIndicator = new ActivityIndicator { HorizontalOptions = LayoutOptions.CenterAndExpand,Color=Color.Black, IsVisible = true, IsRunning = true };

            // Null and empty text both count as blank; whitespace-only input passes.
            if (name.Text == null || name.Text=="")
            {
                await DisplayAlert("Error", "Username cannot be blank", "Ok");
            }
            else if (pass.Text == null || pass.Text=="")
            {
                await DisplayAlert("Error", "Password cannot be blank", "Ok");
            }
            else
            {
                // Replacing Content hides the form. Every branch below then leaves this page,
                // either through Application.Current.MainPage or through Retrieve_data, which also
                // sets it.
                Content = activityIndicator;
                Title = "Wait";

                // The request is the procedure name, mobile number and password joined with '~',
                // sent to the GetData_twovar method.
                string data_to_send = "Tb_Users_ByCred_Select_FFS_App" + "~" + name.Text + "~" + pass.Text;
                clWebService Webservice_obj = new clWebService();
                string value = await Webservice_obj.GetRest_Async_Main("GetData_twovar", data_to_send);
                string s1, s2;
                // The status is read from characters 1 and 2, skipping the first character of the
                // response. A reply shorter than 3 characters is padded, so it reads as no profile.
                string v = value.PadRight(3).Substring(1, 2);
                if (v == "IE")
                {

                    // Under the IE status, the text "A task was canceled." selects the connection
                    // message, and any other IE reply gets the generic one. Both paths rebuild the
                    // sign-in page from the Ivy namespace.
                    if (value.Contains("A task was canceled."))
                    {
                        s1 = "Internet Error";
                        s2 = "Please try after some time. Make sure that you have an active internet connection";
                        await DisplayAlert(s1, s2, "Ok");
                        Application.Current.MainPage = new NavigationPage(new Calvatro.Ivy.Sign_In());
                    }
                    else
                    {
                        s1 = "Error";
                        s2 = "Please try after some time";
                        await DisplayAlert(s1, s2, "Ok");
                        Application.Current.MainPage = new NavigationPage(new Calvatro.Ivy.Sign_In());
                    }
                }
                else if (v == "Fa")
                {
                    // The Fa status puts the whole raw response into the alert text.
                    s1 = "Error";
                    s2 = "Please try after some time. Error Text:" + value;
                    await DisplayAlert(s1, s2, "Ok");
                    Application.Current.MainPage = new NavigationPage(new Calvatro.Ivy.Sign_In());
                }
                else if (value.Contains("$$$$"))
                {
                    value = value.Replace("$$$$", "");
                    Retrieve_data(value);
                }
                else
                {
                    // Replies with no known status and no marker are read as wrong credentials,
                    // including replies shorter than 3 characters that were padded above.
                    await DisplayAlert("Error", "Incorrect Credentials. Please try again.", "Ok");
                    Application.Current.MainPage = new NavigationPage(new Calvatro.Ivy.Sign_In());
                }
            }
        }

        /// <summary>
        /// Drops and recreates the local user table so it holds only this reply's rows. It then
        /// passes the insert prefix and the reply text to db_insert_bulk to build the row values,
        /// and finally makes MasterBasePage("11") the main page. In SQL, a plain CREATE TABLE fails
        /// on an existing table, so the drop has to come first.
        /// </summary>
        public void Retrieve_data(string data)
        {
            iMyInterface userService = Xamarin.Forms.DependencyService.Get<iMyInterface>();
            userService.db_non_query("Polo.db3", "DROP TABLE tb_local_user_ffs");
            string data_to_send = "CREATE TABLE [tb_local_user_ffs]( " +
               "[Id] [bigint] PRIMARY KEY NOT NULL," +
               "[Name] [varchar](300) NULL," +
               "[Phone_no] [varchar](300) NULL," +
               "[Email_Id] [varchar](300) NULL," +
               "[Designation] [varchar](300) NULL)";
            userService.db_non_query("Polo.db3", data_to_send);
            data_to_send = "INSERT INTO [tb_local_user_ffs] VALUES (";
            userService.db_insert_bulk("Polo.db3", data_to_send, data);
            Application.Current.MainPage = new MasterBasePage("11");
        }

        private void Sign_Clicked(object sender, EventArgs e)
        {
        }
    }
}
