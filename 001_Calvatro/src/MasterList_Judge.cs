/*
 * Builds a menu page that shows a fixed list of nine MasterPageItem entries in a ListView, one
 * MasterList_Template cell per entry. Each entry pairs a title, an icon-font glyph code and a
 * target page type. The ListView property gives code holding this page access to the list and its
 * selection. The page itself attaches no selection handlers.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Calvatro.Ivy;

namespace Calvatro
{
	public class MasterList_Judge : ContentPage
	{
		/// <summary>
		/// Created once in the constructor and handed out unchanged through the ListView property.
		/// </summary>
		ListView listView;

		public ListView ListView { get { return listView; } }



        public MasterList_Judge()
		{
			// Rows appear in the menu in the order they are added here. TargetType is only stored:
			// the first entry names Profile and every later one names Home.
			var masterPageItems = new List<MasterPageItem>();
			masterPageItems.Add(new MasterPageItem
			{
				Title = "Home",
				IconSource = "\uf015",
                TargetType = typeof(Profile)
            });
			masterPageItems.Add(new MasterPageItem
			{
				Title = "About Us",
				IconSource = "\uf0c0",
				TargetType = typeof(Home)
			});
			masterPageItems.Add(new MasterPageItem
			{
				Title = "Member Directory",
				IconSource = "\uf095",
                TargetType = typeof(Home)
			});
            masterPageItems.Add(new MasterPageItem
            {
                Title = "Calendar",
                IconSource = "\uf073",
                TargetType = typeof(Home)
            });            
			masterPageItems.Add(new MasterPageItem
			{
				Title = "Main Links",
				IconSource = "\uf007",
                TargetType = typeof(Home)
			});
            masterPageItems.Add(new MasterPageItem
            {
                Title = "Member Achievements",
                IconSource = "\uf091",
                TargetType = typeof(Home)
            });
            masterPageItems.Add(new MasterPageItem
            {
                Title = "Membership Details",
                IconSource = "\uf05a",
                TargetType = typeof(Home)
            });
            masterPageItems.Add(new MasterPageItem
            {
                Title = "Gallery",
                IconSource = "\uf083",
                TargetType = typeof(Home)
            });
            masterPageItems.Add(new MasterPageItem
            {
                Title = "Contact Us",
                IconSource = "\uf26b",
                TargetType = typeof(Home)
            });

            // The template is given as a type, so the ListView creates a new MasterList_Template
            // cell for each row, bound to that row's Title and IconSource.
            var item = new DataTemplate(typeof(MasterList_Template));

            // ItemsSource is a plain List, which raises no change notifications, so entries added
            // to it after this point would not appear in the list.
            listView = new ListView { ItemsSource = masterPageItems, ItemTemplate = item, SeparatorColor = Color.White, VerticalOptions = LayoutOptions.FillAndExpand };

			Padding = new Thickness(10, 40, 0, 0);
			Icon = "hamburger.png";
			Title = "Menu";
			Content = new StackLayout
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				Children = {
					listView
				}
			};
		}
	}
}
