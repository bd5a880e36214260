/*
 * Shows a searchable list of tests for one city, loaded from a REST service, and offers handlers
 * that post cart or insert requests and read the local user row. The constructor saves the city
 * id, starts GetAllData, which shows a spinner at once, and builds the row template, the search
 * row and the list. When the fetch finishes, GetAllData swaps the page content to a scroll view
 * holding the search row and the list. Both search paths filter lst_data_main, the full unfiltered
 * list, by panel name. So clearing the text brings back every entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;

using System.Net.Http;
using System.Text;
using System.Net.Http.Headers;
using Plugin.RestClient;
using Calvatro.Model;
namespace Calvatro.Polo
{
    public class TestDetailList : ContentPage
    {

        Label lbl_cart_logo, lbl_cart_logo_rate, lbl_rupees, total, sub1, lbl_arrow_next, total1;
        StackLayout stk5, gtotal, stkPanel, stks, t1, stk1, stk_lst, view,stk_sample, stk_precaution, stk_test;
        Entry entSearch;
        ListView lv_List;
        Label Test1, Id1, Panel, rate, Precaution, Report, Sample, lbl_reporting_icon, lbl_info_icon, lbl_test_icon, lbl_sample_icon;
        Button add, btn_search;
        BoxView box_line;    
        Picker city_picker;
        ToolbarItem new_tb;
        String Str_City_Id, User_mob, User_email, User_name;        
        string city_Id;
        ScrollView scr;
        string test_id;
        string str_results_test;
        /// <summary>
        /// Starts empty, so a filter run before the fetch returns simply matches nothing.
        /// </summary>
        List<Tests> lst_data_main = new List<Tests>();
        
        public TestDetailList(string id)
        {            
            // Goes into the request path in GetAllData, as "Tests/By_Id/" plus this id.
            city_Id = id;                      
            Title = "Search Test";
            BackgroundColor = Color.FromHex("#efeeed");
            // This async void call runs up to its first await right away, putting the spinner and
            // the "Wait" title on screen. The list is filled in later.
            GetAllData();
            // The factory runs once per created cell, so fields such as Test1, Panel and view are
            // overwritten each time and only point to the controls of the most recently built
            // cell.
            var t = new DataTemplate(() =>
            {
                Test1 = new Label();
                // Each binding path names a property of the Tests item bound to the cell.
                Test1.SetBinding(Label.TextProperty, "Test_Panel");
                Test1.HorizontalOptions = LayoutOptions.StartAndExpand;
                Test1.FontSize = 14;

                Id1 = new Label();
                Id1.SetBinding(Label.TextProperty, "Id");
                // Stays hidden. It only carries the item's Id inside the cell.
                Id1.IsVisible = false;

                Panel = new Label();
                Panel.SetBinding(Label.TextProperty, "Panel_Name");
                Panel.HorizontalOptions = LayoutOptions.FillAndExpand;
                Panel.FontSize = 20;
                Panel.TextColor = Color.FromHex("#5c92e8");
                Panel.FontAttributes = FontAttributes.Bold;

                rate = new Label();
                rate.SetBinding(Label.TextProperty, "Rate");
                rate.HorizontalOptions = LayoutOptions.StartAndExpand;
                rate.FontSize = 17;
                rate.Margin = new Thickness(0, 10, 0, 0);

                Panel.FontAttributes = FontAttributes.Bold;

                Precaution = new Label();
                Precaution.SetBinding(Label.TextProperty, "Instruction");
               Precaution.HorizontalOptions = LayoutOptions.FillAndExpand;
                Precaution.FontSize = 14;

                Report = new Label();
                Report.SetBinding(Label.TextProperty, "Report");
                Report.HorizontalOptions = LayoutOptions.FillAndExpand;
                Report.FontSize = 14;

                Sample = new Label();
                Sample.SetBinding(Label.TextProperty, "Sample_Type");
                Sample.HorizontalOptions = LayoutOptions.FillAndExpand;
                Sample.FontSize = 14;

          
                lbl_reporting_icon = new Label { FontFamily = "FontAwesome", Text = "\uf017", FontSize = 20, TextColor = Color.FromHex("#5c92e8") };              
                lbl_sample_icon = new Label { FontFamily = "FontAwesome", Text = "\uf043", FontSize = 20, TextColor = Color.FromHex("#5c92e8") };  
                 lbl_test_icon = new Label { FontFamily = "FontAwesome", Text = "\uf016", FontSize = 20, TextColor = Color.FromHex("#5c92e8"), HorizontalOptions = LayoutOptions.Start  };                
                lbl_info_icon = new Label { FontFamily = "FontAwesome", Text = "\uf05a", FontSize = 20, TextColor = Color.FromHex("#5c92e8") };        
              

                stkPanel = new StackLayout
                {
                    Spacing = 20,
                    Orientation = StackOrientation.Horizontal,
                    Children =
                    {
                        Panel,
                    }
                };

                t1 = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Padding = new Thickness(0,0,0,5),
                    Children =
                    {
                        lbl_reporting_icon,
                        Report,
                    }
                };

                stk1 = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Children =
                    {
                        t1,
                    }
                };


                box_line = new BoxView
                {
                    WidthRequest = 1,
                    Color = Color.LightGray,
                    HeightRequest = 1,
                };

                stk_lst = new StackLayout
                {
                    Padding = new Thickness(0, 10, 0, 0),
                    Orientation = StackOrientation.Horizontal,
                    Children =
                    {
                        rate,
                    }
                };

                stk_sample = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Children =
                    {
                        lbl_sample_icon,
                        Sample,
                    }
                };

                stk_precaution = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Children =
                    {
                        lbl_info_icon,
                        Precaution,
                    }
                };

                
                stk_test = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Children =
                    {
                      lbl_test_icon,
                      Test1,

                    }
                };
                // Card order from top to bottom: hidden id, panel name, sample, instruction, test
                // panel, report, a one-pixel divider, then the rate.
                view = new StackLayout
                {
                    BackgroundColor = Color.White,
                    Padding = new Thickness(10, 10, 10, 10),
                    Margin = new Thickness(10, 10, 10, 0),
                    Children =
                    {
                        Id1,
                        stkPanel,
                        stk_sample,
                        stk_precaution,
                        stk_test,
                        stk1,
                        box_line,
                        stk_lst
                    }

                };
                return new ViewCell { View = view };
            });

            //-------------------------------city picker----------------
            city_picker = new Picker { Title = "select City", IsVisible=false, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.Transparent };
            city_picker.Items.Add("Chandigarh");
            city_picker.Items.Add("Punjab");
            city_picker.Items.Add("Haryana");
            city_picker.SelectedIndex = 0;


            entSearch = new Entry
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = Color.FromHex("#0076be"),
                BackgroundColor = Color.White,
                Placeholder = "Search Test",               
                HorizontalTextAlignment = TextAlignment.Center,
                PlaceholderColor = Color.Gray
            };
            // Filters live on every keystroke through EntSearch_TextChanged.
            entSearch.TextChanged += EntSearch_TextChanged;

            btn_search = new Button
            {
                FontFamily = "FontAwesome",
                Text = "\uf002",
                BackgroundColor = Color.FromHex("#0076be"),
                TextColor = Color.White,
                FontSize = 17,
                HorizontalOptions = LayoutOptions.End
            };
            // The icon button runs Add_Clicked1, which filters and also rebuilds the page layout.
            btn_search.Clicked += Add_Clicked1;

            lv_List = new ListView {
                ItemTemplate = t,
                SeparatorColor = Color.FromHex("#ddd"),
                HasUnevenRows = true
            };

            lv_List.ItemSelected += (sender, e) =>
            {
                // Setting SelectedItem to null raises ItemSelected again with a null item. This
                // early return stops that second call, so rows never stay highlighted.
                if (e.SelectedItem == null) return;
                ((ListView)sender).SelectedItem = null;
            };


            // The search row is kept in a field because both GetAllData and Add_Clicked1 place it
            // into a freshly built layout.
            stks = new StackLayout {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(10, 10, 10, 0),
                Children =
                {
                   entSearch,            
                }
            };
          
            new_tb = new ToolbarItem();
            new_tb.Text = "Select City";
            new_tb.Priority = 1;
            // Secondary order puts the item in the overflow menu rather than as a visible toolbar
            // button.
            new_tb.Order = ToolbarItemOrder.Secondary;
            new_tb.Clicked += New_tb_ClickedAsync;
        }
        /// <summary>
        /// Reads the local user table through the platform DependencyService implementation. The
        /// result is a text block with rows split by "~R~" and columns by "#C#", and the column
        /// names are in the first row.
        /// </summary>
        private void GetUserData()
        {
            iMyInterface MyInterface = DependencyService.Get<iMyInterface>();
            string selquery = @"Select * from tb_local_user";
            int Nameindex = 0, Emailindex = 0, Mobileindex = 0;
            string res = MyInterface.db_data_reader_with_column("Polo.db3", selquery);
            string[] val = res.Split(new string[] { "~R~" }, StringSplitOptions.None);
            string[] colnames = val[0].Split(new[] { "#C#" }, StringSplitOptions.None);
            // Starts at 1 to skip the header row and stops before the last segment, which is what
            // follows the final "~R~". For example,
            // "Id#C#Name#C#Email#C#Mobile#C#~R~1#C#n#C#e#C#m#C#~R~" gives one data row.
            for (int i = 1; i < val.Length - 1; i++)
            {
                string[] value = val[i].Split(new[] { "#C#" }, StringSplitOptions.None);
                // The bound also drops the empty segment after the final "#C#". In the example
                // above, Name, Email and Mobile map to indexes 1, 2 and 3.
                for (int j = 0; j < colnames.Length - 1; j++)
                {
                    if (colnames[j] != "Id")
                    {
                        if (colnames[j] == "Name")
                        {
                            Nameindex = j;
                        }
                        else if (colnames[j] == "Email")
                        {
                            Emailindex = j;
                        }
                        else if (colnames[j] == "Mobile")
                        {
                            Mobileindex = j;
                        }
                    }
                }
                // An index whose column is never found stays 0, which is the Id column's value. If
                // there are several rows, the last row's values win.
                User_mob = value[Mobileindex];
                User_email = value[Emailindex];
                User_name = value[Nameindex];
            }
        }

        void EntSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The comparison ignores case because both sides are lowered. Where is lazy: the
            // ListView enumerates it and reads entSearch.Text at that moment. A null Panel_Name
            // would throw here.
            lv_List.ItemsSource = lst_data_main.Where(x => x.Panel_Name.ToLower().Contains(entSearch.Text.ToLower()));
        }
        void Stck_cart_Click_Tapped(object sender, EventArgs e)
        {
            Navigation.PushAsync(new Ivy.Cart());
        }
        void New_tb_ClickedAsync(object sender, EventArgs e)
        {
            // Focus opens the picker, but the text below is set straight away from the selection
            // held at that moment, which is "Chandigarh" (index 0) until another is chosen.
            city_picker.Focus();
            new_tb.Text = city_picker.SelectedItem.ToString();
        }
        async void Add_ClickedAsync(object sender, EventArgs e)
        {
            // The id to add comes from the CommandParameter of the button that raised the event.
            string str_Sd = (sender as Button).CommandParameter.ToString();
            HttpClient client = new HttpClient();
            var auth = string.Format("{0}:{1}", "API_USER_PLACEHOLDER", "API_PASSWORD_PLACEHOLDER");
            var val = Convert.ToBase64String(Encoding.UTF8.GetBytes(auth));
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", val);
            // The payload is the table tag, a "~" separator, then the id.
            var str_post_data = "Tb_Add_To_Cart_Test_Insert_App~" + str_Sd;

            // Every dot is rewritten as "dot", so "12.5" is sent as "12dot5".
            str_post_data = str_post_data.Replace(".", "dot");
            var basicauthval = Convert.ToBase64String(System.Text.UTF8Encoding.UTF8.GetBytes(str_post_data));
            string Input_String3 = str_post_data;
            var url2 = "https://cms-service.example/api/lab/Post_Multiple_Data/Tb_Add_To_Cart_Test_Insert_App";
            // The payload is posted as a plain-text body. Basic auth uses the user:password pair
            // encoded in Base64 above.
            var content = new StringContent(Input_String3);
            var response = await client.PostAsync(url2, content);
            // Any non-success status shows the same "already exists" message, whatever the real
            // cause.
            if (response.IsSuccessStatusCode)
            {
                await DisplayAlert("SUCCESS", "Added To Cart", "OK");
            }
            else
            {
                await DisplayAlert("Error", "User already Exists", "OK");
            }
        }

        async void Add_Clicked2(object sender, EventArgs e)
        {
            HttpClient client = new HttpClient();
            var auth = string.Format("{0}:{1}", "API_USER_PLACEHOLDER", "API_PASSWORD_PLACEHOLDER");
            var val = Convert.ToBase64String(Encoding.UTF8.GetBytes(auth));
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", val);
            // test_id is a field that is not set anywhere in this class, so the payload depends on
            // whatever value it holds.
            var str_post_data = "Tb_App_Insert~" + test_id;
            // The payload is placed in the URL path and also sent as the body.
            var url2 = "https://cms-service.example/api/lab/Insert_Data1/"+ str_post_data;
            var content = new StringContent(str_post_data);
            var response = await client.PostAsync(url2, content);
            if (response.IsSuccessStatusCode)
            {
                await DisplayAlert("SUCCESS", "OTP has been sent to the mobile", "OK");
            }
            else
            {
                await DisplayAlert("Error", "Your Mobile already Exists", "OK");
            }
        }

        void root()
        {
            Navigation.PushAsync(new Ivy.Cart());
        }


        async void Add_Clicked1(object sender, EventArgs e)
        {

            // Both null and "" count as empty, so no filter runs until text is entered.
            if (entSearch.Text == null || entSearch.Text == "")
            {
                await DisplayAlert("Alert", "Please Enter Test Name", "Ok");
            }
            else
            {
                // ToList takes a snapshot here, unlike the lazy query used while typing, so later
                // text edits do not change this result.
                lv_List.ItemsSource = lst_data_main.Where(x => x.Panel_Name.ToLower().Contains(entSearch.Text.ToLower())).ToList();
                scr = new ScrollView();
                Title = "Search Test";
                // This local variable hides the field. this.stks refers to the shared search row,
                // which is moved into the new layout along with lv_List.
                StackLayout stks = new StackLayout()
                {

                    Children =
                    {
                        this.stks,
                        lv_List,
                    }
                };
                
                scr.Content = stks;
                // Each press replaces the whole page content with a new ScrollView.
                Content = scr;

            }
        }
        async void GetAllData()
        {
            ActivityIndicator act_indi = new ActivityIndicator
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Color = Color.Black,
                IsVisible = true,
                IsRunning = true
            };
            Content = act_indi;
            Title = "Wait";
            // Created now but filled only after the fetch, and then set as Content in place of the
            // spinner.
            scr = new ScrollView();
            
            RestClient<Tests> restClient = new RestClient<Tests>();
            try
            {
                // RestClient fetches the list for the city and deserializes it into Tests items.
                // The relative path is built from city_Id.
                lst_data_main = await restClient.GetAsyncData("Tests/By_Id/" + city_Id);
            }
            catch (Exception)
            {
                // A lost network or an error status: the error is shown and the (empty) list
                // comes back.
                await DisplayAlert("Error", "Please try after some time", "Ok");
            }
           
            // Runs whether or not the fetch succeeded, so after an error the list shows whatever
            // lst_data_main still holds.
            lv_List.ItemsSource = lst_data_main;

            Title = "Search Test";
            // Builds the same search-row-plus-list layout as Add_Clicked1, under the restored
            // "Search Test" title.
            StackLayout stks = new StackLayout()
            {

                Children =
                {
                this.stks,
                lv_List,
                }
            };

            scr.Content = stks;
            Content = scr;
        }
    }
}
