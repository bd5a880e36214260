/*
 * Shows a searchable list of doctors for one city and hands the chosen doctor to Add_Other_Call.
 * The constructor starts Test_Cond, which shows a spinner and asks clWebService for the city's
 * doctors. On success it parses the reply through Get_Data and swaps in a scroll view holding the
 * search box and the list. Get_Data stores its rows in lst_data_main, which EntSearch_TextChanged
 * filters on each keystroke. Picking a row replaces the app's main page and passes along the
 * doctor's name and id with the city name and id given to the constructor.
 */
using System;
using System.Net.Http;
using System.Collections.Generic;
using Newtonsoft.Json;
using Xamarin.Forms;
using Calvatro.myViewCells;
using System.Linq;
using System.Net.Http.Headers;
using System.Threading.Tasks;
namespace Calvatro.IxteZo
{
    public class select_doc2 : ContentPage
    {
        Entry entSearch;
        ScrollView scr;
        ListView lv_List;
        string Value;
        /// <summary>
        /// Both city values are kept only to be forwarded to Add_Other_Call when a doctor is
        /// picked.
        /// </summary>
        string city_name;
        string city_id;
        /// <summary>
        /// One parsed row: Id comes from the "Id" column, and Test holds the "Name" column, which
        /// the search matches and which is passed on as the doctor name.
        /// </summary>
        public class list_data
        {
            public string Id { get; set; }
            public string Test { get; set; }
        }
        /// <summary>
        /// Unfiltered rows from the latest Get_Data call; the search always filters this list, so a
        /// new search never narrows an already filtered result.
        /// </summary>
        List<list_data> lst_data_main = new List<list_data>();
        public select_doc2(string city_nm, string cityid)
        {
            // Test_Cond runs up to its first await immediately, setting the spinner as Content and
            // the title to "Wait", and the title set below then replaces that. The list and search
            // box it later places on the page are built further down, so they must exist before
            // the request's result comes back.
            Test_Cond(cityid);
            
            city_id = cityid;
            city_name = city_nm;
            Title = "Select Doctor";
            BackgroundColor = Color.FromHex("#efeeed");
            this.Padding = new Thickness(10, 10, 10, 10);
            var headerStyle = new Style(typeof(Label))
            {
                Setters =

                {
                   new Setter {Property =Label.FontFamilyProperty, Value = Device.OnPlatform("Raleway","Raleway.ttf#Raleway",null)},
                 new Setter{ Property = Label.FontSizeProperty, Value = Device.GetNamedSize (NamedSize.Medium, typeof(Label))},
                 new Setter{Property=Label.TextColorProperty, Value=Color.White},

                }
            };
            DataTemplate bindableTemplate = new DataTemplate(typeof(select_city_cell));
           
            // Get_Data("") yields an empty list, because there is one empty header piece and no
            // rows, and it also empties lst_data_main, so the list starts blank.
            lv_List = new ListView
            {
                ItemsSource = Get_Data(""),
                ItemTemplate = bindableTemplate,
                SeparatorColor = Color.FromHex("#ddd"),

                HasUnevenRows = true
            };
             entSearch = new Entry
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = Color.FromHex("#0076be"),
                BackgroundColor = Color.White,
                Placeholder = "Search by doctor name",
                HorizontalTextAlignment = TextAlignment.Center,
                PlaceholderColor = Color.Gray
            };
            entSearch.TextChanged += EntSearch_TextChanged;
            lv_List.ItemSelected += async (sender, e) =>
            {
                // Clearing SelectedItem at the end raises ItemSelected again with null, and this
                // return ignores that second call.
                if (e.SelectedItem == null)
                {

                    return;
                }
                var s_doc = (list_data)e.SelectedItem;
                // The main page is replaced rather than pushed, so there is no back step to this
                // list; the empty last argument is the slot that select_employee_all2 fills with a
                // chosen person's name.
                Xamarin.Forms.Application.Current.MainPage = new NavigationPage(new Add_Other_Call( s_doc.Test, city_name, city_id, s_doc.Id,""));
                ((ListView)sender).SelectedItem = null;//Now Selected Item is removed

            }; 
        }
        private void EntSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Lower-cases both sides for a case-insensitive substring match, so an empty box
            // matches every row; the result is a lazy query over lst_data_main.
            this.lv_List.ItemsSource = lst_data_main.Where(x => x.Test.ToLower().Contains(entSearch.Text.ToLower()));
        }
        private async void Test_Cond(string city_id)
        {
            ActivityIndicator ai = new ActivityIndicator
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Color = Color.Black,
                IsVisible = true,
                IsRunning = true
            };
            this.Content = ai;
            Title = "Wait";
            // The procedure name and the city id are joined by '~' and sent to the single-variable
            // endpoint.
            string data_to_send = "Tb_Select_Doctors_ffs_By_City_App~" + city_id;
            clWebService Webservice_obj = new clWebService();
            Task<string> task = Webservice_obj.GetRest_Async_Main("GetData_singlevar", data_to_send);
            string result = await task;

            string title;
            string msg;
            // A response shorter than 3 characters is padded. Characters 1–2
            // pick the outcome: "IE" means an internet error, "Fa" means a failure, and "$$$$"
            // anywhere means data. Anything else means no records.
            string status = result.PadRight(3).Substring(1, 2);
            // Outcome codes are 1 for an internet error, 2 for a failure, 3 for data and 0 for no
            // records. Error codes are tested first, so a reply such as "xIE…$$$$" counts as an
            // internet error.
            int outcome = (status == "IE" ? 1 : (status == "Fa" ? 2 : (result.Contains("$$$$") ? 3 : 0)));
            if (outcome == 1)
            {
                // The text after the first '~' is compared with a cancelled task's message, which
                // is reported as a connectivity problem; any other text gets the generic error.
                if (result.Split('~')[1] == "A task was canceled.") {
                    title = "Internet Error";
                    msg = "Please try after some time. Make sure that you have active internet";
                    await DisplayAlert(title, msg, "Ok");
                }
                else {
                    title = "Error";
                    msg = "Please try after some time";
                    await DisplayAlert(title, msg, "Ok");
                }
            }
            else if (outcome == 2)
            {
                title = "Error";
                // The raw reply is appended so the server's failure text reaches the user.
                msg = "Please try after some time. Error Text:" + result;
                await DisplayAlert(title, msg, "Ok");
            }
            else if (outcome == 3)
            {
                // Every "$$$$" marker is stripped before parsing so none ends up inside a column
                // value.
                result = result.Replace("$$$$", "");
                scr = new ScrollView();
                // Parsing here also refills lst_data_main, the list that the search box filters.
                this.lv_List.ItemsSource = Get_Data(result);
                StackLayout sl_main = new StackLayout()
                {
                    Children = { entSearch,
                       lv_List
                    },

                };
                scr.Content = sl_main;
                // Replacing Content removes the spinner; the two error branches leave it in place.
                this.Content = scr;
            }
            else
            {
                await DisplayAlert("Error", "Sorry No Record Found", "Ok");
                // With no records, the user is sent to MasterBasePage instead of being left on the
                // spinner.
                Xamarin.Forms.Application.Current.MainPage = new MasterBasePage("11");
            }
        }
          /// <summary>
          /// Parses rows split by "~R~" and columns split by "#C#", with the first row as the
          /// header. For "Id#C#Name#C#~R~7#C#Dr A#C#~R~" the pieces are the header, one row and an
          /// empty tail; the header gives colid 0 and coltest 1, and the row becomes Id "7", Test
          /// "Dr A".
          /// </summary>
          public List<list_data> Get_Data(string data)
        {
            List<list_data> lst_data = new List<list_data>();

            var lsData = data.Split(new string[] { "~R~" }, StringSplitOptions.None);
            var columnname = lsData[0].Split(new string[] { "#C#" }, StringSplitOptions.None);

            int colid = 0, coltest = 0;
            // The last header piece is not examined, which suits a header ending in "#C#"; a
            // column that is not found keeps index 0.
            for (int i = 0; i < columnname.Length - 1; i++)
            {
                if (columnname[i] == "Id")
                {
                    colid = i;
                }
                else if (columnname[i] == "Name")
                {
                    coltest = i;
                }

            }

            // Starts after the header and stops before the last piece, the text after the final
            // "~R~".
            for (int i = 1; i <= lsData.Length - 2; i++)
            {
                var rowdata = lsData[i].Split(new string[] { "#C#" }, StringSplitOptions.None);
                lst_data.Add
                    (
                    new list_data
                    {
                        Id = rowdata[colid],
                        Test = rowdata[coltest].Replace("\\n", "").Replace("\\r", "")
                    }
                    );
            }
            lst_data_main = lst_data;
            return lst_data;
        }
    }
}
