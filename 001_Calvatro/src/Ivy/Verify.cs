/*
 * Runs a two-step sign-up for a given mobile number. When the page is built it fetches the
 * expected OTP from the web service, checks the user's entry against it, and only then reveals the
 * details form. Sign Up validates that form and posts a tilde-joined record to the user-update
 * endpoint. On success it rewrites the local user table and replaces the main page. The handlers
 * share the OTP string, the two stack layouts and the form controls, so the form is reachable only
 * after a correct code.
 */
using Plugin.FirebasePushNotification;
using Plugin.Geolocator;
using Plugin.Share;
using Calvatro.IxteZo;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Xamarin.Forms;

namespace Calvatro.Ivy
{
	public class Verify : ContentPage
	{
        /// <summary>
        /// Expected code, filled by otp_Verify once the reply arrives. It stays empty until then,
        /// and Btn_verify_Clicked rejects empty input first, so no entry can match before the fetch
        /// completes.
        /// </summary>
        string otpnumber = "";
        Entry otp, otp1, otp2, otp3, name;
        Picker gender;
        Picker dob; Picker picker_title;
        Entry age;
        Entry email, pass, vpass;
        Label resend;
        Button log, btn_verify;
        string mob;
        string ran;
        StackLayout stk_sign, stk1;

        public Verify(string mobile)
        {
            mob = mobile;
            // Started before any control exists. It is async void, so the constructor does not
            // wait and the page is built while the request is pending.
            otp_Verify();
            Title = "Sign Up";
            BackgroundColor = Color.FromHex("#efeeed");
            resend = new Label { HorizontalOptions = LayoutOptions.CenterAndExpand, Text = "Create Details", FontAttributes = FontAttributes.Bold, FontSize = 20 };
            otp = new Entry { HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.White, HorizontalTextAlignment = TextAlignment.Center, Keyboard = Keyboard.Numeric };
            otp.TextChanged += Otp_TextChanged;
            btn_verify = new Button { BackgroundColor = Color.FromHex("#f0ad4e"), Text = "Verify OTP", HorizontalOptions = LayoutOptions.End, TextColor = Color.White };
            btn_verify.Clicked += Btn_verify_Clicked;

            picker_title = new Picker { HorizontalOptions = LayoutOptions.Start, WidthRequest = 60 };
            picker_title.Items.Add("Mr.");
            picker_title.Items.Add("Mrs.");
            picker_title.Items.Add("Ms.");
            picker_title.Items.Add("Master");
            picker_title.Items.Add("Dr.");

            picker_title.SelectedIndex = 0;

            name = new Entry { HorizontalOptions = LayoutOptions.FillAndExpand, Placeholder = "Name" };
            gender = new Picker { HorizontalOptions = LayoutOptions.FillAndExpand };
            gender.Items.Add("Male");
            gender.Items.Add("Female");
            gender.Title = "Gender";
            age = new Entry { HorizontalOptions = LayoutOptions.FillAndExpand, Placeholder = "Enter Age", Keyboard = Keyboard.Numeric}; 
            dob = new Picker { HorizontalOptions = LayoutOptions.FillAndExpand };
            dob.Items.Add("Years");
            // Only one unit is added, so Log_Clicked normally sees index 0 ("Years").
            dob.SelectedIndex = 0;
            email = new Entry { Keyboard = Keyboard.Email, HorizontalOptions = LayoutOptions.FillAndExpand, Placeholder = "Email ID" };
            pass = new Entry { IsPassword = true, HorizontalOptions = LayoutOptions.FillAndExpand, Placeholder = "Password" };
            log = new Button { BackgroundColor = Color.FromHex("#f0ad4e"), Text = "Sign Up", HorizontalOptions = LayoutOptions.Fill, TextColor = Color.White };
            log.Clicked += Log_Clicked;

            var box = new StackLayout { Padding = new Thickness(0, 20, 0, 20), Orientation = StackOrientation.Horizontal,
                Children = { otp, btn_verify} };
            var name_stack = new StackLayout
            {
                Children = { picker_title, name }, Orientation = StackOrientation.Horizontal
            };
            var age_stack = new StackLayout
            {
                Children = { age, dob }, Orientation = StackOrientation.Horizontal
            };

            // Built now but not shown; Btn_verify_Clicked appends it under stk_sign after a
            // correct code.
            stk1 = new StackLayout
            {
                Padding = new Thickness(0, 20, 0, 20),
                Orientation = StackOrientation.Horizontal,
                Children = { name_stack, gender, age_stack, email, pass, log }
            };
            stk_sign = new StackLayout
            {
                Padding = new Thickness(30, 20, 30, 0),
                Children = { box }
            };
            // At first the page shows only the code entry and the verify button.
            Content = stk_sign;
        }

        void Otp_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Clears the entry as soon as a fifth character is typed, so the input never holds
            // more than four characters.
            if (otp.Text.Length > 4)
            {
                DisplayAlert("Error", "Please enter valid 4 digit number", "ok");
                otp.Text = string.Empty;
            }
        }

        private void Btn_verify_Clicked(object sender, EventArgs e)
        {
            String entOTP = otp.Text;
            if (string.IsNullOrEmpty(otp.Text) || otp.Text == null || otp.Text == "")
            {
                DisplayAlert("Error", "Incorrect OTP.", "Ok");
                return;
            }
            // Exact string comparison with the fetched code. On a match the form is appended and
            // the button is disabled, so a second tap cannot append the same views again.
            if (entOTP == otpnumber)
            {
                stk1.Orientation = StackOrientation.Vertical;
                stk_sign.Children.Add(resend);
                stk_sign.Children.Add(stk1);
                btn_verify.IsEnabled = false;
            }
            else
            {
                DisplayAlert("Error", "Invalid OTP. Please try again.", "OK");
            }
        }


        void root()
        {
            Navigation.PushAsync(new Cart());
        }

        /// <summary>
        /// Requires name, email and password. Age and gender are not checked and are sent as
        /// entered or as the picker leaves them.
        /// </summary>
        async void Log_Clicked(object sender, EventArgs e)
        {

            if (name.Text == "" || name.Text == null)
            {
                await DisplayAlert("Error", "Please Enter The Name", "Ok");
                return;
            }
            if (email.Text == "" || email.Text == null)
            {
                await DisplayAlert("Error", "Please Enter The Email", "Ok");
                return;
            }
            if (pass.Text == "" || pass.Text == null)
            {
                await DisplayAlert("Error", "Please Enter The Password", "Ok");
                return;
            }


            string ag;
            // Age is sent as text plus a unit. For example, age "7" with index 0 gives "7,Years",
            // and an empty age gives ",Years".
            if (dob.SelectedIndex == 0)
            {
                ag = age.Text + ",Years";
            }
            else if (dob.SelectedIndex == 1)
            {
                ag = age.Text+ ",Months";
            }
            else
            {
                ag = age.Text+ ",Days";
            }
            string se;
            // Index 0 maps to Male; any other index, including -1 when nothing is chosen, maps to
            // Female.
            if (gender.SelectedIndex == 0)
            {
                se = "Male";
            }
            else
            {
                se = "Female";
            }


            var client = new HttpClient();
            var authValue = string.Format("{0}:{1}", "YOUR_API_USER", "YOUR_API_PASSWORD");
            var plainText = Convert.ToBase64String(Encoding.UTF8.GetBytes(authValue));
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", plainText);
            // Fields are joined with '~' in a fixed order after the procedure name, ending with
            // the mobile number and the selected title.
            string my_data = "Tb_User_Update_By_Pk_App~" + name.Text + "~" + ag + "~" + se + "~" + email.Text + "~" + pass.Text + "~" + mob + "~" + picker_title.SelectedItem?.ToString();
            // Every period in the payload becomes "dot", so "Mr." is sent as "Mrdot" and each
            // period in the email address is replaced the same way.
            my_data = my_data.Replace(".", "dot");
            var plainText1 = Convert.ToBase64String(Encoding.UTF8.GetBytes(my_data));
            string url = "https://cms.example/api/app/Post_Multiple_Data/Tb_User_Update_By_Pk_App";
            var content = new StringContent(my_data);
            HttpResponseMessage result;
            // Any exception from the post, such as no network or a timeout, shows the internet
            // message and leaves the page as it is.
            try
            {
                result = await client.PostAsync(url, content);
            }
            catch (Exception)
            {
                await DisplayAlert("Internet Error", "Please try after some time. Make sure that you have active internet", "Ok");
                return;
            }
            // Any non-success status is reported as an existing user; the status code is not
            // inspected further.
            if (result.IsSuccessStatusCode)
            {
                // Builds one local row in the header/row layout: column names, "~R~", one row,
                // then "~R~". Id and City are fixed values; Name, Mobile and Email come from the
                // form.
                string data = "\"Id#C#Name#C#Mobile#C#Email#C#City#C#~R~40#C#" + name.Text + "#C#" + mob + "#C#" + email.Text + "#C#Mohali#C#~R~\"";
                Retrieve_data(data);
                // Runs after the local write and replaces the whole navigation stack with a new
                // root page.
                Application.Current.MainPage = new NavigationPage(new Preference());
            }
            else
            {
                await DisplayAlert("Error", "User already Exists", "OK");
                return;
            }
        }
        /// <summary>
        /// Drops and recreates tb_local_user before inserting, so afterwards the table holds only
        /// the rows in data. The insert helper receives the whole header/row string together with
        /// the statement prefix.
        /// </summary>
        public void Retrieve_data(string data)
        {
            iMyInterface obj = DependencyService.Get<iMyInterface>();

            obj.db_non_query("Polo.db3", "DROP TABLE tb_local_user");
            string query = "";
            query = "CREATE TABLE [tb_local_user]( [Id] [bigint] PRIMARY KEY NOT NULL,[Name] [varchar](300) NULL,[Mobile] [varchar](300) NULL,[Email] [varchar](300) NULL,[City] [varchar](300) NULL)";
            obj.db_non_query("Polo.db3", query);
            string reader = data;
            query = "INSERT INTO [tb_local_user] VALUES (";
            obj.db_insert_bulk("Polo.db3", query, reader);

        }


        /// <summary>
        /// Asks the service for the code tied to mob and stores it in otpnumber. Failures only show
        /// an alert, so otpnumber then stays empty and no code can pass verification.
        /// </summary>
        private async void otp_Verify()
        {

            string my_data1 = "Tb_User_Select_By_Pk_OTP_Chk_App~" + mob;
            var serv = new clWebService();
            var ans1 = serv.GetRest_Async_Main("GetData_singlevar", my_data1);


            
                string data = await ans1;
                // The reply is classified by its characters at index 1 and 2. "IE" marks a
                // transport error whose second '~' field holds the message, "Fa" marks a failure,
                // and anything else is data.
                if (data.Substring(1, 2) == "IE")
                {
                    if (data.Split(new char[] { '~' })[1] == "A task was canceled.")
                    {
                        await DisplayAlert("Internet Error", "Please try after some time. Make sure that you have active internet", "Ok");
                    }
                    else
                    {
                        await DisplayAlert("Error", "Please try after some time", "Ok");

                    }
                }
                else if (data.Substring(1, 2) == "Fa")
                {
                    await DisplayAlert("Error", "Please try after some time. Error Text:" + data, "Ok");
                }
                else
                {
                    // A data reply must contain "$$$$"; without it, the reply is treated as having
                    // no code.
                    if (data.Contains("$$$$"))
                    {
                        otpnumber = Get_Data(data);
                    }
                    else
                    {
                        await DisplayAlert("Error", "SORRY", "Ok");
                    }
                }
            
        }

        /// <summary>
        /// Reads the "OTP" column from a reply of header and data rows split by "~R~", with fields
        /// split by "#C#". If no header is "OTP", the first column is used.
        /// </summary>
        public string Get_Data(string data)
        {
            string[] recs = data.Split(new string[] { "~R~" }, StringSplitOptions.None);
            string[] reccol = recs[0].Split(new string[] { "#C#" }, StringSplitOptions.None);
            int otp_index = 0;

            // The bound skips the empty piece left by each row's trailing "#C#". For example,
            // "Id#C#OTP#C#" splits into "Id", "OTP", "" and gives index 1.
            for (int idx = 0; idx < reccol.Length - 1; idx++)
            {

                if (reccol[idx] == "OTP")
                {
                    otp_index = idx;
                }

            }
            String ret = "";
            // The final empty piece after the last "~R~" is skipped. With several data rows the
            // last row's value is returned, and with none the result is empty.
            for (int idx1 = 1; idx1 < recs.Length - 1; idx1++)
            {
                string[] reccol2 = recs[idx1].Split(new string[] { "#C#" }, StringSplitOptions.None);
                ret = reccol2[otp_index];

            }
            return ret;
        }

    }
}
