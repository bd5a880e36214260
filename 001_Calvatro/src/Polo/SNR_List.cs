/*
 * A Xamarin.Forms page that lists the tests of one order item and lets the user switch tests on or
 * off, keeping the picks in a list of Snr_list entries for the current patient. The constructor
 * stores the patient, order, item id, item type and any earlier picks, finds the matching order
 * item, builds the row template, search box and Proceed button, then calls GetAllData. GetAllData
 * fetches the tests from a REST path chosen by item type and the item's Temp, switches on rows
 * already picked for this patient, and swaps the spinner for the list. Toggling a row adds or
 * removes its entry in new_snr_list, the search box filters the loaded tests by panel name, and
 * Proceed passes the order, patient name and picks to Technician_User_Detail.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Plugin.RestClient;
using System.Net.Http;
using System.Net.Http.Headers;
using Calvatro.Model;
using Newtonsoft.Json;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Share;

namespace Calvatro.Polo
{
    public class SNR_List : ContentPage
    {
        Label lbl_cart_logo;
        Label lbl_cart_logo_rate;
        Label lbl_rupees;
        Label total;
        Label sub1;
        Label lbl_arrow_next;
        Label total1;
        StackLayout stk5;
        StackLayout gtotal;
        StackLayout stkPanel;
        StackLayout stks;
        StackLayout t1;
        StackLayout stk1;
        StackLayout stk_lst, view, stk_sample, stk_precaution, stk_test;
        Grid mygrid = new Grid();
        Entry entSearch;
        ListView lv_List;
        Label lbl_reporting_icon, lbl_info_icon, lbl_test_icon, lbl_sample_icon;
        BoxView box_line;
        Label Test1;
        Label Id1;
        Label Panel;
        Label rate;
        Label Precaution;
        Label Report;
        Label Sample;
        Button add;
        Button btn_search;
        Picker city_picker;
        ToolbarItem new_tb;
        string Str_City_Id;
        string Centre_Id;
        string User_mob;
        string User_Id;
        string User_name;
        Switch mySwitch;
        StackLayout stk_left, stk_right, stk_main;
        Patient_Name myPatient = new Patient_Name();
        List<Patient_Name> pName = new List<Patient_Name>();
        List<Order_Item> new_item = new List<Order_Item>();
        /// <summary>
        /// Selection state shared by the toggle handler, GetAllData and Proceed; each entry is
        /// keyed by Item_Id, LISId and Patient_Name.
        /// </summary>
        List<Snr_list> new_snr_list = new List<Snr_list>();
        Order_Item selected_item = new Order_Item();
        Order order = new Order();
        string Items_Id;
        string Item_Type;
        Order myorder = new Order();
        ScrollView scr;
        /// <summary>
        /// Tests loaded by GetAllData; it is both the list's full source and the set the search box
        /// filters.
        /// </summary>
        List<TestsAll> lst_data_main = new List<TestsAll>();
        string test_id;
        string str_results_test;
        
        /// <summary>
        /// mysnrlist must not be null, since its Count is read at once; patient must not be null
        /// either.
        /// </summary>
        public SNR_List(Patient_Name patient, Order MyOrder, string Item_Id,string type,List<Snr_list> mysnrlist)
        {
            Items_Id = Item_Id;
            Item_Type = type;

            // A non-empty list is used as the same object, so toggles here change the caller's
            // list; an empty one is left alone and this page keeps its own new list.
            if(mysnrlist.Count != 0)
            {
                new_snr_list = mysnrlist;
            }
            
            myPatient = patient;

            myorder = MyOrder;

            if (patient.Items != null)
            {
                new_item = patient.Items;

                // Picks the order item whose Item_Id equals the given id; if none matches,
                // selected_item becomes null, and if Items is null it stays the empty Order_Item
                // set in the field.
                selected_item = new_item.Where(x => x.Item_Id == Items_Id).FirstOrDefault();
            }

            this.Title = "SNR List";
            this.BackgroundColor = Color.White;

            // Each cell binds Panel_Name, IsToggeled and Temp of its row's TestsAll; the fields
            // mySwitch, stk_lst, stk_left, stk_right and stk_main are reassigned per cell, so they
            // only point at the most recently built cell, and the toggle handler uses its sender
            // instead.
            DataTemplate celdatatemplate = new DataTemplate(() =>
            {
                Label Panel_Name = new Label();
                Panel_Name.FontAttributes = FontAttributes.Bold;
                Panel_Name.SetBinding(Label.TextProperty, new Binding("Panel_Name"));
                mySwitch = new Switch();
                mySwitch.SetBinding(Switch.IsToggledProperty, new Binding("IsToggeled"));
                mySwitch.Toggled += MySwitch_Toggled;
                Label Lisid = new Label();
                Lisid.FontSize = 15;
                Lisid.SetBinding(Label.TextProperty, new Binding("Temp"));
                lbl_reporting_icon = new Label { Text = "Test Id:", FontSize = 15, HorizontalOptions = LayoutOptions.End };
                stk_lst = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Children = {
                                lbl_reporting_icon,Lisid
                            }

                };

                stk_left = new StackLayout
                {
                    Spacing = 10,
                    Padding = new Thickness(10, 5, 5, 5),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Children = { Panel_Name, stk_lst },
                };

                stk_right = new StackLayout
                {
                    Padding = new Thickness(0, 1, 1, 1),
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Center,
                    Children = { mySwitch },

                };

                stk_main = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    BackgroundColor = Color.White,
                    Margin = new Thickness(2, 2, 1, 1),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Children = { stk_left, stk_right },

                };
                return new ViewCell
                {
                    View = stk_main
                };
            });
            entSearch = new Entry
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = Color.FromHex("#0076be"),
                BackgroundColor = Color.White,
                Placeholder = "Search Test",
                HorizontalTextAlignment = TextAlignment.Center,
                PlaceholderColor = Color.Gray

            };
            // Re-filters the list on every keystroke.
            entSearch.TextChanged += EntSearch_TextChanged;
            btn_search = new Button
            {
                Text = "Proceed",
                BackgroundColor = Color.FromHex("#0076be"),
                TextColor = Color.White,
                FontSize = 17,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };
            btn_search.Clicked += Add_Clicked1;
            lv_List = new ListView
            {
                ItemTemplate = celdatatemplate,
                SeparatorColor = Color.FromHex("#ddd"),
                HasUnevenRows = true

            };

           
            // Holds only the search box; GetAllData later stacks it above the list and the Proceed
            // button.
            stks = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(5,5,5,5),
                Children = { entSearch }
            };
            // GetAllData uses lv_List, stks and btn_search, built above, and runs to its end at once
            // when there is nothing to fetch.
            GetAllData();
        }

        private void MySwitch_Toggled(object sender, ToggledEventArgs e)
        {
            var z = sender as Switch;

            // The row's TestsAll comes from the switch's binding context; any other context makes
            // the handler do nothing.
            var btn_items = z.BindingContext as TestsAll;

            if (btn_items != null)
            {

                if (btn_items.IsToggeled)
                {

                    // Toggled also fires when the binding switches a restored or recycled row on.
                    // The Item_Id plus LISId check, for this patient, keeps those repeat events from
                    // adding a second entry for the same test.
                    if (new_snr_list.Where(x => x.Item_Id == btn_items.Id.ToString() && x.LISId == btn_items.Temp && x.Patient_Name == myPatient.Name).ToList().Count <= 0)
                    {
                        new_snr_list.Add(new Snr_list
                        {
                            Patient_Name = myPatient.Name,
                            LISId = btn_items.Temp,
                            Item_Id = btn_items.Id.ToString(),
                            Order_Id = myorder.Id.ToString(),
                            Temp1 = btn_items.Temp1,
                            Temp2 = btn_items.Temp2,
                            Package_Id = Items_Id,
                        });
                    }

                }
                else
                {
                    // Scans with the same key as the add path to learn whether this test is stored
                    // before trying to remove it.
                    int exist = 0;

                    if (new_snr_list != null)
                    {
                        foreach (var item in new_snr_list)
                        {
                            if (item.Item_Id == btn_items.Id.ToString() && item.LISId == btn_items.Temp && item.Patient_Name == myPatient.Name)
                            {
                                exist = 1;
                            }

                        }
                    }


                    if (exist == 1)
                    {
                        // With exactly one entry and a match found, that single entry must be the
                        // match, so removing the first one removes it.
                        if (new_snr_list.Count == 1)
                        {
                            new_snr_list.Remove(new_snr_list.First());
                        }
                        else
                        {
                            // Same key as the add path, Item_Id plus LISId for this patient. Only the
                            // first match is removed, which is enough because the add path never
                            // stores duplicates.
                            Snr_list p = new_snr_list.Where(x => x.Item_Id == btn_items.Id.ToString() && x.LISId == btn_items.Temp && x.Patient_Name == myPatient.Name).FirstOrDefault();
                            new_snr_list.Remove(p);
                        }

                    }

                }
            }
        }

        /// <summary>
        /// Reads the local technician table through the platform service; the returned text splits
        /// into rows on "~R~" and columns on "#C#", with row 0 treated as the header.
        /// </summary>
        private void GetUserData()
        {
            iMyInterface service = DependencyService.Get<iMyInterface>();
            var Id_tech = 0;
            var Name_tech = 0;
            var centre_id = 0;
            var mobile = 0;
            string Sqcmd = "Select * from tb_local_user_Tech";
            var user_data = service.db_data_reader_with_column("Polo.db3", Sqcmd);
            string[] rowsper = user_data.Split(new[] { "~R~" }, StringSplitOptions.None);
            string[] colpitper1 = rowsper[0].Split(new[] { "#C#" }, StringSplitOptions.None);
            // Skips row 0 (the header) and the last split piece; for example, three pieces give
            // one data row, i = 1. With several data rows the last one's values are the ones kept.
            for (int i = 1; i < rowsper.Length - 1; i++)
            {
                string[] colpitper = rowsper[i].Split(new[] { "#C#" }, StringSplitOptions.None);
                // Maps header names to column positions, excluding the last header piece; a name
                // not found leaves its index at 0, so that field reads column 0.
                for (int z = 0; z < colpitper1.Length - 1; z++)
                {

                    if (colpitper1[z] == "Id")
                    {
                        Id_tech = z;
                    }
                    if (colpitper1[z] == "Tech_Name")
                    {
                        Name_tech = z;
                    }
                    if (colpitper1[z] == "Centre_Id")
                    {
                        centre_id = z;
                    }
                    if (colpitper1[z] == "Phone_no")
                    {
                        mobile = z;
                    }
                }
                User_mob = colpitper[mobile];
                Centre_Id = colpitper[centre_id];
                User_Id = colpitper[Id_tech];
                User_name = colpitper[Name_tech];
            }
        }

        private void EntSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Matches case-insensitively by lowering both sides; the result is a lazy query over
            // lst_data_main, so the list always filters the full loaded set, not the previous
            // filter.
            lv_List.ItemsSource = lst_data_main.Where(x => x.Panel_Name.ToLower().Contains(entSearch.Text.ToLower()));
        }

        async void Add_Clicked1(object sender, EventArgs e)
        {

            // Attaches the patient's items to the order before it moves on.
            myorder.Items = new_item;

            // Hands over new_snr_list itself, so the next page gets the picks made here.
            await Navigation.PushAsync(new Technician_User_Detail(myorder,myPatient.Name,new_snr_list));

        }

        /// <summary>
        /// Shows a spinner and the title "Wait" as the whole page content until the fetch and
        /// layout finish.
        /// </summary>
        async void GetAllData()
        {
            ActivityIndicator activityIndicator = new ActivityIndicator
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Color = Color.Black,
                IsVisible = true,
                IsRunning = true
            };
            Content = activityIndicator;
            this.Title = "Wait";

            scr = new ScrollView();

            var client = new RestClient<TestsAll>();

            try
            {
                // Only item type "P" fetches; any other type leaves lst_data_main as it was, so
                // the list shows empty. A "Customized Package" item uses the custom-test path, any
                // other package the package-id path.
                if(Item_Type == "P" && selected_item.Temp == "Customized Package")
                {
                    lst_data_main = await client.GetAsyncData("Package/Test_By_Custom_Tid/" + Items_Id);
                }
                else if (Item_Type == "P" && selected_item.Temp != "Customized Package")
                {
                    lst_data_main = await client.GetAsyncData("Package/Test_By_Pid_Only/" + Items_Id);
                }
            }
            catch (Exception)
            {
                await DisplayAlert("Internet Error", "Please try after some time. Make sure that you have active internet", "Ok");
            }

            // Restores earlier picks before the list is bound, so the rows show switched on; only
            // this patient's entries count, and tests are matched by LISId (Temp) alone.
            if(new_snr_list != null)
            {
                foreach (var item in new_snr_list)
                {
                    if(item.Patient_Name == myPatient.Name)
                    {
                        var Sel_Test = lst_data_main.Where(x => x.Temp == item.LISId).FirstOrDefault();

                        if (Sel_Test != null)
                        {
                            Sel_Test.IsToggeled = true;
                        }
                    }
                }

            }

         
               
            // Binding after the restore means the cells are created with the toggled state already
            // set.
            lv_List.ItemsSource = lst_data_main;

            // Resets the colour and title that were changed to show loading.
            this.BackgroundColor = Color.LightGray;
            this.Title = "SNR List";
           
            // The search row, list and Proceed button go into one scroll view that replaces the
            // spinner.
            scr.Content = new StackLayout
            {
                Children = {stks,lv_List,btn_search}
            };
            this.Content = scr;

        }


    }
}
