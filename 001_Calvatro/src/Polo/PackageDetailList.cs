/*
 * Shows the health packages for one city as a list of cards. The constructor does three things. It
 * stores the city id. It reads the signed-in technician's details from the local database. It
 * starts an asynchronous fetch of that city's packages. It then builds the card template and the
 * ListView. While the fetch runs, the page shows only an activity indicator. When it ends, the
 * fetched list becomes the ListView's source and the ListView is placed inside a ScrollView as the
 * page content. Tapping a card does nothing except clear the selection.
 */
namespace Calvatro.Polo
{
    using Plugin.RestClient;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Calvatro.Model;

    using Plugin.Geolocator;
    using Plugin.Geolocator.Abstractions;


    using Xamarin.Forms;
    using Newtonsoft.Json;
    using System.Net.Http;

    public class PackageDetailList : ContentPage
    {


        private Label lbl_cart_logo, lbl_cart_logo_rate, lbl_rupees, total, sub1, lbl_arrow_next, total1;


        private StackLayout stk5, gtotal, stkPanel, stks, t1, stk1, stk_lst, view, stk_sample, stk_precaution, stk_test, stk_why;

        private ListView lv_List;

        private Entry entSearch;
        private Label lbl_reporting_icon, lbl_info_icon, lbl_test_icon, lbl_sample_icon, lbl_why_icon;

        private BoxView box_line;
        /// <summary>
        /// The item template reassigns these fields each time it builds a cell, so after the list
        /// renders they point only at the views of the most recently built card.
        /// </summary>
        Label Test1, Id1, Panel, rate, Precaution, Report, why_lbl, Sample;
        /// <summary>
        /// Starting with an empty list means a failed fetch still leaves a non-null source to bind.
        /// </summary>
        private List<Packages> lst_data_main = new List<Packages>();
        Grid mygrid = new Grid();

        private Button add, btn_search;
        private Picker city_picker;
        private ToolbarItem new_tb;
        /// <summary>
        /// GetUserData fills these from the last data row of the local technician table; city_Id
        /// comes from the constructor argument and picks which packages are requested.
        /// </summary>
        private string User_mob, User_email, User_name, Centre_Id, User_Id, city_Id;
        ScrollView scr;
        Patient_Name myPatient = new Patient_Name();
        List<Order_Item> new_item = new List<Order_Item>();
        string test_id;
        public PackageDetailList(string city_id)
        {
            city_Id = city_id;
            Title = "Health Packages";
            BackgroundColor = Color.FromHex("#efeeed");
            // GetUserData runs first and synchronously. package_data is async void and not
            // awaited, so the constructor carries on as soon as that method reaches its first
            // await that has not yet completed.
            GetUserData();
            package_data();

            // The factory runs once for every cell the ListView creates. Each card stacks the
            // hidden Id label, the package name, the row with the reporting icon and Temp2, the
            // row with the icon and Temp3, a thin divider and the rate.
            DataTemplate dt = new DataTemplate(() =>
            {
                {
                    Test1 = new Label()
                    {
                        HorizontalOptions = LayoutOptions.StartAndExpand,
                        FontSize = 20,
                        TextColor = Color.FromHex("#5c92e8"),
                        FontAttributes = FontAttributes.Bold
                    };
                    // Bindings name Packages properties as strings; a misspelled name fails
                    // silently and the label stays empty.
                    Test1.SetBinding(Label.TextProperty, "Package_Name");
                    // The Id label is invisible, so each card carries the package id without
                    // showing it.
                    Id1 = new Label() { IsVisible = false };
                    Id1.SetBinding(Label.TextProperty, "Id");
                    Panel = new Label()
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        FontSize = 14
                    };
                    Panel.SetBinding(Label.TextProperty, "Package_Name");
                    rate = new Label()
                    {
                        HorizontalOptions = LayoutOptions.StartAndExpand,
                        FontSize = 17,
                        Margin = new Thickness(0, 10, 0, 0)
                    };
                    rate.SetBinding(Label.TextProperty, "Rate");
                    Panel.FontAttributes = FontAttributes.Bold;

                    Precaution = new Label()
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        FontSize = 14
                    };
                    Precaution.SetBinding(Label.TextProperty, "Precaution");

                    Report = new Label()
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        FontSize = 14
                    };
                    Report.SetBinding(Label.TextProperty, "Temp2");
                    why_lbl = new Label()
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        FontSize = 14
                    };
                    why_lbl.SetBinding(Label.TextProperty, "Temp3");

                    // Each icon label draws one glyph from the FontAwesome font family, so it only
                    // renders as an icon where that font is available to the platform.
                    lbl_why_icon = new Label
                    {
                        FontFamily = "FontAwesome",
                        Text = "\uf0f3",
                        FontSize = 20,
                        HorizontalOptions = LayoutOptions.Start,
                        TextColor = Color.FromHex("#5c92e8")
                    };
                    lbl_reporting_icon = new Label
                    {
                        FontFamily = "FontAwesome",
                        Text = "\uf017",
                        FontSize = 20,
                        TextColor = Color.FromHex("#5c92e8")
                    };
                    lbl_sample_icon = new Label
                    {
                        FontFamily = "FontAwesome",
                        Text = "\uf043",
                        FontSize = 20,
                        TextColor = Color.FromHex("#5c92e8")
                    };
                    lbl_test_icon = new Label
                    {
                        FontFamily = "FontAwesome",
                        Text = "\uf016",
                        FontSize = 20,
                        TextColor = Color.FromHex("#5c92e8")
                    };
                    lbl_info_icon = new Label
                    {
                        FontFamily = "FontAwesome",
                        Text = "\uf05a",
                        FontSize = 20,
                        TextColor = Color.FromHex("#5c92e8")
                    };

                    stkPanel = new StackLayout
                    {
                        Spacing = 20,
                        Orientation = StackOrientation.Horizontal,
                        Children = { Test1 }
                    };
                    t1 = new StackLayout
                    {

                        Orientation = StackOrientation.Horizontal,
                        Children = {
                              lbl_reporting_icon,
                              Report
                            }

                    };
                    stk_why = new StackLayout
                    {
                        Padding = new Thickness(0, 0, 0, 5),
                        Orientation = StackOrientation.Horizontal,
                        Children = {
                              lbl_why_icon,
                              why_lbl
                            }

                    };
                    stk1 = new StackLayout
                    {

                        Orientation = StackOrientation.Horizontal,
                        Children = {
                              t1
                            }
                    };

                    // A vertical StackLayout fills its children across its width by default, so
                    // the divider spans the card while staying one unit tall.
                    box_line = new BoxView()
                    {
                        WidthRequest = 1,
                        Color = Color.LightGray,
                        HeightRequest = 1
                    };

                    stk_lst = new StackLayout
                    {
                        Padding = new Thickness(0, 10, 0, 0),
                        Orientation = StackOrientation.Horizontal,
                        Children = {
                          rate
                    }
                    };
                    stk_test = new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Children = {
                              lbl_test_icon
                            }
                    };
                    view = new StackLayout()
                    {
                        BackgroundColor = Color.White,
                        Padding = new Thickness(20, 10, 20, 10),
                        Margin = new Thickness(10, 10, 10, 0),
                        Children =
                        {
                            Id1,
                            stkPanel,
                            stk1,
                            stk_why,
                            box_line,
                            stk_lst

                        }


                    };
                    return new ViewCell { View = view };
                }
            });


            // HasUnevenRows lets each card take the height of its content, which varies with the
            // length of the bound texts.
            lv_List = new ListView()
            {
                ItemTemplate = dt,
                SeparatorColor = Color.FromHex("#ddd"),
                HasUnevenRows = true,
            };

            // Setting SelectedItem back to null raises ItemSelected again with a null item, which
            // the first check ignores. Clearing the selection lets the same card be tapped again.
            lv_List.ItemSelected += (sender, e) =>
            {
                if (e.SelectedItem == null) return;
                var selected_package = (Packages)e.SelectedItem;
                ((ListView)sender).SelectedItem = null;
            };
        }
        /// <summary>
        /// Replaces the page with a spinner, requests the city's packages, then binds them and
        /// swaps in a ScrollView that holds the ListView. The title goes from Wait to Search Test,
        /// replacing the Health Packages title set in the constructor.
        /// </summary>
        private async void package_data()
        {
            var mIndicator = new ActivityIndicator
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Color = Color.Black,
                IsVisible = true,
                IsRunning = true
            };

            this.Content = mIndicator;
            Title = "Wait";
            scr = new ScrollView();

            try
            {
                // For city id 5 the request path is Package/By_CityId/5, and the response is read
                // as a list of Packages.
                lst_data_main = await new RestClient<Packages>().GetAsyncData("Package/By_CityId/"+city_Id);
            }
            catch (Exception)
            {
                // A lost network or an error status: the error is shown and the (empty) list
                // comes back.
                await DisplayAlert("Error", "Please try after some time", "Ok");
            }

            // This runs after the try and catch, so the ListView gets a source whether or not the
            // request succeeded.
            lv_List.ItemsSource = lst_data_main;

            Title = "Search Test";

            var content = new StackLayout
            {
                Children = {
                          lv_List
                      }
            };
            scr.Content = content;

            Content = scr;
        }
        /// <summary>
        /// Reads the local technician table through the platform database service and keeps Id,
        /// Tech_Name, Centre_Id and Phone_no.
        /// </summary>
        private void GetUserData()
        {


            iMyInterface imy = DependencyService.Get<iMyInterface>(DependencyFetchTarget.GlobalInstance);
            int cl1 = 0, cl2 = 0, cl3 = 0, cl4 = 0;

            string q11 = "Select * from tb_local_user_Tech";

            string p12 = imy.db_data_reader_with_column("Polo.db3", q11);
            // The reader's text is split into rows on ~R~ and each row into cells on #C#. Row 0
            // holds the column names. The loop reads rows 1 to Length-2, so the piece after the
            // last ~R~ is never treated as data.
            string[] r2 = p12.Split(new string[] { "~R~" }, StringSplitOptions.None);
            string[] c2 = r2[0].Split(new string[] { "#C#" }, StringSplitOptions.None);
            for (int j = 1; j < r2.Length - (1); j++)
            {
                string[] b2 = r2[j].Split(new string[] { "#C#" }, StringSplitOptions.None);
                // The inner loop stops one short of the column count, so the last piece of the
                // header split is never matched.
                for (int i4 = 0; i4 < c2.Length - (1); i4++)
                {

                    // A column that is not found leaves its index at 0, so that field takes the
                    // first column's value. With the header Id, Tech_Name, Centre_Id, Phone_no,
                    // the indexes become 0, 1, 2 and 3.
                    if (c2[i4] == "Id")
                    {
                        cl1 = i4;
                    }
                    else if (c2[i4] == "Tech_Name")
                    {
                        cl2 = i4;
                    }
                    else if (c2[i4] == "Centre_Id")
                    {
                        cl3 = i4;
                    }
                    else if (c2[i4] == "Phone_no")
                    {
                        cl4 = i4;
                    }
                }

                // These are overwritten for each data row, so with several rows the last one wins;
                // with no data rows the fields stay null.
                User_mob = b2[cl4];
                Centre_Id = b2[cl3];
                User_Id = b2[cl1];
                User_name = b2[cl2];

            }
        }
    }
}
