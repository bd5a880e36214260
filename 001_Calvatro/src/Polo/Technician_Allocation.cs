/*
 * Lists the collection orders for one centre and opens a detail page for the row the user taps.
 * The constructor builds a cell template bound to Order properties, wires up selection, shows the
 * list, then starts Get_DataAsync without waiting for it. Get_DataAsync swaps in a spinner and
 * fetches the centre's orders through RestClient. It then reverses them, rewrites the display
 * fields of each order and restores the list. Tapping a row copies the order's first item into a
 * Patient_Name and pushes Technician_Center_User_Detail with it.
 */
using Plugin.Connectivity;
using Plugin.RestClient;
using System;
using System.Collections.Generic;
using System.Linq;
using Plugin.FirebasePushNotification;
using Newtonsoft.Json;
using Calvatro.Model;
using System.Net.Http;
using Xamarin.Forms;

namespace Calvatro.Polo
{
    public class Technician_Allocation : ContentPage
    {
        ListView lv_collection;
        string Centre_Id;
        /// <summary>
        /// The fetch replaces this list wholesale, and it becomes the ItemsSource; the fetch can
        /// also leave it null.
        /// </summary>
        List<Order> myorder = new List<Order>();
        List<Order_Item> new_item = new List<Order_Item>();
        Label lbl_address;
        public Technician_Allocation(string centre_id)
        {
            Title = "My Collections";
            BackgroundColor = Color.LightGray;
            Centre_Id =centre_id;
            // The factory runs once for each displayed cell, so every row gets its own set of
            // labels.
            var dt = new DataTemplate(() =>
            {
                Label lbl_time = new Label
                {
                    VerticalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    TextColor = Color.White,
                    FontSize = 20,
                };
                lbl_time.SetBinding(Label.TextProperty, "Time");

                Label lbl_date = new Label
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    TextColor = Color.White,
                    FontSize = 16
                };
                lbl_date.SetBinding(Label.TextProperty, "Date");
                // The left column stacks time above date on a grey block 120 units wide.
                var st_timer = new StackLayout
                {
                    Spacing = 15,
                    WidthRequest = 120,
                    Padding = new Thickness(5, 20, 5, 5),
                    BackgroundColor = Color.FromHex("#969FAA"),
                    Children = { lbl_time, lbl_date }
                };
                var lbl_title = new Label
                {
                    FontSize = 17,
                    TextColor=Color.Navy
                };
                // Get_DataAsync fills Temp with the address and patient name of the order's first
                // matching item.
                lbl_title.SetBinding(Label.TextProperty, "Temp");
                // Every cell created overwrites this field, so it holds only the label from the
                // most recent cell.
                lbl_address = new Label
                {
                    FontSize = 14,
                };
                lbl_address.SetBinding(Label.TextProperty, "Collection_Address");
                Label lbl_address2 = new Label
                {
                    FontSize = 14,
                };
                lbl_address2.SetBinding(Label.TextProperty, "User_Mobile");
                var tc = new Label
                {
                    Text = "Technician Allocated:"
                };
                var lbl_Techname = new Label
                {
                    FontSize = 14,
                    FontAttributes = FontAttributes.Bold
                };
                // Get_DataAsync does not change Temp1, so it is shown exactly as the order was
                // received.
                lbl_Techname.SetBinding(Label.TextProperty, "Temp1");
                var lay_tech = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Children = { tc, lbl_Techname }
                };
                var stlay_label = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    Padding = new Thickness(2, 5, 0, 5),
                    Children = { lbl_title, lbl_address2, lay_tech },

                };
                var arrow = new Label
                {
                    FontFamily = "FontAwesome",
                    Text = "\uf054",
                    VerticalOptions = LayoutOptions.Center,
                };
                var stacklayout = new StackLayout
                {
                    BackgroundColor = Color.White,
                    Padding = new Thickness(0, 0, 5, 0),
                    Margin = new Thickness(0, 2, 0, 2),
                    Orientation = StackOrientation.Horizontal,
                    Children = { st_timer, stlay_label }
                };
                return new ViewCell { View = stacklayout };
            });

            lv_collection = new ListView
            {
                ItemTemplate =dt,
                HasUnevenRows = true,
                SeparatorColor= Color.FromHex("#ddd"),
            };
            lv_collection.ItemSelected += async (sender, e) =>
            {
                // Clearing SelectedItem at the end of the handler raises ItemSelected again with
                // null, and this return ignores that second event.
                if (e.SelectedItem == null)
                    return;
                var selected_order = (Order)e.SelectedItem;
                Patient_Name pn = new Patient_Name();
                // An order with no items falls back to an empty Order_Item, so the copies below
                // produce nulls instead of failing.
                var pate_first = selected_order.Items.FirstOrDefault() ?? new Order_Item();
                pn.Address = pate_first.Address;
                // Age has the form "value,rest": "35,Years" gives Age "35" and age_duration
                // "Years". Without a comma, age_duration is null, and a null Age leaves both
                // fields null.
                pn.Age = pate_first.Age?.Split(',')[0];
                pn.age_duration =pate_first.Age?.Split(',').ElementAtOrDefault(1);
                pn.Gender =pate_first.Gender;
                pn.Email = pate_first.Rec_Operation;
                pn.Mobile =pate_first.Mobile;
                pn.Name =pate_first.Patient_Name;
                pn.Items = selected_order.Items;
                pn.order = selected_order;
                pn.payment = selected_order.payment;                
                // The selection is cleared only after the detail page is pushed, so the same row
                // can be tapped again on return.
                await Navigation.PushAsync(new Technician_Center_User_Detail(pn));

                (sender as ListView).SelectedItem = null; 
                return;
            };
            Content = lv_collection;
            Get_DataAsync(centre_id);
        }
        async void Get_DataAsync(object center_id)
        {
            var al = new ActivityIndicator
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Color = Color.Black,
                IsVisible = true,
                IsRunning = true,
            };
            // While loading, the spinner replaces the list as the page content and the title reads
            // "Wait".
            Content = al;
            Title = "Wait";
            RestClient<Order> restClient = new RestClient<Order>();
            try
            {
                // If an exception occurs, myorder keeps its previous value, initially an empty
                // list. The alert is shown and the method still goes on to display that list.
                myorder = await restClient.GetAsyncData("Order/ByCenterId/" + center_id?.ToString());
            }
            catch (Exception)
            {
                await DisplayAlert("Internet Error", "Please try after some time. Make sure that you have active internet", "Ok");
            }
            if (myorder != null)
            {
                // This reverses the list in place, so rows appear in the opposite order to the one
                // the service returns.
                myorder.Reverse();
            }
            // A null result is iterated as an empty list, so the loop body never runs.
            foreach (var item in myorder ?? new List<Order>())
            {
                // The empty catch means a failure on one order leaves its remaining fields
                // untouched, and the loop moves on to the next order.
                try
                {
                    // The row title comes from the first item whose Order_Id matches the order's
                    // own id. If none matches, firstitem is null, and the catch skips that order's
                    // date and time formatting too.
                    var firstitem = item.Items.Where(x => x.Order_Id == item.Order_Id).FirstOrDefault();
                    item.Temp = firstitem.Address + " " + firstitem.Patient_Name;
                    // Date arrives as a date only, so midnight is appended for Convert.ToDateTime
                    // to parse it in the device culture. It is then re-rendered as a two-digit
                    // day, the full month name and a four-digit year.
                    item.Date = Convert.ToDateTime(item.Date + " 12:00:00 AM").ToString("dd MMMM yyyy");
                    item.Time=item.Time.ToUpper();
                }
                catch (Exception)
                {
                }

            }
            // Once the list is bound, the title and the list content are restored; a null myorder
            // leaves the list empty.
            lv_collection.ItemsSource = myorder;
            Title = "My Collections";
            Content = lv_collection;
        }
    }
}
