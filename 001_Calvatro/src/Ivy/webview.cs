/*
 * Shows a page holding only a web view opened on a fixed start address.
 */
using Xamarin.Forms;

namespace Calvatro.Ivy
{
	public class webview : ContentPage
	{
		WebView browser;
		public webview ()
		{
			browser = new WebView
			{
				 Source = "https://www.google.com"


			};
			var stk = new StackLayout
			{
				Children={ browser}
			};
			Content = stk;
		}
	}
}
