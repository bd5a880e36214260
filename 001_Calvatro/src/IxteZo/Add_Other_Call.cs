/*
 * Provides a form for recording a call on a doctor: the user picks a city, a doctor, an optional
 * joint-call employee and a call type, then writes a description. The constructor reads the local
 * user record and fills the entries from the values it is given. Focusing the city, doctor or
 * joint entry opens a modal selection page. Submitting validates the fields, swaps the form for a
 * spinner, takes a GPS fix and posts one tilde-joined record to a web API with Basic
 * authentication. Success or a missing location moves the app to Add_call_Outside, while a failed
 * post or disabled location services restore the form.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using Calvatro.myClasses;
using Calvatro.IxteZo;
using Newtonsoft.Json.Linq;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Xamarin.Forms;

namespace Calvatro.IxteZo
{
    public class Add_Other_Call : ContentPage
    {
        SoftKeyboardDisabledEntry picker_select_doc, entry_city;
        Picker picker_city;
        Editor editor_desc;
        Picker picker_call_type;
        SoftKeyboardDisabledEntry entry_joint_name;
        Button btn_submit;
        Label lbl_slider_txt;
        String user_id, user_mob, user_email, user_name, str_joint, last_page_value,city_nm,val,cityid,doctor_id;
        StackLayout stk1, stk;


        /// <summary>
        /// doc, city, city_id and docId seed the visible entries and the ids that are later posted.
        /// An empty city shows the "Select City" prompt and keeps the doctor entry hidden, so a
        /// doctor can only be picked once a city is known.
        /// </summary>
        public Add_Other_Call(string doc,string city,string city_id,string docId, string jointname)
        {
            // GetUserData runs first so user_id and user_email are set before any submit.
            GetUserData();
            city_nm = city;
            cityid = city_id;
            doctor_id = docId;
            Title = "Add Call";
            BackgroundColor = Color.FromHex("#efeeed");
            Padding = new Thickness(10, 10, 10, 10);
            entry_city = new SoftKeyboardDisabledEntry
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Keyboard = Keyboard.Plain,
                TextColor = Color.LightGray
            };

            entry_city.Focused += Entry_city_FocusedAsync;

            picker_select_doc = new SoftKeyboardDisabledEntry
            {
                TextColor = Color.LightGray,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Keyboard = Keyboard.Plain,
                IsVisible = false
            };


            picker_select_doc.Focused += Picker_select_doc_FocusedAsync;

            // Only "" is tested, so a null city takes the else branch: the doctor entry becomes
            // visible and the city text is null.
            if (city == "")
            {
                entry_city.Text = "Select City";
            }
            else
            {
                entry_city.Text = city;
                picker_select_doc.IsVisible = true;
            }
            if (doc == "")
            {
                picker_select_doc.Text = "Select Doctor";
            }
            else
            {
                picker_select_doc.Text = doc;
            }
            

            editor_desc = new Editor
            {
                HeightRequest = 80,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };

            // SelectedItem stays null until one of these two items is picked, which the submit
            // check relies on.
            picker_call_type = new Picker
            {
                Title = "Select Call Type",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = Color.LightGray
            };
            picker_call_type.Items.Add("New Call");
            picker_call_type.Items.Add("Follow Up");

            entry_joint_name = new SoftKeyboardDisabledEntry
            {
                Placeholder = "Joint Call (optional)",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = Color.LightGray
            };
            entry_joint_name.Focused += Entry_joint_name_FocusedAsync;

            btn_submit = new Button
            {
                BackgroundColor = Color.FromHex("#f0ad4e"),
                Text = "Submit",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = Color.White,
            };
            btn_submit.Clicked += Btn_submit_ClickedAsync;

            stk1 = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 5,
                Padding = new Thickness(7, 7, 7, 7),
                Margin = new Thickness(5, 5, 5, 5),
                BackgroundColor = Color.White,
                Orientation = StackOrientation.Vertical,
            };
            
            stk1.Children.Add(entry_city);
            stk1.Children.Add(picker_select_doc);
            stk1.Children.Add(entry_joint_name);
            stk1.Children.Add(picker_call_type);
            stk1.Children.Add(editor_desc);
            stk1.Children.Add(btn_submit);
            // Any joint name passed in, even an empty one, becomes the entry text; empty text is
            // later treated as no joint call.
            if(jointname != null || jointname != "")
            {
                entry_joint_name.Text = jointname;
            }
            StackLayout stk = new StackLayout();
            stk.Children.Add(stk1);
            Content = stk;

        }

        /// <summary>
        /// Passes the current city id, city name, doctor text and doctor id to the employee picker.
        /// </summary>
        private async void Entry_joint_name_FocusedAsync(object sender, FocusEventArgs e)
        {
            
            await Navigation.PushModalAsync(new select_employee_all2(cityid, city_nm, picker_select_doc.Text,doctor_id));
        }

        /// <summary>
        /// Focus, not a tap, triggers the modal, so another picker page is pushed each time the
        /// entry gains focus.
        /// </summary>
        private async void Entry_city_FocusedAsync(object sender, FocusEventArgs e)
        {
            await Navigation.PushModalAsync(new select_city(""));
        }

        /// <summary>
        /// The doctor picker gets the city name and id stored by the constructor.
        /// </summary>
        private async void Picker_select_doc_FocusedAsync(object sender, FocusEventArgs e)
        {
            await Navigation.PushModalAsync(new select_doc2(city_nm,cityid));
        }

        /// <summary>
        /// Checks run in the order doctor, description, call type, and only the first failure is
        /// reported. "Select Doctor" is the prompt text, so it counts as no doctor.
        /// </summary>
        private async void Btn_submit_ClickedAsync(object sender, EventArgs e)
        {

            if(picker_select_doc.Text == null || picker_select_doc.Text == "Select Doctor")
            {
                await DisplayAlert("Error", "Please select a doctor", "Ok");
            }
            else if(editor_desc.Text == null || editor_desc.Text == "")
            {
                await DisplayAlert("Error", "Description cannot be blank", "Ok");
            }
            else if (picker_call_type == null || picker_call_type.SelectedItem == null )
            {
                await DisplayAlert("Error", "Please select call type", "Ok");
            }
            else
            {
                // The spinner replaces the form while the location fix and the post run; each
                // failure path that stays on this page puts stk1 back as Content.
                ActivityIndicator ac = new ActivityIndicator
                {
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    Color = Color.Black,
                    IsVisible = true,
                    IsRunning = true
                };
                Content = ac;
                Title = "Wait";
                String post_data = "";
                HttpClient client = new HttpClient();
                // Basic authentication: "user:password" is UTF-8 encoded, then Base64 encoded, and
                // sent in the Authorization header of each request from this client.
                var authToken = string.Format("{0}:{1}", "<API_USER>", "<API_PASSWORD>");
                var authValue = System.Convert.ToBase64String(Encoding.UTF8.GetBytes(authToken));
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", authValue);
                var locator = CrossGeolocator.Current;
                // DesiredAccuracy is in metres, so a fix within about 50 m is requested.
                locator.DesiredAccuracy = 50;
                if (locator.IsGeolocationEnabled)
                {


                    // No fix in time (or no permission) throws: it is taken as no position, below.
                    Position position = null;
                    // Waits up to 20 seconds for a fix.
                    try { position = await Plugin.Geolocator.CrossGeolocator.Current.GetPositionAsync(TimeSpan.FromSeconds(20)); }
                    catch (Exception) { }
                    if(position != null)
                    {
                        // The placeholder string is also tested, so an entry showing it counts as
                        // no joint call, as do null and empty text.
                        if (entry_joint_name.Text == null || entry_joint_name.Text == "Joint Call (optional)" || entry_joint_name.Text == "")
                        {
                            str_joint = "No";
                        }
                        else
                        {
                            str_joint = "Yes";
                        }
                        // Fields are positional and joined by "~" in this order: a leading 0, user
                        // id, date as dd-MM-yyyy, 12-hour time with AM/PM, description, call type,
                        // latitude, longitude, Yes/No joint flag, joint name, city id, email,
                        // doctor name, email again and doctor id. For example, a call at 3:05 in
                        // the afternoon gives the time field "03:05 PM".
                        post_data = "0~" + user_id + "~" + DateTime.Now.ToString("dd-MM-yyyy") + "~" + DateTime.Now.ToString("hh:mm tt") + "~" + editor_desc.Text + "~" + picker_call_type.SelectedItem?.ToString() + "~" + position.Latitude.ToString() + "~" + position.Longitude.ToString() + "~" + str_joint + "~" + entry_joint_name.Text + "~" + cityid + "~" + user_email + "~" + picker_select_doc.Text + "~"+user_email+"~"+ doctor_id;
                        // The procedure name is prefixed as the first "~" field of the body.
                        String weburl = "Tb_Call_Details_ffs_Insert_App~" + post_data;

                        // Every "." in the whole body becomes "dot", including decimal points and
                        // the dots in email addresses: a latitude of 12.5 is sent as "12dot5".
                        weburl = weburl.Replace(".", "dot");

                        var uri = "https://callservice.example/api/data/Post_Multiple_Data_15/Tb_Call_Details_ffs_Insert_App";
                        // The body is sent as plain-text StringContent, not as JSON or form
                        // fields.
                        var stringContent = new StringContent(weburl);
                        // A lost network or a timeout throws: the post counts as failed, below.
                        HttpResponseMessage response = null;
                        try { response = await client.PostAsync(uri, stringContent); }
                        catch (Exception) { }
                        // Only a response with a success status counts; an exception leaves
                        // response null and takes the error path.
                        if (response != null && response.IsSuccessStatusCode)
                        {
                            await DisplayAlert("SUCCESS", "Call Added Successfully", "OK");
                            // On success the main page is replaced by a new NavigationPage rooted
                            // at Add_call_Outside, which drops this page.
                            Application.Current.MainPage = new NavigationPage(new Add_call_Outside());
                        }
                        else
                        {
                            Content = stk1;
                            Title = "Add Call";
                            await DisplayAlert("Error", "An error occured. Please try again later", "OK");
                        }
                    }
                    else
                    {
                       
                        await DisplayAlert("Alert", "Unable to get your location. Please enable location services and try again.", "Ok");
                        // Without a position nothing is posted, and the app moves to
                        // Add_call_Outside instead of returning to the form.
                        Application.Current.MainPage = new NavigationPage(new Add_call_Outside());
                    }

                }
                else
                {
                    // With location services off, the form is restored before the alert and no
                    // request is sent.
                    Content = stk1;
                    await DisplayAlert("Error", "Please enable location services and then try again after restarting the app.", "Ok");
                }

            }

        }
        /// <summary>
        /// Same parsing as in Add_Doc: rows are split by "~R~" and columns by "#C#", with the first
        /// row as headings. The last data row wins, and a missing heading falls back to column 0.
        /// </summary>
        private void GetUserData()
        {

            iMyInterface dbHelper = DependencyService.Get<iMyInterface>();
            String qry = "Select * from tb_local_user_ffs";
            var queryresult1 = dbHelper.db_data_reader_with_column("Polo.db3", qry);
            var arrReadData = queryresult1.Split(new string[] { "~R~" }, StringSplitOptions.None);
            String[] headings, values1;
            int id_index = 0, name_index = 0, email_index = 0, mob_index = 0;
            headings = arrReadData[0].Split(new string[] { "#C#" }, StringSplitOptions.None);
            for (int j = 1; j < arrReadData.Length - 1; j++)
            {
                values1 = arrReadData[j].Split(new string[] { "#C#" }, StringSplitOptions.None);

                for (int i = 0; i < headings.Length - 1; i++)
                {
                    if (headings[i] == "Id")
                    {
                        id_index = i;
                    }
                    else if (headings[i] == "Name")
                    {
                        name_index = i;
                    }
                    else if (headings[i] == "Email_Id")
                    {
                        email_index = i;
                    }
                    else if (headings[i] == "Phone_no")
                    {
                        mob_index = i;
                    }
                }
                user_id = values1[id_index];
                user_mob = values1[mob_index];
                user_email = values1[email_index];
                user_name = values1[name_index];
            }
        }



    }
}
