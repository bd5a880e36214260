/*
 * Runs the first login step: it checks connectivity, takes a ten-digit mobile number, asks the web
 * service for a one-time code and opens the OTP page with that code. Without a connection the
 * constructor shows only a message and leaves the input fields unset. On iOS typing the tenth
 * digit submits on its own; on other platforms a button does. Func_Proceed swaps the page content
 * for a spinner during the request, settles the outcome inside a try block and acts on it in the
 * finally block, which restores the scroll view on both paths.
 */
using Newtonsoft.Json;
using System;
using System.Linq;
using Xamarin.Forms;

namespace Calvatro
{
    public class page_Login : ContentPage
    {
        TableView table_login;
        EntryCell ec_mobile;
         Entry ent_1;
        Entry ent_2;
        StackLayout stk_2;
        ScrollView scrview;
        public page_Login()
        {
            clFunctions obj_func = new clFunctions();
             var db_local = DependencyService.Get<iMyInterface>(DependencyFetchTarget.GlobalInstance);
            
            // Returning here leaves ent_1, stk_2 and scrview null, and no button or handler is
            // wired, so Func_Proceed is not reached from this page.
            if (!obj_func.phone_connected())
            {
                Title = "Login";
                // Device.OnPlatform picks the top padding by platform: 20 on iOS, 0 on Android and
                // Windows Phone.
                Padding = new Thickness(15, Device.OnPlatform<int>(20, 0, 0), 5, 5);
                BackgroundColor = Color.White;

                Label lbl_1_off = new Label { Text = "No Internet Connectivity. Connect to Internet and then try again" };

                lbl_1_off.VerticalOptions = LayoutOptions.Start;
                Content = lbl_1_off;
                return;
            }

           Image img_1 = new Image
            {
                Source = Device.OnPlatform
                (
                    "SYRAVIO.jpg",
                    "SYRAVIO.jpg",
                    ""
                ),
                HeightRequest = 200
            };


            Button btnLogin = new Button
            {
                Text = "Get OTP",
                BackgroundColor = Color.FromHex("4CAF50"),
                BorderWidth = 1,
                BorderRadius = 2,
                TextColor = Color.White
            };
            btnLogin.Clicked += OnbtnLoginClicked;
            btnLogin.IsEnabled = true;


            Label lb_err = new Label { Text = "Enter your registered Mobile Number", HorizontalOptions = LayoutOptions.Center };

            // The prefix is only a label; ent_1.Text alone is sent to the service.
            Label lbl_countryCode = new Label { Text = "+91", HorizontalOptions = LayoutOptions.Start };

            ent_1 = new Entry
            {
                Placeholder = "Mobile Number"
                ,
               Keyboard = Keyboard.Numeric,
                HorizontalOptions = LayoutOptions.FillAndExpand
                ,
               BackgroundColor = Color.FromHex("F5FFFA"),
            };

            StackLayout stack_mobile = new StackLayout
            {
                 Orientation = StackOrientation.Horizontal,
                Children = {
            lbl_countryCode,
            ent_1
        }
            };





            stk_2 = new StackLayout
            {
                Children = {
                            img_1,
                            lb_err,
                            stack_mobile
                        }
            };

           
            stk_2.Spacing = 25;

            if (Device.OS == TargetPlatform.iOS)
            {
                // Submits as soon as the text is exactly ten characters long; shorter text, or
                // pasted text of another length, does nothing here.
                ent_1.TextChanged += (object sender, TextChangedEventArgs args) =>
                {
                    if (ent_1.Text.Length==10)
                    Func_Proceed();
                };
            }
            else
            {
                stk_2.Children.Add(btnLogin);
            }

            
            Padding = new Thickness(15, Device.OnPlatform<int>(20, 0, 0), 5, 5);
            scrview = new ScrollView { Content = stk_2 };
            BackgroundColor = Color.White;
            Content = scrview;


            Title = "SYRAVIO Login";
        }
        private async void OnbtnLoginClicked(object sender, EventArgs e)
        {
            Func_Proceed();
        }

        public async void Func_Proceed( )
        {
            bool bool_datavalid = true;

            try
            {
                // If Text is still null, reading Length throws and control goes to the catch
                // below, which shows a more general message.
                if (ent_1.Text.Length != 10)
                {

                    await DisplayAlert("Error", "Please enter Correct MobileNumber", "Retry");
                     if (Device.OS == TargetPlatform.iOS)
                    {
                        // On iOS a fresh page_Login is inserted below this one and this page is
                        // popped, so the form starts empty; other platforms keep the page and its
                        // input.
                        Navigation.InsertPageBefore(new page_Login(), this);
                        await Navigation.PopAsync();
                        bool_datavalid = false;
                        return;
                    }
                    else
                    {
                        bool_datavalid = false;
                    }
                }
            }
            catch
            {
                await DisplayAlert("Error", "Please enter Correct Data", "Retry");
                if (Device.OS == TargetPlatform.iOS)
                {
                    Navigation.InsertPageBefore(new page_Login(), this);
                    await Navigation.PopAsync();
                    bool_datavalid = false;
                    return;
                }
                else
                {
                    bool_datavalid = false;
                }

            }

            if (bool_datavalid)
            {
                ActivityIndicator actind = new ActivityIndicator {

                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        Color = Color.Black
                        ,
                        IsVisible = true,
                        IsRunning = true
                    };
                
                    // The spinner replaces the whole content; scrview is kept in a field so the
                    // finally block can put the form back.
                    Content = actind;
                     Title ="Wait";



                
                string str_result = "";
                bool all_good = false;
                string error_title = "";
                string error_msg = "";
               
               
              
                
                
                    
                    // The request parameter is a fixed name and the mobile number joined by '~'.
                    string str_param = "Tb_MemDir_get_OTP_Select~" + ent_1.Text;

                     try
                    {
                     clWebService obj_clWebService = new clWebService();
                      str_result = "";
                      str_result = await obj_clWebService.GetRest_Async_Main("GetCheckLogin", str_param);

                     // The first two characters classify the reply, in a bare and a quote-prefixed
                     // form, e.g. IE... or "I.... A reply shorter than two characters makes
                     // Substring throw, and the finally block then runs with all_good still false.
                     string str_err = str_result.Substring(0, 2);
                    if (str_err == "IE" | str_err == "\"I") //Internet Error
                         {
                        all_good = false;
                        // The text after the first '~' is compared with the message of a canceled
                        // task, which separates a canceled request from other failures.
                        if (str_result.Split('~')[1] == "A task was canceled.")
                        {
                              error_title = "Internet Error";
                             error_msg = "Please try after some time. Make sure that you have active internet";
                              return;
                         }
                        else
                         {
                              error_title = "Error";
                             error_msg = "Please try after some time";
                             return;
                         }
                    }

                    if (str_err == "Fa" | str_err == "\"F") //Error
                         {
                        all_good = false;
                        error_title = "Error";
                        error_msg = "Please try after some time. Error Text:"+str_result;
                        return;
                    }
                                          
                     // A reply carrying the $$$$ marker counts as success. Example: "4821$$$$"
                     // with its surrounding quotes becomes "4821" after Replace, and Substring(1,
                     // Length - 2) then drops the first and last characters, leaving 4821 as the
                     // code.
                     if (str_result.Contains("$$$$")) //Receives
                     {
                        all_good = true;
                         str_result = str_result.Replace("$$$$", "");
                        str_result = str_result.Substring(1, str_result.Length - 2);
                        return;
                    }
                    else
                     {
                        // Any reply that has neither an error prefix nor the $$$$ marker is
                        // treated as an unknown number.
                        all_good = false;
                        error_title = "Not Found";
                        error_msg = "Mobile not found in SYRAVIO database. Please contact SYRAVIO office.";
                        return;
                    }
                }

                finally
                {
            
                 // Every return in the try passes through here, so this block alone acts on
                 // all_good, error_title and error_msg.
                 if (all_good)
                 {
                    Content = scrview;
                 Title = "Login";
                  // The code from the service is passed to page_OTP, which checks the user's input
                  // against it on the device.
                  await Navigation.PushAsync(new page_OTP(ent_1.Text, str_result));
                 }
                 else
                 {
                    await DisplayAlert(error_title, error_msg, "OK");
                    Content = scrview;
                    Title = "Login";
                    // Errors from the iOS page swap are swallowed here, so they do not leave the
                    // async void method.
                    try
                    {
                     if (Device.OS == TargetPlatform.iOS)
                     {
                     Navigation.InsertPageBefore(new page_Login(), this);
                     await Navigation.PopAsync();

                    }
                     }
                     catch
                     {

                     }
                 }
                 }
            }

        }

        
    }
}
