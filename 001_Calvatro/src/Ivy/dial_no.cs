/*
 * Shows a contact page with a header image above a short list of contact rows. Tapping the phone
 * row offers to dial through a platform service, and tapping the email row opens a mail link.
 * Get_Data supplies three fixed rows of the nested list_data type; the cell template binds Icon,
 * Id and Test, and the selection handler decides what to do from each row's Id. Two ItemSelected
 * handlers are attached, and both clear the selection so the same row can be tapped again.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Calvatro.Ivy
{
    public class dial_no : ContentPage
    {
        Image img_view;
        StackLayout stk_img;
        Image img_icon;
        ScrollView scr;
        ListView lv_List;
        Label Id1;
        public dial_no()
        {
            Title = "Contact Us";
            BackgroundColor = Color.LightGray;
            // Each cell holds a hidden Id label, an icon label that draws the bound Icon text in
            // the FontAwesome font, and the bound Test text filling the rest of the row.
            DataTemplate Cell_Temp = new DataTemplate(() =>
            {
                Label lbl_1 = new Label();
                lbl_1.SetBinding(Label.TextProperty, "Icon");
                lbl_1.FontFamily = "FontAwesome";
                lbl_1.FontSize = 26;
                lbl_1.TextColor = Color.FromHex("#5c92e8");
                lbl_1.HorizontalOptions = LayoutOptions.Start;

                Label lbl_1_id = new Label();
                lbl_1_id.SetBinding(Label.TextProperty, "Id");
                lbl_1_id.IsVisible = false;

                Label lbl_2 = new Label();
                lbl_2.FontSize = 15;
                lbl_2.HorizontalOptions = LayoutOptions.FillAndExpand;
                lbl_2.VerticalOptions = LayoutOptions.CenterAndExpand;
                lbl_2.TextColor = Color.Gray;
                
                lbl_2.SetBinding(Label.TextProperty, "Test");



                StackLayout stk_1 = new StackLayout
                {
                    Children = { lbl_1_id, lbl_1,  lbl_2 },

                    Spacing = 7,
                    Orientation = StackOrientation.Horizontal,
                    Padding = new Thickness(5, 20, 0, 20),
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand

                };
                // The white outer stack has side margins of 7 and a top margin of 5. These margins
                // let the light gray page background show between rows as a gap.
                StackLayout stk_2 = new StackLayout
                {
                    Margin = new Thickness(7, 5, 7, 0),
                    Children = { stk_1 },
                    Orientation = StackOrientation.Horizontal,
                    BackgroundColor = Color.White,
                };
                
                return new ViewCell { View = stk_2 };
            });
            lv_List = new ListView
            {
                ItemsSource = Get_Data(),
                ItemTemplate = Cell_Temp,
                VerticalOptions = LayoutOptions.FillAndExpand,
                SeparatorColor = Color.FromHex("#ddd"),
                HasUnevenRows = true
            };
            // A HeightRequest of 220 fixes the list's height inside the scroll view; with
            // HasUnevenRows each row sizes to its padded content.
            lv_List.HeightRequest = 220;
            // Handlers run in the order attached. When this first handler clears SelectedItem,
            // ItemSelected fires again with a null item, and both handlers return early on it. The
            // lambda then still runs with the original item in its own event args.
            lv_List.ItemSelected += Lv_List_ItemSelected;
            lv_List.ItemSelected += async (sender, e) =>
            {
                if (e.SelectedItem == null)
                    return;
                var data = (list_data)e.SelectedItem;
                // Ids are strings matched against Get_Data: 2 is the phone row and 3 is the email
                // row. Row 1 only has its selection cleared.
                if (data.Id == "2")
                {
                    var answer = await DisplayAlert("Northwind Help Line", "Call 18005550100?", "Yes", "No");
                    if (answer)
                    {
                        // The dialer comes from DependencyService. The null-conditional call skips
                        // dialing when no implementation is registered.
                        var dial = DependencyService.Get<iMyInterface>();
                        dial?.Dial("18005550100");
                    }
                }
                else if(data.Id=="3")
                {
                    // A mailto URI passes the address to the device's mail handler.
                    Device.OpenUri(new Uri("mailto:info@northwind.example"));
                }
                ((ListView)sender).SelectedItem = null;
            };
            
            img_view = new Image { Source = "polos.jpg", HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.FillAndExpand };
            stk_img = new StackLayout { BackgroundColor = Color.White, HeightRequest = 200, Children = { img_view } };
            var stk_innerlist = new StackLayout
            {
                Children = { lv_List },
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0, 0, 0, 0)
            };
            scr = new ScrollView { VerticalOptions = LayoutOptions.FillAndExpand, Content = stk_innerlist };

            StackLayout stk = new StackLayout
            {
                Children = { stk_img, scr }
            };

            Content = stk;
        }

        /// <summary>
        /// Clears the selection so the row highlight does not stay and the same row can be selected
        /// again.
        /// </summary>
        private void Lv_List_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null)
                return;
            var data = (list_data)e.SelectedItem;
            ((ListView)sender).SelectedItem = null;
        }

        /// <summary>
        /// Dials without asking first, then replaces the main page with a MasterBasePage given "1".
        /// </summary>
        void CallNoAsync()
        {
            DependencyService.Get<iMyInterface>().Dial("18005550100");
            App.Current.MainPage = new NavigationPage(new MasterBasePage("1"));
        }
        /// <summary>
        /// Icon values are single-character glyph codes drawn by the FontAwesome label font. The Id
        /// values must stay in step with the checks in the selection handler.
        /// </summary>
        public List<list_data> Get_Data()
        {
            return new List<list_data>()
            {
                new list_data(){Id = "1", Icon="\uf041", Test = "Shop No. 1, Main Road, Sample Town"},
                new list_data(){Id = "2", Icon="\uf095", Test = "18005550100"},
                new list_data(){Id = "3", Icon="\uf003", Test = "info@northwind.example"},

            };

        }
        /// <summary>
        /// Row model; the template binds only Id, Icon and Test.
        /// </summary>
        public class list_data
        {
            public string Id { get; set; }
            public string Test { get; set; }
            public string Rate { get; set; }
            public string img_icon { get; set; }
            public string Icon { get; set; }
        }
        
    }

}
