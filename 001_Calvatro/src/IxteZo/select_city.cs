/*
 * Lists cities from the web service with a search box, and opens Add_Other_Call for the city
 * picked. The constructor starts Test_Cond, which shows a spinner, fetches all cities and checks
 * the two-character status. On success, Get_Data parses the reply into list_data rows, stores them
 * in lst_data_main, and the page shows the search entry above the list. EntSearch_TextChanged
 * filters lst_data_main, so search only sees rows from the most recent Get_Data call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calvatro.myViewCells;
using Xamarin.Forms;

namespace Calvatro.IxteZo
{
    public class select_city : ContentPage
    {
        Entry entSearch;
        private ScrollView scr;
        private ListView lv_List;

        /// <summary>
        /// One list row: Id holds the value from the "Id" column and Test the text from the "City"
        /// column, both kept as strings.
        /// </summary>
        public class list_data
        {
            public string Id { get; set; }
            public string Test { get; set; }
        }

        public select_city(string value)
        {
            Test_Cond(value);
            Title = "Select City";
            BackgroundColor = Color.FromHex("#efeeed");
            Padding = new Thickness(10, 10, 10, 10);
            Style labelStyle = new Style(typeof(Label))
            {
                Setters =
                        {
                            new Setter { Property = Label.FontFamilyProperty, Value = Device.OnPlatform("Raleway", @"Raleway.ttf#Raleway", null) },
                            new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) },
                            new Setter { Property = Label.TextColorProperty, Value = Color.White }
                        }
            };
            var dataTemplate = new DataTemplate(typeof(select_city_cell));
            // Get_Data("") returns an empty list, so the ListView starts with no rows until
            // Test_Cond fills it.
            lv_List = new ListView { ItemsSource = Get_Data(""), ItemTemplate = dataTemplate, SeparatorColor = Color.FromHex("#ddd"), HasUnevenRows = true };
            entSearch = new Entry { HorizontalOptions = LayoutOptions.FillAndExpand, TextColor = Color.FromHex("#0076be"), BackgroundColor = Color.White, Placeholder = "Search by city name", HorizontalTextAlignment = TextAlignment.Start, PlaceholderColor=Color.Gray };
            entSearch.TextChanged += EntSearch_TextChanged;
            lv_List.ItemSelected += async (sender, e) =>
            {
                // Setting SelectedItem to null below raises ItemSelected again with a null item,
                // and this check ends that second call.
                if (e.SelectedItem == null)
                    return;
                var selectedlist = (list_data)e.SelectedItem;
                // The city name and id go in as the second and third arguments; the other three
                // are empty strings.
                Application.Current.MainPage = new NavigationPage(new Add_Other_Call("",selectedlist.Test, selectedlist.Id, "", ""));                
                ((ListView)sender).SelectedItem = null;
            };
        }


        private void EntSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Matching is a case-insensitive substring test on the city name, so "AR" matches
            // "Sarn".
            lv_List.ItemsSource = lst_data_main.Where(x => x.Test.ToLower().Contains(entSearch.Text.ToLower()));
        }
        private async void Test_Cond(string value)
        {
            ActivityIndicator activityIndicator = new ActivityIndicator { HorizontalOptions = LayoutOptions.CenterAndExpand, Color = Color.Black, IsVisible = true, IsRunning = true };
            Content = activityIndicator;
            Title = "Wait";
            string data_to_send = "Tb_City_Select_All_ffs_App";
            clWebService Webservice_obj = new clWebService();
            string value1 = await Webservice_obj.GetRest_Async_Main("GetData_novar", data_to_send);
            string s1, s2;
            // The status code is taken from characters 1 and 2, as on the sign-in page. A response
            // under 3 characters is padded, so it reads as no records.
            string v1 = value1.PadRight(3).Substring(1, 2);
            // On the IE and Fa paths only an alert is shown and the spinner stays as the page
            // content. Only the no-record branch navigates, to MasterBasePage("1").
            if (v1 == "IE")
            {
                if (value1.Contains("A task was canceled."))
                {
                    s1 = "Internet Error";
                    s2 = "Please try after some time. Make sure that you have active internet";
                    await DisplayAlert(s1, s2, "Ok");
                }
                else
                {
                    s1 = "Error";
                    s2 = "Please try after some time";
                    await DisplayAlert(s1, s2, "Ok");
                }
            }
            else if (v1 == "Fa")
            {
                s1 = "Error";
                s2 = "Please try after some time. Error Text:" + value1;
                await DisplayAlert(s1, s2, "Ok");
            }
            else if (value1.Contains("$$$$"))
            {
                value1 = value1.Replace("$$$$", "");
                scr = new ScrollView();
                lv_List.ItemsSource = Get_Data(value1);
                var stklist = new StackLayout
                {
                    Children = { entSearch, lv_List }
                };
                scr.Content = stklist;
                Content = scr;
            }
            else
            {
                await DisplayAlert("Error", "Sorry No Record Found", "Ok");
                Application.Current.MainPage = new MasterBasePage("1");
            }
        }
        private List<list_data> lst_data_main = new List<list_data>();
        /// <summary>
        /// Splits the reply into records on "~R~" and into fields on "#C#". Record 0 is the header,
        /// and the positions of "Id" and "City" in it choose the columns for every later record.
        /// Both loops stop one short of the end, so the last header field and the last record
        /// segment are skipped. For example, "Id#C#City#C#~R~7#C#Town#C#~R~" gives three records,
        /// id_index 0 and city_index 1, and reads only record 1, giving Id "7" and Test "Town".
        /// </summary>
        public List<list_data> Get_Data(string data)
        {
            List<list_data> info = new List<list_data>();
            String[] result = data.Split(new string[] { "~R~" }, StringSplitOptions.None);
            String[] headerResult = result[0].Split(new string[] { "#C#" }, StringSplitOptions.None);
            // A header without "Id" or "City" leaves that index at 0, so the first column is read
            // instead.
            int id_index = 0, city_index = 0;
            for (int t = 0; t < headerResult.Length - 1; t++)
            {
                if (headerResult[t] == "Id")
                {
                    id_index = t;
                }
                else if (headerResult[t] == "City")
                {
                    city_index = t;
                }
            }
            for (int k = 1; k < result.Length - 1; k++)
            {
                String[] childResult = result[k].Split(new string[] { "#C#" }, StringSplitOptions.None);
                info.Add(new list_data
                {
                    Id = childResult[id_index],
                    Test = childResult[city_index].Replace("\\n", "").Replace("\\r", "")
                });
            }
            // Replaces the search source, so the call with "" made during construction empties it
            // until a fetch succeeds.
            lst_data_main = info;
            return info;
        }
    }
}
