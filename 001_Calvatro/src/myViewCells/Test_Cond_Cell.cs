/*
 * Builds one list row from code: on the left, a light-grey box 75 units wide shows the bound
 * icon_txt value in bold blue. The bound Test value sits centred to its right. The labels get
 * their text through bindings, so the row shows whichever item the list sets as its
 * BindingContext. That item needs Test, Id and icon_txt properties for the labels to fill. The
 * whole layout is built once in the constructor and assigned to View.
 */
using Xamarin.Forms;

namespace Calvatro.myViewCells
{
    public class Test_Cond_Cell : ViewCell
    {
        public Test_Cond_Cell()
        {
            // Device.OnPlatform takes its values in iOS, Android, Windows Phone order. Here that
            // gives "Raleway" on iOS, the file-qualified "Raleway.ttf#Raleway" name on Android,
            // and null elsewhere.
            var style = new Style(typeof(Label))
            {
                Setters = {
                          new Setter { Property = Label.FontFamilyProperty, Value = Device.OnPlatform("Raleway", "Raleway.ttf#Raleway", null) },
                          new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) }

                }
            };
            Label Test = new Label();
            // The binding path "Test" reads a property of that name from the row's BindingContext.
            // If the property is missing, the label stays empty rather than throwing.
            Test.SetBinding(Xamarin.Forms.Label.TextProperty, new Binding("Test"));
            Test.HorizontalOptions = LayoutOptions.CenterAndExpand;
            Test.FontSize = 17;

            // Id is bound and kept in the layout but hidden, so the item's id travels with the row
            // without being shown.
            Label Id = new Label();
            Id.SetBinding(Xamarin.Forms.Label.TextProperty, new Binding("Id"));
            Id.IsVisible = false;

            Label icon = new Label
            {
                TextColor = Color.FromHex("#337ab7"),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions=LayoutOptions.CenterAndExpand,
                            
                FontSize = 25,
                FontAttributes = FontAttributes.Bold
            };
            // The icon's text comes from the icon_txt property, which also sets what fills the
            // grey box.
            icon.SetBinding(Xamarin.Forms.Label.TextProperty, new Binding("icon_txt"));

            // A fixed WidthRequest of 75 keeps the grey box the same width on every row, whatever
            // the icon text is.
            StackLayout iconBox = new StackLayout
            {

                WidthRequest=75,
                BackgroundColor = Color.LightGray,

                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children = { icon }
            };
            Label header = new Label()
            {
                FontSize = 30,
                FontFamily = "FontAwesome",
                HorizontalOptions = LayoutOptions.Start,
                TextColor = Color.FromHex("#5c92e8")

            };
            header.SetBinding(Xamarin.Forms.Label.TextProperty, new Binding("icon_txt"));

            Label next = new Label
            {
                FontFamily = "FontAwesome",
                Text = "\uF054",
                Margin = new Thickness(0, 10, 10, 0),
                FontSize = 30,
                TextColor = Color.FromHex("#f68528"),
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.Center
            };

            // The padding of 20 on all sides gives every row the same minimum height and space
            // around the Test label.
            StackLayout horiz = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Padding = new Thickness(20, 20, 20, 20),
                Children =
                                {
                                   Test
                                },
                VerticalOptions = LayoutOptions.FillAndExpand
            };


            // Despite its name, this stack is horizontal and sets the row's left-to-right order:
            // icon box, text, then the hidden Id.
            StackLayout verticalStack4 = new StackLayout()
                {
                    Orientation = StackOrientation.Horizontal,
                    Children =
                            {
                                iconBox,horiz,Id
                               
                            },
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
      

            // The white outer row has a 2-unit top padding that is not painted by the inner stack.
            // This leaves a thin strip at the top of each row.
            StackLayout verticalStack5 = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(0, 2, 0, 0),
                BackgroundColor = Color.White,
                Children =
                            {
                                verticalStack4
                            },

            };
         
            // Setting View is what makes the built layout the cell's content. Without it the row
            // would render nothing.
            View = verticalStack5;
        }
    }
}
