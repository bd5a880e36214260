/*
 * Shows a form for logging a call with a doctor, reads the signed-in user from a local database,
 * and posts the call together with the device's position. The constructor splits its
 * tilde-separated value into a visible city label and two hidden ids, wires focus handlers that
 * open modal selection pages, and starts a doctor lookup for the city without waiting for it.
 * Submitting checks the doctor, description and call type, then needs an available, enabled
 * geolocator and a position before it builds one tilde-joined record and posts it. After the
 * checks pass, every outcome, success or failure, replaces the main page with a new Add_call page.
 * GetUserData runs first in the constructor, because the posted record carries the user id and
 * email it fills.
 */
using Calvatro.myClasses;
using Plugin.Geolocator;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Xamarin.Forms;

namespace Calvatro.IxteZo
{
    public class Add_Today_Call : ContentPage
    {
        SoftKeyboardDisabledEntry picker_select_doc;
        /// <summary>
        /// The hidden labels hold ids taken from the constructor value; submit and the modal pages
        /// read their Text.
        /// </summary>
        Label lbl_city, lbl_hidden_Schedule_ffs_Id, lbl_hidden_City_ffs_Id;
        SoftKeyboardDisabledEntry picker_city, entry_joint_name;
        Editor editor_desc;
        Picker picker_call_type;
        Switch switch_joint_call;
        Label lbl_slider_txt;
        StackLayout stk1, stk;
        Button btn_submit;
        /// <summary>
        /// str_joint is set only during submit; doc_id is set only when the constructor receives a
        /// non-empty doc.
        /// </summary>
        string user_id, user_mob, user_email, user_name,str_joint,doc_id;
        /// <summary>
        /// The raw constructor value, kept so it can be handed unchanged to both modal selection
        /// pages.
        /// </summary>
        string last_page_value;

        /// <summary>
        /// value needs at least three tilde-separated parts, city name, schedule id and city id:
        /// "Pune~12~4" gives the label "Pune" and the hidden ids "12" and "4". With fewer parts,
        /// building the hidden labels throws.
        /// </summary>
        public Add_Today_Call(string value,string doc,string docId,string jointname)
        {
            
            // Runs before any control is built so the user fields are filled from the local table.
            GetUserData();
            last_page_value = value;

            Title = "Add Call";
            BackgroundColor = Color.FromHex("#efeeed");

            Padding = new Thickness(10, 10, 10, 10);

            lbl_city = new Label
            {
                Text = value.Split('~')[0].ToString(),
                HorizontalOptions = LayoutOptions.Start,
                FontSize = 20,
                TextColor = Color.FromHex("#5c92e8"),
                FontAttributes = FontAttributes.Bold,

            };

           
            lbl_hidden_Schedule_ffs_Id = new Label
            {
                Text = value.Split('~')[1].ToString(),
                IsVisible = false
          };
            lbl_hidden_City_ffs_Id = new Label
            {
                Text= value.Split('~')[2].ToString(),
                IsVisible = false
            };

            
            picker_select_doc = new SoftKeyboardDisabledEntry
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Keyboard = Keyboard.Plain,
                TextColor = Color.LightGray
            };
            // Focusing the entry opens the doctor selection page instead of accepting typed text.
            picker_select_doc.Focused += Picker_select_doc_FocusedAsync;
            // An empty doc leaves the text "Select Doctor", which submit treats as no choice. A
            // null doc takes the else branch and leaves Text null, which submit also rejects.
            if (doc == "") { picker_select_doc.Text = "Select Doctor"; } else { picker_select_doc.Text = doc; doc_id = docId; }
            
            editor_desc = new Editor()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 80,
            };

            picker_call_type = new Picker
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Title = "Select Call Type",
                TextColor = Color.LightGray
            };
            // Submit sends the selected item's text, so these strings are what the record carries.
            picker_call_type.Items.Add("New Call");
            picker_call_type.Items.Add("Follow Up");


            lbl_slider_txt = new Label
            {
                Text = "Joint Call : ",
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontSize=17
            };

            entry_joint_name = new SoftKeyboardDisabledEntry
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Placeholder = "Joint Call (optional)",
                TextColor = Color.LightGray
            };

            // Focusing opens the employee selection page, passing the city id, the raw value and
            // the current doctor text and id.
            entry_joint_name.Focused += Entry_joint_name_FocusedAsync;



            btn_submit = new Button
            {
                BackgroundColor = Color.FromHex("#f0ad4e"), Text = "Submit",
                HorizontalOptions=LayoutOptions.FillAndExpand,
                TextColor=Color.White
            };
            btn_submit.Clicked += Btn_submit_ClickedAsync;

            stk1 = new StackLayout
            {
                Spacing = 5,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(7, 7, 7, 7),
                Margin = new Thickness(5, 5, 5, 5),
                BackgroundColor = Color.White,
                Orientation = StackOrientation.Vertical,

                Children = {
                    lbl_hidden_Schedule_ffs_Id,lbl_hidden_City_ffs_Id,

                    lbl_city,picker_select_doc, entry_joint_name,
                    picker_call_type, editor_desc, btn_submit


            }
            };
            // This method is async void, so the constructor returns before the lookup ends, and
            // its alerts can appear after the page is shown.
            Get_Doc_By_Cities();
            // A passed joint name replaces the placeholder only when it is non-empty.
            if (jointname!= null && jointname != "")
                entry_joint_name.Text = jointname;
            stk = new StackLayout
            {
                Children = {
                    stk1
                }
            };
            
            Content = stk;
        }

        private async void Entry_joint_name_FocusedAsync(object sender, FocusEventArgs e)
        {
            await Navigation.PushModalAsync(new select_employee_all(lbl_hidden_City_ffs_Id.Text, last_page_value,picker_select_doc.Text,doc_id));
        }

        private async void Picker_select_doc_FocusedAsync(object sender, FocusEventArgs e)
        {
            await Navigation.PushModalAsync(new select_doc(lbl_hidden_City_ffs_Id.Text, last_page_value));
        }

        private async void Btn_submit_ClickedAsync(object sender, EventArgs e)
        {
           

            // The checks run in order and only the first failure is shown; the form stays as it
            // is.
            if (picker_select_doc.Text==null || picker_select_doc.Text == "Select Doctor")
            {
                await DisplayAlert("Error", "Please select a doctor", "Ok");
            }
            else if (editor_desc.Text==null || editor_desc.Text=="")
            {
                await DisplayAlert("Error", "Description cannot be blank", "Ok");
            }
            else if (picker_call_type== null || picker_call_type.SelectedItem == null)
            {
                await DisplayAlert("Error", "Please select call type", "Ok");
            }
            else
            {
                ActivityIndicator actIndicator = new ActivityIndicator
                {
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    Color = Color.Black,
                    IsVisible = true,
                    IsRunning = true
                };
                // The form is swapped for a spinner. Only the branch for unavailable location puts
                // stk1 back, and it does so before its alert.
                Content = actIndicator;
                Title = "Wait";
                string wr1 = "";
                HttpClient client = new HttpClient();

                string svcCredentials = string.Format("{0}:{1}", "<api-user>", "<api-password>");
                // The Basic authorization value is the user:password pair as UTF-8 bytes,
                // Base64-encoded.
                var base64Cred = Convert.ToBase64String(UTF8Encoding.UTF8.GetBytes(svcCredentials));
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", base64Cred);
                var locator = CrossGeolocator.Current;
                // Requested accuracy in metres for the position fix.
                locator.DesiredAccuracy = 50;

                if (locator.IsGeolocationAvailable && locator.IsGeolocationEnabled)
                {
                    // No fix in time (or no permission) throws: it is taken as no position, below.
                    Plugin.Geolocator.Abstractions.Position position = null;
                    // Waits up to 20 seconds for a fix.
                    try { position = await locator.GetPositionAsync(TimeSpan.FromSeconds(20)); }
                    catch (Exception) { }
                    if (position != null)
                    {

                        // The flag is "No" when the name is null, empty or equal to the
                        // placeholder text, and "Yes" otherwise.
                        if (entry_joint_name.Text == null || entry_joint_name.Text == "Joint Call (optional)" || entry_joint_name.Text == "")
                        {
                            str_joint = "No";

                        }
                        else
                        {
                            str_joint = "Yes";
                        }

                        // Field order is schedule id, user id, date as dd-MM-yyyy, 12-hour time
                        // with AM/PM, description, call type, latitude, longitude, joint flag,
                        // joint name, city id, user email, doctor text, user email again, doctor
                        // id.
                        wr1 = lbl_hidden_Schedule_ffs_Id.Text + "~" + user_id + "~"
                            + DateTime.Now.ToString("dd-MM-yyyy") + "~" + DateTime.Now.ToString("hh:mm tt") + "~" +
                            editor_desc.Text + "~" + picker_call_type.SelectedItem?.ToString() +
                            "~" + position.Latitude.ToString() + "~" + position.Longitude.ToString() + "~" + str_joint + "~" + entry_joint_name.Text +
                            "~" + lbl_hidden_City_ffs_Id.Text + "~" + user_email + "~" + picker_select_doc.Text + "~" + user_email + "~" + doc_id;


                        // The procedure name leads the payload, and the same name ends the URL.
                        string wr = "Tb_Call_Details_ffs_Insert_App~" + wr1;
                        // Replaces every dot in the whole payload, not only in the coordinates:
                        // latitude 18.52 becomes 18dot52, and the dots in the email become "dot"
                        // as well.
                        wr = wr.Replace(".", "dot");
                        string url1 = "https://cms.example/api/polo/" + "Post_Multiple_Data_15/" + "Tb_Call_Details_ffs_Insert_App";
                       
                       

                        var content1 = new StringContent(wr);


                        // A lost network or a timeout throws: the post counts as failed, below.
                        HttpResponseMessage response = null;
                        try { response = await client.PostAsync(url1, content1); }
                        catch (Exception) { }
                        // A thrown post leaves response null, so it gets the same error alert as a
                        // non-success status.
                        if (response != null && response.IsSuccessStatusCode)
                        {
                            

                            await DisplayAlert("SUCCESS", "Call Added Successfully", "OK");
                            Application.Current.MainPage = new NavigationPage(new Add_call());
                        }
                        else
                        {
                            await DisplayAlert("Error", "An error occured. Please try again later", "OK");
                            Application.Current.MainPage = new NavigationPage(new Add_call());
                        }

                    }
                    else
                    {

                        await DisplayAlert("Alert", "Unable to get your location. Please enable location services and try again.", "Ok");

                        Application.Current.MainPage = new NavigationPage(new Add_call());
                    }
                }
                else
                {
                    Content = stk1;

                    await DisplayAlert("Alert", "Please enable location services and try again.", "Ok");
                    Application.Current.MainPage = new NavigationPage(new Add_call());
                }
            }
          
        }

        /// <summary>
        /// Fills the user fields from the reader's text. Rows are split on "~R~" and columns on
        /// "#C#". Row 0 gives the column names, and each later row except the last is read. For
        /// "Id#C#Name#C#~R~7#C#A#C#~R~" the rows are the header, "7#C#A#C#" and "", so only j = 1
        /// runs and user_id becomes "7". If a column name is missing, its index stays 0 and the
        /// field gets the first column. With several data rows the last one wins. With none, the
        /// fields stay null.
        /// </summary>
        private void GetUserData()
        {
            var DL = DependencyService.Get<iMyInterface>();
            var qry = "Select * from tb_local_user_ffs";
            int iid = 0, iname = 0, iemail = 0, iphoneno = 0;
            string[] s2 = null;
            var data = DL.db_data_reader_with_column("Polo.db3", qry);
            string[] rows = data.Split(new[] { "~R~" }, StringSplitOptions.None);
            string[] cols;


            {
                cols = rows[0].Split(new[] { "#C#" }, StringSplitOptions.None);
                for (var j = 1; j < rows.Length - 1; j++)
                {
                    s2 = rows[j].Split(new[] { "#C#" }, StringSplitOptions.None);
                    // The last entry of cols is skipped, so a column at that position is never
                    // matched.
                    for (int c = 0; c < cols.Length - 1; c++)
                    {
                        if (cols[c] == "Id") { iid = c; }
                        else if (cols[c] == "Name") { iname = c; }
                        else if (cols[c] == "Email_Id") { iemail = c; }
                        else if (cols[c] == "Phone_no") { iphoneno = c; }

                    }
                    user_id = s2[iid];
                   
                    user_mob = s2[iphoneno];
                    user_email = s2[iemail];
                    user_name = s2[iname];

                }

            }
        }



        /// <summary>
        /// Asks the web service for the doctors of the hidden city id, then branches on the reply.
        /// </summary>
        private async void Get_Doc_By_Cities()
        {

            string wr = "Tb_Select_Doctors_ffs_By_City_App~" + lbl_hidden_City_ffs_Id.Text;
            var cs = new clWebService();
            var task = cs.GetRest_Async_Main("GetData_singlevar", wr);

            string wr1 = await task;
            string title, body;
            string status;

            // Padding to three characters keeps Substring from throwing on a short reply. status
            // is characters 1 and 2, so a reply starting "\"IE" gives "IE".
            status = wr1.PadRight(3).Substring(1, 2);
            if (status == "IE")
            {
                string[] ieParts = wr1.Split('~');
                // A reply whose second tilde part, with quotes trimmed, is the task-canceled
                // message gets the internet alert. Any other reply of this kind gets the generic
                // one.
                if (ieParts.Length > 1 && ieParts[1].Trim('"') == "A task was canceled.")
                {
                    title = "Internet Error";
                    body = "Please try after some time. Make sure that you have active internet";

                    await DisplayAlert(title, body, "Ok");
                }
                else
                {
                    title = "Error";
                    body = "Please try after some time";

                    await DisplayAlert(title, body, "Ok");

                }
            }
            else if (status == "Fa")
            {
                title = "Error";

                body = "Please try after some time. Error Text:" + wr1;

                await DisplayAlert(title, body, "Ok");
            }
            else if (wr1.Contains("$$$$"))
            {
                wr1 = wr1.Replace("$$$$", "");
                Get_Data1(wr1);
            }
            else
            {
                // When no marker is found, the alert is followed by replacing the main page, which
                // leaves this form.
                await DisplayAlert("Error", "Sorry No Record Found", "Ok");
                Application.Current.MainPage = new MasterBasePage("11");
            }



        }

        public void Get_Data1(string data)
        {
        }





    }
}
