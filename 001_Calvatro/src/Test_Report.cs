/*
 * Shows a fixed list of visit entries under a search box, with a cart button in the toolbar.
 * Picking a row replaces the app's main page with a new navigation page rooted at Ivy.Profile. The
 * toolbar button instead pushes Ivy.Cart onto the current navigation stack.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using Xamarin.Forms;
namespace Calvatro
{
    public class Test_Report : ContentPage
    {
        
        public Test_Report()
        {
            Title = "Test Report";
            // ImageCell derives from TextCell, so binding TextCell's Text and Detail properties on
            // this template fills the cell's two text lines from Name and DateN.
            DataTemplate lv_template = new DataTemplate(typeof(ImageCell));

            lv_template.SetBinding(TextCell.TextProperty, "Name");
            lv_template.SetBinding(TextCell.DetailProperty, "DateN");

            //Entry
            Entry ent_01 = new Entry { HorizontalOptions = LayoutOptions.FillAndExpand, Placeholder = "Search By Test Name" };
            //ListView
            ListView lstView = new ListView
            {
                ItemsSource = Get_Data(""),
                ItemTemplate = lv_template
            };





            lstView.ItemSelected += (sender, e) =>
            {
                // Clearing the selection at the end of this handler raises ItemSelected again with
                // a null item; this check ends that second call.
                if (e.SelectedItem == null)
                    return;
                var data = (list_data)e.SelectedItem;
                // Setting MainPage discards the current navigation stack instead of pushing onto
                // it, so Back does not return to this list.
                App.Current.MainPage = new NavigationPage(new Ivy.Profile());
                ((ListView)sender).SelectedItem = null; // de-select the row
            };



            Content = new StackLayout
            {
                Children = {
                    ent_01, lstView
                }
            };




            var shoppingCartButton = new ToolbarItem
            {
                Icon = "cart.png",
                Order = ToolbarItemOrder.Primary,
                Command = new Command(() => root()),
            };
            ToolbarItems.Add(shoppingCartButton);

        }


        private void root()
        {
            Navigation.PushAsync(new Ivy.Cart());
        }


        /// <summary>
        /// The list is built from literals on each call, so every call returns new objects with the
        /// same entries.
        /// </summary>
        public List<list_data> Get_Data(string data)
        {
            return new List<list_data>() {
                new list_data(){ Name ="Visit Date",DateN="11 June 2017"},
                new list_data(){ Name ="Visit Date",DateN="11 July 2017"},
                new list_data(){ Name ="Visit Date",DateN="11 August 2017"},
                  new list_data(){ Name ="Visit Date",DateN="11 September 2017"},
                 new list_data(){ Name ="Visit Date",DateN="11 October 2017"},

            };
        }

        public class list_data
        {
            public string Name { get; set; }
            public string DateN { get; set; }
            public string id { get; set; }
        }
    }
}
