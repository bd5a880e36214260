/*
 * Lets the user pick a joint person from every user and opens Add_Today_Call with that person's
 * name. The constructor starts Test_Cond, which shows a spinner, fetches the full user list
 * through clWebService and, when data comes back, parses it with Get_Data and shows a search box
 * above the list. Get_Data keeps its rows in lst_data_main, the source that EntSearch_TextChanged
 * filters. The value, doctor name and doctor id given to the constructor are only held and
 * forwarded on selection.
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
    public class select_employee_all : ContentPage
    {
        Entry entSearch;
        ScrollView scr;
        ListView lv_List;
      
        /// <summary>
        /// Value, doc and doc_id are passed unchanged to Add_Today_Call when a person is picked.
        /// </summary>
        string Value;
        string doc;
        string doc_id;

        /// <summary>
        /// Id holds the "Id" column and Test the "Name" column; only Test is forwarded on
        /// selection.
        /// </summary>
        public class list_data
        {
            public string Id { get; set; }
            public string Test { get; set; }
        }
        /// <summary>
        /// Unfiltered rows from the most recent Get_Data call, which each search filters afresh.
        /// </summary>
        List<list_data> lst_data_main = new List<list_data>();
        public select_employee_all(string City_id, string value, string docname, string docid)
        {
            // Test_Cond shows the spinner and "Wait" title right away, and the title assignment
            // below then overrides it. Its awaited reply later uses lv_List and entSearch, which
            // are created further down in this constructor.
            Test_Cond(City_id);
            Value = value;  
            doc = docname;
            doc_id = docid;
            Title = "Joint Person";
            BackgroundColor = Color.FromHex("#efeeed");
            this.Padding = new Thickness(10, 10, 10, 10);
          
            DataTemplate bindableTemplate = new DataTemplate(typeof(select_city_cell));

            // Get_Data("") gives an empty list, so the list is blank until the server reply is
            // parsed.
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
                Placeholder = "Search by name",
                HorizontalTextAlignment = TextAlignment.Center,
                PlaceholderColor = Color.Gray
            };

            entSearch.TextChanged += EntSearch_TextChanged;

            lv_List.ItemSelected += (sender, e) =>
            {
                
                // Resetting SelectedItem below fires this handler again with null; returning here
                // skips that call.
                if (e.SelectedItem == null)
                {

                    return;
                }
                var s_emp = (list_data)e.SelectedItem;
                // Swaps the whole main page for Add_Today_Call, passing the chosen person's name
                // but not the person's Id.
                Xamarin.Forms.Application.Current.MainPage = new NavigationPage(new Add_Today_Call(Value, doc,doc_id, s_emp.Test));
                ((ListView)sender).SelectedItem = null;//Now Selected Item is removed

            }; 

        }
        private void EntSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Case-insensitive substring match on Test; an empty box matches all rows.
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
            // The request is a fixed procedure name with no city part, sent to the no-variable
            // endpoint, so City_id plays no part in it.
            string data_to_send = "Tb_User_ffs_Select_All_App";
            clWebService Webservice_obj = new clWebService();
            Task<string> task = Webservice_obj.GetRest_Async_Main("GetData_novar", data_to_send);
            string result = await task;

            string title;
            string msg;
            // Padded to 3 characters. "IE" means an internet error, "Fa" means a failure,
            // "$$$$" means data, and anything else means no records.
            string status = result.PadRight(3).Substring(1, 2);
            // Code 1 is an internet error, 2 a failure, 3 data and 0 no records; the error codes
            // win over any "$$$$" later in the reply.
            int outcome = (status == "IE" ? 1 : (status == "Fa" ? 2 : (result.Contains("$$$$") ? 3 : 0)));
            if (outcome == 1)
            {
                // A cancelled-task message after the first '~' is shown as an internet problem,
                // and anything else as a general error.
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
                msg = "Please try after some time. Error Text:" + result;
                await DisplayAlert(title, msg, "Ok");
            }
            else if (outcome == 3)
            {
                // Removes all "$$$$" markers so that only the row and column text reaches
                // Get_Data.
                result = result.Replace("$$$$", "");
                scr = new ScrollView();
                // This call also resets lst_data_main to the new rows used by the search.
                this.lv_List.ItemsSource = Get_Data(result);
                StackLayout sl_main = new StackLayout()
                {
                    Children = { entSearch,
                       lv_List
                    },

                };
                scr.Content = sl_main;
                // Setting Content here is the only path that replaces the spinner; the error
                // alerts leave it showing.
                this.Content = scr;
            }
            else
            {
                await DisplayAlert("Error", "Sorry No Record Found", "Ok");
                // When nothing is found, the app returns to MasterBasePage.
                Xamarin.Forms.Application.Current.MainPage = new MasterBasePage("11");
            }
        }
        /// <summary>
        /// Splits the reply on "~R~" into a header and rows, and each of those on "#C#". With
        /// "Id#C#Name#C#~R~3#C#Ann#C#~R~", the header sets colid to 0 and coltest to 1, and the
        /// single row becomes Id "3", Test "Ann".
        /// </summary>
        public List<list_data> Get_Data(string data)
        {
            List<list_data> lst_data = new List<list_data>();
           
            var lsData = data.Split(new string[] { "~R~" }, StringSplitOptions.None);
           var columnname = lsData[0].Split(new string[] { "#C#" }, StringSplitOptions.None);

            int colid = 0, coltest = 0;
            // Skips the final header piece, the empty text after a trailing "#C#"; a column that
            // is missing stays at index 0.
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

            // Index 0 is the header and the last piece follows the final "~R~", so both are left
            // out.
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
