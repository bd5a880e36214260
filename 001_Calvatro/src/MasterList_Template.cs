/*
 * Defines the menu row cell: an icon label bound to IconSource placed beside a title label bound
 * to Title, side by side with 10 units of spacing.
 */
using Xamarin.Forms;

namespace Calvatro
{
    public class MasterList_Template : ViewCell
    {
        public MasterList_Template()
        {
            var labelStyle = new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.FontFamilyProperty, Value = Device.OnPlatform<string>("Raleway", "Raleway.ttf#Raleway",null) },
                    new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) }
                }
            };

            // Picks the icon font per platform. iOS gets the family name, Android gets the font
            // file and family joined by "#", and Windows Phone gets null.
            var labelIcon = new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.FontFamilyProperty, Value = Device.OnPlatform<string>("FontAwesome", "FontAwesome.ttf#FontAwesome",null) },
                    new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) }
                }
            };

            var label = new Label { TextColor = Color.FromHex("#001435"), FontSize = 14 };
            label.SetBinding(Label.TextProperty, "Title");

            // The FontSize of 16 set here is a local value, so it takes precedence over the
            // style's Medium size; in effect the style supplies only the font family.
            var labelIconText = new Label { Style = labelIcon, TextColor = Color.FromHex("#f0ad4e"), FontSize = 16 };
            labelIconText.SetBinding(Label.TextProperty, "IconSource");
            
            var cellWrapper = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Start,
                Spacing = 10,
                Orientation = StackOrientation.Horizontal,
                Children = {  labelIconText, label }
            };

            View = cellWrapper;
        }
    }
}
