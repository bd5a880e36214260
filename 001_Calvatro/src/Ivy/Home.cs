/*
 * Builds the landing page of the app: a banner image above a list of six menu rows, each of which
 * pushes a different page when tapped while the device is online. While the constructor runs, the
 * page subscribes to the "All" push topic and reads the saved city from the local SQLite table
 * tb_local_CityTable. The saved City_Id is then handed to the package and customize pages. If no
 * city row is stored, the app root is replaced with the city selection page. Retrieve_Local_City
 * rewrites that same table, and DefaultCitySelectAsync reads it back by column name.
 */
using System;
using System.Net.Http;
using Xamarin.Forms;
using ImageCircle.Forms.Plugin.Abstractions;
using System.Collections.Generic;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Plugin.FirebasePushNotification;

namespace Calvatro.Ivy
{
    public class Home : ContentPage
    {
        ScrollView scr;
        ListView lv_List;
        Label tube, blood;
        Label icon1, icon2, icon3, icon4;
        Label name1, name2, name3, name4;
        Image img1;
        Label lbl_city, lbl_icon_city;
        StackLayout stkimg, stk, stk1, stk2, stk3, stk4, box, boxname, box1, boxname1, box2, boxname2, box3, boxname3, box4, boxname4, stk_map;
        BoxView box_line;
        ToolbarItem new_tb;
        Picker city_picker;
        /// <summary>
        /// Display name of the city from the last row read in DefaultCitySelectAsync; it is also
        /// written into the toolbar item's text.
        /// </summary>
        string City;
        /// <summary>
        /// City identifier from the same row. It is read when a list row or tap handler fires, not
        /// when the page is built, so later calls see whatever value is set then.
        /// </summary>
        string City_ids;
        /// <summary>
        /// Raw response from the last GetAllData call; it stays an empty string until that call
        /// completes.
        /// </summary>
        string str_results_test = "";

        public Home()
        {
            // Subscribes this device to the "All" topic each time a Home page is constructed,
            // including when a tap or a "no record" result pushes a fresh Home.
            CrossFirebasePushNotification.Current.Subscribe("All");
            // The toolbar item must exist before DefaultCitySelectAsync runs, because that method
            // writes the city name into new_tb.Text.
            this.new_tb = new ToolbarItem { Text = "Select City", Priority = 1, Order = ToolbarItemOrder.Primary };
            this.new_tb.Clicked += New_tb_ClickedAsync;
            this.ToolbarItems.Add(new_tb);
            // This is async void and is not awaited. The database read and its loop contain no
            // await, so City_ids and City are already set when the constructor continues. Only the
            // alert path yields.
            DefaultCitySelectAsync();
            this.Title = "Home";
            this.BackgroundColor = Color.FromHex("#ddd");
            DataTemplate data = new DataTemplate(typeof(Calvatro.myViewCells.home_view_cell));
            lv_List = new ListView { ItemsSource = Get_Data(), ItemTemplate = data, VerticalOptions = LayoutOptions.FillAndExpand, SeparatorColor = Color.FromHex("#ddd") };
            lv_List.HasUnevenRows = true;
            lv_List.HeightRequest = 220;
            lv_List.ItemSelected += async (sender, e) =>
            {
                // Clearing SelectedItem at the end of this handler raises ItemSelected again with
                // a null item, and this early return ends that second call.
                if (e.SelectedItem == null)
                    return;
                // The Id strings tested below must match those created in Get_Data; a row whose Id
                // matches none of them does nothing.
                var o = e.SelectedItem as list_data;
                if (CrossConnectivity.Current.IsConnected)
                {
                    if (o.Id == "1")
                    {
                        await Navigation.PushAsync(new Calvatro.Ivy.Test());
                    }
                    else if (o.Id == "2")
                    {
                        await Navigation.PushAsync(new Calvatro.Ivy.Package(City_ids));
                    }
                    else if (o.Id == "3")
                    {
                        await Navigation.PushAsync(new Polo.Test_By_Condition());
                    }
                    else if (o.Id == "4")
                    {
                        await Navigation.PushAsync(new Calvatro.Ivy.Upload());
                    }
                    else if (o.Id == "5")
                    {
                        await Navigation.PushAsync(new Customize(City_ids));
                    }
                    else if (o.Id == "6")
                    {
                        await Navigation.PushAsync(new Calvatro.Ivy.Cart());
                    }
                }
                else
                {
                    await this.DisplayAlert("Internet Error", "Please try after some time. Make sure that you have active internet", "Ok");
                }
                ((ListView)sender).SelectedItem = null;
            };

            img1 = new Image { Source = "screen.jpg", Aspect = Aspect.AspectFit };
            stkimg = new StackLayout
            {
                Children = { img1 }
            };

            lbl_city = new Label { Text = "Select City" };
            lbl_icon_city = new Label { FontFamily = "FontAwesome", Text = "\uf041" };
            city_picker = new Picker { Title = "select City", HorizontalOptions = LayoutOptions.FillAndExpand, IsVisible = false, BackgroundColor = Color.Transparent };
            city_picker.Items.Add("Chandigarh");
            city_picker.Items.Add("Punjab");
            city_picker.Items.Add("Haryana");
            city_picker.Items.Add("Mohali");
            // The index is set before the handler is attached, so this initial choice does not
            // overwrite the toolbar text.
            city_picker.SelectedIndex = 1;
            city_picker.SelectedIndexChanged += City_picker_SelectedIndexChanged;

            stk_map = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { lbl_icon_city, lbl_city } };
            tube = new Label { FontFamily = "FontAwesome", Text = "\uf0c3", FontSize = 26, TextColor = Color.FromHex("#5c92e8") };
            blood = new Label { Text = "SELECT BLOOD TEST", FontSize = 14 };

            icon1 = new Label { FontFamily = "FontAwesome", Text = "\uf0fa", FontSize = 26, TextColor = Color.FromHex("#5c92e8") };
            icon2 = new Label { FontFamily = "FontAwesome", Text = "\uf21e", FontSize = 26, TextColor = Color.FromHex("#5c92e8") };
            icon3 = new Label { FontFamily = "FontAwesome", Text = "\uf0ee", FontSize = 26, TextColor = Color.FromHex("#5c92e8") };
            icon4 = new Label { FontFamily = "FontAwesome", Text = "\uf0f6", FontSize = 26, TextColor = Color.FromHex("#5c92e8") };

            name1 = new Label { Text = "PREVENTIVE HEALTH PACKAGES", FontSize = 14 };
            name2 = new Label { Text = "TESTS BY CONDITION", FontSize = 14 };
            name3 = new Label { Text = "UPLOAD MY PRESCRIPTION", FontSize = 14 };
            name4 = new Label { Text = "LAB REPORTS", FontSize = 14 };

            box_line = new BoxView { WidthRequest = 1, Color = Color.LightGray, HeightRequest = 1 };

            var tapGestureRecognizer = new TapGestureRecognizer();
            // Each tap handler calls PushAsync without awaiting it, so the handler returns before
            // the navigation finishes.
            tapGestureRecognizer.Tapped += (s, e) =>
            {
                Navigation.PushAsync(new Calvatro.Ivy.Home());
            };

            var tapGestureRecognizer1 = new TapGestureRecognizer();
            tapGestureRecognizer1.Tapped += (s, e) =>
            {
                Navigation.PushAsync(new Calvatro.Ivy.Package(City_ids));
            };

            var tapGestureRecognizer2 = new TapGestureRecognizer();
            tapGestureRecognizer2.Tapped += (s, e) =>
            {
                Navigation.PushAsync(new Polo.Test_By_Condition());
            };

            var tapGestureRecognizer3 = new TapGestureRecognizer();
            tapGestureRecognizer3.Tapped += (s, e) =>
            {
                Navigation.PushAsync(new Calvatro.Ivy.Upload());
            };

            var tapGestureRecognizer4 = new TapGestureRecognizer();
            tapGestureRecognizer4.Tapped += (s, e) =>
            {
                Navigation.PushAsync(new Calvatro.Test_Report());
            };

            box = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = new Thickness(30, 30, 30, 30), Children = { tube } };
            boxname = new StackLayout { Padding = new Thickness(0, 35, 15, 15), Children = { blood } };

            stk = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { box, boxname } };

            box1 = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = new Thickness(30, 30, 30, 30), Children = { icon1 } };
            boxname1 = new StackLayout { Padding = new Thickness(0, 35, 15, 15), Children = { name1 } };
            stk1 = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { box1, boxname1 } };

            box2 = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = new Thickness(30, 30, 30, 30), Children = { icon2 } };
            boxname2 = new StackLayout { Padding = new Thickness(0, 35, 15, 15), Children = { name2 } };
            stk2 = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { box2, boxname2 } };

            box3 = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = new Thickness(30, 30, 30, 30), Children = { icon3 } };
            boxname3 = new StackLayout { Padding = new Thickness(0, 35, 15, 15), Children = { name3 } };
            stk3 = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { box3, boxname3 } };

            box4 = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = new Thickness(30, 30, 30, 30), Children = { icon4 } };
            boxname4 = new StackLayout { Padding = new Thickness(0, 35, 15, 15), Children = { name4 } };
            stk4 = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { box4, boxname4 } };

            // Each tap recognizer is attached to the row StackLayout that holds both its icon and
            // its caption, so a tap on either part navigates.
            stk.GestureRecognizers.Add(tapGestureRecognizer);
            stk1.GestureRecognizers.Add(tapGestureRecognizer1);
            stk2.GestureRecognizers.Add(tapGestureRecognizer2);
            stk3.GestureRecognizers.Add(tapGestureRecognizer3);
            stk4.GestureRecognizers.Add(tapGestureRecognizer4);

            var st_list = new StackLayout { VerticalOptions = LayoutOptions.FillAndExpand, Padding = new Thickness(0, 0, 0, 0), Children = { lv_List } };

            var scr = new ScrollView { VerticalOptions = LayoutOptions.FillAndExpand, Content = st_list };

            var st = new StackLayout { Children = { stkimg, scr } };

            // The final page holds only the banner and a scroll view around the list.
            Content = st;
        }
        /// <summary>
        /// Restores the selected city from the local database. The reader returns one string in
        /// which rows are separated by "~R~" and columns by "#C#". Element 0 holds the column
        /// names, and the last element, after the final row separator, is skipped. For
        /// "Id#C#City_Id#C#City_Name#C#~R~1#C#7#C#Mohali#C#~R~", only i = 1 is read. That gives
        /// i_city_id = 1 and i_city_name = 2, so City_ids = "7" and City = "Mohali".
        /// </summary>
        private async void DefaultCitySelectAsync()
        {
            iMyInterface obj = DependencyService.Get<iMyInterface>();
            // Acts as a found flag: it becomes "1" only when at least one data row exists and the
            // header includes an "Id" column.
            string city = "0";
            // Column positions default to 0, so a header without City_Name or City_Id makes both
            // values come from the first column.
            int i_city_name = 0, i_city_id = 0;

            string query = "Select * from tb_local_CityTable";
            string[] arr_check = obj.db_data_reader_with_column("Polo.db3", query).Split(new string[] { "~R~" }, StringSplitOptions.None);

            string[] cols = arr_check[0].Split(new string[] { "#C#" }, StringSplitOptions.None);

            // Every row overwrites City_ids, City and the toolbar text, so the last stored row
            // wins.
            for (int i = 1; i < arr_check.Length - 1; i++)
            {
                string[] rows = arr_check[i].Split(new string[] { "#C#" }, StringSplitOptions.None);

                // The final column piece is skipped, because the trailing "#C#" leaves an empty
                // string there.
                for (int j = 0; j < cols.Length - 1; j++)
                {
                    if (cols[j] == "Id")
                    {
                        city = "1";
                    }
                    else if (cols[j] == "City_Name")
                    {
                        i_city_name = j;
                    }
                    else if (cols[j] == "City_Id")
                    {
                        i_city_id = j;
                    }
                }
                City_ids = rows[i_city_id];
                City = rows[i_city_name];
                new_tb.Text = City;
            }
            if (city != "1")
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    // Replaces the whole navigation stack with the city selection page rather than
                    // pushing it, so Home is not left underneath.
                    App.Current.MainPage = new NavigationPage(new Polo.select_city());
                }
                else
                {
                    await this.DisplayAlert("Internet Error", "Please try after some time. Make sure that you have active internet", "Ok");
                }
            }
        }
        /// <summary>
        /// Fetches the tests for a city from the web service. With New_Str_ids empty and city "7",
        /// the request parameter is "Tb_Tests_Select_By_PName_App~~7".
        /// </summary>
        private async void GetAllData(string Str_City_Id)
        {
            string New_Str_ids = "";
            string Passing_URL = "Tb_Tests_Select_By_PName_App" + "~" + New_Str_ids + "~" + Str_City_Id;
            str_results_test = await new clWebService().GetRest_Async_Main("GetData_twovar", Passing_URL);
            // Characters 1 and 2 of the response act as a status code: "IE" and "Fa" mark error
            // responses, and anything else is treated as data.
            string txt_mes_is_OK = str_results_test.Substring(1, 2);
            if (txt_mes_is_OK == "IE")
            {
                string[] str_message_parts = str_results_test.Split('~');
                string str_message_m = str_message_parts.Length > 1 ? str_message_parts[1] : "";
                // "A task was canceled." is the message .NET gives a canceled or timed-out HTTP
                // task, so it is reported as a connectivity problem.
                if (str_message_m == "A task was canceled.")
                {
                    await this.DisplayAlert("Internet Error", "Please try after some time. Make sure that you have active internet", "Ok");
                }
                else
                {
                    await this.DisplayAlert("Error", "Please try after some time", "Ok");
                }
            }
            else if (txt_mes_is_OK == "Fa")
            {
                await this.DisplayAlert("Error", "Please try after some time. Error Text:" + str_results_test, "Ok");
            }
            else
            {
                // A successful response without the "$$$$" marker counts as empty. A fresh Home is
                // then pushed on top of the current page.
                if (!str_results_test.Contains("$$$$"))
                {
                    await this.DisplayAlert("Error", "Sorry No Record Found", "Ok");
                    await Navigation.PushAsync(new Calvatro.Ivy.Home());
                }
            }
        }
        /// <summary>
        /// Replaces the stored city list with the supplied data. The table is dropped and recreated
        /// first, so earlier rows are discarded rather than merged. Its columns are Id, City_Id and
        /// City_Name, the names DefaultCitySelectAsync looks up.
        /// </summary>
        public void Retrieve_Local_City(string data)
        {
            iMyInterface obj = DependencyService.Get<iMyInterface>();
            obj.db_non_query("Polo.db3", "DROP TABLE tb_local_CityTable");

            string query = "";

            query = "CREATE TABLE [tb_local_CityTable]( [Id] [bigint] PRIMARY KEY NOT NULL,[City_Id] [varchar](300) NULL,[City_Name] [varchar](300) NULL)";
            obj.db_non_query("Polo.db3", query);
            string arr_parse = data;
            query = "INSERT INTO [tb_local_CityTable] VALUES (";
            // Passes the statement prefix and the raw data to the platform helper, which builds
            // and runs the inserts.
            obj.db_insert_bulk("Polo.db3", query, arr_parse);

        }
        private void City_picker_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Changes only the toolbar caption; City and City_ids keep their stored values.
            new_tb.Text = city_picker.SelectedItem.ToString();
        }
        private void New_tb_ClickedAsync(object sender, EventArgs e)
        {
            // Pushes the city selection page onto the current stack, unlike the no-city path,
            // which replaces the app root.
            Navigation.PushAsync(new Polo.select_city());

        }
        private void root()
        {
            Navigation.PushAsync(new Calvatro.Ivy.Cart());
        }

        /// <summary>
        /// Returns a new list of menu rows on each call. Row order sets display order, and each Id
        /// chooses the page opened in the ItemSelected handler. The Icon property is left unset;
        /// the image name goes in img_icon.
        /// </summary>
        public List<list_data> Get_Data()
        {
            return new List<list_data>()
            {
                new list_data {Id="1", img_icon="test.png", Test="Book a Test"},
                new list_data {Id="2", img_icon="health.png", Test="Preventive Health Packages"},
                new list_data {Id="3", img_icon="medical.png", Test="Tests By Medical Conditions"},
                new list_data {Id="4", img_icon="presc.png", Test="Upload My Prescription"},

                new list_data {Id="5", Test="Customize My Package", img_icon="cust.png"},
                new list_data {Id="6", Test="View Cart", img_icon="cart.png"},
            };

        }
        public class list_data1
        {
            public string Id { get; set; }
            public string Test { get; set; }
            public string Rate { get; set; }
            public string Precaution { get; set; }
            public string Report { get; set; }

            public string Sample { get; set; }
            public string Panel { get; set; }

            public string Add { get; set; }
        }
        /// <summary>
        /// Row model for the menu list. Every property is a string, so Ids are compared as text.
        /// </summary>
        public class list_data
        {
            public string Id { get; set; }
            public String Icon { get; set; }
            public string Test { get; set; }
            public string img_icon { get; set; }
        }
    }
}
