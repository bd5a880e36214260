/*
 * Builds a sign-in page where the user picks one of three roles (Marketing, Center, Phlebotomist),
 * enters a login and password, and is checked against a remote service chosen by that role. The
 * picker controls both the login entry's keyboard and placeholder and which branch of the log-in
 * handler runs. Phlebotomist and Center logins go through a typed REST client, and the returned
 * object is turned into a delimited row string. Marketing logins call a string web service, and
 * its reply is classified by a prefix. On success the row text goes to Retrieve_data or
 * Retrieve_data1, which rebuild a local table in Polo.db3 and then replace the app's main page;
 * failures show an alert and reset the main page to the Ivy sign-in page.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Calvatro.Polo
{
    public class Technician_Sign_In : ContentPage
    {
        Label welcome, welcome1;
        Entry name, pass;
        Label forgot;
        Button log_btn, sign;
        StackLayout stk, stk1, stk2;
        /// <summary>
        /// Every handler compares the picker's selected item text by exact string, so the item
        /// labels added in the constructor must match those comparisons.
        /// </summary>
        Picker select_type;
        public Technician_Sign_In()
        {
            Title = "Sign In";
            BackgroundColor = Color.White;
            welcome = new Label { Text = "Welcome to Medivale Diagnostics", HorizontalOptions = LayoutOptions.Center, FontSize = 20 };
            welcome1 = new Label { Text = "Use your credentials to login", HorizontalOptions = LayoutOptions.Center, };
            select_type =new Picker { HorizontalOptions = LayoutOptions.FillAndExpand };
            select_type.Items.Add("Marketing");
            select_type.Items.Add("Center");
            select_type.Items.Add("Phlebotomist");
            // Selecting index 0 here means SelectedItem is set before any handler calls ToString()
            // on it. The change handler is attached afterwards, so the initial Marketing choice
            // relies on the telephone keyboard and mobile placeholder given to the entry below.
            select_type.SelectedIndex = 0;
            select_type.SelectedIndexChanged += Select_type_SelectedIndexChanged;
            name = new Entry { Placeholder = "Your Registered Mobile", Keyboard = Keyboard.Telephone, HorizontalOptions = LayoutOptions.FillAndExpand };
            name.TextChanged += Name_TextChanged;
            pass = new Entry { IsPassword = true, Placeholder = "Password", HorizontalOptions = LayoutOptions.FillAndExpand };
            log_btn = new Button { BackgroundColor = Color.FromHex("#f0ad4e"), Text = "LOG IN", HorizontalOptions = LayoutOptions.Fill, TextColor = Color.White };
            log_btn.Clicked += Log_Clicked;
            forgot = new Label { Text = "Forgot Password?", HorizontalOptions = LayoutOptions.Center };
            // Tapping the label only shows an informational alert.
            var click = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            click.Tapped += ((sender, e) =>
            {
                DisplayAlert("Alert", "Please Contact Your Administrator.", "Ok");
                return;
            });

            forgot.GestureRecognizers.Add(click);
            sign = new Button { Text = "Not Registered Yet? Sign Up Now", HorizontalOptions = LayoutOptions.Fill, BackgroundColor = Color.FromHex("#337ab7"), TextColor = Color.White };
            sign.Clicked += Sign_Clicked;

            stk = new StackLayout { Padding = new Thickness(0, 50, 0, 0), Children = { welcome,welcome1 } };
            // The top stack pads 50 units from the top; this form stack adds 40 units on each side
            // and 80 above.
            stk1 = new StackLayout { Padding = new Thickness(40, 80, 40, 0), Children = { select_type,name, pass, log_btn, forgot } };

            Content = new StackLayout
            {
                Children =
                {
                    stk,stk1
                }
            };
        }

        /// <summary>
        /// Phlebotomist and Marketing get a telephone keyboard and a mobile placeholder, and Center
        /// gets an email keyboard and placeholder. Any other item text leaves the entry as it is.
        /// </summary>
        private void Select_type_SelectedIndexChanged(object sender, EventArgs e)
        {
             if (select_type.SelectedItem.ToString() == "Phlebotomist" || select_type.SelectedItem.ToString() == "Marketing")
            {
                name.Placeholder = "Your Registered Mobile";
                name.Keyboard = Keyboard.Telephone;
            }
            else if(select_type.SelectedItem.ToString()=="Center")
            {
                name.Keyboard = Keyboard.Email;
                name.Placeholder = "Enter center email";
            }
        }

        /// <summary>
        /// For the mobile-number roles, typing an 11th character shows an alert and clears the
        /// whole entry rather than trimming it. Clearing raises TextChanged again with an empty
        /// string, which passes the check. Center logins are emails and have no length check.
        /// </summary>
        private void Name_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (select_type.SelectedItem.ToString() == "Phlebotomist" || select_type.SelectedItem.ToString() == "Marketing")
            {
                if (name.Text.Length > 10)
                {
                    DisplayAlert("Error", "Please enter a valid mobile number", "ok");
                    name.Text = string.Empty;
                }
            }
        }

        /// <summary>
        /// Dispatches on the selected role. Once both fields are filled, each branch swaps the form
        /// for a spinner and sets the title to Wait before calling the network. On every normal
        /// path after that, Application.Current.MainPage is replaced, either by a success page or
        /// by a fresh sign-in page.
        /// </summary>
        private async void Log_Clicked(object sender, EventArgs e)
        {
            if (select_type.SelectedItem.ToString() == "Phlebotomist")
            {
                // The spinner is built before validation but shown only when both fields are
                // non-empty. A blank field only raises an alert and leaves the form in place.
                var loading = new ActivityIndicator { HorizontalOptions = LayoutOptions.CenterAndExpand, Color = Color.Black, IsVisible = true, IsRunning = true };
                if (name.Text == null || name.Text == "")
                {
                    await DisplayAlert("Error", "Username cannot be blank", "Ok");
                }
                else if (pass.Text == null || pass.Text == "")
                {
                    await DisplayAlert("Error", "Password cannot be blank", "Ok");
                }
                else
                {
                    Content = loading;
                    this.Title = "Wait";
                    var data = new Calvatro.Model.Tech_Login();
                    var loginApi = new Plugin.RestClient.RestClient<Calvatro.Model.Tech_Login>();
                    try
                    {
                        // Credentials are URL-escaped and appended as path segments: for example,
                        // name 555 and password a/b give Technician/Login/555/a%2Fb. Any exception
                        // from the call is reported as a connectivity problem.
                        data = await loginApi.GetAsyncDataNoList("Technician/Login/" + Uri.EscapeDataString(name.Text) + "/" + Uri.EscapeDataString(pass.Text) + "");
                    }
                    catch (Exception)
                    {
                        await DisplayAlert("Internet Error", "Please try after some time. Make sure that you have an active internet connection", "Ok");
                        Application.Current.MainPage = new NavigationPage(new Ivy.Sign_In());
                        return;
                    }
                    // A returned Id of 0 is read as rejected credentials.
                    if (data.Id == 0)
                    {
                        await DisplayAlert("Error", "Incorrect Credentials. Please try again.", "Ok");
                        Application.Current.MainPage = new NavigationPage(new Ivy.Sign_In());
                    }
                    else
                    {
                        // Builds the single-row text handed to Retrieve_data: the eight column
                        // names joined with #C#, then ~R~, then the row values in the same order,
                        // then a closing ~R~, all wrapped in quotes. Indicator is the literal T,
                        // and Temp1, Temp2 and Temp fill City_Id, Center_Code and City_Name. The
                        // values follow the column order of the table created in Retrieve_data.
                        string data1 = "\"Id#C#Tech_Name#C#Indicator#C#Phone_no#C#Centre_Id#C#City_Id#C#Center_Code#C#City_Name#C~R~"+data.Id+ "#C#"+data.Tech_Name+"#C#T#C#"+data.Mobile+"#C#"+data.Centre_Id+"#C#"+data.Temp1+"#C#"+data.Temp2+ "#C#"+data.Temp+" #C#~R~\"";
                        Retrieve_data(data1);
                    }
                }
            }
            else if (select_type.SelectedItem.ToString() == "Center")
            {
                var loading = new ActivityIndicator { HorizontalOptions = LayoutOptions.CenterAndExpand, Color = Color.Black, IsVisible = true, IsRunning = true };
                if (name.Text == null || name.Text == "")
                {
                    await DisplayAlert("Error", "Username cannot be blank", "Ok");
                }
                else if (pass.Text == null || pass.Text == "")
                {
                    await DisplayAlert("Error", "Password cannot be blank", "Ok");
                }
                else
                {
                    Content = loading;
                    this.Title = "Wait";
                    var data = new Calvatro.Model.CollectionCentre();
                    var loginApi = new Plugin.RestClient.RestClient<Calvatro.Model.CollectionCentre>();
                    try
                    {
                        // Same path scheme as the technician login, under Center/Login.
                        data = await loginApi.GetAsyncDataNoList("Center/Login/" + Uri.EscapeDataString(name.Text) + "/" + Uri.EscapeDataString(pass.Text) + "");
                    }
                    catch (Exception)
                    {
                        await DisplayAlert("Internet Error", "Please try after some time. Make sure that you have an active internet connection", "Ok");
                        Application.Current.MainPage = new NavigationPage(new Ivy.Sign_In());
                        return;
                    }
                    if (data.Id == 0)
                    {
                        await DisplayAlert("Error", "Incorrect Credentials. Please try again.", "Ok");
                        Application.Current.MainPage = new NavigationPage(new Ivy.Sign_In());
                    }
                    else
                    {
                        // For a center, Tech_Name holds Centre_Name and Indicator is C. Phone_no
                        // is the text null, Centre_Id repeats the center's own Id, the Center_Code
                        // slot carries Rec_Count, and City_Name is the literal nocity.
                        string data1 = "\"Id#C#Tech_Name#C#Indicator#C#Phone_no#C#Centre_Id#C#City_Id#C#Center_Code#C#City_Name#C~R~" + data.Id + "#C#" + data.Centre_Name + "#C#C#C#null#C#"+data.Id+"#C#"+data.City_Id+"#C#"+data.Rec_Count+ "#C#nocity #C#~R~\"";
                        Retrieve_data(data1);
                    }
                    
                }
            }
            else if (select_type.SelectedItem.ToString() == "Marketing")
            {
                var loading = new ActivityIndicator { HorizontalOptions = LayoutOptions.CenterAndExpand, Color = Color.Black, IsVisible = true, IsRunning = true };
                if (name.Text == null || name.Text == "")
                {
                    await DisplayAlert("Error", "Username cannot be blank", "Ok");
                }
                else if (pass.Text == null || pass.Text == "")
                {
                    await DisplayAlert("Error", "Password cannot be blank", "Ok");
                }
                else
                {
                    Content =loading;
                    this.Title = "Wait";

                    // Marketing uses a different service: one ~-separated string that names the
                    // query and is followed by the escaped mobile and password, sent with the
                    // GetData_twovar method name.
                    string serviceName = "Tb_Users_ByCred_Select_FFS_App~" + Uri.EscapeDataString(name.Text) + "~" + Uri.EscapeDataString(pass.Text) + "";
                    clWebService objWebservice = new clWebService();
                    Task<string> t2 = objWebservice.GetRest_Async_Main("GetData_twovar", serviceName);
                    string r1 = await t2;
                    var err_msg = "";
                    // The reply is classified by its second and third characters. For example, the
                    // reply xIE~A task was canceled. gives IE, and Split('~')[1] yields A task was
                    // canceled., which routes to the internet-error alert. Fa routes to a failure
                    // alert that shows the whole reply, and anything else is checked for the $$$$
                    // marker.
                    var errr = r1.Substring(1, 2);
                    if (errr == "IE")
                    {
                        err_msg = r1.Split('~')[1];
                        // This message is matched exactly; any other IE text gets the generic
                        // error alert.
                        if (err_msg == "A task was canceled.")
                        {
                            string title = "Internet Error";
                            string messsage = "Please try after some time. Make sure that you have an active internet connection";
                            await DisplayAlert(title, messsage, "Ok");
                            Application.Current.MainPage = new NavigationPage(new Ivy.Sign_In());
                        }
                        else
                        {
                            string title = "Error";
                            string messsage = "Please try after some time";
                            await DisplayAlert(title, messsage, "Ok");
                            Application.Current.MainPage = new NavigationPage(new Ivy.Sign_In());
                        }

                    }
                    else
                    {
                        if (errr == "Fa")
                        {
                            string title = "Error";
                            string messsage = "Please try after some time. Error Text:" + r1;
                            await DisplayAlert(title, messsage, "Ok");
                            Application.Current.MainPage = new NavigationPage(new Ivy.Sign_In());
                        }
                        else
                        {
                            // A successful reply carries $$$$, which is removed before the rest is
                            // stored as the user row. A reply without it counts as rejected
                            // credentials.
                            if (r1.Contains("$$$$"))
                            {
                                r1 = r1.Replace("$$$$", "");
                                Retrieve_data1(r1);
                                
                            }
                            else
                            {
                                await DisplayAlert("Error", "Incorrect Credentials. Please try again.", "Ok");
                                Application.Current.MainPage = new NavigationPage(new Ivy.Sign_In());
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Used by both the Phlebotomist and Center branches, so the last login of either kind owns
        /// tb_local_user_Tech. The method drops the table, recreates it with eight columns and
        /// fills it by passing the INSERT prefix and the delimited text to db_insert_bulk. The
        /// return value of the drop is not checked. The main page switches to Technician_Home only
        /// after the write, so the row is stored before that page is constructed.
        /// </summary>
        public void Retrieve_data(string data)
        {
            iMyInterface propertyInterface = DependencyService.Get<iMyInterface>();
            propertyInterface.db_non_query("Polo.db3", "DROP TABLE tb_local_user_Tech");
            string qry = "CREATE TABLE [tb_local_user_Tech]( [Id] [bigint] PRIMARY KEY NOT NULL,[Tech_Name] [varchar](300) NULL,[Indicator] [varchar](300) NULL,[Phone_no] [varchar](300) NULL,[Centre_Id] [varchar](300) NULL,[City_Id] [varchar](300) NULL,[Centre_code] [varchar](300) NULL,[City_Name] [varchar](300) NULL)";
            propertyInterface.db_non_query("Polo.db3", qry);
            string bulkdata = data;
            qry = "INSERT INTO [tb_local_user_Tech] VALUES (";
            propertyInterface.db_insert_bulk("Polo.db3", qry, bulkdata);
            Application.Current.MainPage = new NavigationPage(new Technician_Home());
        }

        /// <summary>
        /// Follows the same drop, create and bulk-insert order for Marketing users, into
        /// tb_local_user_ffs with five columns. Here the text is the service reply with $$$$
        /// removed, so its layout comes from the server rather than from this page. The method ends
        /// by showing MasterBasePage with the argument "11".
        /// </summary>
        public void Retrieve_data1(string data)
        {
            iMyInterface propertyInterface = DependencyService.Get<iMyInterface>();
            propertyInterface.db_non_query("Polo.db3", "DROP TABLE tb_local_user_ffs");
            string qry = "CREATE TABLE [tb_local_user_ffs]( [Id] [bigint] PRIMARY KEY NOT NULL,[Name] [varchar](300) NULL,[Phone_no] [varchar](300) NULL,[Email_Id] [varchar](300) NULL,[Designation] [varchar](300) NULL)";
            propertyInterface.db_non_query("Polo.db3", qry);
            string bulkdata = data;
            qry = "INSERT INTO [tb_local_user_ffs] VALUES (";
            propertyInterface.db_insert_bulk("Polo.db3", qry, bulkdata);
            Application.Current.MainPage = new MasterBasePage("11");
        }

        private void Sign_Clicked(object sender, EventArgs e)
        {
        }
    }
}
