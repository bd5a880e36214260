/*
 * Shows a form for adding a personal appointment and saves it to the Local_Calendar table of the
 * local database file through the platform iMyInterface service. The constructor lays out a title
 * entry, one date picker and two time pickers in a grid, along with an Add button and a message
 * label, and wires the Options toolbar item to invoke_action_sheet. On Add, btn_First_Clicked
 * combines the picked date with each time and inserts a row. If the insert reports failure, it
 * creates the table and retries once. invoke_action_sheet moves to another page or, for Home,
 * rebuilds the main page from the user type stored in Local_User.
 */
using System;
using Xamarin.Forms;

namespace Calvatro
{
    public class bribenex_scheduler_add : ContentPage
    {

        #region Addscheduler variables

        /// <summary>
        /// These inputs are kept as fields so that btn_First_Clicked can read them, and write to
        /// lbl_msg1, after the constructor returns.
        /// </summary>
        private Entry ent_Title;
        Label lbl_msg1;
        DatePicker Date_1;
        TimePicker Time_1, Time_2;
        #endregion

        public bribenex_scheduler_add()
        {
            Title = "Add Appointment";

            iMyInterface obj = DependencyService.Get<iMyInterface>();
            // Device.OnPlatform takes the iOS, Android and Windows Phone values in that order, so
            // iOS gets "Raleway", Android gets the font-file form and the third platform gets
            // null.
            Style LabelStyle = new Style(typeof(Label))
            {
                Setters = {
                new Setter {Property = Label.FontFamilyProperty , Value = Device.OnPlatform("Raleway","Raleway.ttf#Raleway",null) },
                new Setter {Property = Label.FontSizeProperty , Value = Device.GetNamedSize(NamedSize.Small, typeof(Label))}
            }
            };

            Style EntryStyle = new Style(typeof(Entry))
            {
                Setters = {
                new Setter {Property = Entry.FontFamilyProperty , Value = Device.OnPlatform("Raleway","Raleway.ttf#Raleway" ,null ) },
                new Setter {Property = Entry.FontSizeProperty , Value = Device.GetNamedSize(NamedSize.Small, typeof(Entry))}

            }
            };


            Style ButtonStyle = new Style(typeof(Button))
            {
                Setters = {
                new Setter {Property = Button.FontFamilyProperty , Value = Device.OnPlatform("Raleway","Raleway.ttf#Raleway" ,null ) },
                new Setter {Property = Button.FontSizeProperty , Value = Device.GetNamedSize(NamedSize.Small, typeof(Button))}
            }
            };



            ent_Title = new Entry()
            {
                Placeholder = "Title",
                Keyboard = Keyboard.Default,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White,
                TextColor = Color.Black,
                Style = EntryStyle
            };

            Label lbl_desc1 = new Label()
            {
                Text = "Date",
              HorizontalOptions = LayoutOptions.Start,
                 TextColor = Color.Black,
              Style = LabelStyle

            };

            // The date defaults to now and the times to 09:00 and 10:00, so a one-hour slot today
            // is ready if nothing is changed.
            Date_1 = new DatePicker()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Date = DateTime.Now

            };

            Label lbl_desc2 = new Label()
            {
                Text = "From (Time)",
                HorizontalOptions = LayoutOptions.Start,
                TextColor = Color.Black,
                Style = LabelStyle
            };

            Time_1 = new TimePicker()
            {
                Time = new TimeSpan(09, 00, 00),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };


            Label lbl_desc3 = new Label()
            {
                Text = "To (Time)",
                HorizontalOptions = LayoutOptions.Start,
                TextColor = Color.Black,
                Style = LabelStyle
            };

            Time_2 = new TimePicker()
            {
                Time = new TimeSpan(10, 00, 00),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

 



             Button btn_first = new Button
            {
                Text = "Add",
                BorderWidth = 1,
                BorderRadius = 3,
                Style = ButtonStyle,
                BackgroundColor = Color.Black,
                TextColor = Color.White,
                BorderColor = Color.Black,
                HorizontalOptions = LayoutOptions.FillAndExpand

            };

            btn_first.Clicked += btn_First_Clicked;
            btn_first.IsEnabled = true;

            // Starts empty; only the missing-title check writes to it.
            lbl_msg1 = new Label()
            {
                Text = "",
                HorizontalOptions = LayoutOptions.Center,
                TextColor = Color.Yellow,
                Style = LabelStyle
            };


            Image img1 = new Image
            {
                Source = Device.OnPlatform("bbalogo.png", "bbalogo.png", ""),
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };

            // Grid children are given as (view, column, row): each label sits in column 0 beside
            // its picker in column 1, and the title entry takes row 0.
            Grid grid1 = new Grid
            {
                ColumnSpacing = 5, RowSpacing = 5,
                Children = {
                    {ent_Title,0,0}, {lbl_desc1, 0,1},{Date_1,1,1} ,{lbl_desc2,0,2},{Time_1,1,2},{lbl_desc3,0,3},  {Time_2, 1,3}



                }

            };

            // Makes the title entry span both columns of row 0.
            Grid.SetColumnSpan(ent_Title, 2);

            StackLayout stack1 = new StackLayout
            {
                Children = { img1, grid1, btn_first, lbl_msg1 },
                Spacing = 15
            };


            ScrollView scroll1 = new ScrollView
            {
                Content = stack1
            };




            ToolbarItem tpb1 = new ToolbarItem
            {
                Text = "Options",
                Order = ToolbarItemOrder.Secondary,
                Command = new Command(() => invoke_action_sheet())
            };

            this.ToolbarItems.Add(tpb1);
            // Top padding is 20 on iOS only; the other platforms get 0.
            Padding = new Thickness(15, Device.OnPlatform(20, 0, 0), 5, 5);

            this.BackgroundColor = Color.White;
            Content = scroll1;
            Title = "Add Appointment";
        }

        async void btn_First_Clicked(object sender, EventArgs e)
        {
            // A null or empty title stops here with a message and nothing is saved; a title made
            // only of spaces still passes.
            if (string.IsNullOrEmpty(ent_Title.Text)) 
            { 
                lbl_msg1.Text = "Kindly enter title of the event";  
                lbl_msg1.IsVisible = true;  
            }
            else
            {

                // Only the date part of Date_1 is used and the seconds are set to 0; e.g. a Time_1
                // of 09:30 gives 09:30:00 on the picked day.
                DateTime date1 = new DateTime((Date_1.Date.Year), (Date_1.Date.Month),( Date_1.Date.Day), (Time_1.Time.Hours), (Time_1.Time.Minutes), 0);
                DateTime date2 = new DateTime((Date_1.Date.Year), (Date_1.Date.Month), (Date_1.Date.Day), (Time_2.Time.Hours), (Time_2.Time.Minutes), 0);

                iMyInterface obj = DependencyService.Get<iMyInterface>();
                string strquery;

                // Doubling single quotes keeps the title inside its SQL string literal, e.g. it's
                // becomes it''s.
                string title = ent_Title.Text.Replace("'", "''");
                // VALUES is positional, so the order title, from, to must match the column order
                // of the CREATE TABLE below; the dates are stored as DateTime.ToString() text in
                // the current culture.
                strquery = "INSERT INTO [Local_Calendar] VALUES ('" + title + "','" + date1.ToString() + "','" + date2.ToString() + "')";
         

                string loginResult = obj.db_non_query("Polo.db3", strquery);

                // A reply starting with "0" counts as success and any other reply sends the code
                // to the create-and-retry path; an empty reply makes Substring throw.
                if (loginResult.Substring(0, 1) == "0")
                {
                    await DisplayAlert("Success", "Event Added", "Ok");
                    await Navigation.PushAsync(new bribenex_scheduler());
                }
                else
                {
                    // Creates the table with three nullable varchar columns and retries the insert
                    // once; the result of CREATE is not checked, so the retried insert alone
                    // decides the outcome.
                    strquery = "CREATE TABLE [Local_Calendar]( [Title] [varchar](200) NULL, [Date_From] [varchar](200) NULL, [Date_To] [varchar](200) NULL)";
                    obj.db_non_query("Polo.db3", strquery);
                    
                    strquery = "INSERT INTO [Local_Calendar] VALUES ('" + title + "','" + date1.ToString() + "','" + date2.ToString() + "')";
                    loginResult = obj.db_non_query("Polo.db3", strquery);

                    if (loginResult.Substring(0, 1) == "0")
                    {
                        await DisplayAlert("Success", "Event Added", "Ok");
                        // Any exception from the push is swallowed and the page then pops itself
                        // off the stack; if the retry fails, no message is shown.
                        try
                        {
                        await Navigation.PushAsync(new bribenex_scheduler());
                        }
                        catch
                        {
                            
                        }
                        await Navigation.PopAsync();
                    }
                }
            }
        }

        /// <summary>
        /// Called from the Options toolbar item; DisplayActionSheet returns the text of the chosen
        /// button, so Cancel or a dismissed sheet matches no branch and nothing happens.
        /// </summary>
        public async void invoke_action_sheet()
        {
            var act_res = await DisplayActionSheet("Select Item", "Cancel", null, "Week View", "Month View", "Add Appointment","Home");

            if (act_res == "Month View")
            {
                // "Month View" opens bribenex_droid_month.
                await Navigation.PushAsync(new bribenex_droid_month());

            }
            else if (act_res == "Week View")
            {
                await Navigation.PushAsync(new bribenex_scheduler());

            }
            else if (act_res == "Add Appointment")
            {
                // Pushes a fresh instance of this same page on top of the current one.
                await Navigation.PushAsync(new bribenex_scheduler_add());

            }
            else if (act_res == "Home")
            {
                iMyInterface obj = DependencyService.Get<iMyInterface>();
                string user_type = "0";
                string strquery;

                // Reads Local_User with the same header-and-delimiter parsing as
                // ViewModel2.BookingAppointments, skipping the header record and the last split
                // piece.
                strquery = "Select * from Local_User";
                string data = obj.db_data_reader_with_column("Polo.db3", strquery);

                string[] readrecord = data.Split(new string[] { "~R~" }, StringSplitOptions.None);
                string[] readcolumn = readrecord[0].Split(new string[] { "#C#" }, StringSplitOptions.None);
                for (int i = 1; i <= readrecord.Length - 1 - 1; i++)
                {
                    string[] recordvalue = readrecord[i].Split(new string[] { "#C#" }, StringSplitOptions.None);

                    for (int k = 0; k <= readcolumn.Length - 1 - 1; k++)
                    {
                        // Each row whose User_Type is P, J or G overwrites user_type, so the last
                        // such row wins; any other value keeps the earlier one.
                        if (readcolumn[k] == "User_Type")
                        {
                            if (recordvalue[k] == "P")
                            {
                                user_type = "P";
                            }
                         else if (recordvalue[k] == "J")
                            {
                                user_type = "J";
                            }
                            else if (recordvalue[k] == "G")
                            {
                                user_type = "G";
                            }
                        }
                    }
                }



                // Setting MainPage replaces the whole navigation stack; P, J and G map to
                // MasterBasePage arguments "1", "2" and "3", and if no row matched, user_type
                // stays "0" and the current page remains.
                if (user_type == "P")
                {
                    Application.Current.MainPage = new MasterBasePage("1");
                }
                else if (user_type =="J")
                {
                    Application.Current.MainPage = new MasterBasePage("2");
                }
                else if (user_type == "G")
                {
                    Application.Current.MainPage = new MasterBasePage("3");
                }
            }
        }


    }

}
