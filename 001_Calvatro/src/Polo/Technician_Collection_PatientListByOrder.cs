/*
 * Lists one row per patient in an order and reacts when a row is tapped. The constructor builds
 * the list and calls Get_DataAsync, which groups the order's items by Patient_Name, keeps the
 * first item of each group as the row, and titles the page with the order id. A tap reads the
 * row's Temp2 and Rec_State. When Temp2 is not "A", it opens Technician_User_Detail for that
 * patient. When Temp2 is "A", it shows an alert chosen by Rec_State.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calvatro.Model;
using Plugin.RestClient;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Calvatro.Polo
{
    public class Technician_Collection_PatientListByOrder : ContentPage
    {
        Order myorder = new Order();
        string Order_Id;
        List<Order_Item> new_item = new List<Order_Item>();
        /// <summary>
        /// Starts empty and is not filled here; the same list goes to every detail page opened from
        /// this one.
        /// </summary>
        List<Snr_list> new_snr_list = new List<Snr_list>();
        ListView lv_collection;
        public Technician_Collection_PatientListByOrder(Order Orders)
        {
            myorder = Orders;
            new_item = Orders.Items;

          
            BackgroundColor = Color.LightGray;

            var template = new DataTemplate(() =>
            {
                var whiteCircle = new Label()
                {
                    VerticalTextAlignment=TextAlignment.Center,
                    HorizontalTextAlignment=TextAlignment.Center,
                    VerticalOptions=LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    TextColor = Color.White,
                    FontAttributes=FontAttributes.Bold,
                    FontSize=20,
                };
                // The square at the left of each row shows Temp2, the same value that decides what
                // a tap does.
                whiteCircle.SetBinding(Label.TextProperty, "Temp2");

                var first_col = new StackLayout()
                {
                    VerticalOptions= LayoutOptions.FillAndExpand,
                    Padding = new Thickness(5,10,5,10),
                    BackgroundColor = Color.FromHex("#969FAA"),
                    WidthRequest = 45,
                    Children =
                    {
                        whiteCircle,
                    }
                };

                var details = new Label()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    TextColor = Color.FromHex("#006193"),
                    FontSize = 15,
                };
                details.SetBinding(Label.TextProperty, "Patient_Name");
                var mobile = new Label()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    FontSize = 15,
                };
                mobile.SetBinding(Label.TextProperty, "Mobile");
                var second_col = new StackLayout()
                {
                    Padding=new Thickness(2,5,0,5),
                    Spacing=15,
                    HorizontalOptions=LayoutOptions.FillAndExpand,
                    Children =
                    {
                        details,

                        mobile,
                    }
                };


                // The third column is a single glyph drawn in the FontAwesome font.
                var third_col = new Label()
                {
                    FontFamily = "FontAwesome",
                    Text = "\uf054",
                    VerticalOptions = LayoutOptions.Center,
                };




                var per_stack = new StackLayout
                {
                    Padding = new Thickness(0, 0, 5, 0),
                    Margin= new Thickness(0,2),
                    BackgroundColor = Color.White,
                    Orientation = StackOrientation.Horizontal,
                    Children =
                {
                   first_col,
                   second_col,
                   third_col,
                }
                };
                return new ViewCell
                {
                    View = per_stack
                };
            });
            lv_collection = new ListView()
            {
                ItemTemplate = template,
                HasUnevenRows = true,
                SeparatorColor = Color.FromHex("#ddd"),
            };
            // The selection is cleared at the end so the same row can be tapped again. The event
            // raised by that clearing arrives with a null item and is dropped by the check below.
            lv_collection.ItemSelected += async (sender, e) =>
            {
                if (e.SelectedItem == null)
                    return;

                var selected_item = (Order_Item)e.SelectedItem;
                // When Temp2 is not "A", the detail page opens. When Temp2 is "A", Rec_State "D"
                // or "I" picks the alert, and any other Rec_State does nothing.
                if (selected_item.Temp2 != "A")
                {
                    // The whole order, the patient's name and new_snr_list are handed on; the row
                    // item itself is not.
                    await Navigation.PushAsync(new Technician_User_Detail(Orders, selected_item.Patient_Name, new_snr_list));
                }
                else if (selected_item.Temp2 == "A" && selected_item.Rec_State == "D")
                {
                    await DisplayAlert("Alert", "Order has been deleted.", "OK");
                }
                else if(selected_item.Temp2 == "A" && selected_item.Rec_State == "I")
                {
                    await DisplayAlert("Alert", "Order Completed Successfully.", "OK");
                }
                ((ListView)sender).SelectedItem = null;
            };
            Content = lv_collection;
            // Get_DataAsync has no await on the non-null path, so the grouped list is in place
            // before the constructor returns.
            Get_DataAsync(myorder);
        }

        public async void Get_DataAsync(Order myorder)
        {
            ActivityIndicator indicator = new ActivityIndicator
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Color = Color.Black,
                IsVisible = true,
                IsRunning = true
            };
            Content = indicator;
            Title = "Wait";
            // A null order shows an alert and then replaces the root with the home page, dropping
            // the back stack.
            if (myorder == null)
            {
                await DisplayAlert("Alert", "No Record Found", "Ok");
                Application.Current.MainPage = new NavigationPage(new Technician_Home());
            }
            else
            {
                // Grouping keeps first-appearance order. For example, items Asha/x, Asha/y and
                // Ravi/z become the rows Asha/x and Ravi/z, so each row's Temp2 and Rec_State come
                // from that patient's first item.
                var items = myorder.Items.GroupBy(x => x.Patient_Name).Select(group => group.First());
                lv_collection.ItemsSource = items;
                // The page title shows the order's Order_Id in place of "Wait".
                this.Title = myorder.Order_Id;
                Content = lv_collection;
            }
        }
    }
}
