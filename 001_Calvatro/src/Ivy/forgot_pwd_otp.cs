/*
 * Runs a password-reset page that takes a 10-character mobile number, looks it up through a web
 * service and asks a remote endpoint to send an OTP. Tapping the button checks the length, then
 * CheckAlreadyExist swaps the form for a spinner, fetches the user record, pulls out the email
 * column and posts an OTP request with Basic authentication. On success it pushes change_pwd with
 * the number and email. Service errors or an unknown number replace the app's main page with a new
 * Sign_In navigation root. The stk and stk1 layouts are kept as fields so the form can be rebuilt
 * after the spinner.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Calvatro.Ivy

{
	public class forgot_pwd_otp : ContentPage
	{
		Label welcome,welcome1;
		Entry mobile;

		Button log;

		StackLayout stk1;
		StackLayout stk;

        /// <summary>
        /// Filled in CheckAlreadyExist from the record's email column and passed on to change_pwd.
        /// </summary>
        string user_email;

		public forgot_pwd_otp()
		{

			Title = "Reset Password";
            BackgroundColor = Color.White;

			welcome = new Label
			{
				Text = "Welcome to Harbor Diagnostics",

				HorizontalOptions = LayoutOptions.Center,
				FontSize = 20
			};
            welcome1 = new Label
            {
				Text = "Please provide us with the following information",
				HorizontalOptions = LayoutOptions.Center,
			};

			mobile = new Entry
			{
				Placeholder = "Enter Registered Mobile Number",
                HorizontalOptions = LayoutOptions.FillAndExpand,
				Keyboard = Keyboard.Numeric,
				ClassId = "h1",

			};

			log = new Button
			{
                BackgroundColor = Color.FromHex("#f0ad4e"),
                Text = "SEND OTP",
                HorizontalOptions = LayoutOptions.Fill,
                TextColor = Color.White
			};

            log.Clicked += Log_Clicked;
            


			// Kept as a field, along with stk1, so CheckAlreadyExist can put the same controls
			// back after showing the spinner.
			stk = new StackLayout
			{
				Padding = new Thickness(0,50,0,0),
                Children = { welcome,welcome1 }
			};

            
			stk1 = new StackLayout
			{
				Padding = new Thickness(40, 80, 40, 0),
				Children = { mobile, log }
			};

			StackLayout stk_outer = new StackLayout
			{
				Padding = new Thickness(0, 30, 0, 0),
				Children = { stk, stk1 }
			};
			Content = stk_outer;


      
		}
        void root()
        {
             
            Navigation.PushAsync(new Cart());
        }
       
        private async void Log_Clicked(object sender, EventArgs e)
        {
            // Null means nothing was ever typed; an empty string instead fails the length check
            // below, because 0 is not 10.
            if (mobile.Text == null)
            {
                await DisplayAlert("Error", "Please enter mobile number", "Ok");
            }
            else if (mobile.Text.Length > 10 || mobile.Text.Length < 10)
            {
                await DisplayAlert("Error", "Please enter a valid mobile number", "Ok");
            }
            else
            {
                // CheckAlreadyExist is async void, so this handler returns before the lookup
                // finishes.
                CheckAlreadyExist();
            }
     
        }
        string Valid_no = "";
        private async void CheckAlreadyExist()
        {
            
            ActivityIndicator loader = new ActivityIndicator
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Color = Color.Black,
                IsVisible = true,
                IsRunning = true,
            };
            // Replacing Content hides the button, so it can't be tapped again while the request
            // runs.
            Content = loader;
            Title = "Wait";
            string In_Par = "Tb_User_Select_By_Pk_App~" + mobile.Text;
            clWebService obj = new clWebService();
            Task<string> task = obj.GetRest_Async_Main("GetData_singlevar", In_Par);
            string data = await task;
            // Compares the second and third characters, so a reply such as "xIE~msg" counts as an
            // error.
            if (data.Substring(1, 2) == "IE")
            {
                // The text after the first '~' is the error message; a cancelled task is reported
                // as a connectivity problem.
                if (data.Split('~')[1] == "A task was cancelled.")
                {
                    await DisplayAlert("Internet Error", "Please try after some time. Make sure that you have an active internet connection", "Ok");
                    App.Current.MainPage = new Xamarin.Forms.NavigationPage(new Sign_In());
                }
                else
                {
                    await DisplayAlert("Error", "Please try after some time", "Ok");
                    App.Current.MainPage = new Xamarin.Forms.NavigationPage(new Sign_In());
                }
            }
            else if (data.Substring(1, 2) == "Fa")
            {
                await DisplayAlert("Error", "Please try after some time. Error Text:" + data, "Ok");
                App.Current.MainPage = new Xamarin.Forms.NavigationPage(new Sign_In());
            }
            else
            {
                // "$$$$" marks a found record; without it the number is treated as unregistered.
                if (data.Contains("$$$$"))
                {
                    // Rows are separated by "~R~" and columns by "#C#"; row 0 holds the column
                    // names.
                    string[] contactArray = data.Replace("$$$$", "").Split(new string[] { "~R~" }, StringSplitOptions.None);
                    string[] Header = contactArray[0].Split(new string[] { "#C#" }, StringSplitOptions.None);
                    int k_email = 0;
                    // Stops before the last piece: "Name#C#Email#C#" splits into Name, Email and
                    // an empty piece. If no Email header is found, k_email stays 0 and the first
                    // column is used.
                    for (int i = 0; i < Header.Length - 1; i++)
                    {
                        if (Header[i] == "Email")
                        {
                            k_email = i;
                        }
                   
                    }

                    // Skips the header row and the last piece; "H~R~r1~R~" gives H, r1 and an
                    // empty piece, so only r1 is read. With several rows, the last row's email is
                    // kept.
                    for (int i = 1; i < contactArray.Length - 1; i++)
                    {
                        string[] contact = contactArray[i].Split(new string[] { "#C#" }, StringSplitOptions.None);
                        user_email = contact[k_email];
                    }

                    var client = new HttpClient();
                    
                    //Passing username and password for authentication to do POST request
                    var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(String.Format("{0}:{1}", "<API_USER>", "<API_PASSWORD>"));
                    var base64 = Convert.ToBase64String(plainTextBytes);
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", base64);
                    string input = "Tb_App_Otp_Pwd_upd" + "~" + mobile.Text ;
                    // The same "Tb_App_Otp_Pwd_upd~number" string is sent both in the URL path and
                    // as the request body.
                    string u = "https://cms.example/api/lab/Insert_Data1/" +input ;
                    var content = new StringContent(input);

                    HttpResponseMessage response = await client.PostAsync(u , content);
                    string response1 = await response.Content.ReadAsStringAsync();

                    //Checking the response is successful or not which is sent using HttpClient
                    if (response.IsSuccessStatusCode)
                    {

                        // A success status with "Fail" in the body means the server rejected the
                        // number, so a fresh copy of this page is pushed.
                        if (response1.Contains("Fail"))
                        {
                            await DisplayAlert("Error", "Please enter a valid mobile number", "Ok");
                            await Navigation.PushAsync(new forgot_pwd_otp());
                            
                        }
                        else
                        {
                            await DisplayAlert("SUCCESS", "OTP has been sent to your mobile", "Ok");
                            await Navigation.PushAsync(new change_pwd(mobile.Text,user_email));
                        }

					
                    }
                    else
                    {
                        await DisplayAlert("Error", "Please try after some time", "Ok");
                    }
                }
                else
                {
                    await DisplayAlert("Error", "This mobile number does not exist.", "Ok");
                    App.Current.MainPage = new Xamarin.Forms.NavigationPage(new Sign_In());
                }
                // Runs after every branch that reached the record check, including after pushing
                // another page, so this page shows its form again if the user navigates back.
                Title = "Reset Password";
                StackLayout stk_outer = new StackLayout
                {
                    Padding = new Thickness(0, 30, 0, 0),
                    Children = { stk, stk1 }
                };
                Content = stk_outer;
            }
        }
            
        /// <summary>
        /// Returns a value from min up to, but not including, max; a new Random is created on each
        /// call.
        /// </summary>
        private int RandomNumber(int min, int max)
        {
            var random = new Random();
            return random.Next(min, max);
        }
	}
}
