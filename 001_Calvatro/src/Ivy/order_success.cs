/*
 * Shows a fixed success screen with a FontAwesome check glyph, a "SUCCESS" heading and a
 * confirmation message. No order data is passed in, so the text never changes.
 */
using Xamarin.Forms;

namespace Calvatro.Ivy
{
    public class order_success : ContentPage
    {
        public order_success()
        {
           
                // The glyph is drawn at size 60 in the same orange used for the OTP page's button.
                Label checkmark = new Label {FontFamily="FontAwesome", Text="\uF00C", FontSize=60 , HorizontalOptions = LayoutOptions.CenterAndExpand
                   
                    , TextColor=Color.FromHex("#f0ad4e"),
                    VerticalOptions = LayoutOptions.Center,
                    
                    
                   
                };
                Label success = new Label { Text = "SUCCESS", HorizontalOptions = LayoutOptions.Center, FontSize = 26,VerticalOptions = LayoutOptions.Center,  };
                
            // "\n\n" leaves a blank line after the order number, and the leading spaces indent the
            // following lines.
            Label record = new Label { Text="Your Order No. is XXXXXXX\n\n" +
                                            "  We have received your request for\n" +
                                            "   sample collection. We will get      back to your shortly",
                FontSize=18,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                
                
                
            };
           

            // The 100-unit top padding pushes the group down from the top, and the 30-unit sides
            // keep the message off the edges.
            this.Content = new StackLayout
            {
                
                Padding=new Thickness(30,100,30,0),
                Children= { 
                    checkmark,
                    success,
                    record
                
                
                
                }
                
                
            };
        }
    }
}
