/*
 * Lists the doctors for one city with a search box, and opens Add_Today_Call for the doctor
 * picked. The constructor starts Test_Cond with the city id. Test_Cond fetches the doctors from
 * the web service, checks the two-character status and, on success, lets Get_Data parse the reply.
 * The parsed list_data rows feed the ListView and also become the search source in lst_data_main.
 * The constructor's value argument is stored in Value and passed as the first argument to
 * Add_Today_Call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calvatro.myViewCells;
using Xamarin.Forms;

namespace Calvatro.IxteZo
{
    public class select_doc : ContentPage
    {
        Entry entSearch;
        private ScrollView scr;
        private ListView lv_List;
        /// <summary>
        /// Set in the constructor just after Test_Cond starts; it is read only when a row is
        /// selected.
        /// </summary>
        private string Value;

        public class list_data
        {
            public string Id { get; set; }
            public string Test { get; set; }
        }

        public select_doc(string City_id, string value)
        {
            Test_Cond(City_id);
            Value = value;
            Title = "Select Doctor";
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
            // Rows reuse the select_city_cell template from the city page.
            var dataTemplate = new DataTemplate(typeof(select_city_cell));
            lv_List = new ListView { ItemsSource = Get_Data(""), ItemTemplate = dataTemplate, SeparatorColor = Color.FromHex("#ddd"), HasUnevenRows = true };
            entSearch = new Entry { HorizontalOptions = LayoutOptions.FillAndExpand, TextColor = Color.FromHex("#0076be"), BackgroundColor = Color.White, Placeholder = "Search by doctor name", HorizontalTextAlignment = TextAlignment.Start, PlaceholderColor = Color.Gray };
            entSearch.TextChanged += EntSearch_TextChanged;
            lv_List.ItemSelected += async (sender, e) =>
            {
                // Clearing the selection below fires ItemSelected again with null, and returning
                // here prevents a second navigation.
                if (e.SelectedItem == null)
                    return;
                var selectedlist = (list_data)e.SelectedItem;
                Application.Current.MainPage = new NavigationPage(new Add_Today_Call(Value,selectedlist.Test, selectedlist.Id, ""));
                ((ListView)sender).SelectedItem = null;
            }; 
        }

        private void EntSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Filters the rows from the last parse with a case-insensitive substring match on the
            // doctor name.
            lv_List.ItemsSource = lst_data_main.Where(x => x.Test.ToLower().Contains(entSearch.Text.ToLower()));
        }
        private async void Test_Cond(string city_id)
        {
            ActivityIndicator activityIndicator = new ActivityIndicator { HorizontalOptions = LayoutOptions.CenterAndExpand, Color = Color.Black, IsVisible = true, IsRunning = true };
            Content = activityIndicator;
            Title = "Wait";
            // The request is the procedure name and the city id joined by '~', sent through
            // GetData_singlevar.
            string data_to_send = "Tb_Select_Doctors_ffs_By_City_App" + "~" + city_id;
            clWebService Webservice_obj = new clWebService();
            string value = await Webservice_obj.GetRest_Async_Main("GetData_singlevar", data_to_send);
            string s1, s2;
            // Characters 1 and 2 carry the status. Responses shorter than 3 characters are padded,
            // so they read as no records.
            string v = value.PadRight(3).Substring(1, 2);
            // The IE and Fa branches only show alerts and leave the spinner as the page content;
            // nothing navigates on these paths.
            if (v == "IE")
            {
                if (value.Contains("A task was canceled."))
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
            else if (v == "Fa")
            {
                s1 = "Error";
                s2 = "Please try after some time. Error Text:" + value;
                await DisplayAlert(s1, s2, "Ok");
            }
            else if (value.Contains("$$$$"))
            {
                value = value.Replace("$$$$", "");
                scr = new ScrollView();
                lv_List.ItemsSource = Get_Data(value);                
                var StackLVMain = new StackLayout
                {
                    Children = { entSearch, lv_List }
                };
                scr.Content = StackLVMain;
                Content = scr;
            }
            else
            {
                // With no status match and no marker, the reply is treated as empty and the app
                // returns to MasterBasePage("11").
                await DisplayAlert("Error", "Sorry No Record Found", "Ok");
                Application.Current.MainPage = new MasterBasePage("11");
            }
        }

        private List<list_data> lst_data_main = new List<list_data>();
        /// <summary>
        /// Reads the header record to find the "Id" and "Name" columns, then builds one entry for
        /// each following record. Because both loops stop at Length - 1, the final header field and
        /// the final "~R~" segment are never read. For example, "Name#C#Id#C#~R~Dr A#C#42#C#~R~"
        /// gives name_index 0, id_index 1 and one entry with Id "42" and Test "Dr A". A record with
        /// fewer fields than a chosen index throws IndexOutOfRangeException.
        /// </summary>
        public List<list_data> Get_Data(string data)
        {
            List<list_data> info = new List<list_data>();
            String[] result = data.Split(new string[] { "~R~" }, StringSplitOptions.None);
            String[] headerResult = result[0].Split(new string[] { "#C#" }, StringSplitOptions.None);
            // If a column name is absent, its index stays at 0.
            int id_index = 0, name_index = 0;
            for (int t = 0; t < headerResult.Length - 1; t++)
            {
                if (headerResult[t] == "Id")
                {
                    id_index = t;
                }
                else if (headerResult[t] == "Name")
                {
                    name_index = t;
                }
            }
            for (int k = 1; k < result.Length - 1; k++)
            {
                String[] childResult = result[k].Split(new string[] { "#C#" }, StringSplitOptions.None);
                info.Add(new list_data
                {
                    Id = childResult[id_index],
                    Test = childResult[name_index].Replace("\\n", "").Replace("\\r", "")
                });
            }
            // The search list is swapped for this result, including the empty one built in the
            // constructor.
            lst_data_main = info;
            return info;
        }

    }
}
