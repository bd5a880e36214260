/*
 * Builds the menu page for a signed-in user: a header with a user image and a name label, above a
 * ListView of eight MasterPageItem entries drawn with MasterList_Template cells. While the
 * constructor runs, GetUserName reads the local user table through a platform service and replaces
 * the header's "Welcome" text with the stored name. The ListView property gives code holding this
 * page access to the list and its selection; the page attaches no handlers itself.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Calvatro.Polo;
using Calvatro.Ivy;
using System.Linq;
using System.Net.Http;

namespace Calvatro
{
    public class MasterList_Member : ContentPage
    {
        ListView listView;

        StackLayout stk_profile, stk_listview;
        Label lbl_user_icon, lbl_user_name;

        Image img_usr;

        public ListView ListView { get { return listView; } }

        public MasterList_Member()
        {

            var labelStyle = new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.FontFamilyProperty, Value = Device.OnPlatform<string>("Raleway", "Raleway.ttf#Raleway",null) },
                    new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) },
                    new Setter { Property = Label.TextColorProperty, Value = Color.White }
                }
            };

            BackgroundColor = Color.White;
           
            // Rows appear in this order. Each TargetType names the page type tied to that row, and
            // this page only stores it.
            var masterPageItems = new List<MasterPageItem>();
            masterPageItems.Add(new MasterPageItem
            {
                Title = "Home",
                IconSource = "\uf015",
                TargetType = typeof(Home)
            });
            masterPageItems.Add(new MasterPageItem
            {
                Title = "View Reports",
                IconSource = "\uf15c",
                TargetType = typeof(report_opt)
            });            
            masterPageItems.Add(new MasterPageItem
            {
                Title = "Notifications",
                IconSource = "\uf0f3",
                TargetType = typeof(Notifications)
            });
            masterPageItems.Add(new MasterPageItem
            {
                Title = "Feedback",
                IconSource = "\uf14b",
                TargetType = typeof(feedback_online)
            });
            masterPageItems.Add(new MasterPageItem
            {
                Title = "Our Locations",
                IconSource = "\uf041",
                TargetType = typeof(locations)
            });
            masterPageItems.Add(new MasterPageItem
            {
                Title = "Contact Us",
                IconSource = "\uf095",
                TargetType = typeof(dial_no)
            });
            masterPageItems.Add(new MasterPageItem
            {
                Title = "Privacy Policy",
                IconSource = "\uf023",
                TargetType = typeof(Privacy)
            });
            masterPageItems.Add(new MasterPageItem
            {
                Title = "Logout",
                IconSource = "\uf08b",
                TargetType = typeof(Logout)
            });
           
            var item = new DataTemplate(typeof(MasterList_Template));
            // Same ListView setup as the judge menu: a new MasterList_Template cell for each row,
            // bound to Title and IconSource.
            listView = new ListView { ItemsSource = masterPageItems, ItemTemplate = item, SeparatorColor = Color.White, VerticalOptions = LayoutOptions.FillAndExpand };

            lbl_user_icon = new Label
            {
                FontFamily = "FontAwesome",Text="\uf2be",FontSize=70,TextColor = Color.White,HorizontalOptions=LayoutOptions.Center,
            };
            img_usr = new Image { Source = "icon_usr.png", Aspect = Aspect.AspectFit, HorizontalOptions = LayoutOptions.Center};
            lbl_user_name = new Label { Text = "Welcome", FontSize = 20,TextColor=Color.White,HorizontalOptions=LayoutOptions.Center};
            // The header stack holds only img_usr and lbl_user_name. HeightRequest 150, with 40
            // units of top padding and 20 of bottom padding, sizes the dark band.
            stk_profile = new StackLayout { BackgroundColor = Color.FromHex("#001435"), MinimumHeightRequest = 100, HeightRequest = 150, Padding = new Thickness(10, 40, 0, 20), Orientation = StackOrientation.Vertical, Children = { img_usr, lbl_user_name } };
            stk_listview = new StackLayout { Padding = new Thickness(10, 10, 0, 0), Orientation = StackOrientation.Horizontal, Children = { listView } };

            // Must run after lbl_user_name exists, because it writes to that label. If the table
            // yields no data rows, the text stays "Welcome".
            GetUserName();
            
            Icon = "hamburger.png";
            Title = "Menu";
            Content = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children = {
                    stk_profile,
                    stk_listview
                }
            };
        }

        /// <summary>
        /// Loads the local user's name into lbl_user_name. The service returns the whole result as
        /// one string: rows are separated by "~R~", columns by "#C#", and the first row holds the
        /// column names. For example, "Id#C#Name#C#~R~7#C#abc#C#~R~" splits into three rows, the
        /// last one empty. The loop visits row 1 only, finds "Name" at index 1 and sets the label
        /// to "abc".
        /// </summary>
        void GetUserName()
        {
            iMyInterface db = DependencyService.Get<iMyInterface>(DependencyFetchTarget.GlobalInstance);

            string sql = "Select * from tb_local_user";
            string reader_ = db.db_data_reader_with_column("Polo.db3", sql);            
            // split by row
            string[] mrow = reader_.Split(new[] { "~R~" }, StringSplitOptions.None);
            string[] mcol;
            // split colunm : take col name from first row
            mcol = mrow[0].Split(new[] { "#C#" }, StringSplitOptions.None);

            //loopig row to show data form row 2
            int Name_index = 0;
            // The loop stops before the last element, which in the example above is the empty
            // piece after the trailing row separator. With several data rows, each one overwrites
            // the label, so the last row wins.
            for (int i = 1; i < mrow.Length - 1; i++)
            {
                string[] col = mrow[i].Split(new[] { "#C#" }, StringSplitOptions.None);
                // The scan also stops before the last column name. If no column is named "Name",
                // Name_index stays 0 and the first column's value is shown.
                for (int j = 0; j < mcol.Length - 1; j++)
                {
                    if (mcol[j] == "Name")
                    {
                        Name_index = j;
                    }
                }

                lbl_user_name.Text = col[Name_index];
            }
        }
    }
}
