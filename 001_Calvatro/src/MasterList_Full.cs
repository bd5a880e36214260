/*
 * Defines a menu page: nine title-and-icon entries in a black list with white text, inside a stack
 * layout padded 40 units from the top. The list is exposed through a read-only property so a host
 * can handle selection. Each entry carries a page type for the host to instantiate. The entries
 * after the first all target Ivy.Home.
 */
using System.Collections.Generic;
using System.IO;
using Xamarin.Forms;

namespace Calvatro
{
    public class MasterList_Full : ContentPage
    {
        ListView listView;
        /// <summary>
        /// Getter only, so a host can attach ItemSelected and reset SelectedItem but cannot replace
        /// the list.
        /// </summary>
        public ListView ListView { get { return listView; } }
        public MasterList_Full()
        {
            // List order is menu order; the cells show Title and IconSource from each
            // MasterPageItem.
            var masterPageItems = new List<MasterPageItem>();

            {
                masterPageItems.Add(new MasterPageItem
                {
                    Title = "Home",
                    IconSource = "contacts.png",
                    TargetType = typeof(Calvatro.Ivy.Home)
                });
                masterPageItems.Add(new MasterPageItem
                {
                    Title = "Member Achievements",
                    IconSource = "todo.png",
                    TargetType = typeof(Ivy.Home)
                });
                masterPageItems.Add(new MasterPageItem
                {
                    Title = "Main Links",
                    IconSource = "reminders.png",
                    TargetType = typeof(Ivy.Home)
                });
                masterPageItems.Add(new MasterPageItem
                {
                    Title = "Calendar",
                    IconSource = "contacts.png",
                    TargetType = typeof(Ivy.Home)
                });
                masterPageItems.Add(new MasterPageItem
                {
                    Title = "Gallery",
                    IconSource = "todo.png",
                    TargetType = typeof(Ivy.Home)
                });
                masterPageItems.Add(new MasterPageItem
                {
                    Title = "Member Directory",
                    IconSource = "reminders.png",
                    TargetType = typeof(Ivy.Home)
                });
                masterPageItems.Add(new MasterPageItem
                {
                     Title = "Office Bearers",
                    IconSource = "reminders.png",
                    TargetType = typeof(Ivy.Home)
                });
                masterPageItems.Add(new MasterPageItem
                {
                    Title = "Update Profile",
                    IconSource = "reminders.png",
                    TargetType = typeof(Ivy.Home)
                });
                masterPageItems.Add(new MasterPageItem
                {
                     Title = "Contact Us",
                    IconSource = "reminders.png",
                    TargetType = typeof(Ivy.Home)
                });

            }

            listView = new ListView
            {
                ItemsSource = masterPageItems,
                ItemTemplate = new DataTemplate(() =>
                {
                    var imageCell = new ImageCell();
                    // Bindings use property names as strings, so renaming Title or IconSource on
                    // MasterPageItem breaks the cell without a compile error.
                    imageCell.SetBinding(ImageCell.TextProperty, "Title");
                    imageCell.SetBinding(ImageCell.ImageSourceProperty, "IconSource");
                    imageCell.TextColor = Color.FromHex("ffffff");
                    return imageCell;
                }),
                VerticalOptions = LayoutOptions.FillAndExpand

            };
            listView.BackgroundColor = Color.FromHex("000000");
            listView.SeparatorVisibility = SeparatorVisibility.Default;
            // The separator colour matches the list background, so separators are not visible even
            // though they are enabled.
            listView.SeparatorColor = Color.FromHex("000000");
            
            Padding = new Thickness(0, 40, 0, 0);
            Icon = "hamburger.png";
            // A master page in a MasterDetailPage must have a Title, and the icon is shown as the
            // menu button.
            Title = "Menu";
            var Contact = new StackLayout();
            Contact.VerticalOptions = LayoutOptions.FillAndExpand;
            Contact.Children.Add(listView);
            Content = Contact;
        }
    }
 
}
