/*
 * Builds a menu page listing eight fixed MasterPageItem entries, each with a title, an icon-font
 * glyph and a target page type. A ListView shows them through MasterList_Template cells. The page
 * attaches no selection handler itself; the ListView property exposes the list so outside code can
 * react to taps and use each item's TargetType.
 */
using System.Collections.Generic;
using Calvatro.Ivy;
using Xamarin.Forms;

namespace Calvatro
{
    public class MasterList_Guest : ContentPage
    {
        /// <summary>
        /// Assigned once in the constructor and only read afterwards through the ListView property.
        /// </summary>
        ListView listView;

        public MasterList_Guest()
        {
            // Insertion order is menu order. A plain List raises no change notifications, so items
            // added after construction would not appear.
            var masterPageItems = new List<MasterPageItem>();
            masterPageItems.Add(new MasterPageItem
            {
                Title = "Home",
                IconSource = "\uF015",
                TargetType = typeof(Profile)

            });
            masterPageItems.Add(new MasterPageItem
            {
                Title = "About Us",
                IconSource = "\uF0C0",
                TargetType = typeof(Home)

            });
            masterPageItems.Add(new MasterPageItem
            {
                Title = "Update Profile",
                IconSource = "\uF090",
                TargetType = typeof(Home)

            });
            masterPageItems.Add(new MasterPageItem
            {
                Title = "Main Links",
                IconSource = "\uF007",
                TargetType = typeof(Home)

            });
            masterPageItems.Add(new MasterPageItem
            {
                Title = "Member Achievements",
                IconSource = "\uF091",
                TargetType = typeof(Home)

            });
            masterPageItems.Add(new MasterPageItem
            {
                Title = "Membership Details",
                IconSource = "\uF05A",
                TargetType = typeof(Home)

            });
            masterPageItems.Add(new MasterPageItem
            {
                Title = "Gallery",
                IconSource = "\uF083",
                TargetType = typeof(Home)

            });
            masterPageItems.Add(new MasterPageItem
            {
                Title = "Contact Us",
                IconSource = "\uF26B",
                TargetType = typeof(Home)

            });

            // Built from a type, the template creates a new MasterList_Template instance for every
            // item shown.
            var masterPageItemListTemplate = new DataTemplate(typeof(MasterList_Template));
            listView = new ListView
            {
                ItemsSource = masterPageItems,
                ItemTemplate = masterPageItemListTemplate,
                SeparatorColor = Color.White,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            // The top padding of 40 pushes the list below the page's upper edge, and the left
            // padding of 10 indents it.
            Padding = new Thickness(10, 40, 0, 0);
            Icon = "hamburger.png";
            Title = "Menu";
            var stack = new StackLayout { VerticalOptions = LayoutOptions.FillAndExpand };
            stack.Children.Add(listView);
            Content = stack;
        }

        /// <summary>
        /// Returns the same ListView instance created in the constructor.
        /// </summary>
        public ListView ListView { get { return listView; } }
    }
}
