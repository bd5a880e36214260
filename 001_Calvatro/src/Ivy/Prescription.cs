/*
 * Two Xamarin.Forms pages: a preference form of five labelled switches with a submit button, and a
 * static confirmation page. Pressing submit runs Submit_ClickedAsync, which first makes the last
 * switch override the other four and then pushes a select_city page. UploadDataAsync is a separate
 * path that posts a text body with Basic authentication and shows an alert if the server reports
 * failure.
 */
using Plugin.Connectivity;
using Plugin.Geolocator;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Share;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Xamarin.Forms;
using Calvatro.Polo;
using ImageCircle.Forms.Plugin.Abstractions;

namespace Calvatro.Ivy
{
    public class Preference : ContentPage
    {
        Label polo;
        Label data;
        /// <summary>
        /// Labels p1 to p5 pair by number with switches s1 to s5, and each pair shares one
        /// horizontal row in the layout below.
        /// </summary>
        Label p1, p2, p3, p4, p5;
        Switch s1, s2, s3, s4, s5;
        Button submit;
        public Preference()
        {
            Title = "Preference";
            this.BackgroundColor = Color.White;
            polo = new Label()
            {
                HorizontalOptions = LayoutOptions.Center,
                Text = "Welcome to Carelink Diagnostics",
                Margin = new Thickness(0, 0, 0, 10),
                FontSize = 24
            };
            data = new Label()
            {
                HorizontalOptions = LayoutOptions.Center,
                Text = "We would like to keep you updated with new information. Please select your preferred areas so that only relevant content reaches you"
            };

            p1 = new Label() { HorizontalOptions = LayoutOptions.StartAndExpand, Text = "Diabetes", FontSize = 20 };
            p2 = new Label() { HorizontalOptions = LayoutOptions.StartAndExpand, Text = "Cardiology", FontSize = 20 };
            p3 = new Label() { HorizontalOptions = LayoutOptions.StartAndExpand, Text = "Health & Lifestyle", FontSize = 20 };
            p4 = new Label() { HorizontalOptions = LayoutOptions.StartAndExpand, Text = "Dietetics", FontSize = 20 };
            p5 = new Label() { HorizontalOptions = LayoutOptions.StartAndExpand, Text = "I am not interested", FontSize = 20 };
            s1 = new Switch() { HorizontalOptions = LayoutOptions.End };
            s2 = new Switch() { HorizontalOptions = LayoutOptions.End };
            s3 = new Switch() { HorizontalOptions = LayoutOptions.End };
            s4 = new Switch() { HorizontalOptions = LayoutOptions.End };
            s5 = new Switch() { HorizontalOptions = LayoutOptions.End };
            submit = new Button() { Text = "Submit", HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.FromHex("#f0ad4e"), TextColor = Color.White };
            submit.Clicked += Submit_ClickedAsync;
            // The first row gets 40 units of top padding to separate it from the intro text, and
            // the last row gets 30 units of bottom padding to separate it from the submit button.
            Content = new StackLayout
            {
                Children =
                {
                     polo,
                  data,
                  new StackLayout
                  {
                      Padding=new Thickness(0, 40, 0, 0),
                      Orientation = StackOrientation.Horizontal,
                      Children ={ p1, s1 },
                  },
            new StackLayout
            {
                      Padding=new Thickness(0, 15, 0, 0),
                Orientation = StackOrientation.Horizontal,
                Children ={ p2, s2 }
            },
            new StackLayout
            {
                      Padding=new Thickness(0, 15, 0, 0),
                Orientation = StackOrientation.Horizontal,
                Children ={ p3, s3 }
            },
            new StackLayout
            {
                      Padding=new Thickness(0, 15, 0, 0),
                Orientation = StackOrientation.Horizontal,
                Children ={ p4, s4 }
            },
            new StackLayout
            {
                      Padding=new Thickness(0, 15, 0, 30),
                Orientation = StackOrientation.Horizontal,
                Children ={ p5, s5 }
            }, submit
        },
                Padding = new Thickness(40, 20, 40, 0),

            };
        }

        /// <summary>
        /// Runs only when submit is pressed. The switch values are settled here before leaving the
        /// page.
        /// </summary>
        private async void Submit_ClickedAsync(object sender, EventArgs e)
        {
            // The fifth switch is exclusive. If it is on, the four topic switches are cleared, so
            // the page never leaves with both kinds selected. If it is off, the four are left as
            // the user set them.
            if (s5.IsToggled == true)
            {
                s1.IsToggled = false;
                s2.IsToggled = false;
                s3.IsToggled = false;
                s4.IsToggled = false;
            }
            // PushAsync stacks the new page on top of this one, so going back returns to this page
            // with the adjusted toggles still in place.
            await Navigation.PushAsync(new select_city());

        }

        /// <summary>
        /// Being async void, this method cannot be awaited by a caller, and any exception it
        /// throws, including one from PostAsync, is raised outside any caller's try block.
        /// </summary>
        async void UploadDataAsync()
        {
            string abc = "";
            HttpClient httpClient = new HttpClient();
            string authInfo = string.Format("{0}:{1}", "<api-user>", "<api-password>");
            // Basic authentication sends "user:password" encoded as UTF-8 and then Base64, as the
            // HTTP Basic scheme requires.
            string val = Convert.ToBase64String(Encoding.UTF8.GetBytes(authInfo));
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", val);
            string table = "Tb_Upload_Presc_Insert_App" + "~" + abc;
            // Every dot in the body becomes the literal text "dot". For example, an abc of "a.jpg"
            // gives the body "Tb_Upload_Presc_Insert_App~adotjpg".
            table = table.Replace(".", "dot");

            var url = String.Format(@"https://cms.example/api/clinic/Post_Multiple_Data/Tb_Upload_Presc_Insert_App");
            var body = new StringContent(table);

            // Only a non-success status shows the alert. On success the method simply ends and
            // gives no feedback.
            var responseMessage = await httpClient.PostAsync(url, body);
            if (!responseMessage.IsSuccessStatusCode)
            {
                await DisplayAlert("Error", "An Error Occured", "OK");
                return;
            }
        }
    }
    public class Prescription_Success : ContentPage
    {
        public Prescription_Success()
        {
            Title = "success";

            // The glyph comes from the FontAwesome font family, so it shows as the icon only where
            // that font is available to the platform.
            var label1 = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Text = "\uf05d",
                FontFamily = "FontAwesome",
                FontSize = 60,
                TextColor = Color.FromHex("#f0ad4e")
            };
            var label2 = new Label()
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                FontSize = 26,
                Text = "SUCCESS"
            };
            var label3 = new Label()
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Text = "Your prescription has been received.\n    We will get back to you shortly ",
                FontSize = 18
            };
            // With 100 units of top padding, the icon, heading and message are stacked in order,
            // each centred horizontally.
            Content = new StackLayout
            {
                Children = {
                        label1,label2,label3
                           },
                Padding= new Thickness(30, 100, 30, 0)
            };
        }
    }
}
