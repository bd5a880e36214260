/*
 * Shows a feedback form where the user picks a sample date no later than today and a home or
 * center collection, then opens the matching web feedback page. The page's query string joins the
 * stored user name and the picked date with ~. The user name is read once, in the constructor,
 * from tb_local_user in Polo.db3 through the iMyInterface dependency service. On iOS the page
 * opens in the external browser; on other platforms a WebView replaces this page's content.
 */
using System;
using System.Linq;
using Plugin.Connectivity;
using Plugin.Share;
using Xamarin.Forms;

namespace Calvatro.Polo
{
    public class feedback_online : ContentPage
    {
        Label lbl_heading;
        Label lbl_cond;
        string user_name;
        ProgressBar progress;
        WebView browser;
        DatePicker date_picker;
        Picker feedback_type_picker;
        Button btn_proceed;
        StackLayout stk;
        string url;
        public feedback_online()
        {
            Title = "Feedback";
            BackgroundColor = Color.FromHex("#efeeed");

            lbl_heading = new Label { Text = "Date of Sample", HorizontalOptions = LayoutOptions.StartAndExpand, FontSize = 17 };

            // MaximumDate of today rules out future sample dates; the picker starts on today's
            // date.
            date_picker = new DatePicker { HorizontalOptions = LayoutOptions.FillAndExpand, MaximumDate = DateTime.Today };
           
            // No SelectedIndex is set, so SelectedItem starts empty and the proceed handler's last
            // branch asks the user to choose.
            feedback_type_picker = new Picker { Title= "Home or Center Collection", HorizontalOptions = LayoutOptions.FillAndExpand, };
            feedback_type_picker.Items.Add("Home Collection");
            feedback_type_picker.Items.Add("Center Collection");

            btn_proceed = new Button { Text = "Proceed", HorizontalOptions = LayoutOptions.FillAndExpand, TextColor = Color.White, BackgroundColor = Color.FromHex("#f0ad4e") };
            btn_proceed.Clicked += Btn_proceed_ClickedAsync;

            stk = new StackLayout { Padding = new Thickness(10, 10, 10, 10), BackgroundColor = Color.White, Margin = new Thickness(10, 10, 10, 0), 
                 Orientation=StackOrientation.Vertical, Children = { lbl_heading, date_picker,feedback_type_picker,btn_proceed } };
            // Must run before Proceed can be used, since both feedback URLs embed user_name; if no
            // data row is found, user_name stays null.
            GetUserName();
            Content = stk;
        }

       

        /// <summary>
        /// Checks connectivity first, then builds the URL for the chosen collection type. The date
        /// is appended with DateTime.ToString(), so its text follows the device culture and
        /// includes the midnight time part.
        /// </summary>
        private async void Btn_proceed_ClickedAsync(object sender, EventArgs e)
        {
            if (CrossConnectivity.Current.IsConnected)
            {

                if (feedback_type_picker.SelectedItem == "Home Collection")
                {
                    url = "https://lab.example/app/Home_Collection_FeedBack.aspx?wid=" + user_name + "~"+ date_picker.Date.ToString();
                    // iOS hands the URL to the system browser, and this page stays as it is.
                    if (Device.OS == TargetPlatform.iOS)
                    {
                        await CrossShare.Current.OpenBrowser(url);
                    }
                    else
                    {
                        browser = new WebView
                        {
                            Source = url,
                            VerticalOptions = LayoutOptions.FillAndExpand
                        };
                        // On other platforms the form is replaced by the web view and the title
                        // names the feedback kind.
                        Content = browser;
                        Title = "Feedback For Home Collection";
                        new ScrollView { Content = browser };
                    }
                }
                else if (feedback_type_picker.SelectedItem == "Center Collection")
                {
                    url = "https://lab.example/app/Center_Collection_FeedBack.aspx?wid=" + user_name + "~" + date_picker.Date.ToString();
                    if (Device.OS == TargetPlatform.iOS)
                    {
                        await CrossShare.Current.OpenBrowser(url);
                    }
                    else
                    {
                        browser = new WebView
                        {
                            Source = url,
                            VerticalOptions = LayoutOptions.FillAndExpand
                        };
                        Content = browser;
                        Title = "Feedback For Center Collection";
                        new ScrollView { Content = browser };
                    }
                }
                else
                {
                    await DisplayAlert("Error", "Please select Center or Home Collection", "Ok"); 
                }
            }
            else
            {
                await DisplayAlert("Internet Error", "Please try after some time. Make sure that you have active internet", "Ok");
            }
        }
        /// <summary>
        /// Rows are split on ~R~ and cells on #C#, and row 0 is the header of column names. The
        /// loop skips the header and the text after the final ~R~, and it takes the cell under the
        /// column named Name, so with several rows the last one wins. For example,
        /// Id#C#Name#C#~R~5#C#X#C#~R~ splits into three rows; only row 1 is read, Name sits at
        /// index 1, and user_name becomes X. If no column is named Name, index 0 is used.
        /// </summary>
        private void GetUserName()
        {
            iMyInterface propertyInterface = DependencyService.Get<iMyInterface>();
            string qry = "0";
            int index_name = 0;
            qry = "Select * from tb_local_user";
            var data = propertyInterface.db_data_reader_with_column("Polo.db3", qry);
            var splitter = new string[] { "~R~" };
            var row = data.Split(splitter, StringSplitOptions.None);
            var cols = row[0].Split(new string[] { "#C#" }, StringSplitOptions.None);
            for (int i = 1; i < row.Length - 1; i++)
            {
                var cols1 = row[i].Split(new string[] { "#C#" }, StringSplitOptions.None);
                for (int j = 0; j < cols.Length - 1; j++)
                {
                    if (cols[j] == "Id")
                    {
                        qry = "1";
                    }
                    if (cols[j] == "Name")
                    {
                        index_name = j;
                    }
                }
                user_name = cols1[index_name];
            }
        }
        async void BrowserLinkAsync()
        {
            var url = "http://lab.example/app/Home_Collection";
            if (Device.OS == TargetPlatform.iOS)
            {
                await CrossShare.Current.OpenBrowser(url);
            }
            else
            {
                browser = new WebView
                {
                    Source = url,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                Content = browser;
                Title = "Feedback";
                new ScrollView { Content = browser };
            }
        }
        
        private void Browser_Navigated(object sender, WebNavigatedEventArgs e)
        {
            Title = "Feedback";
            new ScrollView { Content = browser };
        }

        private void Browser_Navigating(object sender, WebNavigatingEventArgs e)
        {
            var loading = new ActivityIndicator { HorizontalOptions = LayoutOptions.CenterAndExpand, Color = Color.Black, IsVisible = true, IsRunning = true };
            Content = loading;
            Title = "Wait";
        }
    }
}
