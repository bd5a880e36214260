/*
 * Builds a password-reset page that first asks a web service for the one-time code tied to the
 * given mobile number, then has the user type that code, and only after a match shows the email
 * and new-password fields. The constructor starts otp_Verify without awaiting it, so otpnumber is
 * filled in later by Get_Data once the reply is parsed. Btn_verify_Clicked compares the typed code
 * with otpnumber and appends the hidden layout stk1 to stk_sign. Log_Clicked then posts a
 * tilde-joined command with the mobile number, the new password and the email, and on success
 * replaces the app's main page with the sign-in page.
 */
using System;
using Xamarin.Forms;
using System.Threading.Tasks;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace Calvatro.Ivy
{
    public class change_pwd : ContentPage
    {
        Entry otp, otp1, otp2, otp3, name, age, email, pass, vpass;
        Label resend;
        Button log, btn_verify;
        /// <summary>
        /// otpnumber starts empty and is set only when otp_Verify gets a data reply; because empty
        /// input is rejected before comparing, an unset otpnumber can never be matched.
        /// </summary>
        string otpnumber = "", mob,ran, user_email;
        StackLayout stk_sign, stk1;
        Picker gender, dob, picker_title;

        public change_pwd(string mobile, string usr_email)
        {
            mob = mobile;
            user_email = usr_email;
            // Not awaited, so the page is built and shown while the lookup runs, and any error
            // alert from it can appear after the page is already visible.
            otp_Verify();

            Title = "Reset Password";
            BackgroundColor = Color.FromHex("#efeeed");

            resend = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Text = "Reset Password",
                FontAttributes = FontAttributes.Bold,
                FontSize = 20
            };

            otp = new Entry()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White,
                HorizontalTextAlignment = TextAlignment.Center,
                Keyboard = Keyboard.Numeric

            };
            otp.TextChanged += Otp_TextChanged;


            btn_verify = new Button
            {
                BackgroundColor = Color.FromHex("#f0ad4e"),
                Text = "Verify OTP",
                HorizontalOptions = LayoutOptions.End,
                TextColor = Color.White,

            };
            btn_verify.Clicked += Btn_verify_Clicked;


            picker_title = new Picker
            {
                HorizontalOptions = LayoutOptions.Start,
                WidthRequest = 60
            };
            picker_title.Items.Add("Mr.");
            picker_title.Items.Add("Mrs.");
            picker_title.Items.Add("Ms.");
            picker_title.Items.Add("Master");
            picker_title.Items.Add("Dr.");
            picker_title.SelectedIndex = 0;

            name = new Entry
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Placeholder = "Name",

            };

            gender = new Picker
            {
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            gender.Items.Add("Male");
            gender.Items.Add("Female");
            gender.Title = "Gender";

            age = new Entry
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Placeholder = "Enter Age",

            };

            dob = new Picker()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };

            dob.Items.Add("Years");
            dob.Items.Add("Months");
            dob.Items.Add("Days");
            dob.SelectedIndex = 0;

            StackLayout stk_title, stk_age;

            stk_title = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    picker_title,name
                }
            };

            stk_age = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    age,dob
                }
            };

            email = new Entry
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Placeholder = "Email ID",
                IsEnabled = false
            };
            // The email comes from the caller and the entry is disabled, so Log_Clicked sends
            // exactly the address passed to the constructor.
            email.Text = user_email;

            pass = new Entry
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Placeholder = "Password",
            };

            log = new Button
            {
                BackgroundColor = Color.FromHex("#f0ad4e"),
                Text = "submit",
                HorizontalOptions = LayoutOptions.Fill,
                TextColor = Color.White
            };
            log.Clicked += Log_Clicked;

            StackLayout stk_otp;

            stk_otp = new StackLayout
            {
                Padding=new Thickness(0, 20, 0, 20),
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    otp,btn_verify
                }
            };

            // Built here but kept out of the page until a correct code is entered;
            // Btn_verify_Clicked attaches it to stk_sign.
            stk1 = new StackLayout
            {
                Padding = new Thickness(0, 20, 0, 20),
                Orientation = StackOrientation.Horizontal,
                Children =
               {
                   email,
                   pass,
                   log
               }
            };

            stk_sign = new StackLayout
            {
                Padding = new Thickness(30, 20, 30, 0),
                Children =
               {
                   stk_otp
               }
            };

            // At first the page shows only the code entry and its verify button.
            Content = stk_sign;

        }

        private void Otp_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Caps the code at four characters: typing a fifth digit after "1234" shows the alert
            // and clears the box. Clearing fires this handler again, this time with empty text,
            // which passes the check.
            if (otp.Text.Length > 4)
            {
                DisplayAlert("Error", "Incorrect OTP. Please try again.", "OK");
                otp.Text = string.Empty;
            }
        }
        private void Btn_verify_Clicked(object sender, EventArgs e)
        {
            string enteredOtp = otp.Text;

            // An empty entry is refused here, before the comparison, which is what keeps an unset
            // otpnumber from matching.
            if (string.IsNullOrEmpty(otp.Text) || otp.Text == null || otp.Text == "")
            {
                DisplayAlert("Error", "Incorrect OTP. Please try again.", "Ok");
            }
            else
            {
                if (enteredOtp == otpnumber)
                {
                    // stk1 was created horizontal, so it is switched to vertical before being
                    // shown, stacking email, password and submit.
                    stk1.Orientation = StackOrientation.Vertical;
                    stk_sign.Children.Add(resend);
                    stk_sign.Children.Add(stk1);
                    // Disabling the button keeps a second click from appending resend and stk1 to
                    // stk_sign again.
                    btn_verify.IsEnabled = false;
                }
                else
                {
                    DisplayAlert("Error", "Incorrect OTP. Please try again.", "Ok");
                }
            }
        }
        private void root()
        {
            Navigation.PushAsync(new Cart());
        }

        private async void Log_Clicked(object sender, EventArgs e)
        {
            if (email.Text == "" || email.Text == null)
            {
                await DisplayAlert("Error", "Please Enter The Email", "Ok");
            }
            else if (pass.Text == "" || pass.Text == null)
            {
                await DisplayAlert("Error", "Please enter the password", "Ok");
            }
            else
            {
                HttpClient client = new HttpClient();
                // The HTTP Basic scheme expects "user:password" encoded in Base64, which the next
                // two lines build and attach to every request from this client.
                var authValue = string.Format("{0}:{1}", "<API_USERNAME>", "<API_PASSWORD>");
                var textbytes = Convert.ToBase64String(Encoding.UTF8.GetBytes(authValue));
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", textbytes);

                // The command name comes first, then fields separated by '~': the mobile number,
                // the new password, and then the email five times.
                var json = "Tb_User_Update_Pas_By_Mob_App" + "~" + mob + "~" + pass.Text + "~" + user_email + "~" + user_email + "~" + user_email + "~" + user_email + "~" + user_email;

                json = json.Replace(".", "dot");

                var jsondata = Convert.ToBase64String(Encoding.UTF8.GetBytes(json));
                string url = "https://cms.example/api/app/Post_Multiple_Data/Tb_User_Update_Pas_By_Mob_App";

                // StringContent built from a plain string sends it as UTF-8 text.
                StringContent httpContent = new StringContent(json);
                HttpResponseMessage result;
                try
                {
                    // Any exception from the request is caught, and the method shows an alert and
                    // returns, so result is read only after a completed request.
                    result = await client.PostAsync(url, httpContent);
                }
                catch (Exception)
                {
                    await DisplayAlert("Internet Error", "Please try after some time. Make sure that you have active internet", "Ok");
                    return;
                }

                if (result.IsSuccessStatusCode == true)
                {
                    await DisplayAlert("Success", "Password changed successfully", "Ok");
                    // Assigning MainPage swaps out the whole navigation stack, so the user cannot
                    // go back to this page after the change.
                    Application.Current.MainPage = new NavigationPage(new Sign_In());
                }
                else
                {
                    await DisplayAlert("Error", "An Error Occured. Please try again later !", "Ok");
                }

            }


        }

        private async void otp_Verify()
        {
            // The query is the command name and the mobile number joined by '~'.
            string strQry = "Tb_User_Select_By_Pk_OTP_Chk_Chngpwd_App" + "~" + mob;
            clWebService objUser1 = new clWebService();
            Task<string> getData = objUser1.GetRest_Async_Main("GetData_singlevar", strQry);
            string strMSG;
            string strData = await getData;
            // The reply is sorted by its characters at index 1 and 2, so it must be at least three
            // characters long. "IE" marks a service-side error whose second '~' field holds the
            // error text.
            if (strData.Substring(1, 2) == "IE")
            {
                // This text is the message of a cancelled task, which HttpClient raises on a
                // timeout, so that case is reported as a connection problem.
                if (strData.Split('~')[1] == "A task was canceled.")
                { strMSG = "Internet Error"; await DisplayAlert(strMSG, "Please try after some time. Make sure that you have active internet", "Ok"); }
                else
                {
                    strMSG = "Error"; await DisplayAlert(strMSG, "Please try after some time", "Ok");
                }
            }
            else if (strData.Substring(1, 2) == "Fa")
            {
                strMSG = "Error";
                await DisplayAlert(strMSG, "Please try after some time. Error Text:" + strData, "Ok");
            }
            else if (strData.Contains("$$$$") == true)
            {
                // On a data reply the parsed code is stored for Btn_verify_Clicked to compare
                // against.
                otpnumber = Get_Data(strData);
            }
            else
            {
                await DisplayAlert("Error", "Please try after some time. Make sure that you have active internet", "Ok");
            }
        }
        public string Get_Data(string data)
        {
            // Records are split on "~R~", and the first record holds the column names split on
            // "#C#". For example, "OTP#C#X#C#~R~1234#C#a#C#~R~$$$$" gives three records and the
            // header ["OTP","X",""].
            string[] record = data.Split(new string[] { "~R~" }, StringSplitOptions.None);
            string[] header = record[0].Split(new string[] { "#C#" }, StringSplitOptions.None);
            int otp_index = 0;
            // The last header cell is skipped. If no column is named "OTP", otp_index stays 0 and
            // the first column is read.
            for (int j = 0; j < header.Length - 1; j++)
            {
                if (header[j] == "OTP")
                {
                    otp_index = j;
                }
            }

            var readOut = "";
            // The first record (the header) and the last one are skipped, and each record in
            // between overwrites readOut, so the result is the OTP cell of the last data row. In
            // the example above only j = 1 runs and the result is "1234". If there are no data
            // rows, an empty string is returned.
            for (int j = 1; j < record.Length - 1; j++)
            {
                readOut = record[j].Split(new string[] { "#C#" }, StringSplitOptions.None)[otp_index];
            }
            return readOut;
        }
    }
}
