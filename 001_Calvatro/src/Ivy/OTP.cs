/*
 * Runs the sign-up step that requests a one-time code for a mobile number. Log_Clicked checks that
 * exactly 10 characters were typed and then starts CheckAlreadyExist without awaiting it. That
 * method swaps the form for a spinner and asks a web service whether the number is already
 * registered. It reads the reply's second and third characters as error markers, and any "$$$$" in
 * the reply as an existing user. If the number is new, it posts an insert request with Basic
 * authentication, then on success pushes Verify with the number. The layouts stk and stk1 are
 * fields so the same form, with the typed number still in it, can be put back after the spinner.
 */
using ImageCircle.Forms.Plugin.Abstractions;
using Plugin.RestClient;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Xamarin.Forms;
using System.Net.Http;
using System.Net;
using System.Threading.Tasks;
using Plugin.FirebasePushNotification;


namespace Calvatro.Ivy
{
    public class OTP : ContentPage
    {
        #region"Controls"
        Label welcome;

        Label welcome1;
        Entry mobile;
        Button log;
        
        /// <summary>
        /// Kept as fields because CheckAlreadyExist puts these same two stacks back after replacing
        /// Content with a spinner.
        /// </summary>
        StackLayout stk, stk1;
        #endregion

        string Valid_no = "";

        public OTP()
        {
            // Title
            this.Title = "Sign Up";
            this.BackgroundColor = Color.White;

            #region Controls Create

            welcome = new Label { Text = "Welcome to Northwind Diagnostics", HorizontalOptions = LayoutOptions.Center, FontSize = 20 };

            welcome1 = new Label { Text = "Please provide us with the following information", HorizontalOptions = LayoutOptions.Center };

            // Setting Entry for mobile

            mobile = new Entry
            {
                
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Placeholder = "Enter Mobile",
                Keyboard = Keyboard.Numeric,
                ClassId = "h1",
                
            };

            log = new Button();
            log.BackgroundColor = Color.FromHex("#f0ad4e");
            log.Text = "SEND OTP";
            log.HorizontalOptions = LayoutOptions.Fill;
            log.TextColor = Color.White;

            log.Clicked += Log_Clicked;



            #endregion Controls Create

            #region Stack Panel Layout

            stk = new StackLayout
            {
                Children ={
                           welcome,
                           welcome1
                            }
            };

            stk.Padding = new Thickness(0, 50, 0, 0);


            stk1 = new StackLayout
            {
                Children ={
                          mobile,
                          log
                             
                            }
            };

            stk1.Padding = new Thickness(40, 80, 40, 0);
            #endregion Stack Panel Layout

            #region Content Adding To Page

            // The restore step later builds an identical wrapper with the same 30-unit top
            // padding.
            this.Content = new StackLayout
            {
                Children =
                    {
                        stk,
                        stk1
                    },

                Padding = new Thickness(0, 30, 0, 0)

            };
            #endregion

        }

        private async void Log_Clicked(object sender, EventArgs e)
        {
            // Null text is caught here; an emptied entry gives "", which has length 0 and fails
            // the length check below.
            if (mobile.Text == null)
            {
                await DisplayAlert("Error", "Please Enter Mobile Number","Ok");
            }
            else if (mobile.Text.Length > 10 || mobile.Text.Length < 10)
            {
                // Only exactly 10 characters pass, so "98765" (5) and "98765432101" (11) both land
                // here; the characters are not checked to be digits.
                await DisplayAlert("Error", "Please Enter 10-digit Number", "Ok");
            }
            else
            {
                // Not awaited: the handler returns at once while the lookup and its alerts run on.
                CheckAlreadyExist();
            }
        }

        private async void CheckAlreadyExist()
        {
            // The spinner replaces the whole page content, which hides the form until it is
            // restored or the app leaves this page.
            ActivityIndicator busy = new ActivityIndicator
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Color = Color.Black,
                IsVisible = true,
                IsRunning = true
            };

            Content = busy;
            Title = "Wait";

            // The service reads a procedure name and its argument joined by '~'.
            string query_string = "Tb_User_Select_By_Pk_App~" + mobile.Text;


            clWebService objService = new clWebService();

            var client = objService.GetRest_Async_Main("GetData_singlevar",query_string);

            string MyData = await client;
            // Substring(1, 2) takes the characters at index 1 and 2, skipping the first character
            // of the reply.
            if (MyData.Substring(1, 2) == "IE")
            {
                // The text after the first '~' is compared with the message of a canceled task;
                // both branches then return to the sign-in page.
                if (MyData.Split('~')[1] == "A task was canceled.")
                {
                   await DisplayAlert("Internet Error", "Please try after some time. Make sure that you have active internet", "Ok");

                   App.Current.MainPage = new NavigationPage(new Sign_In());
                }
                else
                {
                    await DisplayAlert("Error", "Please try after some time", "Ok");

                    App.Current.MainPage = new NavigationPage(new Sign_In());
                }
            }
            else if (MyData.Substring(1, 2) == "Fa")
            {
                // The whole raw reply is shown to the user in the alert.
                await DisplayAlert("Error", "Please try after some time. Error Text:" + MyData, "Ok");
                App.Current.MainPage = new NavigationPage(new Sign_In());
            }
            else
            {
                // "$$$$" anywhere in the reply counts as a match for an existing user.
                if (MyData.Contains("$$$$"))
                {
                    await DisplayAlert("Error", "This mobile number already exists.", "Ok");
                    App.Current.MainPage = new NavigationPage(new Sign_In());

                }
                else
                {
                    var client_ = new HttpClient();
                    string up = string.Format("{0}:{1}", "API_USERNAME_PLACEHOLDER", "API_PASSWORD_PLACEHOLDER");
                    // The Basic scheme sends the Base64 of "name:password" as the header value.
                    string authToken = Convert.ToBase64String(Encoding.UTF8.GetBytes(up));
                    client_.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", authToken);

                    // The same "Tb_App_Insert~number" text goes both into the URL path, escaped,
                    // and into the request body.
                    string query_stringasd = "Tb_App_Insert~" + mobile.Text;

                    string Url = "https://cms-host.example/api/app/Insert_Data1/" + "Tb_App_Insert~" + Uri.EscapeDataString(mobile.Text);

                    StringContent queryString1 = new StringContent(query_stringasd);


                    // A lost network or a timeout shows the Internet Error alert instead of a reply.
                    try
                    {
                        var response = await client_.PostAsync(Url, queryString1);

                        var x = await response.Content.ReadAsStringAsync();

                        // The body is read before the status is checked; a success reply that
                        // contains "Fail" anywhere counts as a rejected number.
                        if (response.IsSuccessStatusCode)
                        {
                            if (x.Contains("Fail"))
                            {
                                await DisplayAlert("Error", "Please enter a valid mobile number.", "Ok");

                            }
                            else
                            {
                                await DisplayAlert("SUCCESS", "OTP has been sent to your mobile", "Ok");
                                // Verify receives the number so the code can be checked against
                                // it.
                                await Navigation.PushAsync(new Verify(mobile.Text));

                            }
                        }
                        else
                        {
                            await DisplayAlert("Error", "Please try after some time", "Ok");
                        }
                    }
                    catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException)
                    {
                        await DisplayAlert("Internet Error", "Please try after some time. Make sure that you have active internet", "Ok");
                    }

                    #region"Restore Old Stack Panel"
                    // Reached after the OTP success, failure and Internet Error alerts, so the form
                    // returns even after navigating to Verify.
                    Title = "Sign Up";

                    // The original stk and stk1 are reused, so the entry keeps the number that was
                    // typed.
                    StackLayout stk_docs = new StackLayout
                    {
                        Children ={
                                   stk,
                                   stk1
                                    }
                    };

                    stk_docs.Padding = new Thickness(0, 30, 0, 0);

                    Content = stk_docs;
                    #endregion
                }
            }
        }

       

        /// <summary>
        /// Returns a value in [min, max); for example, (1000, 10000) gives a four-digit number. A
        /// new Random is created on each call.
        /// </summary>
        private int RandomNumber(int min, int max)
        {
            Random random = new Random();
            return random.Next(min, max);
        }

    }
}
