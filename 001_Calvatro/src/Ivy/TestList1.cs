/*
 * Lets a user pick lab tests for one patient of an order from a list fetched by city, with a
 * search box and a Proceed button. The constructor copies the patient's existing items into
 * new_item, starts GetAllData to load the tests and build the page, and reads the local technician
 * record for User_name. Each tap on a row adds or removes a matching "Not Required" Order_Item in
 * new_item, while the list view draws selected rows with its own template. Proceed writes new_item
 * back to the patient and opens Technician_User_Detail.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using System.Linq;
using Syncfusion.ListView.XForms;
using Calvatro.Polo;
using Calvatro.Model;
using Plugin.FirebasePushNotification;
using Plugin.RestClient;

namespace Calvatro.Ivy
{
    public partial class TestList1 : ContentPage
    {
       
        Label lbl_cart_logo, lbl_cart_logo_rate, lbl_rupees, total, sub1, lbl_arrow_next, total1;
        StackLayout stk5,gtotal, stkPanel, stks, t1, stk1, stk_lst, view, stk_sample, stk_precaution, stk_test;
        Entry     entSearch;
        SfListView lv_List;
        Label lbl_reporting_icon, lbl_info_icon, lbl_test_icon, 
              lbl_sample_icon, Test1, Id1, Panel,
              rate, Precaution,Report,Sample;
        BoxView box_line;
        /// <summary>
        /// Full set of tests from the server; the search box filters it without changing it, and it
        /// stays empty when the request fails.
        /// </summary>
        List<Tests> lst_data_main = new List<Tests>();
        
        Button add, btn_search;
        Picker city_picker;
        
        
        ToolbarItem new_tb;
        /// <summary>
        /// Filled by GetUserData from the local technician table; User_name is stamped as Modify_By
        /// on each new Order_Item.
        /// </summary>
        string Str_City_Id, Centre_Id, User_mob, User_Id, User_name,city_Id;
        Order myorder;
        List<Patient_Name> pName = new List<Patient_Name>();
        ScrollView scr;
        Grid mygrid = new Grid();
        Patient_Name myPatient = new Patient_Name();

        string test_id;
        string str_results_test;
        /// <summary>
        /// Working selection: one Order_Item per tapped test with Item_Type "Not Required", plus
        /// any other items copied from the patient, which taps leave alone.
        /// </summary>
        List<Order_Item> new_item = new List<Order_Item>();
        
        List<Snr_list> new_snr_list = new List<Snr_list>();
        public TestList1(string id, Patient_Name patient, Order MyOrder)
        {
            city_Id = id;
            myPatient = patient;
            myorder = MyOrder;

            // When the patient already has items, new_item becomes a copy of them. Taps on this
            // page therefore reach patient.Items only when Proceed hands the list back.
            if (patient.Items != null)
            {
                new_item = patient.Items.ToList();
            }

            Title = "Search Test";
            this.BackgroundColor = Color.White;

            // GetAllData is async void and is not awaited. It swaps in a spinner and returns at
            // its first await, and its code after that await uses lv_List, stks and btn_search,
            // which are created further down in this constructor.
            GetAllData();
            // Runs synchronously, so User_name is set before any tap can build an Order_Item.
            GetUserData();

          
            // Template for unselected rows: the 40-unit column holds the noselec.png marker and
            // the star column holds the bold test name above "Price:" and the rate; the Auto
            // column gets no child. GetAllData sets the matching selected template with
            // Selected.png and a blue name.
            DataTemplate cellTemplate = new DataTemplate(()=>
            {
                //Create a Grid.
                Grid grid = new Grid();
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });

                //Create a Child Grid.
                Grid grid1 = new Grid();
                grid1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                grid1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                grid1.Padding = new Thickness(10, 0, 0, 0);

                Label label = new Label()
                {
                    FontAttributes = FontAttributes.Bold,
                   
                };
                label.SetBinding(Label.TextProperty, new Binding("Panel_Name"));
                
           
                Grid grid2 = new Grid();
                grid2.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid2.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                Label label2 = new Label()
                {
                    FontSize=15,
                   
                };
                label2.SetBinding(Label.TextProperty, new Binding("Rate"));
                // lbl_reporting_icon and stk_lst are fields reassigned for every row built, so
                // they refer only to the most recently created row.
                lbl_reporting_icon = new Label
                {
                    Text = "Price:",
                    HorizontalOptions = LayoutOptions.End,
                        
                        
                    FontSize = 15,
                   
                };
                stk_lst = new StackLayout { Orientation = StackOrientation.Horizontal,Children= { lbl_reporting_icon,label2}};
                grid2.Children.Add(stk_lst);
                grid1.Children.Add(label);
                grid1.Children.Add(grid2, 0, 1);

                Image image = new Image { IsVisible = true, Source = "noselec.png" };
         
                grid.Padding = 2;
                grid.Margin = 2;
                grid.Children.Add(image);
                grid.Children.Add(grid1, 1, 0);
                grid.BackgroundColor = Color.White;
                
                return grid;
            });


            entSearch = new Entry
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = Color.FromHex("#0076be"),
                BackgroundColor = Color.White,
                Placeholder="Search Test",
                HorizontalTextAlignment = TextAlignment.Center,
                PlaceholderColor = Color.Gray
                
            };
            entSearch.TextChanged += EntSearch_TextChanged;

            btn_search = new Button { Text = "Proceed", BackgroundColor = Color.FromHex("#0076be"), 
                TextColor = Color.White,FontSize=17, HorizontalOptions = LayoutOptions.FillAndExpand };
            btn_search.Clicked += Add_Clicked1;

            lv_List = new SfListView() { ItemTemplate = cellTemplate };
            lv_List.ItemSize = 75;
            // Multiple selection by tap lets the list toggle each row's selected look itself;
            // Lv_List_ItemTapped mirrors each toggle into new_item.
            lv_List.SelectionMode = SelectionMode.Multiple;
            lv_List.SelectionGesture = TouchGesture.Tap;
           lv_List.SelectionBackgroundColor = Color.Transparent;
            lv_List.ItemTapped += Lv_List_ItemTapped;
            lv_List.SelectionChanging += Lv_List_SelectionChanging;

            stks = new StackLayout{ Orientation = StackOrientation.Horizontal,
                Padding=new Thickness(5),
                Children = { entSearch } };
        }

        /// <summary>
        /// Toggles the tapped test in new_item: removes its "Not Required" entry if one exists,
        /// otherwise adds a new one built from the patient's details.
        /// </summary>
        private void Lv_List_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            
            if(e.ItemData==null)
            {
                return;
            }
            else
            {
                var tapped_item = (Tests)e.ItemData;
                int check = 0;
                if(new_item!=null)
                {
                    foreach(var item in new_item)
                    {
                        // A match needs both the test Id as a string and the "Not Required" type,
                        // so items of other types with the same Id are not counted.
                        if(item.Item_Id == tapped_item.Id.ToString() && item.Item_Type == "Not Required")
                        {
                            check = 1;
                        }
                    }
                }

                if(check == 1)
                {
                    // With one item in the list, that item must be the match found above, so it is
                    // taken as First(); otherwise the first match is looked up and removed, and
                    // any later duplicate stays.
                    if(new_item.Count == 1)
                    {
                        new_item.Remove(new_item.First());
                    }
                    else
                    {
                        var toRemove = new_item.Where(x => x.Item_Id == tapped_item.Id.ToString() && x.Item_Type == "Not Required").FirstOrDefault();
                        new_item.Remove(toRemove);
                    }
                }
                else
                {
                    // Age joins two patient fields with a comma: Age 30 and age_duration "Years"
                    // give "30,Years". Temp keeps the panel name, which GetAllData uses to restore
                    // the selection, and Temp1 keeps the rate.
                    new_item.Add(new Order_Item()
                    {
                        Patient_Name = myPatient.Name,
                        Age = myPatient.Age + "," + myPatient.age_duration,
                        Gender = myPatient.Gender,
                        Mobile = myPatient.Mobile,
                        Address = myPatient.Address,
                        Item_Id = tapped_item.Id.ToString(),
                        Item_Type = "Not Required",
                        Temp = tapped_item.Panel_Name,
                        Rec_Operation = myPatient.Email,
                        Rec_State = "I",
                        Modify_By = User_name,
                        Modify_On = DateTime.Now.ToString(),
                        Temp1 = tapped_item.Rate,
                        Temp2 = ""
                    });
                }
                lv_List.SelectedItem = null;
            }

        }

        private void Lv_List_SelectionChanging(object sender, ItemSelectionChangingEventArgs e)
        {
        }

        /// <summary>
        /// Reads the technician's mobile, centre, id and name from the local database through the
        /// platform service registered for iMyInterface.
        /// </summary>
        void GetUserData()
        {
            iMyInterface iMyDb1 = DependencyService.Get<iMyInterface>();
            int id = 0, Tech_Name = 0, Centre_Id1 = 0, Phone_no1 = 0;

            string query = "Select * from tb_local_user_Tech";
            // The reader returns one string with rows split by "~R~" and cells split by "#C#"; row
            // 0 holds the column names.
            string[] str_db = iMyDb1.db_data_reader_with_column("Polo.db3", query).Split(new string[] { "~R~" }, StringSplitOptions.None);
            string[] arry_column = str_db[0].Split(new string[] { "#C#" }, StringSplitOptions.None);
            // Stops before the last piece, which a trailing separator leaves empty:
            // "Id#C#Tech_Name#C#~R~7#C#A#C#~R~" splits into three pieces and only piece 1 is read
            // as data.
            for (int i = 1; i < str_db.Length - 1; i++)
            {
                string[] arry_data = str_db[i].Split(new string[] { "#C#" }, StringSplitOptions.None);
                // The inner loop likewise skips the last column piece. A column that is not found
                // leaves its index at 0, so that field takes the first column's value.
                for (int j = 0; j < arry_column.Length - 1; j++)
                {
                    if (arry_column[j] == "Id")
                    {
                        id = j;
                    }
                    else if (arry_column[j] == "Tech_Name")
                    {
                        Tech_Name = j;
                    }

                    else if (arry_column[j] == "Centre_Id")
                    {
                        Centre_Id1 = j;
                    }
                    else if (arry_column[j] == "Phone_no")
                    {
                        Phone_no1 = j;
                    }



                }
                // Each row overwrites all four fields, so the last row wins; an empty table leaves
                // them null.
                User_mob = arry_data[Phone_no1];
                Centre_Id = arry_data[Centre_Id1];
                User_Id = arry_data[id];
                User_name = arry_data[Tech_Name];
            }
        }


        private void EntSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
       
            // Case-insensitive substring match on Panel_Name, so empty text matches every test.
            // The source is a deferred query over lst_data_main that the list enumerates again
            // whenever it reads it.
            lv_List.ItemsSource = lst_data_main.Where(x => x.Panel_Name.ToLower().Contains(entSearch.Text.ToLower()));
        }

        private void New_tb_ClickedAsync(object sender, EventArgs e)
        {
            city_picker.Focus();
            new_tb.Text = city_picker.SelectedItem.ToString();

        }

        /// <summary>
        /// Hands the list itself to the patient, so after this the page and myPatient.Items share
        /// one list and later taps change the patient's items directly.
        /// </summary>
        async void Add_Clicked1(object sender, EventArgs e)
        {
            myPatient.Items = new_item;
            await Navigation.PushAsync(new Technician_User_Detail(myorder, myPatient.Name, new_snr_list));
        }

        async void GetAllData()
        {
            // The spinner fills the whole page until the load finishes; the scroll view built at
            // the end replaces it.
            Content = new ActivityIndicator
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Color = Color.Black,
                IsVisible = true,
                IsRunning = true

            };

            Title = "Wait";
           scr = new ScrollView();
            RestClient<Tests> resClient = new RestClient<Tests>();
            try
            {
                // The endpoint ends with the city id passed to the constructor.
                lst_data_main = await resClient.GetAsyncData("Tests/By_Id/" + city_Id);
            }
            catch (Exception)
            {
                // The list stays empty, so the page still opens and Back returns.
                await DisplayAlert("Internet Error", "Please try after some time. Make sure that you have active internet", "Ok");
            }


            // The source is set before the selection is restored, so the tests added to
            // SelectedItems come from the bound list.
            lv_List.ItemsSource = lst_data_main;

            if (new_item != null)
            {
                foreach (var item in new_item)
                {
                    if (item.Item_Type == "Not Required") {


                        {
                            // The selection is restored by matching Panel_Name to the saved Temp
                            // rather than by Id, so when two tests share a name the first one is
                            // selected.
                            var selectedTest = lst_data_main.Where(x => x.Panel_Name == item.Temp).FirstOrDefault();
                            lv_List.SelectedItems.Add(selectedTest);
                        }
                    }
                }
            }

            // Selected rows use this template: Selected.png in place of noselec.png and a blue
            // test name, with the same layout as the constructor's template.
            lv_List.SelectedItemTemplate = new DataTemplate(() =>
            {
                //Create a Grid.
                Grid grid = new Grid();
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });

                //Create a Child Grid.
                Grid grid1 = new Grid();
                grid1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                grid1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                grid1.Padding = new Thickness(10, 0, 0, 0);

                Label label = new Label()
                {
                    FontAttributes = FontAttributes.Bold,
                    TextColor = Color.FromHex("#5c92e8"),
                    

                };
                label.SetBinding(Label.TextProperty, new Binding("Panel_Name"));


                Grid grid2 = new Grid();
                grid2.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid2.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

              


                Label label2 = new Label()
                {
                    FontSize=15,
                    
                };
                label2.SetBinding(Label.TextProperty, new Binding("Rate"));
                lbl_reporting_icon = new Label
                {
                    Text = "Price:",
                   
                    HorizontalOptions = LayoutOptions.End,
                    FontSize = 15,
                   
                };
                stk_lst = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { lbl_reporting_icon, label2 } };
                grid2.Children.Add(stk_lst);
                grid1.Children.Add(label);
                grid1.Children.Add(grid2, 0, 1);

                Image image = new Image { IsVisible = true, Source = "Selected.png" };
   
                grid.Padding = 2;
                grid.Margin = 2;
                grid.Children.Add(image);
                grid.Children.Add(grid1, 1, 0);
                grid.BackgroundColor = Color.White;
                return grid;
             });

            this.BackgroundColor = Color.LightGray;
            Title = "Search Test";




            // Final layout: search row, test list, then the Proceed button, all inside one scroll
            // view.
            scr.Content = new StackLayout
            {
                Children = { stks, lv_List, btn_search }
            };

           

            Content = scr;
      
        } 


    }

}
