/*
 * Lets the user pick a city for the value passed in. The page loads all cities from the web
 * service and lists them with a search box. Choosing a city opens Add_Sch with the value and the
 * chosen city name. Test_Cond shows a spinner while the request runs and fills the list when the
 * reply arrives. Get_Data parses the reply and also stores it in lst_data_main, which the search
 * filter reads.
 */
using System;

using Xamarin.Forms;

using System.Net.Http;
using System.Net.Http.Headers;
using System.Collections.Generic;
using System.Linq;
using Calvatro.myViewCells;

namespace Calvatro.IxteZo
{
    public class select_city_sch : ContentPage
    {
        /// <summary>
        /// One list row: Id holds the city id, and Test holds the city name that is shown and
        /// searched.
        /// </summary>
        public class list_data
        {
            public string Id { get; set; }
            public string Test { get; set; }
        }
        /// <summary>
        /// The last parsed city list. Search filters this list rather than the current ItemsSource,
        /// so clearing the search brings back every city.
        /// </summary>
        List<list_data> lst_data_main = new List<list_data>();

        ScrollView scr;
        ListView lv_List;
        string mydate;
        Entry entSearch;
        public select_city_sch(string value)
        {
            mydate = value;
            
            // Replaces the content with a spinner. Test_Cond puts the list and search entry built
            // below on screen when the reply arrives, so both must exist by then.
            Test_Cond(mydate);
            Title = "Select City";
            BackgroundColor = Color.FromHex("#efeeed");
            Padding = new Thickness(10, 10, 10, 10);
            var labelStyle = new Style(typeof(Label))
            {
                Setters =
                    {
                        new Setter { Property = Label.FontFamilyProperty,
                         Value = Device.OnPlatform("Raleway","Raleway.ttf#Raleway",null) },
                        new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) },
                        new Setter { Property = Label.TextColorProperty, Value = Color.White }

                    }
            };

            var source = new DataTemplate(typeof(select_city_cell));
            lv_List = new ListView
            {
                ItemsSource = Get_Data(""),
                ItemTemplate = source,
                SeparatorColor = Color.FromHex("#ddd"),
                HasUnevenRows = true

            };

            entSearch = new Entry
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = Color.FromHex("#0076be"),
                BackgroundColor = Color.White,
                Placeholder = "Search by city name",
                HorizontalTextAlignment = TextAlignment.Center,
                PlaceholderColor = Color.Gray
            };
            entSearch.TextChanged += EntSearch_TextChanged;

            lv_List.ItemSelected += async (sender, e) =>
            {
                // Resetting SelectedItem below raises this event again with null, which returns
                // here.
                if (e.SelectedItem == null)
                    return;
                var itemTapped = (list_data)e.SelectedItem;
                // The chosen city's name, not its id, is passed on, and the new page becomes the
                // root of a new navigation stack.
                Application.Current.MainPage = new NavigationPage(new Add_Sch(mydate, itemTapped.Test));

                ((ListView)sender).SelectedItem = null;


            };

        }

        void EntSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Case-insensitive substring match on the city name; for example, "del" matches "New
            // Delhi". An empty search text matches every city.
            lv_List.ItemsSource =
                            lst_data_main.Where(x => x.Test.ToLower().Contains(entSearch.Text.ToLower()));
        }

        private async void Test_Cond(string value)
        {
            var load_inc = new ActivityIndicator { HorizontalOptions = LayoutOptions.CenterAndExpand, Color = Color.Black, IsVisible = true, IsRunning = true };
            this.Content = load_inc;
            this.Title = "Wait";


            string serv1 = "Tb_City_Select_All_ffs_App";

            var serv = new clWebService();
            var task = serv.GetRest_Async_Main("GetData_novar", serv1);
            string data = await task;
            // PadRight(3) lets replies shorter than three characters be compared without Substring
            // throwing. Characters at index 1 and 2 select the case: "IE" is a transport error
            // whose message follows the first '~', and "Fa" is a failure.
            if (data.PadRight(3).Substring(1, 2) == "IE")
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
            else if (data.PadRight(3).Substring(1, 2) == "Fa")
            {
                await DisplayAlert("Error", "Please try after some time. Error Text:" + data, "Ok");
            }
            else
            {
                // Only a reply containing "$$$$" counts as data. The marker is removed before
                // parsing, so it cannot end up in a city name.
                if (data.Contains("$$$$"))
                {
                    data = data.Replace("$$$$", "");
                    scr = new ScrollView();

                    lv_List.ItemsSource = Get_Data(data);
                    var stk = new StackLayout
                    {
                        Children = { entSearch, lv_List }
                    };
                    scr.Content = stk;
                    this.Content = scr;

                }
                else
                {
                    await DisplayAlert("Error", "Sorry No Record Found", "Ok");
                    // With no data the page is left for MasterBasePage("1"); the error branches
                    // above leave the spinner showing.
                    Application.Current.MainPage = new MasterBasePage("1");
                }
            }
        }

        public List<list_data> Get_Data(string data)
        {
            List<list_data> misc = new List<list_data>();

            string[] recs = data.Split(new string[] { "~R~" }, StringSplitOptions.None);
            string[] reccol = recs[0].Split(new string[] { "#C#" }, StringSplitOptions.None);
            int id_No = 0;
            int city_no = 0;
            // The bound skips the empty piece after the header's final "#C#". A missing Id or City
            // header falls back to column 0.
            for (int idx = 0; idx < reccol.Length - 1; idx++)
            {

                if (reccol[idx] == "Id")
                {
                    id_No = idx;
                }
                else if (reccol[idx] == "City")
                {
                    city_no = idx;
                }

            }


            // Rows run from index 1 to the piece before the last, which is the empty text after
            // the final "~R~".
            for (int idx1 = 1; idx1 < recs.Length - 1; idx1++)
            {
                string[] reccol2 = recs[idx1].Split(new string[] { "#C#" }, StringSplitOptions.None);
                // Removes the two-character texts backslash-n and backslash-r from names, not real
                // line-break characters.
                misc.Add(new list_data { Id = reccol2[id_No], Test = reccol2[city_no].Replace("\\n","").Replace("\\r", "") });

            }
            // Stored so the search filter works on the latest list.
            lst_data_main = misc;
            return misc;
        }


    }
}
