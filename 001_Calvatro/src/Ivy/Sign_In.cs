/*
 * Builds a sign-in screen that checks a mobile number and password, sends them to a web service,
 * and on success stores the returned user record in a local database before switching to the city
 * selection page. Controls are created once in the constructor and kept in fields so the event
 * handlers can read them. Log_Clicked rejects blank input, swaps the page content for a spinner,
 * and sorts the service reply by marker text. Only a reply containing $$$$ reaches Retrieve_data;
 * the other replies show an alert and replace the main page with a fresh Sign_In. The tap labels
 * and the sign-up button check connectivity before pushing their next page.
 */
using Plugin.Connectivity;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Calvatro.Ivy
{
    public class Sign_In : ContentPage
    {
        Label welcome;
        Label welcome1;

        Entry name;
        Entry pass;
        Label forgot;
        Label lbl_ixtezo_sign;
        Label lbl_polo_tech_sign;
        Button log_btn;
        Button sign;

        StackLayout stk;
        StackLayout stk1;
        StackLayout stk2;

        public Sign_In()
        {
            BackgroundColor = Color.White;
            Title = "Sign In";
            welcome = new Label
            {
                Text = "Welcome to Northwind Diagnostics",
                HorizontalOptions = LayoutOptions.Center,
                FontSize = 20
            };
            welcome1 = new Label
            {
                Text = "Use your credentials to login",
                HorizontalOptions = LayoutOptions.Center,
            };
            name = new Entry
            {
                Placeholder = "Your Registered Mobile",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Keyboard = Keyboard.Telephone
            };
            // Caps the mobile field as the user types; see Name_TextChanged.
            name.TextChanged += Name_TextChanged;
            pass = new Entry
            {
                IsPassword = true,
                Placeholder = "Password",
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            log_btn = new Button
            {
                BackgroundColor = Color.FromHex("#f0ad4e"),
                Text = "LOG IN",
                HorizontalOptions = LayoutOptions.Fill,
                TextColor = Color.White
            };
            log_btn.Clicked += Log_Clicked;
            forgot = new Label
            {
                Text = "Forgot Password?",
                Margin = new Thickness(0, 10, 0, 0),
                HorizontalOptions = LayoutOptions.Center,
            };
            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1
            };
            // When the device is offline, the tap shows an alert and the password-reset page is
            // not pushed.
            tapGestureRecognizer.Tapped += (object sender, EventArgs e) =>
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    Navigation.PushAsync(new forgot_pwd_otp());
                }
                else
                {
                    DisplayAlert("Internet Error", "Please try after some time. Make sure that you have active internet", "Ok");
                }
            };

            forgot.GestureRecognizers.Add(tapGestureRecognizer);
            lbl_ixtezo_sign = new Label
            {
                Text = "If you are a Northwind Associate, Click Here",
                Margin = new Thickness(0, 10, 0, 0),
                HorizontalOptions = LayoutOptions.Center,
            };
            TapGestureRecognizer tapGestureRecognizer1 = new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1
            };
            // Uses the same connectivity guard as the password-reset tap and pushes the technician
            // sign-in page from the Polo namespace.
            tapGestureRecognizer1.Tapped += (object sender, EventArgs e) =>
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    Navigation.PushAsync(new Polo.Technician_Sign_In());
                }
                else
                {
                    DisplayAlert("Internet Error", "Please try after some time. Make sure that you have active internet", "Ok");
                }
            };

            lbl_ixtezo_sign.GestureRecognizers.Add(tapGestureRecognizer1);
            lbl_polo_tech_sign = new Label
            {
                Text = "Click here for Northwind Technician Signin",
                Margin = new Thickness(0, 10, 0, 0),
                HorizontalOptions = LayoutOptions.Center,
            };
            TapGestureRecognizer tapGestureRecognizer2 = new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1
            };
            tapGestureRecognizer2.Tapped += (object sender, EventArgs e) =>
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    Navigation.PushAsync(new Polo.Technician_Sign_In());
                }
                else
                {
                    DisplayAlert("Internet Error", "Please try after some time. Make sure that you have active internet", "Ok");
                }
            };

            lbl_polo_tech_sign.GestureRecognizers.Add(tapGestureRecognizer2);
            sign = new Button
            {
                Text = "Not Registered Yet? Sign Up Now",
                HorizontalOptions = LayoutOptions.Fill,
                BackgroundColor = Color.FromHex("#337ab7"),
                TextColor = Color.White
            };
            sign.Clicked += Sign_Clicked;
            // Three stacks give the header, the credential form and the sign-up button their own
            // padding. The 40-unit side padding keeps the form and the button inset from the
            // screen edges.
            stk = new StackLayout
            {
                Padding = new Thickness(0, 50, 0, 0),
                Children = { welcome,welcome1 },
            };
            stk1 = new StackLayout
            {
                Padding = new Thickness(40, 80, 40, 0),
                Children = { name, pass, log_btn, forgot }
            };
            stk2 = new StackLayout
            {
                Padding = new Thickness(40, 20, 40, 0),
                Children =
                {
                    sign
                }
            };

            StackLayout stk_main = new StackLayout
            {
                Children = { stk, stk1, stk2, lbl_ixtezo_sign }
            };

            Content = stk_main;
        }

        /// <summary>
        /// Caps the mobile number at 10 characters. Typing an 11th character, for example
        /// 12345678901, shows the alert and clears the field. Clearing it raises TextChanged again
        /// with empty text, which passes the length check and ends there.
        /// </summary>
        private void Name_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (name.Text.Length > 10)
            {
                DisplayAlert("Error", "Please enter a valid mobile number", "ok");
                name.Text = string.Empty;
            }
        }

        async void Log_Clicked(object sender, EventArgs e)
        {
            // The spinner is built up front but appears only after both fields pass the blank
            // checks, when it replaces the whole page content.
            var indicator = new ActivityIndicator
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Color = Color.Black,
                IsVisible = true,
                IsRunning = true,
            };
            // The blank checks treat null (a field never edited) the same as empty text. Failing
            // either check only shows an alert and leaves the form in place.
            if (name.Text == null || name.Text == "")
            {
                await DisplayAlert("Error", "Username cannot be blank", "Ok");
            }
            else if (pass.Text == null || pass.Text == "")
            {
                await DisplayAlert("Error", "Password cannot be blank", "Ok");
            }
            else
            {
                Content = indicator;
                Title = "Wait";
                // The request argument is a tilde-separated string: a procedure name followed by
                // the mobile number and the password. For example, mobile 1234567890 and password
                // abc give Tb_Users_ByCred_Select_App~1234567890~abc.
                string url = "Tb_Users_ByCred_Select_App~" + name.Text + "~" + pass.Text;
                clWebService ws = new clWebService();
                Task<string> task = ws.GetRest_Async_Main("GetData_twovar", url);
                string result = await task;
                // Substring(1, 2) reads the second and third characters, so the marker is expected
                // after one leading character. With the IE marker, the error text follows the
                // first tilde.
                if (result.Substring(1, 2) == "IE")
                {
                    // "A task was canceled." is the message of a canceled task, such as an HTTP
                    // request that timed out, so it is reported as a connection problem.
                    if (result.Split('~')[1] == "A task was canceled.")
                    {
                        await DisplayAlert("Internet Error", "Please try after some time. Make sure that you have an active internet connection", "Ok");
                        // The spinner has replaced this page's content, so a new Sign_In inside a
                        // NavigationPage is what restores the form.
                        App.Current.MainPage = new NavigationPage(new Sign_In());
                    }
                    else
                    {
                        await DisplayAlert("Error", "Please try after some time", "Ok");
                        App.Current.MainPage = new NavigationPage(new Sign_In());
                    }
                }
                else if (result.Substring(1, 2) == "Fa")
                {
                    // For the Fa marker, the whole reply text is shown inside the alert.
                    await DisplayAlert("Error", "Please try after some time. Error Text:" + result + "", "Ok");
                    App.Current.MainPage = new NavigationPage(new Sign_In());
                }
                else if (result.Contains("$$$$"))
                {
                    // On success, the $$$$ marker is stripped and the rest of the reply is passed
                    // on as the data for the local insert.
                    result = result.Replace("$$$$", "");
                    Retrieve_data(result);
                }
                else
                {
                    // Any reply without a recognised marker is treated as wrong credentials.
                    await DisplayAlert("Error", "Incorrect Credentials. Please try again.", "Ok");
                    App.Current.MainPage = new NavigationPage(new Sign_In());
                }
            }
        }
        /// <summary>
        /// Rebuilds the local user table on each successful login by dropping it, creating it, then
        /// bulk inserting, in that order. The table therefore holds only rows from the latest
        /// reply.
        /// </summary>
        public void Retrieve_data(string data)
        {
            var dbinstance = DependencyService.Get<iMyInterface>();
            dbinstance.db_non_query("Polo.db3", "DROP TABLE tb_local_user");
            String query = "";
            query = "CREATE TABLE [tb_local_user]( [Id] [bigint] PRIMARY KEY NOT NULL,[Name] [varchar](300) NULL,[Mobile] [varchar](300) NULL,[Email] [varchar](300) NULL,[City] [varchar](300) NULL)";
            dbinstance.db_non_query("Polo.db3", query);
            String reader = data;
            // The insert prefix ends at the opening parenthesis. The values come from the reply
            // text passed alongside it to db_insert_bulk.
            query = "INSERT INTO [tb_local_user] VALUES (";
            dbinstance.db_insert_bulk("Polo.db3", query, reader);
            // Setting MainPage instead of pushing a page takes the sign-in page out of the back
            // stack.
            App.Current.MainPage = new NavigationPage(new Polo.select_city());
        }
        void Sign_Clicked(object sender, EventArgs e)
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                // Sign-up goes through the OTP page and, like the tap labels, is blocked while
                // offline.
                Navigation.PushAsync(new OTP());
            }
            else
            {
                DisplayAlert("Internet Error", "Please try after some time. Make sure that you have active internet", "Ok");
            }

        }
    }
}
