/*
 * Defines five Xamarin.Forms ViewCell row templates. Each one builds its whole layout in code
 * inside its constructor and assigns it to View. Every displayed value comes from a binding path
 * that is resolved against the BindingContext the hosting list gives each cell. The item type must
 * therefore expose properties with exactly these names, or the label stays empty without raising
 * an error. The cells share no state and need no call order beyond construction.
 */
using Xamarin.Forms;

namespace Calvatro.myViewCells
{
    /// <summary>
    /// Product row shown as a white card, with the panel and rate on top and the report text paired
    /// with an orange button at the bottom.
    /// </summary>
    public class polo: ViewCell
    {
        public polo()
        {
            // Hidden label keeps the item's Id bound inside the cell; because IsVisible is false,
            // the stack skips it and it takes no space.
            Label id = new Label { IsVisible = false };
            id.SetBinding(Label.TextProperty, new Binding("Id"));

            Label test = new Label
            {
                FontSize = 14,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontAttributes = FontAttributes.Bold
            };
            test.SetBinding(Label.TextProperty, new Binding("Test"));

            // FillAndExpand lets the panel take the spare width of the horizontal row, which
            // pushes the End-aligned rate to the right edge.
            Label panel = new Label
            {
                FontSize = 14,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontAttributes = FontAttributes.Bold
            };
            panel.SetBinding(Label.TextProperty, new Binding("Panel"));

            Label rate = new Label
            {
                FontSize = 14,
                HorizontalOptions = LayoutOptions.End
            };
            rate.SetBinding(Label.TextProperty, new Binding("Rate"));

            Label report = new Label
            {
                FontSize = 14,
                HorizontalOptions = LayoutOptions.FillAndExpand,

            };
            report.SetBinding(Label.TextProperty, new Binding("Report"));

            Label pre = new Label
            {
                FontSize = 14,
                HorizontalOptions = LayoutOptions.FillAndExpand,

            };
            pre.SetBinding(Label.TextProperty, new Binding("Precaution"));

            Label sample = new Label
            {
                FontSize = 14,
                HorizontalOptions = LayoutOptions.FillAndExpand,

            };
            sample.SetBinding(Label.TextProperty, new Binding("Sample"));

            // EndAndExpand keeps the button at the right end of the horizontal row it shares with
            // the report stack.
            Button add = new Button
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                BackgroundColor = Color.FromHex("#f0ad4e"),
                TextColor = Color.White,
            };
            add.SetBinding(Button.TextProperty, new Binding("Add"));
            add.Text = "ADD";

            // Spacing of 20 keeps a gap between the panel text and the rate even when the panel
            // text is long.
            StackLayout sl_rate = new StackLayout
            {
                Spacing = 20,
                Orientation = StackOrientation.Horizontal,
                Children = { panel, rate }
            };

            // The report sits in its own stack so that the 10-unit top padding offsets only the
            // report text within the row it shares with the button.
            StackLayout sl_report = new StackLayout
            {
                Padding = new Thickness(0, 10, 0, 0),
                Children = { report }
            };

            StackLayout sl_add = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { sl_report, add }
            };

            // Child order sets the vertical order: hidden id, panel/rate row, sample, precaution,
            // test, then the report/button row. The top margin of 10 separates consecutive cards,
            // and the padding insets the content by 20 horizontally and 10 vertically.
            StackLayout sl_details = new StackLayout
            {
                
                Padding = new Thickness(20, 10, 20, 10),
                Margin = new Thickness(0, 10, 0, 0),
                BackgroundColor = Color.White,
               
                Children = { id, sl_rate, sample, pre, test, sl_add }
            };

            // A ViewCell shows nothing until View is set, so the outer stack becomes the cell's
            // root here.
            this.View = sl_details;
        }
    }

    /// <summary>
    /// Cart variant of the product row: test and rate share the top line, panel and precaution
    /// follow, and report sits beside a remove button. Unlike polo, it has no hidden Id label, no
    /// background colour and no margin.
    /// </summary>
    public class polocart : ViewCell
    {
        public polocart()
        {
            Label test = new Label
            {
                FontSize = 14,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontAttributes = FontAttributes.Bold
            };
            test.SetBinding(Label.TextProperty, new Binding("Test"));

            Label panel = new Label
            {
                FontSize = 14,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            panel.SetBinding(Label.TextProperty, new Binding("Panel"));

            Label rate = new Label
            {
                FontSize = 14,
                HorizontalOptions = LayoutOptions.End
            };
            rate.SetBinding(Label.TextProperty, new Binding("Rate"));

            Label precaution = new Label
            {
                FontSize = 14,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            precaution.SetBinding(Label.TextProperty, new Binding("Precaution"));

            Label report = new Label
            {
                FontSize = 14,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            report.SetBinding(Label.TextProperty, new Binding("Report"));

            Button remove = new Button
            {
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            remove.SetBinding(Button.TextProperty, new Binding("Add"));
            remove.Text = "\uF1F8";

            // Test is FillAndExpand and rate is End, so the rate is pushed to the right of the
            // test name on the same line.
            StackLayout sl_test = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { test, rate }
            };

            StackLayout sl_report = new StackLayout
            {
                Padding = new Thickness(0, 10, 0, 0),
                Children = { report }
            };

            StackLayout sl_remove = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { sl_report, remove }
            };

            // Uniform padding of 20 with no margin means adjacent cart rows touch and are
            // separated only by their inner padding.
            StackLayout sl_details = new StackLayout
            {

                Padding = new Thickness(20, 20, 20, 20),


                Children = { sl_test, panel, precaution, sl_remove }
            };

            this.View = sl_details;
        }
    }

    /// <summary>
    /// Report list row showing a bold blue title over a line with a name on the left and a date on
    /// the right, plus a hidden test_id.
    /// </summary>
    public class select_report_cell :ViewCell
    {
        public select_report_cell()
        {
            Style style = new Style(typeof(Label))
            {
                
                Setters =
                {
                    new Setter { Property = Label.FontFamilyProperty, Value = Device.OnPlatform ("Raleway", "Raleway.ttf#Raleway", null)},
                    new Setter { Property = Label.FontSizeProperty, Value =Device.GetNamedSize(NamedSize.Small, typeof(Label)) },
                }
            };

            Label l_name = new Label
            {
                FontSize = 14,
                HorizontalOptions = LayoutOptions.FillAndExpand
            
            };
            // Binding paths are matched to the item's property names as written, so the item must
            // expose upper-case NAME and DATE and lower-case test_id.
            l_name.SetBinding (Label.TextProperty, new Binding("NAME"));

            Label l_date = new Label
            {
                FontSize = 14,
                HorizontalOptions = LayoutOptions.EndAndExpand,
            };
            l_date.SetBinding(Label.TextProperty, new Binding("DATE"));

            Label l_report = new Label
            {
                FontSize=16,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = Color.FromHex("#5c92e8"),
                FontAttributes = FontAttributes.Bold
            };
            // The string overload of SetBinding builds the same one-path binding as new
            // Binding("ReportTitle").
            l_report.SetBinding(Label.TextProperty, "ReportTitle");

            Label l_test_id = new Label
            {
                IsVisible=false
            };
            l_test_id.SetBinding(Label.TextProperty, new Binding("test_id"));

            // l_name expands to fill the line and l_date is EndAndExpand, so the date is
            // right-aligned after the name.
            StackLayout sl_name = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { l_name, l_date }
            };

            StackLayout sl_report = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Children = { l_report, l_test_id, sl_name },
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            // A margin of 7 above and below each card gives 14 units between adjacent report rows,
            // and the horizontal margin of 10 shows the list background at the sides.
            StackLayout sl_details = new StackLayout
            {
                BackgroundColor = Color.White,
                Padding = new Thickness(10, 10, 10, 10),
                Margin = new Thickness(10, 7, 10, 7),
                Children = { sl_report }
            };

            this.View = sl_details;
        }
    }

    /// <summary>
    /// Home menu row with a 30×30 image followed by a grey title on a white background.
    /// </summary>
    public class home_view_cell : ViewCell
    {
        /// <summary>
        /// Holds the row's image view; it is assigned once in the constructor and bound to the
        /// item's img_icon property.
        /// </summary>
        private Image img_icon;
        public home_view_cell()
        {

            // The title applies this style, but it also sets FontSize 17 directly, and a locally
            // set value takes precedence over a style setter, so the title renders at 17.
            Style style = new Style(typeof(Label))
            {

                Setters =
                {

                    new Setter { Property = Label.FontSizeProperty, Value =Device.GetNamedSize(NamedSize.Small, typeof(Label)) },
                }
            };
            Label iconFont = new Label
            {
                FontFamily = "FontAwesome",
                FontSize = 26,
                TextColor = Color.FromHex("#5c92e8"),
                HorizontalOptions=LayoutOptions.Start,
                
            };
            iconFont.SetBinding(Label.TextProperty, new Binding("Icon"));

            Label id = new Label
            {
                IsVisible=false
            };
            // Hidden label carries the item's Id without taking layout space.
            id.SetBinding(Label.TextProperty, "Id");

            Label title = new Label
            {
                FontSize = 17,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Center,
                TextColor=Color.Gray,
                
                Style = style

            };
            title.SetBinding(Label.TextProperty, "Test");

            img_icon = new Image
            {
                HorizontalOptions=LayoutOptions.Start,
                HeightRequest=30,
                WidthRequest=30,
             
            };
            img_icon.SetBinding(Image.SourceProperty, "img_icon");

            Label next_icon = new Label
            {
                FontFamily = "FontAwesome",
                Text = "\uF054",
                FontSize = 14,
                TextColor = Color.FromHex("#f68528"),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End,
                Margin=new Thickness(0,5,0,0)
            };

            // Children run left to right as the hidden id, the image and the title. Because the
            // title is CenterAndExpand, it is centred in the width left over after the 30-unit
            // image and the spacing of 10.
            StackLayout sl_details = new StackLayout
            {
                
                Orientation = StackOrientation.Horizontal,
                VerticalOptions =LayoutOptions.FillAndExpand,
                Padding = new Thickness(20, 20, 10, 20), 
                Spacing = 10, 
                Children = {  id,img_icon,title}
            };
            // The outer horizontal stack supplies the white background behind the padded inner
            // row.
            this.View = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Color.White,
                Children = {sl_details}
            };
        }
    }

    /// <summary>
    /// Summary row that lays out user, test and amount in three proportional grid columns.
    /// </summary>
    public class summary_test : ViewCell
    {
        public summary_test()
        {
            Style style = new Style(typeof(Label))
            {

                Setters =
                {
                    new Setter { Property = Label.FontFamilyProperty, Value = Device.OnPlatform ("Raleway", "Raleway.ttf#Raleway", null)},
                    new Setter { Property = Label.FontSizeProperty, Value =14 },
                    new Setter { Property = Label.TextColorProperty, Value = Color.Black },
                }
            };
            Style icon_style = new Style(typeof(Label))
            {

                Setters =
                {
                    new Setter { Property = Label.FontFamilyProperty, Value = Device.OnPlatform ("FontAwesome", "FontAwesome.ttf#FontAwesome", null)},
                    new Setter { Property = Label.FontSizeProperty, Value =Device.GetNamedSize(NamedSize.Small, typeof(Label)) },
                    new Setter { Property = Label.TextColorProperty, Value = Color.Black },
                }
            };


            Label user = new Label
            {
               
                
            };
            user.SetBinding(Label.TextProperty, new Binding("User"));


            Label test = new Label
            {
               
                
            };
            test.SetBinding(Label.TextProperty, new Binding("Test"));

            // The left margin keeps the amount apart from the test column.
            Label amount = new Label { Margin=new Thickness(10,0,0,0) };
           
            amount.SetBinding(Label.TextProperty, new Binding("Amount"));

            // The single star row fills the cell height, and after column spacing the width is
            // split 1:2:1. For example, 400 units of remaining width gives columns of 100, 200 and
            // 100, so the test name gets twice the room of each side column.
            Grid gd = new Grid();
            gd.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            gd.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            gd.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(2, GridUnitType.Star) });
            gd.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            // Grid.Children.Add takes the column first and then the row, so user, test and amount
            // land in columns 0, 1 and 2 of row 0.
            gd.Children.Add(user, 0, 0);
            gd.Children.Add(test, 1, 0);
            gd.Children.Add(amount, 2, 0);


           

            // The grid is wrapped in a plain stack that becomes the cell's root view.
            StackLayout sl_details = new StackLayout
            {
                Children = { gd }

            };

            this.View = sl_details;
        }
    }
}
