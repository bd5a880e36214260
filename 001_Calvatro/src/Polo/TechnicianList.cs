/*
 * A page that fetches the technicians of one collection centre, lets the user filter them by name,
 * and allots the tapped technician to the patient's order. The constructor calls GetAllData before
 * it builds the list, the entry and the search row. GetAllData's code after its first await reads
 * lv_List and stks, which the constructor creates after that call returns. Typing filters the
 * fetched list at once, and the search button filters it and rebuilds the scroll view. Tapping a
 * technician posts the order as approved, posts a pending zero-amount cash-on-delivery payment for
 * the order id the server returns, then replaces the app's main page.
 */
using System;
using System.Net.Http;
using Xamarin.Forms;
using Calvatro.Model;
using System.Collections.Generic;
using System.Linq;
using Calvatro.Polo;
using Newtonsoft.Json;
using Plugin.RestClient;

namespace Calvatro.Polo
{
    public class TechnicianList : ContentPage
    {
        /// <summary>
        /// The row template overwrites t1, stk1, view, Id1, Panel and lbl_reporting_icon for every
        /// row it builds, so these fields hold only the last row's views.
        /// </summary>
        StackLayout stks, t1, stk1, view; Entry entSearch;
        ListView lv_List;
        Label lbl_reporting_icon, Id1, Panel;
        Button btn_search;
        ToolbarItem new_tb;
        /// <summary>
        /// center_Id is the id passed to the constructor; it forms the fetch route and is written
        /// as the payment's Modify_By. The user fields are set only by GetUserData.
        /// </summary>
        string User_mob, User_email, User_name, center_Id;
        ScrollView scr;

        string test_id;
        string str_results_test;
        /// <summary>
        /// Holds the full fetched list, which the filters only read; it starts empty, so filtering
        /// before the fetch ends shows nothing.
        /// </summary>
        List<Tech_Login> lst_data_main = new List<Tech_Login>();

        Order Order = new Order();
        CollectionCentre myCentre = new CollectionCentre();
        Patient_Name PatientDetails = new Patient_Name();
        Payment pay = new Model.Payment();
        public TechnicianList(string id, Patient_Name patient)
        {
            center_Id = id;
            Title = "Search Technician";
            BackgroundColor = Color.FromHex("#efeeed");
            // Not awaited: it runs until its first await and then the constructor goes on.
            GetAllData();
            Order = patient.order;
            PatientDetails = patient;

            // Each row binds the hidden Id label and the visible Tech_Name label, shown beside a
            // FontAwesome glyph.
            var temp = new DataTemplate(() =>
            {
                Id1 = new Label();
                Id1.SetBinding(Label.TextProperty, "Id");
                Id1.IsVisible = false;

                Panel = new Label();
                Panel.SetBinding(Label.TextProperty, "Tech_Name");
                Panel.HorizontalOptions = LayoutOptions.FillAndExpand;
                Panel.VerticalOptions = LayoutOptions.CenterAndExpand;
                Panel.FontSize = 20;
                Panel.TextColor = Color.Black;
                lbl_reporting_icon = new Label { FontFamily = "FontAwesome", Text = "\uF2BD", FontSize = 40, TextColor = Color.LightGray, VerticalOptions = LayoutOptions.CenterAndExpand };
                t1 = new StackLayout { Spacing = 10, Orientation = StackOrientation.Horizontal,
                    Padding = new Thickness(5, 5, 5, 5),
                    Children = { lbl_reporting_icon, Panel }
                };
                stk1 = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { t1 } };
                view = new StackLayout{
                    BackgroundColor = Color.White,
                    Padding = new Thickness(10, 10, 10, 10),
                    Margin = new Thickness(5, 5, 5, 5),
                    Children = { Id1,stk1 }
                };

                return new ViewCell
                {
                    View = view
                };
            });


            entSearch = new Entry { HorizontalOptions = LayoutOptions.FillAndExpand, TextColor = Color.FromHex("#0076be"), BackgroundColor = Color.White, Placeholder = "Search Test", HorizontalTextAlignment = TextAlignment.Center, PlaceholderColor = Color.Gray };
            // Every keystroke refilters the list.
            entSearch.TextChanged += EntSearch_TextChanged;


            btn_search = new Button
            {
                FontFamily = "FontAwesome",
                Text = "\uF002",
                BackgroundColor = Color.FromHex("#0076be"),
                TextColor = Color.White,
                FontSize = 17,
                HorizontalOptions = LayoutOptions.End
            };

            btn_search.Clicked += Add_Clicked1;

            // HasUnevenRows lets each padded cell take its own height.
            lv_List = new ListView { ItemTemplate = temp, SeparatorColor = Color.FromHex("#ddd"), HasUnevenRows = true };


            stks = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(10, 10, 10, 0),
                Children = { entSearch }
            };

            lv_List.ItemSelected += async (sender, e) =>
            {
                var activityIndicator = new ActivityIndicator { HorizontalOptions = LayoutOptions.CenterAndExpand, Color = Color.Black, IsVisible = true, IsRunning = true };

                // The spinner goes up before the null check, so the null event raised by clearing
                // SelectedItem also shows it; the catch path puts the list back after clearing for
                // this reason.
                Content = activityIndicator;
                Title = "Wait";

                if (e.SelectedItem == null)
                {
                    return;
                }

                Tech_Login Technician = (Tech_Login)e.SelectedItem;
                try
                {
                    // The technician's numeric Id is stored on the order as a string.
                    Order.Allocate_Status = "Approved"; Order.Technician = Technician.Id.ToString();
                    // Midnight is appended so the stored date string parses as a full timestamp. It
                    // is then reformatted day first, e.g. 5 March 2017 becomes "05/03/2017". A date
                    // already in that form (an earlier failed try wrote it) is read as such.
                    Order.Date = (DateTime.TryParseExact(Order.Date, "dd/MM/yyyy", null, System.Globalization.DateTimeStyles.None, out DateTime own) ? own : Convert.ToDateTime(Order.Date + " 12:00:00 AM")).ToString("dd/MM/yyyy");
                    string result = await new RestClient<Order>().PostAsyncDataUser(Order);
                    // The reply is a quoted string: the first and last characters are cut, e.g.
                    // "\"a,42\"" becomes "a,42", and its second comma field, "42", becomes the
                    // payment's Order_Id. A reply with no comma, or under two characters, throws
                    // into the catch after the order has already been posted.
                    result = result.Substring(1, result.Length - 2);

                    Payment pay = new Payment();
                    pay.Id = 0; pay.Order_Id = result.Split(',')[1]; pay.Payment_Amount = "0"; pay.Mode = "COD"; pay.Reference = "";
                    // The payment date uses the current culture's short date pattern, not the
                    // fixed day-first form used for the order.
                    pay.Status = "Pending"; pay.Date = System.DateTime.Now.ToString("d"); pay.Rec_State = "I"; pay.Temp = "C";
                    pay.Rec_Operation = "Insert"; pay.Modify_By = center_Id; pay.Modify_On = System.DateTime.Now.ToString();
                    await new RestClient<Payment>().PostAsyncDataNo(pay, "api/Payments/");
                }
                catch (Exception)
                {
                    // A lost network or an error status: nothing is told as allotted. The selection
                    // is cleared first (its handler puts up the spinner), then the list comes back
                    // so a technician can be tapped again.
                    await DisplayAlert("Error", "Please try after some time", "Ok");
                    ((ListView)sender).SelectedItem = null;
                    Title = "Search Technician";
                    Content = scr;
                    return;
                }
                await DisplayAlert("Alert", "Technician Alloted Successfully. \n", "OK");
                // Replacing MainPage with a new navigation page drops this page and its back
                // stack.
                Application.Current.MainPage = new NavigationPage(new Technician_Home());
                ((ListView)sender).SelectedItem = null;
            };
        }

        /// <summary>
        /// The platform database service returns the local user table as one string: rows split on
        /// "~R~", columns on "#C#", with row 0 holding the column names. Both loops stop one short,
        /// so the last piece of each split is never read. A column name that is not found leaves
        /// its index at 0, each row overwrites the three fields so the last row wins, and with no
        /// data rows the fields stay null.
        /// </summary>
        void GetUserData()
        {
            iMyInterface IDb = DependencyService.Get<iMyInterface>();
            string query = "Select * from tb_local_user";
            int name = 0, Email = 0, Mobile = 0;
            string[] distData = IDb.db_data_reader_with_column("Polo.db3", query).Split(new[] { "~R~" }, StringSplitOptions.None);
            string[] columns = distData[0].Split(new[] { "#C#" }, StringSplitOptions.None);
            for (int i = 1; i < distData.Length - 1; i++)
            {
                string[] rows = distData[i].Split(new[] { "#C#" }, StringSplitOptions.None);
                for (int c = 0; c < columns.Length - 1; c++)
                {
                    if (columns[c] == "Id")
                    {
                    }
                    else if (columns[c] == "Name")
                    {
                        name = c;
                    }
                    else if (columns[c] == "Email")
                    {
                        Email = c;
                    }
                    else if (columns[c] == "Mobile")
                    {
                        Mobile = c;
                    }
                }
                User_mob = rows[Mobile];
                User_email = rows[Email];
                User_name = rows[name];
            }
        }

        void EntSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The match ignores case by lowering both sides; empty text matches every technician.
            lv_List.ItemsSource = lst_data_main.Where(x => x.Tech_Name.ToLower().Contains(entSearch.Text.ToLower()));
        }
        async void Add_Clicked1(object sender, EventArgs e)
        {
            // Empty or null text stops here with an alert, and the list is left as it was.
            if (entSearch.Text == null || entSearch.Text == "")
            {
                await DisplayAlert("Alert", "Please Enter Technician Name", "Ok");
                return;
            }
            // ToList fixes the matches at the time of the click.
            lv_List.ItemsSource = lst_data_main.Where(x => x.Tech_Name.ToLower().Contains(entSearch.Text.ToLower())).ToList();
            scr = new ScrollView();
            Title = "Search Technician";
            // The same stks and lv_List are placed in a new scroll view, which is then shown.
            scr.Content = new StackLayout { Children = { stks, lv_List } };
            Content = scr;
        }

        async void GetAllData()
        {
            var activityIndicator = new ActivityIndicator { HorizontalOptions = LayoutOptions.CenterAndExpand, Color = Color.Black, IsVisible = true, IsRunning = true };

            Content = activityIndicator;
            Title = "Wait";
            // A fresh scroll view is made before the fetch; the select handler's catch path shows
            // this same view again.
            scr = new ScrollView();
            try
            {
                // The centre id is appended to the route, e.g. id "7" gives
                // "Technician/ByCenterId/7".
                lst_data_main = await new RestClient<Tech_Login>().GetAsyncData("Technician/ByCenterId/" + center_Id);
            }
            catch (Exception)
            {
                // A lost network or an error status: the error is shown and the (empty) list
                // comes back.
                await DisplayAlert("Error", "Please try after some time", "Ok");
            }
            // On failure this binds whatever lst_data_main held before the call.
            lv_List.ItemsSource = lst_data_main;
            Title = "Search Technician";
            scr.Content = new StackLayout { Children = { stks, lv_List } };
            Content = scr;
        }
    }
}
