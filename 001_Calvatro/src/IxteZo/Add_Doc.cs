/*
 * Shows a page for adding a doctor or client by loading a remote web form. The form's query string
 * carries the locally stored user's id, name, email and phone, plus the coordinates passed in. The
 * constructor stores the coordinates, adds a Home toolbar button and reads the user record before
 * the form address is built, so GetUserData must run before BrowserLinkAsync. On iOS the address
 * opens in the system browser, and elsewhere a WebView becomes the page content. With no network
 * connection only an alert is shown and no form is loaded.
 */
using System;
using System.Linq;
using System.Net.Http;
using Calvatro.myClasses;
using Plugin.Connectivity;
using Plugin.Share;
using Xamarin.Forms;

namespace Calvatro.IxteZo
{
    public class Add_Doc : ContentPage
    {
        Label lbl_heading;
        Label lbl_cond;
        WebView browser;
        ProgressBar progress;
        ToolbarItem new_tb;
        StackLayout stk;
        String user_id, user_mob, user_email, user_name;
        double latitude, longitude;

        /// <summary>
        /// lat and longt are kept as given and sent as the lat and long query values.
        /// </summary>
        public Add_Doc(double lat, double longt)
        {
            Title = "Add Doctor/Client";
            BackgroundColor = Color.FromHex("#efeeed");

            if (lat.ToString() == null || lat.ToString() == "")
            {
                
                DisplayAlert("Alert", "Unable to get your location. Please enable location services and try again.", "Ok");
                Application.Current.MainPage = new MasterBasePage("11");
            }
            latitude = lat;
            longitude = longt;
            new_tb = new ToolbarItem
            {
                Text = "Home",
                Priority = 1,
                Order = ToolbarItemOrder.Primary,
            };
            new_tb.Clicked += New_tb_Clicked;
            this.ToolbarItems.Add(new_tb);
            GetUserData();
            lbl_heading = new Label
            {
                Text = "Add Client",
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontAttributes = FontAttributes.Bold,
                FontSize = 20
            };
            stk = new StackLayout
            {
                BackgroundColor = Color.White,
                Padding = new Thickness(10, 10, 10, 10),
                Margin = new Thickness(10, 10, 10, 0),
                Orientation = StackOrientation.Vertical
            };
            stk.Children.Add(lbl_heading);
            if (CrossConnectivity.Current.IsConnected)
            {
                BrowserLinkAsync();

            }
            else
            {
                DisplayAlert("Internet Error", "Please try after some time. Make sure that you have active internet", "Ok");
            }
        }

        private void New_tb_Clicked(object sender, EventArgs e)
        {
            // Home replaces the whole main page with a fresh MasterBasePage instead of popping the
            // navigation stack.
            Application.Current.MainPage = new MasterBasePage("11");
        }


        /// <summary>
        /// Reads every row of tb_local_user_ffs through the platform database helper. The helper
        /// returns one string with rows split by "~R~" and columns by "#C#", and the first row
        /// holds the column names. Each data row overwrites the four user fields, so the last row
        /// read wins. With no data rows the fields stay null and appear as empty text in the form
        /// address.
        /// </summary>
        private void GetUserData()
        {
            iMyInterface dbHelper = DependencyService.Get<iMyInterface>();
            String qry = "Select * from tb_local_user_ffs";
            var queryresult1 = dbHelper.db_data_reader_with_column("Polo.db3", qry);
            var arrReadData = queryresult1.Split(new string[] { "~R~" }, StringSplitOptions.None);
            String[] headings, values1;
            // Indices default to 0, so a heading that is not found makes that field read the first
            // column.
            int id_index = 0, name_index = 0, email_index = 0, mob_index = 0;
            headings = arrReadData[0].Split(new string[] { "#C#" }, StringSplitOptions.None);
            // The loop stops one short of the final split element, so text after the last "~R~" is
            // not read as a row.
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

        private async void BrowserLinkAsync()
        {
            // Values go into the query string exactly as read, and the doubles are formatted by
            // ToString with the current culture.
            String url = "https://fieldforms.example/app/ffsdoc.aspx?usrname=" + user_name + "&usrid=" + user_id + "&usremail=" + user_email + "&usrmob=" + user_mob + "&long=" + longitude.ToString() + "&lat=" + latitude.ToString();
            // Device.OS picks the path: iOS hands the address to the system browser through
            // CrossShare and leaves this page's content as it was.
            if (Device.OS == TargetPlatform.iOS)
            {
                await CrossShare.Current.OpenBrowser(url);
            }
            else
            {
                progress = new ProgressBar()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    IsVisible = true,
                    Progress = 0.2
                };
                browser = new WebView()
                {
                    Source = url,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                // The WebView fills the page and loads the address once it is shown.
                Content = browser;
                this.Title = "Add Doctor/Client";
                new ScrollView { Content = browser };
            }
        }
    }

}
