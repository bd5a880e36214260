/*
 * Builds an order-search page with a heading, today's date, a text entry and a SEARCH button that
 * pushes the location page.
 */
using Plugin.RestClient;
using System;
using Xamarin.Forms;

namespace Calvatro.Ivy
{
    public class order_form : ContentPage
    {
        public order_form()
        {
            Title = "Order Form";

            Label lab = new Label
            {
                Text = "Existing Customer Order",
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontSize = 20
            };

            Label lab1 = new Label
            {
                Text = DateTime.Now.ToString("dd/MM/yyyy"),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                
            };

            Entry entery = new Entry {  HorizontalOptions = LayoutOptions.FillAndExpand,Margin = new Thickness(0,40,0,0) };

            Button find = new Button { Text="SEARCH", BackgroundColor =Color.FromHex("#3f51b5"), HorizontalOptions = LayoutOptions.Center };
            
            find.Clicked += Find_Clicked;
            Content = new StackLayout { 
            
                Padding=new Thickness(20,20,20,20),
            
            Children= { 
                
                lab,
                lab1,
                entery,
                find,
                
                
                
                
                
            }
            
            };

        }

        private void Find_Clicked(object sender, EventArgs e)
        {
            // Pushes a new location page whatever the entry holds; PushAsync needs this page to
            // sit inside a NavigationPage.
            Navigation.PushAsync(new location());
        }

    }
}
