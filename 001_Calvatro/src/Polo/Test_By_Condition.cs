/*
 * Fetches a list of medical conditions from a web service, shows them in a list, and opens a
 * detail page for the tapped condition by its Id. The constructor starts the asynchronous load,
 * which puts a spinner on the page while the request runs, and then builds the list view with an
 * empty source. When the reply arrives, the load does one of two things. It may show an alert and
 * replace the app's main page with MasterBasePage. Otherwise it parses the reply with Get_Data
 * into list_data rows and swaps the spinner for the list inside a scroll view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Calvatro.myViewCells;
using System.Net.Http;

using Calvatro.Ivy;

using Newtonsoft.Json;

using System.Net.Http.Headers;

namespace Calvatro.Polo
{
    public class Test_By_Condition : ContentPage
    {
        private ScrollView scr;
        private ListView lv_List;

        /// <summary>
        /// One parsed row bound to the list's cells; icon_txt holds the first character of the
        /// condition name.
        /// </summary>
        public class list_data
        {
            public string Id { get; set; }
            public string Test { get; set; }
            public string icon_txt { get; set; }
        }

        public Test_By_Condition()
        {
            // Test_Cond runs synchronously only up to its first await, so the Title set next
            // normally replaces its "Wait" title, and lv_List below is assigned before the
            // continuation that fills it runs.
            Test_Cond();

            Title = "Medical Conditions";
            this.BackgroundColor = Color.FromHex("#efeeed");
            this.Padding = new Thickness(0, 1, 0, 1);
            Style st = new Style(typeof(Label));
            st.Setters.Add(new Setter() { Property = Label.FontFamilyProperty, Value = Device.OnPlatform("Raleway", "Raleway.ttf#Raleway", null) });
            st.Setters.Add(new Setter() { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Small, typeof(Label)) });
            st.Setters.Add(new Setter() { Property = Label.TextColorProperty, Value = Color.White });
    
            
            DataTemplate tp = new DataTemplate(typeof(Test_Cond_Cell));
            // Get_Data("") yields an empty list: "" splits into a single part, so neither of its
            // loops runs.
            lv_List = new ListView { ItemsSource = Get_Data(""), ItemTemplate = tp, SeparatorColor = Color.FromHex("#ddd"), HasUnevenRows = true };

            lv_List.ItemSelected += (sender, e) =>
             {
                 // Clearing SelectedItem below raises ItemSelected again with a null item; this
                 // return stops that second call.
                 if (e.SelectedItem == null)
                     return;
                 var data = (list_data)e.SelectedItem;
                 Navigation.PushAsync(new Test_cond_data(data.Id));

                 ((ListView)sender).SelectedItem = null;
             };
        }
        private async void Test_Cond()
        {
            var indi = new ActivityIndicator
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Color = Color.Black,
                IsVisible = true,
                IsRunning = true
            };
            Content = indi;
            Title = "Wait";
            string Url = "Tb_Condition_Select_All";

            clWebService ws = new clWebService();

            Task<string> tsk = ws.GetRest_Async_Main("GetData_novar", Url);
            string res = await tsk;


            // Error either no internet or error from server


            string err = res.Substring(1, 2);
            // The characters at positions 1 and 2 mark an error reply: "IE" for a failed request,
            // "Fa" for a failure whose whole text is shown to the user.
            if (err == "IE")
            {
                // The text after the first '~' is matched against the messages of a failed or
                // canceled HTTP send, which get the internet alert; any other text gets the
                // generic one.
                if (res.Split('~')[1] == "An error occurred while sending the request" || res.Split('~')[1] == "A task was canceled.")
                {
                    await DisplayAlert("Internet Error", "Please try after some time. Make sure that you have active internet", "Ok");
                    // Every failure path ends by replacing the whole main page with
                    // MasterBasePage("1"), which leaves this page.
                    Application.Current.MainPage = new MasterBasePage("1");
                }
                else
                {
                    await DisplayAlert("Error", "Please try after some time", "Ok");
                    Application.Current.MainPage = new MasterBasePage("1");
                }
            }
            else if (err == "Fa")
            {

                await DisplayAlert("Error", "Please try after some time. Error Text:" + res, "Ok");
                Application.Current.MainPage = new MasterBasePage("1");
            }
            else
            {

                // A reply with data carries the "$$$$" marker, which must be stripped before
                // parsing; a reply without it counts as having no conditions.
                if (res.Contains("$$$$"))
                {
                    res = res.Replace("$$$$", "");
                    scr = new ScrollView();
                    lv_List.ItemsSource = Get_Data(res);
                    var wrp = new StackLayout { Children = { lv_List } };
                    scr.Content = wrp;
                    Content = scr;
                }
                else
                {
                    await DisplayAlert("Error", "Sorry No Conditions Found", "Ok");
                    Application.Current.MainPage = new MasterBasePage("1");
                }
            }

        }

        private void root()
        {
            Navigation.PushAsync(new Cart());
        }


        public List<list_data> Get_Data(string data)
        {
            List<list_data> list = new List<list_data>();

            // "~R~" separates rows, and the first part is the header of column names.
            string[] res = data.Split(new string[] { "~R~" }, StringSplitOptions.None);
            string[] cols = res[0].Split(new string[] { "#C#" }, StringSplitOptions.None);

            int Idx_Id = 0;
            int Idx_Test = 0;

            // The last header part is skipped because the header also ends with "#C#" and leaves
            // an empty trailing part; a column missing from the header leaves its index at 0, the
            // first column.
            for (int i = 0; i < cols.Length - 1; i++)
            {
                if (cols[i] == "Id")
                { Idx_Id = i; }
                else if (cols[i] == "Condition_Name")
                { Idx_Test = i; }
            }

            // Rows run from 1 to Length-2. Every field, the last one too, ends with "#C#" (as the
            // server's tables do), for example "Id#C#Condition_Name#C#~R~5#C#Asthma#C#~R~", which
            // splits into three parts and yields one row, Id "5" and Test "Asthma".
            for (int i = 1; i < res.Length - 1; i++)
            {
                string[] data_inner = res[i].Split(new string[] { "#C#" }, StringSplitOptions.None);

                // Fields are read by their header position, so the server may send the columns in
                // any order.
                list.Add(new list_data { Id = data_inner[Idx_Id], Test = data_inner[Idx_Test], icon_txt = data_inner[Idx_Test].Substring(0, 1) });
            }
            return list;
        }



    }
}
