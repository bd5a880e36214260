/*
 * Shows the calls logged for the current user on today's date and offers a tap target that opens a
 * form for adding a call. The constructor first reads the user's id from a local database table
 * through a dependency service. It then builds the page and starts a web request for today's
 * calls, keyed by that id. The request first puts up a spinner, and when the reply comes it parses
 * the "~R~"/"#C#" delimited text into list_data1 rows for the ListView. It then puts the
 * constructed layout back as the page content. Tapping the strip checks that location services are
 * on before pushing the add form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using System.Net.Http;


using Plugin.Geolocator;


namespace Calvatro.IxteZo
{
    /// <summary>
    /// Content page whose layout is held in fields, so the async loader can swap the whole page
    /// back in after its spinner.
    /// </summary>
    public class Add_call_Outside : ContentPage
    {

        ToolbarItem new_tb;

        Label lbl_Heading, lbl_City_Heading, lbl_City_Hidden, lbl_calls_Heading;

        Image lbl_head_icon, lbl_city_icon, lbl_call_icon;

        Label lbl_add_call_icon,lbl_add_call_text,lbl_add_call_outside_text;

        StackLayout stk1, stk2, stk3, stk_add_call, stk_add_call_Outside, stk_lst, stk_lst1;

        ListView lv_List1;

        StackLayout stk_date_doc1, stk_desc1, view1;

        StackLayout stk_all_up, stk_1st_Heading, stk_date;

        Label Id1, lbl_Date1, lbl_City1, lbl_no_Doc1, lbl_desc1;

        ScrollView scr;

        BoxView box_line;

        /// <summary>
        /// Filled by GetUserData from the last row of the local user table; they stay null if that
        /// table returns no data rows.
        /// </summary>
        string user_id;
        string user_mob;
        string user_email;
        string user_name;

        string str_results_test;

        public Add_call_Outside()
        {

            this.Title = "Unscheduled Call";
            this.BackgroundColor = Color.FromHex("#efeeed");


            // Must run before GetUserCallsAsync, which puts user_id into the web method string.
            GetUserData();

            lbl_Heading = new Label
            {
                FontSize = 17,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };

            // Today's date as the page heading, for example "05 March 2024"; it follows the
            // device's current culture for the month name.
            lbl_Heading.Text = System.DateTime.Now.ToString("dd MMMM yyyy");

            lbl_head_icon = new Image
            {
               Source = "today.png",
                WidthRequest = 30,
                Aspect = Aspect.AspectFit

            };

            box_line = new BoxView { WidthRequest = 1, Color = Color.LightGray, HeightRequest = 1 };

            lbl_City_Heading=new Label
            {

                FontSize = 17,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
            };

            lbl_City_Hidden = new Label { IsVisible = false};

            lbl_calls_Heading = new Label
            {

                FontSize = 17,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
            };

            stk1 = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Children ={lbl_head_icon,lbl_Heading}
            };

            lbl_add_call_icon = new Label
            {
                FontFamily = "FontAwesome",
                FontSize = 22,
                Text = "\uF0FE",
                Margin = new Thickness(0,3,0,0),
                TextColor = Color.FromHex("#f0ad4e"),
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Start,
            };

            lbl_add_call_outside_text = new Label
            {
                FontSize = 17,
                Text = "ADD A CALL",
                FontAttributes=FontAttributes.Bold,
                HorizontalOptions=LayoutOptions.CenterAndExpand
            };


            stk_add_call_Outside = new StackLayout
            {
                BackgroundColor = Color.White,
                VerticalOptions=LayoutOptions.End,
                Padding = new Thickness(15,15,15,15),
                Orientation = StackOrientation.Horizontal,
                Children = { lbl_add_call_outside_text}
            };


            stk_lst = new StackLayout
            {
                VerticalOptions=LayoutOptions.End,
                Children = { stk_add_call_Outside}
            };
            // The recognizer sits on the outer stk_lst, so a tap anywhere in the white strip, not
            // only on its text, starts the location check.
            TapGestureRecognizer lv_viewclk = new TapGestureRecognizer();
            lv_viewclk.Tapped += Stck_add_Out_call_Click_TappedAsync;
            stk_lst.GestureRecognizers.Add(lv_viewclk);


            // The factory runs once per realised cell, so these fields are reassigned each time
            // and end up holding the views of the most recently created cell.
            DataTemplate linkTemplate = new DataTemplate(() =>
            {

                lbl_Date1 = new Label
                {
                    HorizontalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    Margin = new Thickness(0,5,0,0),
                    FontSize=20,
                    FontAttributes=FontAttributes.Bold,
                    TextColor = Color.White
                };
                // Binding paths are the property names of list_data1; renaming one side silently
                // leaves the label blank.
                lbl_Date1.SetBinding(Label.TextProperty, "Date1");

                stk_date = new StackLayout
                {
                    WidthRequest = 80,
                    BackgroundColor = Color.FromHex("#f0ad4e"),
                    Children = { lbl_Date1 }
                };

                lbl_City1 = new Label
                {
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    FontSize = 15,
                    TextColor = Color.Gray
                };
                lbl_City1.SetBinding(Label.TextProperty, "lbl_city1");

                lbl_no_Doc1 = new Label
                {
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    FontSize = 15,
                    TextColor = Color.Black
                };
                lbl_no_Doc1.SetBinding(Label.TextProperty, "lbl_no_Doc1");

                lbl_desc1 = new Label
                {
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    FontSize = 12,
                    TextColor = Color.Black
                };
                lbl_desc1.SetBinding(Label.TextProperty, "list_desc1");

                stk_date_doc1 = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Padding = new Thickness(5,5,5,5),
                    Margin = new Thickness(5,5,5,5),
                    Children = {lbl_no_Doc1,lbl_City1}
                };

                stk_desc1 = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Children = { stk_date, stk_date_doc1}
                };

                view1 = new StackLayout
                {
                    Spacing = 5,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Vertical,
                    Children = { stk_desc1}
                };

                // The date block is a fixed 80 wide and sits to the left of the name and city
                // column.
                return new ViewCell { View = view1 };
            }
            );

            lv_List1 = new ListView
            {
                ItemTemplate = linkTemplate,
                SeparatorColor=Color.FromHex("#ddd"),
                HasUnevenRows = true

            };
            lv_List1.ItemSelected += Lv_List1_ItemSelected;

            stk_lst1 = new StackLayout
            {
                Spacing = 10,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor=Color.White,
                Children = {lv_List1}
            };

            stk_1st_Heading = new StackLayout
            {
                BackgroundColor = Color.White,
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(5,5,5,5),
                Children = { stk1,lbl_City_Hidden}
            };


            // The method runs synchronously up to its first await, showing the spinner. The
            // constructor then resumes and builds stk_all_up and the toolbar, which the method's
            // branches later place into Content.
            GetUserCallsAsync();


            stk_all_up = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children = {stk_1st_Heading,stk_lst,stk_lst1}
            };

            new_tb = new ToolbarItem
            {
                Text = "Home",
                Priority = 1,
                Order = ToolbarItemOrder.Primary
            };

            new_tb.Clicked += New_tb_Clicked;

            this.ToolbarItems.Add(new_tb);

        }

        private void Lv_List1_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {

            // Resetting SelectedItem below raises this event again with a null item, which this
            // guard ignores.
            if (e.SelectedItem == null) return;
            var data = (Add_call_Outside.list_data1)e.SelectedItem;

            ((ListView)sender).SelectedItem = null;

        }



        private async void Stck_add_Out_call_Click_TappedAsync(object sender, EventArgs e)
        {

            var locator=CrossGeolocator.Current;
            // The plugin's desired accuracy is in metres. Only the enabled flag is read here; no
            // position is requested.
            locator.DesiredAccuracy = 50;

            if (locator.IsGeolocationEnabled)
            {
                // The add form is opened with five empty strings, so it starts with no prefilled
                // values.
                await Navigation.PushAsync(new Add_Other_Call("","","","",""));
            }
            else
            {
                await DisplayAlert("Alert", "Please enable location services and then try again.", "Ok");
            }

        }

        private void New_tb_Clicked(object sender, EventArgs e)
        {
            // Replacing MainPage discards the current navigation stack instead of popping back
            // through it.
            Application.Current.MainPage = new MasterBasePage("11");
        }

        private void GetUserData()
        {

            var db_interface = DependencyService.Get<iMyInterface>();
            string lst_text_query2 = "Select * from tb_local_user_ffs";
            int flag = 0, flag_name = 0, flag_email = 0, flag_mob = 0;
            // The reader returns one string: rows separated by "~R~" and columns by "#C#", with
            // row 0 holding the column names.
            string str2 = db_interface.db_data_reader_with_column("Polo.db3", lst_text_query2);
            string[] words22 = str2.Split(new[] { "~R~" }, StringSplitOptions.None);
            string[] words2 = words22[0].Split(new[] { "#C#" }, StringSplitOptions.None);
            // Starting at 1 skips the header row, and stopping before the last segment skips the
            // empty piece after a trailing "~R~". For "Id#C#Name#C#~R~7#C#X#C#~R~", only i = 1
            // ("7#C#X#C#") is read.
            for (int i = 1; i < words22.Length - 1; i++)
            {
                string[] words_local_settings = words22[i].Split(new[] { "#C#" }, StringSplitOptions.None);
                // Maps column names to positions. A column that is absent leaves its flag at 0, so
                // that field takes the first column's value instead.
                for (int i_Setting = 0; i_Setting < words2.Length - 1; i_Setting++)
                {
                    if (words2[i_Setting] == "Id")
                    {
                        flag = i_Setting;
                    }
                    else if (words2[i_Setting] == "Name")
                    {
                        flag_name = i_Setting;
                    }
                    else if (words2[i_Setting] == "Email_Id")
                    {
                        flag_email = i_Setting;
                    }
                    else if (words2[i_Setting] == "Phone_no")
                    {
                        flag_mob = i_Setting;
                    }

                }

                // With several rows each one overwrites these, so the last row wins.
                user_id = words_local_settings[flag];
                user_mob = words_local_settings[flag_mob];
                user_email = words_local_settings[flag_email];
                user_name = words_local_settings[flag_name];
            }


        }



        private async void GetUserCallsAsync()
        {

            ActivityIndicator ai = new ActivityIndicator
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Color = Color.Black,
                IsVisible = true,
                IsRunning = true
            };

            Content = ai;
            Title = "Wait";


            // Builds "method~userid~date", with the date as dd-MM-yyyy, for example
            // "...App0~7~05-03-2024"; the service splits it on "~".
            string wb_method = "Tb_Call_Details_ffs_Select_By_UserId_CurrentDate_App0" + "~" + this.user_id+ "~" + DateTime.Now.ToString("dd-MM-yyyy");

            // The reply is raw text: an error marker, a "$$$$"-tagged table, or anything else,
            // which is treated as no calls.
            str_results_test = await new clWebService().GetRest_Async_Main("GetData_twovar", wb_method);


            string header, detail;

            // Checks characters 1–2 of the reply, not 0–1, so the first character is skipped
            // before matching "IE" or "Fa". A reply shorter than three characters is padded, so
            // it reads as no calls.
            string str = str_results_test.PadRight(3).Substring(1, 2);



            if (str == "IE")

            {

                // Reads the second "~" segment and compares it with the message of a cancelled
                // .NET task. That message marks a timeout or lost connection rather than a server
                // error. A reply with no "~" would make index 1 out of range.
                if (str_results_test.Split('~')[1] == "A task was canceled.")
                {
                    header = "Internet Error";
                    detail = "Please try after some time. Make sure that you have active internet";
                    await DisplayAlert(header, detail, "Ok");
                }
                else
                {
                    header = "Error";
                    detail = "Please try after some time";
                    await DisplayAlert(header, detail, "Ok");
                }
                // The list could not load; the page and its ADD A CALL strip still can be used.
                this.Title = "Unscheduled Call";
                Content = new StackLayout { Spacing = 5, Margin = new Thickness(10, 10, 10, 10), Children = { stk_all_up } };
            }
            else if (str == "Fa")
            {
                header = "Error";
                // The raw reply is shown to the user as part of the message.
                detail = "Please try after some time. Error Text:" + str_results_test;
                await DisplayAlert(header, detail, "Ok");
                this.Title = "Unscheduled Call";
                Content = new StackLayout { Spacing = 5, Margin = new Thickness(10, 10, 10, 10), Children = { stk_all_up } };
            }
            else if (str_results_test.Contains("$$$$"))
            {
                // The marker is stripped before parsing, so "$$$$" cannot leak into a cell's text.
                lv_List1.ItemsSource = Get_Data11(str_results_test.Replace("$$$$", ""));

                this.Title = "Unscheduled Call";

                var stk_main_data = new StackLayout
                {
                    Spacing = 5,
                    Margin = new Thickness(10, 10, 10, 10),
                    Children = {stk_all_up}
                };
                // Restores the page built in the constructor, replacing the spinner set at the
                // start of this method. Every branch does this, the two error branches after
                // their alert.
                Content = stk_main_data;

            }
            else
            {
                // No marker and no error prefix: the list keeps no ItemsSource and shows empty
                // below the heading.
                this.Title = "Unscheduled Call";

                var stk_main_data = new StackLayout
                {
                    Spacing=5,
                    Margin=new Thickness(10,10,10,10),
                    Children = {stk_all_up}
                };
                Content = stk_main_data;
            }
        }

        /// <summary>
        /// Turns the delimited reply into list rows, using the header row to find each column by
        /// name rather than by fixed position.
        /// </summary>
        public List<Add_call_Outside.list_data1> Get_Data11(string data)
        {

            List<Add_call_Outside.list_data1> list = new List<Add_call_Outside.list_data1>();

            string[] words23 = data.Split(new[] { "~R~" }, StringSplitOptions.None);

            string[] words2 = words23[0].Split(new[] { "#C#" }, StringSplitOptions.None);


            int Name_Flag = 0, City_Flag = 0, Call_Details_time_Flag = 0, Description_Flag = 0;

            // The last header cell is skipped as the empty piece after a trailing "#C#". Id and
            // Call_Details_Date are matched but not stored, so they never reach a row.
            for (int i = 0; i < words2.Length - 1; i++)
            {

                    if (words2[i] == "Id")
                    { }
                    else if (words2[i] == "Call_Details_Date")
                    {
                    }
                    else if (words2[i] == "Name")
                    {
                        Name_Flag = i;
                    }

                    else if (words2[i] == "City")
                    {
                        City_Flag = i;
                    }
                    else if (words2[i] == "Call_Details_time")
                    {
                        Call_Details_time_Flag = i;
                    }

                    else if (words2[i] == "Description")
                    {
                        Description_Flag = i;
                    }

            }

            // As in GetUserData, row 0 is the header and the final empty segment after the
            // trailing "~R~" is ignored.
            for (int i = 1; i < words23.Length - 1; i++)

            {

                string[] row_data = words23[i].Split(new[] { "#C#" }, StringSplitOptions.None);

                    list.Add(new list_data1()
                    {
                        lbl_city1 = row_data[City_Flag].Replace("\\n","").Replace("\\r",""),
                        lbl_no_Doc1 = "Dr. "+row_data[Name_Flag].ToUpper(),
                        list_desc1 = row_data[Description_Flag],
                        Date1 = row_data[Call_Details_time_Flag].Split(' ')[0] + Environment.NewLine + row_data[Call_Details_time_Flag].Split(' ')[1].ToUpper(),
                    });

            }

            return list;

        }



        /// <summary>
        /// Row model for the ListView, whose property names are the binding paths in the item
        /// template; Id1 is never set by Get_Data11.
        /// </summary>
        public class list_data1 {
            public string Id1 { set; get; }
            public string Date1 { set; get; }
            public string lbl_city1 { set; get; }
            public string lbl_no_Doc1 { set; get; }
            public string list_desc1 { set; get; }
        }
    }
}
