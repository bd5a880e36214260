/*
 * Collects a person's name, age with its unit, email and mobile number plus a prescription photo,
 * then posts them to a web API. The constructor builds the form inside a scroll view. The camera
 * and gallery taps fill img_Source and byte_pic, then rebuild the scroll view with a preview.
 * Submit checks the fields in turn, swaps in a spinner and starts UploadDataAsync. That method
 * resizes the photo, packs the fields into a tilde-separated request path and posts the image
 * bytes with Basic authentication, then either replaces the app's main page or puts scr back as
 * the content.
 */
using System;
using Xamarin.Forms;
using Newtonsoft.Json;
using System.Net.Http;
using System.Text;
using System.IO;
using Plugin.Media;
using System.Net;
using Plugin.Media.Abstractions;
 
using Calvatro.Ivy;
using Plugin.Connectivity;
 
namespace Calvatro.Ivy
{
    public class Upload : ContentPage
    {
        Entry name, email, age_entry;
        Picker gender, age_picker;
        Entry  mobile;
        Image new1;
        Button upload,submit;
        Label  text_label;
        /// <summary>
        /// Full-size bytes of the chosen photo, set by the camera and gallery handlers and resized
        /// only when the upload starts.
        /// </summary>
        byte[] byte_pic;
        Image img_main_upld;
        /// <summary>
        /// Built fresh by each upload and sent as the photo file name field of the request path.
        /// </summary>
        private string new_filename_photo;
        Image img_camera, img_gallery;
        Label lbl_img_camera, lbl_img_gallery;
        /// <summary>
        /// Holds whichever scroll view is current: the constructor's, or the one a photo pick
        /// rebuilds with the preview. The failed-send path of the upload sets it back as Content,
        /// so the form returns with that preview.
        /// </summary>
        ScrollView scr;
        StackLayout stk_upld;
        StackLayout stk_upld_txt, main_stk,stkage, stk1;
        /// <summary>
        /// Path of the picked or captured photo. Submit reads an empty value as "no image yet", and
        /// it stays empty until a pick gets as far as reading the file path.
        /// </summary>
        string img_Source = "";
 
        public Upload()
        {
            Title = "Upload My Prescription";
            BackgroundColor = Color.FromHex("#efeeed");
            name = new Entry
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Placeholder = "Enter Name",
            }; 
            text_label = new Label
            {
                Text = "Choose an option to upload",
                Margin = new Thickness(0, 10, 0, 10),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontSize = 14
            };
 
            upload = new Button
            {
                FontFamily = "FontAwesome",
                Text = "\uf055",
                WidthRequest = 42,
                HorizontalOptions = LayoutOptions.End,
                BackgroundColor = Color.Transparent,
                FontSize = 20,
                TextColor = Color.FromHex("#5c92e8")
            };
            gender = new Picker
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Title = "Select Gender",
                BackgroundColor = Color.Transparent,
            };
            gender.Items.Add("Male");
            gender.Items.Add("Female");
            // Preselecting index 0 means a gender is chosen from the start, so the picker does not
            // open on its title prompt.
            gender.SelectedIndex = 0;
 
            age_entry = new Entry
            {
                HorizontalOptions = LayoutOptions.Start,
                WidthRequest = 60,
                Placeholder = "Age",
                Keyboard=Keyboard.Numeric
            };
            age_picker = new Picker
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Title = "Select"
            };
            age_picker.Items.Add("Years");
            age_picker.Items.Add("Months");
            age_picker.Items.Add("Days");
            // Preselecting "Years" keeps SelectedIndex at 0 or above, and the upload sends that
            // index as the age unit field.
            age_picker.SelectedIndex = 0;
 
             stkage = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { age_entry, age_picker }
            };
 
            email = new Entry
            {
                Placeholder = "Enter Email",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Keyboard = Keyboard.Email,
            };
            mobile = new Entry
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Placeholder = "Enter Mobile",
                Keyboard = Keyboard.Telephone,
            };
             // Checking when focus leaves the field reports a wrong length before the user reaches
             // Submit.
             mobile.Unfocused += Mobile_UnfocusedAsync;
            
 
            new1 = new Image
            {
                HeightRequest = 150,
                WidthRequest = 150,
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.Center,
            };
         
            submit = new Button
            {
                BackgroundColor = Color.FromHex("#f0ad4e"),
                Text = "Submit",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = Color.White
            };
            TapGestureRecognizer gesture = new TapGestureRecognizer();
 
            gesture.Tapped += TapGestureRecognizer_gallery_TappedAsync;
 
            TapGestureRecognizer gesture1 = new TapGestureRecognizer();
 
            gesture1.Tapped += TapGestureRecognizer_camera_TappedAsync;
 
            lbl_img_camera = new Label
            {
                Text = "Camera",
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            lbl_img_gallery = new Label
            {
                Text = "Gallery",
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            img_camera = new Image
            {
                HeightRequest = 70,
                WidthRequest = 70,
                Source = "camera.png",
                HorizontalOptions = LayoutOptions.Center,
 
            };
 
            img_camera.GestureRecognizers.Add(gesture1);
 
            img_gallery = new Image
            {
                HeightRequest = 70,
                WidthRequest = 70,
                Source = "galle.png",
                HorizontalOptions = LayoutOptions.CenterAndExpand,
            };
            img_gallery.GestureRecognizers.Add(gesture);
 
            stk_upld = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Spacing = 40,
                Children = { img_camera, img_gallery }
            };
 
            img_main_upld = new Image
            {
                HeightRequest = 200,
                WidthRequest = 200,
                Source = "",
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            stk_upld_txt = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(0, 0, 0, 10),
                Spacing = 70,
                Children = { lbl_img_camera ,lbl_img_gallery}
            };
            upload.Clicked += async (sender, args) =>
            {
 
                await CrossMedia.Current.Initialize();
 
                var path = await CrossMedia.Current.PickPhotoAsync();
                try
                {
                    var a = path.Path;
                }
                catch {
                    await DisplayAlert("File Location", path.Path, "OK");
                }
            };
            submit.Clicked += Submit_ClickedAsync;
            stk1 = new StackLayout
            {
                Padding = new Thickness(0,10,0,0),
                Orientation = StackOrientation.Horizontal,
                Children = { text_label }
            };
            // The photo preview is left out here; the pick handlers add it once an image exists.
            main_stk = new StackLayout
            {
                Padding = new Thickness(15,10,15,0),
                Children = { name, stkage, gender, email, mobile, stk1, stk_upld, stk_upld_txt, submit }
            };
 
            
            scr = new ScrollView
            {
                BackgroundColor = Color.White,
                Margin = new Thickness(10, 10, 10, 10),
                Padding = new Thickness(15, 15, 15, 15),
                Content = main_stk
            };
            Content = scr;
        }
 
        private async void Mobile_UnfocusedAsync(object sender, FocusEventArgs e)
        {
            // Null text counts as length 0, so an empty field fails too. The check counts
            // characters, not digits, so "98765 432" with a space is 10 long and passes, while
            // "98765" fails.
            var mobileLength = mobile.Text == null ? 0 : mobile.Text.Length;
            if(mobileLength>10 || mobileLength < 10)
            {
                await DisplayAlert("Error", "Please enter 10-digit mobile number", "Ok");
                // Focus goes back to the field after the alert so the number can be corrected at
                // once.
                mobile.Focus();
            }
        }
 
        private async void TapGestureRecognizer_camera_TappedAsync(object sender, EventArgs e)
        {
 
            await CrossMedia.Current.Initialize();
 
            if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
            {
                await DisplayAlert("No Camera", ":( No camera avaialble.", "OK");
                return;
            }
 
            // Cropping is offered and the capture is also saved to the device album; only the
            // returned file's path is used by the rest of the form.
            var file = await CrossMedia.Current.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions
            {
                Directory = "Sample",
                Name = "test.jpg",
                AllowCropping = true,
                SaveToAlbum = true,
            });
            try
            {
                // If file is null, reading file.Path throws before anything is assigned, and the
                // empty catch leaves the form, img_Source and byte_pic as they were.
                img_Source = file.Path;
                byte_pic = DependencyService.Get<iMyInterface>().ToByteArray(file.Path);
                img_main_upld.Source = img_Source;
                // A new scroll view and stack replace the page content so the preview sits between
                // the option labels and Submit. Storing it in scr is what lets a failed send
                // restore this layout.
                scr = new ScrollView();
                scr.Content = new StackLayout
                {
                    BackgroundColor=Color.White,
                    Padding = new Thickness(15, 15, 15, 15),
                    Margin = new Thickness(10, 10, 10, 10),
                    Children = { name, stkage, gender, email, mobile, stk1, stk_upld, stk_upld_txt, img_main_upld, submit }
                };
                Content = scr;
            }
            catch { }
        }
 
 
        private async void TapGestureRecognizer_gallery_TappedAsync(object sender, EventArgs e)
        {
 
            // From here the gallery handler repeats the camera handler's steps, including its null
            // handling through the empty catch.
            var file = await CrossMedia.Current.PickPhotoAsync();
            try
            {
                img_Source = file.Path;
                byte_pic = DependencyService.Get<iMyInterface>().ToByteArray(file.Path);
                img_main_upld.Source = img_Source;
                scr = new ScrollView();
                scr.Content = new StackLayout
                {
                    BackgroundColor = Color.White,
                    Padding = new Thickness(15, 15, 15, 15),
                    Margin = new Thickness(10, 10, 10, 10),
                    Children = { name, stkage, gender, email, mobile, stk1, stk_upld, stk_upld_txt, img_main_upld, submit }
                };
                Content = scr;
            }
            catch { }
        }
         
        private void root()
        {
            // Pushes a new Cart page onto this page's navigation stack.
            Navigation.PushAsync(new Cart());
        }
        private async void Submit_ClickedAsync(object sender, EventArgs e)
        {
            // The spinner is built on every click but shown only when every check below passes.
            ActivityIndicator indi = new ActivityIndicator { HorizontalOptions = LayoutOptions.CenterAndExpand, Color = Color.DarkOrange, IsVisible = true, IsRunning = true, BackgroundColor = Color.Transparent, };
            // The checks run in this order and only the first failing one is reported. Only null
            // and "" are rejected, so text made of spaces passes.
            if (name.Text == "" || name.Text == null)
            {
                await DisplayAlert("Error", "Please enter Name", "Ok");
            }
            else if (string.IsNullOrEmpty(mobile.Text))
            {
                await DisplayAlert("Error", "Please enter mobile number", "Ok");
            }
            else if (string.IsNullOrEmpty(email.Text))
            {
                await DisplayAlert("Error", "Please enter email", "Ok");
            }
            else if (string.IsNullOrEmpty(age_entry.Text))
            {
                await DisplayAlert("Error", "Please enter age", "Ok");
            }
            else if (string.IsNullOrEmpty(img_Source))
            {
                // Reached when neither the camera nor the gallery handler has set img_Source.
                await DisplayAlert("Error", "Please upload an image", "Ok");

            }
           else
            { 
                // Replaces the whole form with the spinner. The form comes back only when the
                // upload cannot be sent, because both replies of the server leave this page.
                Content = indi;
      
                // Called without await, so this handler returns at once while the upload runs and
                // later changes the page itself.
                UploadDataAsync();
            }
        }
        private async void UploadDataAsync()
        {
            // The platform service shrinks the photo to a 400 by 400 request; these smaller bytes,
            // not byte_pic, become the request body.
            var imgSmall = DependencyService.Get<iMyInterface>().ResizeImage(byte_pic, 400, 400);
           
            var client = new HttpClient();
            var byteArray = Encoding.UTF8.GetBytes(string.Format("{0}:{1}", "API_USER_PLACEHOLDER", "API_PASSWORD_PLACEHOLDER"));
            // Basic authentication joins user and password with a colon, UTF-8 encodes the result
            // and Base64 encodes that, and the header goes on every request from this client.
            client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", Convert.ToBase64String(byteArray));

            // The stamp joins year, month, day, minute, second and millisecond with no padding or
            // separators and leaves out the hour. For example, minute 4, second 9 and millisecond
            // 12 end the name in "4912".
            this.new_filename_photo = "" + "PhotoMem-" + DateTime.Now.Date.Year.ToString() + DateTime.Now.Date.Month.ToString() + DateTime.Now.Date.Day.ToString() + DateTime.Now.Minute.ToString() + DateTime.Now.Second.ToString() + DateTime.Now.Millisecond.ToString() + "";
            
           // Tilde-separated fields in this order: name, photo file name, age unit index, age,
           // email, mobile, mobile. The age unit index follows the age_picker items: 0 years, 1
           // months, 2 days. Each typed field is escaped for the URL path, which leaves "~" as it
           // is, so a "~" typed into any entry still adds an extra field.
           string js= "" + Uri.EscapeDataString(name.Text) + "~" +
                "" + new_filename_photo + "~" +
                "" + age_picker.SelectedIndex.ToString()+ "~" +
                "" + Uri.EscapeDataString(age_entry.Text) + "~" +
                "" + Uri.EscapeDataString(email.Text) + "~" +
                "" + Uri.EscapeDataString(mobile.Text) + "~" +
                "" + Uri.EscapeDataString(mobile.Text);

            // The leading "~" puts an empty field before the name, so the path text starts with a
            // separator.
            var jsoninsert = "~"+js;
               jsoninsert = jsoninsert.Replace(".", "dot");

                 var encoded_insert = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(jsoninsert));
             // The whole field string becomes the tail of the request path, while the resized
             // photo bytes travel separately as the body.
             var uri = "https://prescriptions-cms.example/api/polo/Post_UpdPicProfile/" + jsoninsert;

            // The body carries the raw image bytes and nothing else.
            var content = new ByteArrayContent(imgSmall);
                HttpResponseMessage resp;
                try
                {
                    resp = await client.PostAsync(uri, content);
                }
                catch (Exception)
                {
                    // A lost network or a timeout: the form comes back for another try.
                    await DisplayAlert("Error", "An Error Occured. Please try again later.", "OK");
                    Content = scr;
                    return;
                }

                // Any 2xx status counts as success; every other status falls to the error branch.
                if (resp.IsSuccessStatusCode)
            {
                 await DisplayAlert("Alert", "Your prescription has been submitted successfully. ", "OK");

                   // Replaces the app's root page with a new MasterBasePage built with "1", which
                   // drops this page and the navigation stack beneath it.
                   Application.Current.MainPage = new MasterBasePage("1");


            }
            else
            {
                await DisplayAlert("Error", "An Error Occured. Please try again later.", "OK");
                // This branch also leaves the page, so the typed fields and the chosen photo are
                // not kept for another try.
                Application.Current.MainPage =  new MasterBasePage("1");
            }
        }
    }
}
