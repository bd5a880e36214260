/*
 * Builds a 250-unit-tall image card cell. A bound image fills the card, a translucent black band
 * covers its bottom 30 percent, and the bound Name label sits over that band.
 */
using Xamarin;
using Xamarin.Forms;

namespace Calvatro
{
    public class LinkList : ViewCell
    {
        public LinkList()
        {
            // OnPlatform takes iOS, Android and Windows Phone values in that order. The null
            // leaves the default font on the third platform.
            var labelStyle = new Style(typeof(Label))
            {
                Setters =
					{
						new Setter { Property = Label.FontFamilyProperty, Value = Device.OnPlatform("Raleway", "Raleway.ttf#Raleway", null) },
						new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) },
					},
            };

            var nameLabel = new Label { Style = labelStyle, TextColor = Color.White };
            nameLabel.SetBinding(Label.TextProperty, "Name");

            var image = new Image { Aspect = Aspect.AspectFill };
            image.SetBinding(Image.SourceProperty, "ImageSource");

            var imageCover = new BoxView
            {
                Color = Color.Black.MultiplyAlpha(0.7)
            };
            // Children order sets the stacking: the image is drawn first, then the cover, then the
            // label on top.
            var abs = new AbsoluteLayout
            {
                HeightRequest = 250,
                BackgroundColor = Color.Black,
                Children = { image, imageCover, nameLabel }
            };
            AbsoluteLayout.SetLayoutFlags(imageCover, AbsoluteLayoutFlags.All);
            // With All flags, the rectangle means left edge, bottom-aligned, full width and 30%
            // height. A proportional y of 1 puts the band flush with the bottom.
            AbsoluteLayout.SetLayoutBounds(imageCover, new Rectangle(0, 1, 1, .3));
            AbsoluteLayout.SetLayoutFlags(image, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(image, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(nameLabel, AbsoluteLayoutFlags.PositionProportional);
            // Only the position is proportional: 10% across and 85% down, which lands inside the
            // band, with the size taken from the text.
            AbsoluteLayout.SetLayoutBounds(nameLabel, new Rectangle(.1, .85, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            var stack = new StackLayout
            {
                BackgroundColor = Color.FromHex("#333"),
                Children = { abs }
            };
            View = stack;
        }
    }
}
