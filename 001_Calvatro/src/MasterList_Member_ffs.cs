/*
 * Builds a side menu page with a dark header that shows a picture and a user name, above a
 * ListView of three entries drawn by MasterList_Template. The header label starts as Welcome, then
 * GetUserName queries the local table tb_local_user_ffs through a platform service and replaces
 * that text with the Name column. The reply is one delimited string parsed by hand: rows split on
 * ~R~, columns on #C#, and the first row holds the column names.
 */
using Calvatro.IxteZo;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Calvatro
{
    public class MasterList_Member_ffs : ContentPage
    {
        ListView listView;
        StackLayout stk_profile, stk_listview;
        Label lbl_user_icon, lbl_user_name;
        Image img_usr;
        public ListView ListView
        {
            get { return listView; }
        }

        public MasterList_Member_ffs()
        {
            var labelStyle = new Style(typeof(Label))
            {
                Setters = {
                    new Setter { Property = Label.FontFamilyProperty, Value = Device.OnPlatform("Raleway","Raleway.ttf#Raleway", null) },
                    new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize (NamedSize.Medium, typeof (Label)) },
                    new Setter { Property = Label.TextColorProperty, Value = Color.White}
                }
            };
            BackgroundColor = Color.White;

            var masterPageItems = new List<MasterPageItem>();
            // Here IconSource holds a single character escape rather than an image file, and each
            // entry points at its own page type.
            masterPageItems.Add(new MasterPageItem
            {
                Title = "Home",
                IconSource = "\uF015",
                TargetType = typeof(Home)
            });
            masterPageItems.Add(new MasterPageItem
            {
                Title = "Add City",
                IconSource = "\uF055",
                TargetType = typeof(Add_City)
            });
            masterPageItems.Add(new MasterPageItem
            {
                Title = "Logout",
                IconSource = "\uF08B",
                TargetType = typeof(Logout)
            });

            // Rows are created from the MasterList_Template type, so each entry's look depends on
            // that template's bindings.
            DataTemplate datatemp = new DataTemplate(typeof(MasterList_Template));

            listView = new ListView
            {
                ItemsSource = masterPageItems,
                ItemTemplate = datatemp,
                SeparatorColor=Color.White,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };

            lbl_user_icon = new Label
            {
                FontFamily = "FontAwesome",
                Text = "\uF2BE",
                FontSize = 70,
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.Center
            };

            img_usr = new Image
            {
                Source = "icon_usr.png",
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.Center,
            };

            lbl_user_name = new Label
            {
                Text = "Welcome",
                FontSize=20,
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.Center
            };

            // The header block has 40 padding at the top and a height request of 150 with a floor
            // of 100, on a dark blue background behind the white name label.
            stk_profile = new StackLayout
            {
                Padding = new Thickness(10, 40, 0, 20),
                BackgroundColor = Color.FromHex("#001435"),
                MinimumHeightRequest = 100, // the minimum possible height for our layout,
                HeightRequest = 150,
                Orientation = StackOrientation.Vertical,
                Children = { img_usr, lbl_user_name }

            };

            stk_listview = new StackLayout
            {
                Padding = new Thickness(10, 10, 0, 0),
                Orientation = StackOrientation.Vertical,
                Children = { listView }
            };

            // Called only after lbl_user_name exists, because it writes that label's Text.
            GetUserName();
            Icon = "hamburger.png";
            Title = "Menu";
            Content = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children = { stk_profile, stk_listview }
            };
        }


        void GetUserName()
        {
            // Resolves the registered platform implementation of iMyInterface, which is handed the
            // file name Polo.db3 and the query and returns the result as one string.
            var iMy=DependencyService.Get<iMyInterface>();
            string value = "0";
            int index = 0;

            string qry = "Select * from tb_local_user_ffs";
            String lst = iMy.db_data_reader_with_column("Polo.db3", qry);

            // Example: "Id#C#Name#C#~R~7#C#abc#C#~R~" splits into the header, one row and an empty
            // tail, and splitString becomes Id, Name and an empty end piece.
            string[] arraySplit = lst.Split(new string[] { @"~R~" }, System.StringSplitOptions.None);//Split with multiple char delimiter
            String[] splitString = arraySplit[0].Split(new string[] { @"#C#" }, System.StringSplitOptions.None);//Split Type

            // Rows run from index 1 to Length - 2, which skips the header and the last piece. Each
            // pass overwrites the label, so the last such row wins, and with no data rows the
            // label stays Welcome.
            for (int iii = 1; iii < arraySplit.Length - 1; iii++)
            {
                String[] arraySplit1 = arraySplit[iii].Split(new string[] { @"#C#" }, System.StringSplitOptions.None);
                // The column scan stops before the last header piece. If no column is named Name,
                // index stays 0 and the first column is shown. In the example Name is found at 1,
                // so the label becomes abc.
                for (int iij = 0; iij < splitString.Length - 1; iij++)
                {
                    if (splitString[iij] == "Id")
                    {
                        value = "1";
                    }
                    if (splitString[iij] == "Name")
                    {
                        index = iij;
                    }
                }
                lbl_user_name.Text = arraySplit1[index];
            }
        }



    }
}
