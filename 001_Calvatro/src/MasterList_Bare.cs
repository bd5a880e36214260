/*
 * Builds a menu page whose ListView shows nine fixed entries, each drawn as an ImageCell with its
 * Title as text and its IconSource as image. The ListView is exposed through a read-only property
 * so code holding the page can reach its items and selection. Every entry has TargetType Home, so
 * any navigation driven by TargetType leads to the same page.
 */
using Calvatro.Ivy;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Calvatro
{
    public class MasterList_Bare : ContentPage
    {
        ListView listView;

        /// <summary>
        /// Read-only; the list is created once in the constructor and never replaced.
        /// </summary>
        public ListView ListView
        {
            get { return listView; }
        }

        public MasterList_Bare()
        {
            var masterPageItems = new List<MasterPageItem>();
            masterPageItems.Add(new MasterPageItem
            {
                Title = "Home",
                IconSource = "contacts.png",
                TargetType = typeof(Home)
            });
            masterPageItems.Add(new MasterPageItem
            {
                Title = "Member Achievements",
                IconSource = "todo.png",
                TargetType = typeof(Home)
            });
            masterPageItems.Add(new MasterPageItem
            {
                Title = "Main Links",
                IconSource = "reminders.png",
                TargetType = typeof(Home)
            });
			masterPageItems.Add(new MasterPageItem
			{
			    Title = "Calendar",
			    IconSource = "contacts.png",
			    TargetType = typeof(Home)
			});
			masterPageItems.Add(new MasterPageItem
			{
			    Title = "Gallery",
			    IconSource = "todo.png",
			    TargetType = typeof(Home)
			});
			masterPageItems.Add(new MasterPageItem
			{
			    Title = "Member Directory",
			    IconSource = "reminders.png",
			    TargetType = typeof(Home)
			});
            masterPageItems.Add(new MasterPageItem
            {
                Title = "Update Profile",
                IconSource = "reminders.png",
                TargetType = typeof(Home)
            });

            masterPageItems.Add(new MasterPageItem
            {
                Title = "Contact Us",
                IconSource = "reminders.png",
                TargetType = typeof(Home)
            });
            masterPageItems.Add(new MasterPageItem
            {
                Title = "Notice",
                IconSource = "reminders.png",
                TargetType = typeof(Home)
            });
			// ItemsSource is a plain List, which raises no change notifications, so entries added
			// after this point would not appear in the view.
			listView = new ListView
            {
                ItemsSource = masterPageItems,
                ItemTemplate = new DataTemplate(() =>
                {
                    // The template runs once per row, and the two bindings read Title and
                    // IconSource from each MasterPageItem.
                    var imageCell = new ImageCell();
                    imageCell.SetBinding(TextCell.TextProperty, "Title");
                    imageCell.SetBinding(ImageCell.ImageSourceProperty, "IconSource");
                    return imageCell;
                }),
                VerticalOptions = LayoutOptions.FillAndExpand,

            };

			listView.BackgroundColor = Color.Black;
			listView.SeparatorVisibility = SeparatorVisibility.Default;
			// The separator colour matches the black background, so the separators blend into it.
			listView.SeparatorColor = Color.Black;

            // A top padding of 40 moves the list down from the top edge of the page.
            Padding = new Thickness(0, 40, 0, 0);
            Icon = "hamburger.png";
            Title = "Menu";
            Content = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children = { listView }
            };
        }
    }
}
