/*
 * Lets a user pick a date, a city and a number of planned calls, then adds or updates a schedule
 * for that day through a web service; the user's existing schedules are listed below the form. The
 * constructor reads the user from a local database first, builds the controls once, and then loads
 * the list. Each load or save swaps the page Content to a spinner and back to a layout built from
 * the same controls. Service replies are text: they are checked for error prefixes and a "$$$$"
 * marker, then split into rows by "~R~" and into columns by "#C#", with the first row naming the
 * columns. A submit first asks the service whether the day already has an entry, and that answer,
 * plus a record id it stores in a field, decides between the update post and the insert post.
 */
using Plugin.Connectivity;
using Plugin.Media.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Calvatro.IxteZo
{
    public class Add_Sch : ContentPage
    {
        /// <summary>
        /// GetUserData fills the user fields from the local user table; user_id keys every service
        /// call, and user_email goes into both posts.
        /// </summary>
        private string user_id, user_mob, user_email, user_name,citys_name;
        private DatePicker picker_date;
        private Entry entry_city, entry_no_doc;
        private Button btn_add_sched;
        private ToolbarItem new_tlbar;
        ListView lv_List;
        StackLayout stk_date_doc, view, stk_headings, stk_heading_list;
        private Label Id,lbl_Date,lbl_City,lbl_no_Doc,lbl_date_icon,lbl_doc_icon,lbl_city_icon,lbl_status_icon;
        ScrollView scr;       
        /// <summary>
        /// Holds the date passed to the constructor, but only when that date is non-empty;
        /// otherwise it stays null and the picker keeps its default date.
        /// </summary>
        string selected_date;
        /// <summary>
        /// flag, status_str and id_str carry the result of CheckEntryAlreadyExistAsync; id_str is
        /// the record id sent at the end of an update post, so the check that runs just before the
        /// post must set it.
        /// </summary>
        string str_results_test,flag="0", status_str, id_str;

        public Add_Sch(string date,string city_name)
        {
            // Must run before GetUserSchedulesAsync at the end of the constructor, because the
            // schedule query is built from user_id.
            GetUserData();
            citys_name = city_name;
            if (date != "" && date != null)
            {
                selected_date = date;
            }

            Title = "Add Schedule";
            BackgroundColor = Color.FromHex("#efeeed");

            // MinimumDate keeps past days out of the picker, so a schedule can only be set for
            // today or later.
            picker_date = new DatePicker { HorizontalOptions = LayoutOptions.FillAndExpand,MinimumDate=DateTime.Today };
            if (selected_date != null && selected_date !="")
            {
                // Convert.ToDateTime parses with the current culture, so the incoming text must
                // match that culture's date format; only the date part is kept.
                picker_date.Date = Convert.ToDateTime(selected_date).Date;
            }

            entry_city= new Entry { Placeholder = "Select City", Keyboard = null, HorizontalOptions = LayoutOptions.FillAndExpand,TextColor=Color.Gray };
            // Focusing the entry opens the city chooser page instead of accepting typed text.
            entry_city.Focused += Entry_city_Focused;
            if(citys_name != "" || citys_name != null)
            {
                entry_city.Text = citys_name;
                entry_city.TextColor = Color.Black;
            }
            

            // The numeric keyboard is only an input hint; the submit handler checks for empty text
            // alone, so the value is sent as typed.
            entry_no_doc = new Entry { Placeholder = "Number of calls planned",Keyboard=Keyboard.Numeric, HorizontalOptions = LayoutOptions.FillAndExpand,TextColor=Color.Black };

            btn_add_sched = new Button { BackgroundColor = Color.FromHex("#f0ad4e"), Text = "Submit", HorizontalOptions = LayoutOptions.FillAndExpand,TextColor=Color.White };
            btn_add_sched.Clicked += Btn_add_sched_ClickedAsync;

            // The factory runs once for each cell, so the label and layout fields assigned inside
            // it end up pointing at the most recently built cell, while each cell still gets its
            // own controls. The binding paths match the property names of list_data.
            DataTemplate dataTemplate_1 = new DataTemplate(() =>
            {

                 Id = new Label();
                Id.SetBinding(Label.TextProperty, "Id");
                Id.IsVisible = false;

                lbl_Date = new Label { FontSize = 15,HorizontalOptions=LayoutOptions.StartAndExpand,TextColor=Color.Black};
                lbl_Date.SetBinding(Label.TextProperty, "Date");
                
                lbl_City = new Label { FontSize = 15, HorizontalOptions = LayoutOptions.StartAndExpand,TextColor=Color.Black };
                lbl_City.SetBinding(Label.TextProperty, "lbl_city");
                
                lbl_no_Doc = new Label {FontSize = 15, HorizontalOptions = LayoutOptions.EndAndExpand,TextColor=Color.Black };
                lbl_no_Doc.SetBinding(Label.TextProperty, "lbl_no_Doc");

                lbl_status_icon = new Label { FontFamily = "FontAwesome", FontSize = 17, HorizontalOptions = LayoutOptions.Start, TextColor = Color.Green, FontAttributes = FontAttributes.Bold };
                lbl_status_icon.SetBinding(Label.TextProperty, "list_status");

                stk_date_doc = new StackLayout { Orientation = StackOrientation.Horizontal, Children = {
                            Id,
                            lbl_Date,lbl_City,lbl_no_Doc
                            }, Padding = new Thickness(0, 0, 0, 5) };

                view = new StackLayout { Spacing = 10, Children = {
                            stk_date_doc
                        } };
                return new ViewCell { View = view };
            });

            // HasUnevenRows lets each cell take its height from its own content.
            lv_List = new ListView
            {               
                ItemTemplate = dataTemplate_1,
                SeparatorColor = Color.FromHex("#ddd"),
                HasUnevenRows = true,               
            };
            lv_List.ItemSelected += Lv_List_ItemSelected;          


            lbl_date_icon = new Label {Text="Date", HorizontalOptions = LayoutOptions.StartAndExpand, FontSize = 17, TextColor = Color.FromHex("#5c92e8"), FontAttributes = FontAttributes.Bold };           
            lbl_doc_icon = new Label { Text = "Calls", HorizontalOptions = LayoutOptions.EndAndExpand, FontSize = 17, TextColor = Color.FromHex("#5c92e8"), FontAttributes = FontAttributes.Bold };
            lbl_city_icon = new Label { Text = "City", HorizontalOptions = LayoutOptions.CenterAndExpand, FontSize = 17, TextColor = Color.FromHex("#5c92e8"), FontAttributes = FontAttributes.Bold };

            // The header labels use start, centre and end alignment so they line up roughly above
            // the date, city and call columns of the cells.
            stk_headings = new StackLayout { Orientation = StackOrientation.Horizontal, Children = {
                            lbl_date_icon,lbl_city_icon,lbl_doc_icon
                            }, Padding = new Thickness(0, 0, 0, 5) ,Spacing=10};

            stk_heading_list = new StackLayout { Orientation = StackOrientation.Vertical, Children = {
                            stk_headings,lv_List
                            }, Padding = new Thickness(5, 5, 5, 5) };

            

            new_tlbar = new ToolbarItem();
            new_tlbar.Text = "HOME";
            new_tlbar.Priority = 1;
            new_tlbar.Order = ToolbarItemOrder.Primary;
            new_tlbar.Clicked += New_tlbar_Clicked;
            ToolbarItems.Add(new_tlbar);

            GetUserSchedulesAsync();
        }

        private void New_tlbar_Clicked(object sender, EventArgs e)
        {
            // Replacing MainPage drops the whole navigation stack, including this page, rather
            // than popping back to an earlier page.
            App.Current.MainPage = new MasterBasePage("11");
        }

        private void Entry_city_Focused(object sender, FocusEventArgs e)
        {
            // The picked date is passed as text; DateTime.ToString gives the date plus a midnight
            // time in the current culture's format.
            Navigation.PushAsync(new select_city_sch(picker_date.Date.ToString()));
        }

        private void Lv_List_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null) return; //ItemSelected is called on deselection, which results in SelectedItem being set to null
            // The row is read as list_data, and the next line clears the selection so that no row
            // stays highlighted and the same row can be tapped again. Clearing it raises this
            // handler once more with null, which the return above ends.
            var template_options_data = (list_data)e.SelectedItem;
            ((ListView)sender).SelectedItem = null;

        }

        /// <summary>
        /// Loads the user's schedules and rebuilds the page. It is async void, so callers do not
        /// wait for it. It also runs after each successful save and when the check refuses an edit,
        /// and each time it rebuilds Content from the same controls.
        /// </summary>
        private async void GetUserSchedulesAsync()
        {
            ActivityIndicator activity_indicator = new ActivityIndicator
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Color = Color.Black,
                IsVisible = true,
                IsRunning = true
            };

            // Build the page.
            Content = activity_indicator;
            // Title shows "Wait" while the call is in flight; each of the four branches below sets
            // it back.
            Title = "Wait";

            // The service call name and its single argument go in one "~"-joined string; for
            // example, user_id 42 gives "Tb_Schedule_ffss_Select_By_UserId_App~42".
            string ws_name = "Tb_Schedule_ffss_Select_By_UserId_App~" + user_id;
            clWebService ws = new clWebService();
            str_results_test = await ws.GetRest_Async_Main("GetData_singlevar", ws_name);

            // A reply too short for a status is padded, so it reads as no schedules.
            if (str_results_test.PadRight(3).Substring(1, 2) == "IE")
            {
                // The text after the first "~" is the error message. "A task was canceled." is the
                // message .NET gives a canceled task, such as an HttpClient timeout, so it gets
                // the connectivity alert.
                var str_data = str_results_test.Split('~')[1];
                if (str_data == "A task was canceled.")
                {
                    await DisplayAlert("Internet Error", "Please try after some time. Make sure that you have active internet", "Ok");
                }
                else
                {
                    await DisplayAlert("Error", "Please try after some time", "Ok");
                }
                // The list could not load; the form still can be used.
                Title = "Add Schedule";
                // The layout is the same as on the success path, but the list keeps whatever
                // ItemsSource it already had, which is none on the first load.
                Content = new StackLayout { Spacing = 10, Padding = new Thickness(10, 10, 10, 10), BackgroundColor = Color.White, Margin = new Thickness(10, 10, 10, 10), Children = { picker_date, entry_city, entry_no_doc, btn_add_sched, stk_heading_list } };
            }
            else if (str_results_test.PadRight(3).Substring(1, 2) == "Fa")
            {
                // The whole reply text is shown in the alert.
                await DisplayAlert("Error", "Please try after some time. Error Text:" + str_results_test, "Ok");
                Title = "Add Schedule";
                Content = new StackLayout { Spacing = 10, Padding = new Thickness(10, 10, 10, 10), BackgroundColor = Color.White, Margin = new Thickness(10, 10, 10, 10), Children = { picker_date, entry_city, entry_no_doc, btn_add_sched, stk_heading_list } };
            }
            else if (str_results_test.Contains("$$$$"))
            {
                // The marker is stripped before parsing so it does not end up inside a column
                // value.
                str_results_test = str_results_test.Replace("$$$$", "");

                // ItemsSource is replaced with a new list on each load, so the rows shown match
                // the latest reply.
                lv_List.ItemsSource = Get_Data(str_results_test);

                Title = "Add Schedule";

                StackLayout st_out = new StackLayout { Spacing = 10, Padding = new Thickness(10, 10, 10, 10), BackgroundColor = Color.White,Margin=new Thickness(10,10,10,10),Children = {
                                       picker_date,entry_city, entry_no_doc,btn_add_sched , stk_heading_list
                                    } };

                Content = st_out;
            }
            else
            {
                // With no marker and no error prefix, there are no schedules to show; the form
                // comes back with the list as it was.
                Title = "Add Schedule";

                StackLayout st_out = new StackLayout { Spacing = 10, Padding = new Thickness(10,10,10,10), BackgroundColor = Color.White, Margin = new Thickness(10, 10, 10, 10), Children = {
                                       picker_date,entry_city, entry_no_doc,btn_add_sched , stk_heading_list
                                    } };

                Content = st_out;
            }
        }

        /// <summary>
        /// Parses a reply into list rows. For "Id#C#City#C#~R~7#C#X#C#~R~", the rows are
        /// ["Id#C#City#C#", "7#C#X#C#", ""] and the header columns are ["Id", "City", ""]. The
        /// header loop checks indices 0 and 1 only, giving Id at 0 and City at 1, and row 1 is the
        /// only data row read.
        /// </summary>
        public List<list_data> Get_Data(string data)
        {
            List<list_data> obj_tp_list = new List<list_data>();
            string[] rows = data.Split(new string[] { "~R~" }, StringSplitOptions.None);

            string[] columns = rows[0].Split(new string[] { "#C#" }, StringSplitOptions.None);
            // A column name missing from the header leaves its index at 0, so that property takes
            // the first column's value instead.
            int arr_tes_id = 0, arr_date=0,arr_no_doc=0,arr_city=0,arr_status=0;
            for (int i = 0; i < columns.Length - 1; i++)
            {
                if (columns[i] == "Id")
                {
                    arr_tes_id = i;
                }
                else if (columns[i] == "Schedule_date")
                {
                    arr_date = i;
                }
                else if (columns[i] == "Number_of_doctors")
                {
                    arr_no_doc = i;
                }
                else if (columns[i] == "City")
                {
                    arr_city = i;
                }
                else if (columns[i] == "Status")
                {
                    arr_status = i;
                }
            }

            // Row 0 is the header, and the last piece after the final "~R~" is not read.
            for (int j = 1; j < rows.Length - 1; j++)
            {

                string[] data_rows = rows[j].Split(new string[] { "#C#" }, StringSplitOptions.None);

                // list_status gets one FontAwesome character for status "A" and an empty string
                // for any other status. A data row with fewer columns than an index refers to
                // throws IndexOutOfRangeException.
                obj_tp_list.Add(new list_data
                {
                    Id = data_rows[arr_tes_id],
                    Date = data_rows[arr_date],
                    lbl_city = data_rows[arr_city],
                    lbl_no_Doc = data_rows[arr_no_doc],
                    list_status = (data_rows[arr_status] == "A" ? "\xf058" : "")
                });
            }
            return obj_tp_list;
        }

        /// <summary>
        /// Fetches all cities with the no-argument call and passes a marked reply to Get_Data1. A
        /// reply with no marker and no error prefix counts as empty: the user gets an alert, and
        /// MainPage is replaced with the home page.
        /// </summary>
        private async void GetCities()
        {
            string ws_name = "Tb_City_Select_All_ffs_App";
            clWebService ws = new clWebService();

            var str_results_test = await ws.GetRest_Async_Main("GetData_novar", ws_name);

            if (str_results_test.PadRight(3).Substring(1, 2) == "IE")
            {
                var str_data = str_results_test.Split('~')[1];
                if (str_data == "A task was canceled.")
                {
                    await DisplayAlert("Internet Error", "Please try after some time. Make sure that you have active internet", "Ok");
                }
                else
                {
                    await DisplayAlert("Error", "Please try after some time", "Ok");
                }

            }

            else if (str_results_test.PadRight(3).Substring(1, 2) == "Fa")
            {
                await DisplayAlert("Error", "Please try after some time. Error Text:" + str_results_test, "Ok");

            }
            else if (str_results_test.Contains("$$$$"))
            {
                str_results_test = str_results_test.Replace("$$$$", "");

                Get_Data1(str_results_test);
            }
            else
            {
                await DisplayAlert("Error", "Sorry No Record Found", "Ok");
                App.Current.MainPage = new MasterBasePage("11");
            }
        }

        /// <summary>
        /// Splits a city reply into a header and rows, using the same separators and loop bounds as
        /// Get_Data; it returns nothing and sets no field.
        /// </summary>
        public void Get_Data1(string data)
        {
            string[] rows = data.Split(new string[] { "~R~" }, StringSplitOptions.None);

            string[] columns = rows[0].Split(new string[] { "#C#" }, StringSplitOptions.None);
            for (int i = 0; i < columns.Length - 1; i++)
            {
                if (columns[i] == "Id")
                {
                }
                if (columns[i] == "City")
                {
                }
            }

            for (int j = 1; j < rows.Length - 1; j++)
            {
                string[] data_rows = rows[j].Split(new string[] { "#C#" }, StringSplitOptions.None);
            }
        }

        private void GetUserData()
        {
            // Reads the local user table through the platform's iMyInterface service; the reply
            // uses the same "~R~" and "#C#" layout as the web replies.
            var _u_data = DependencyService.Get<iMyInterface>().db_data_reader_with_column("Polo.db3", "Select * from tb_local_user_ffs");
            int arrpolo_id = 0;
            int arrpolo_name = 0;
            int arrpolo_email = 0;
            int arrpolo_phone = 0;
            string[] records_user = _u_data.Split(new string[] { "~R~" }, StringSplitOptions.None);
            string[] cols_user = records_user[0].Split(new string[] { "#C#" }, StringSplitOptions.None);


            // The column lookup is repeated for each row, and each row overwrites the user fields,
            // so the last row wins. With no data rows the fields stay null, and later string
            // concatenations put nothing where user_id goes.
            for (int j = 1; j < records_user.Length - 1; j++)
            {
                string[] rows_user = records_user[j].Split(new string[] { "#C#" }, StringSplitOptions.None);


                for (int i = 0; i < cols_user.Length - 1; i++)
                {

                    if (cols_user[i] == "Id")
                    {
                        arrpolo_id = i;
                    }
                    else if (cols_user[i] == "Name")
                    {
                        arrpolo_name = i;
                    }
                    else if (cols_user[i] == "Email_Id")
                    {
                        arrpolo_email = i;
                    }
                    else if (cols_user[i] == "Phone_no")
                    {
                        arrpolo_phone = i;
                    }


                }
                user_id = rows_user[arrpolo_id];
                user_mob = rows_user[arrpolo_phone];
                user_email = rows_user[arrpolo_email];
                user_name = rows_user[arrpolo_name];

            }
        }

        /// <summary>
        /// Validates the input, shows a spinner and asks CheckEntryAlreadyExistAsync about the
        /// picked day. Its answer "U" leads to an update and "A" to an insert, while "0" restores
        /// the form. "N" needs nothing here, because the check has already shown an alert and
        /// started a reload.
        /// </summary>
        private async void Btn_add_sched_ClickedAsync(object sender, EventArgs e)
        {
            // The placeholder text "Select City" counts as empty too, in case it ends up in Text.
            if (entry_city.Text == "" || entry_city.Text == null || entry_city.Text== "Select City")
            {
                await DisplayAlert("Error", "Please select a city", "Ok");
            }
            else if (entry_no_doc.Text == null || entry_no_doc.Text == "")
            {
                await DisplayAlert("Error", "No. of calls cannot be blank", "Ok");
            }
            else
            {
                ActivityIndicator activity_indicator = new ActivityIndicator
                {
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    Color = Color.Black,
                    IsVisible = true,
                    IsRunning = true
                };

                // Build the page; the form is kept to come back to if the save fails.
                var form = Content;
                Content = activity_indicator;
                Title = "Wait";

                // The check must finish before the update payload is built, since that payload
                // ends with the id_str the check sets.
                var return_flag = await CheckEntryAlreadyExistAsync(user_id); //call to function to check if entry for that day is already made

                if (return_flag == "U")
                {
                    // Fields are "~"-joined in a fixed order: user id, date as dd-MM-yyyy, the
                    // literal text "null", call count, email, city and record id.
                    var u_sql = user_id + "~" + picker_date.Date.ToString("dd-MM-yyyy") + "~" + "null"+ "~" + entry_no_doc.Text + "~"  + user_email+ "~" +entry_city.Text + "~" + id_str;

                    System.Net.Http.HttpClient client = new System.Net.Http.HttpClient();
                    // Basic authentication: the text "user:password" is UTF-8 encoded, then Base64
                    // encoded into the Authorization header.
                    string authInfo = String.Format("{0}:{1}", "<api-username>", "<api-password>");
                    authInfo = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(authInfo));
                    client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", authInfo);

                    var data = "Tb_Schedule_ffs_Update_App" + "~" + u_sql;
                    data=data.Replace(".", "dot");
                    var pay_load = Convert.ToBase64String(Encoding.UTF8.GetBytes(data));

                    string url = "https://schedule-cms.example/api/field/Post_Multiple_Data_Void/Tb_Schedule_ffs_Update_App";

                    // The body is the plain "~"-joined text, sent as StringContent with its
                    // default text content type.
                    var content = new System.Net.Http.StringContent(data);
                    // A lost network or a timeout throws: the post counts as failed, below.
                    System.Net.Http.HttpResponseMessage result = null;
                    try { result = await client.PostAsync(url, content); }
                    catch (Exception) { }

                    // Only a 2xx status counts as saved; on success the list reload also rebuilds
                    // the form.
                    if (result != null && result.IsSuccessStatusCode)
                    {
                        await DisplayAlert("SUCCESS", "Schedule Updated Successfully", "OK");
                        GetUserSchedulesAsync();
                    }
                    else
                    {
                        // The saved form comes back with the user's input still in its controls,
                        // so they can submit again.
                        Content = form;
                        Title = "Add Schedule";
                        await DisplayAlert("Error", "An error occured. Please try again later", "OK");
                    }
                }
                else if (return_flag == "A")
                {
                    // Same field order as the update, except that the last field is user_email in
                    // place of a record id, since no record exists yet for that day.
                    var polo_sql = user_id + "~" + picker_date.Date.ToString("dd-MM-yyyy") + "~"+"null" + "~" + entry_no_doc.Text + "~" + user_email + "~" + entry_city.Text + "~"  +user_email;

                    System.Net.Http.HttpClient client = new System.Net.Http.HttpClient();
                    string authInfo = String.Format("{0}:{1}", "<api-username>", "<api-password>");
                    authInfo = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(authInfo));
                    client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", authInfo);

                    var post_data = "Tb_Schedule_ffs_Insert_App" + "~" + polo_sql;
                    post_data = post_data.Replace(".", "dot");
                    var pay_load = Convert.ToBase64String(Encoding.UTF8.GetBytes(post_data));

                    // Inserts go to a different endpoint from updates.
                    string url = "https://schedule-cms.example/api/field/Post_Multiple_Data/Tb_Schedule_ffs_Insert_App";

                    var content = new System.Net.Http.StringContent(post_data);
                    // A lost network or a timeout throws: the post counts as failed, below.
                    System.Net.Http.HttpResponseMessage result = null;
                    try { result = await client.PostAsync(url, content); }
                    catch (Exception) { }

                    // The same success test as the update: no response or a non-2xx status brings
                    // the form back.
                    if (result != null && result.IsSuccessStatusCode)
                    {
                        await DisplayAlert("SUCCESS", "Schedule Added Successfully", "OK");
                        GetUserSchedulesAsync();
                    }
                    else
                    {
                        Content = form;
                        Title = "Add Schedule";
                        await DisplayAlert("Error", "An error occured. Please try again later", "OK");
                    }
                }
                else if (return_flag == "0")
                {
                    // The check failed and said so; the form comes back for another try.
                    Content = form;
                    Title = "Add Schedule";
                }
            }
           
           
        }

        /// <summary>
        /// Asks the service for the user's entry on the picked date and returns one code: "0" on an
        /// error reply, "U" when the found record's status is "p", "N" for any other status, and
        /// "A" when the reply has no marker. It also sets id_str and status_str, which the update
        /// post reads.
        /// </summary>
        private async Task<string> CheckEntryAlreadyExistAsync(string user_id)
        {
            // GetData_twovar takes two arguments, the user id and the date as dd-MM-yyyy, in the
            // same format the posts send.
            var ws_name = "Tb_Schedule_ffss_Select_By_UserId_Date_App~" + user_id + "~" + picker_date.Date.ToString("dd-MM-yyyy");
            clWebService ws = new clWebService();
            var str_results_test = await ws.GetRest_Async_Main("GetData_twovar", ws_name);
            flag = "0"; // this check's own answer: a failed check must not return the last one's

            // Error replies leave flag at "0", which the submit handler answers by restoring the
            // form.
            if (str_results_test.PadRight(3).Substring(1, 2) == "IE")
            {
                var str_data = str_results_test.Split('~')[1];
                if (str_data == "A task was canceled.")
                {
                    await DisplayAlert("Internet Error", "Please try after some time. Make sure that you have active internet", "Ok");
                }
                else
                {
                    await DisplayAlert("Error", "Please try after some time", "Ok");
                }
            }
            else if (str_results_test.PadRight(3).Substring(1, 2) == "Fa")
            {
                await DisplayAlert("Error", "Please try after some time. Error Text:" + str_results_test, "Ok");
            }
            else if(str_results_test.Contains("$$$$"))
            {
                str_results_test = str_results_test.Replace("$$$$", "");

                string[] rows = str_results_test.Split(new string[] { "~R~" }, StringSplitOptions.None);

                string[] columns = rows[0].Split(new string[] { "#C#" }, StringSplitOptions.None);
                int arr_tes_id = 0, arr_status = 0;
                for (int i = 0; i < columns.Length - 1; i++)
                {
                    if (columns[i] == "Id")
                    {
                        arr_tes_id = i;
                    }
                    else if (columns[i] == "Status")
                    {
                        arr_status = i;
                    }
                }
                // Each row overwrites id_str and status_str, so when there are several rows the
                // last one decides.
                for (int j = 1; j < rows.Length - 1; j++)
                {

                    string[] data_rows = rows[j].Split(new string[] { "#C#" }, StringSplitOptions.None);

                    id_str = data_rows[arr_tes_id];
                    status_str = data_rows[arr_status];
                }

                // The comparison is case-sensitive: only a lowercase "p" allows an update.
                if (status_str == "p")
                {
                    flag = "U";
                }
                else
                {
                    flag = "N";
                    // After the alert, the reload replaces the spinner, so the caller does not
                    // need to restore the form for "N".
                    await DisplayAlert("Alert", "You cannot edit this record. Please contact your Administrator", "Ok");
                    GetUserSchedulesAsync();
                }
            }
            else
            {
                flag = "A";
            }

            return flag;
        }

        /// <summary>
        /// Row model for the list: its property names are the binding paths the cell template uses,
        /// and every value stays as text taken from the reply.
        /// </summary>
        public class list_data
        {
            public string Id { get; set; }
            public string Date { get; set; }
            public string lbl_city { get; set; }
            public string lbl_no_Doc { get; set; }
            public string list_status { get; set; }

        }
    }
}
