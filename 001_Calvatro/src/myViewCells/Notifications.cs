/*
 * A content page whose content is a stack holding one fixed greeting label.
 */
using Xamarin.Forms;

namespace Calvatro.myViewCells
{
	public class Notifications :ContentPage
	{
		public Notifications()
		{
			Content = new StackLayout { 
				Children = {
					new Label { Text = "Welcome to Xamarin.Forms!" }
				}
			};
		}
	}
}
