/*
 * Shows images as swipeable carousel pages, one per comma-separated file name in pass_data.
 * Tapping an image opens its address in the browser. If both the phone connectivity check and the
 * website check fail, it shows a single no-connectivity page instead.
 */
using System;
using Plugin.Share;
using Xamarin.Forms;

namespace Calvatro
{
    public class page_View_Photo : CarouselPage
    {
        public page_View_Photo(String pass_data)
        {

            clFunctions clf = new clFunctions();
            iMyInterface iMyDB = DependencyService.Get<iMyInterface>();

           var isConnected = clf.phone_connected();
           var isConnected_web = iMyDB.check_website_response();

           // Images are attempted when either check succeeds; only both failing shows the message.
           if (!isConnected && !isConnected_web)
           {
               Title = "Events";
               Padding = new Thickness(15, Device.OnPlatform(20, 0, 0), 5, 5);
               BackgroundColor = Color.White;


               Children.Add(new ContentPage { Content = new StackLayout { Children = { new Label { Text = "No Internet Connectivity", VerticalOptions = LayoutOptions.Start } } } });



           }
           else
           {
               // An empty pass_data still yields one entry, giving a page whose address is only
               // the prefix.
               String[] a1 = pass_data.Split(',');
               // Top padding of 40 on iOS and Android, 0 on the third platform.
               Thickness padding =
          new Thickness(0, Device.OnPlatform(40, 40, 0), 0, 0);


               StackLayout l1 = new StackLayout();


               ToolbarItem toolbarItem = new ToolbarItem
               {
                   Text = "Home",
                   Order = ToolbarItemOrder.Primary,
                   Command = new Command(() => { Navigation.PopToRootAsync(); })
               };
               ToolbarItems.Add(toolbarItem);


               for (int i = 0; i <= a1.Length - 1; i++)
               {

                   // Declared inside the loop, so each tap handler captures its own address.
                   String img_name = "http://images.example/img/" + a1[i];


                   var mainImage = new Image
                   {
                       Source = img_name
                   };


                   var loadingImage = new ActivityIndicator
                   {
                       Color = new Xamarin.Forms.Color(0.5),
                       IsRunning = true
                   };
                   loadingImage.IsVisible = true;
                   // This binding replaces the IsVisible set just above, so the spinner follows
                   // the image's IsLoading state.
                   loadingImage.SetBinding(IsVisibleProperty, "IsLoading");
                   loadingImage.BindingContext = mainImage;


                   var tapGestureRecognizer = new TapGestureRecognizer();
                   tapGestureRecognizer.NumberOfTapsRequired = 1;
                   tapGestureRecognizer.Tapped += (object sender, EventArgs e) =>
                   {
                       CrossShare.Current.OpenBrowser(img_name);
                   };

                   mainImage.GestureRecognizers.Add(tapGestureRecognizer);
                   Children.Add(new ContentPage
                   {
                       Padding = padding,

                       Content = new StackLayout { Children = { loadingImage, mainImage } }
                   });


               }
           }

        }
    }
}
