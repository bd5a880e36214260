/*
 * Shows a page listing fixed rows, each with a main text and a detail line, plus a toolbar button
 * that opens the cart page. The constructor builds the layout once. Get_Data supplies the rows as
 * instances of the nested list_data type, whose Name and DateN properties the cell template binds.
 * The toolbar command calls root, which pushes the cart onto the navigation stack.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace Calvatro.Ivy
{
    public class Profile : ContentPage
    {
        public Profile()
        {
            Title = "Profile";
            // ImageCell derives from TextCell, so the TextCell bindable properties apply here:
            // each row shows Name as its main text and DateN as its detail line.
            DataTemplate Cell_Temp = new DataTemplate(typeof(ImageCell));
            Cell_Temp.SetBinding(TextCell.TextProperty, "Name");
            Cell_Temp.SetBinding(TextCell.DetailProperty, "DateN");
            Entry search = new Entry
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Placeholder = "Search By Test Name"
            };
            ListView lv = new ListView
            {
                ItemsSource = Get_Data(""),
                ItemTemplate = Cell_Temp,
            };
            StackLayout stk = new StackLayout
            {
                Children = { lv }
            };
            Content = stk;

            ToolbarItem cart = new ToolbarItem
            {
                Icon = "cart.png",
                Order = ToolbarItemOrder.Primary,
                Command = new Command(() => { root(); }),
            };
            ToolbarItems.Add(cart);
        }
        private void root()
        {
            // PushAsync relies on this page being hosted in a NavigationPage. The returned task is
            // not awaited, so root returns before the push completes.
            Navigation.PushAsync(new Cart());
        }
        public List<list_data> Get_Data(string data)
        {
            return new List<list_data>()
            {
                new list_data(){Name="Visit Date", DateN="A. Sample"},
                new list_data(){Name="Visit Date", DateN="House No. 1, Sample Street, Sample City - 000000"},
                new list_data(){Name="Visit Date", DateN="Near XYZ Landmark"},
                new list_data(){Name="Visit Date", DateN="+91 9999999999"},
                new list_data(){Name="Visit Date", DateN="abc@abc.com"},
                new list_data(){Name="Visit Date", DateN="22nd August 2017"},
                new list_data(){Name="Visit Date", DateN="07:12 AM"},
            };

        }
        /// <summary>
        /// Row model for the list. The template binds only Name and DateN.
        /// </summary>
        public class list_data
        {
            public string Name { get; set; }
            public string DateN { get; set; }
            public string id { get; set; }
        }
    }
}
