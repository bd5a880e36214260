/*
 * Shows the report for one test id: on iOS the share plugin opens the report page in the external
 * browser, and on other platforms an embedded WebView loading the same address replaces the page
 * content.
 */
using System;
using Xamarin.Forms;
using Calvatro.myViewCells;
using Plugin.Share;

namespace Calvatro.Polo
{
	public class FinalReports : ContentPage
	{

		Label lbl_heading, lbl_cond;

		StackLayout stk;

		public FinalReports(string testid)
		{

			Title = "Reports";

			BackgroundColor = Color.FromHex("#efeeed");

			lbl_heading = new Label
			{
				Text = "Privacy Policy",
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				FontAttributes = FontAttributes.Bold,
				FontSize=20,
			};

			stk = new StackLayout
			{
				BackgroundColor = Color.White,
				Padding = new Thickness(10, 10, 10, 10),
				Margin = new Thickness(10, 10, 10, 0),
				Orientation = StackOrientation.Vertical,
				Children = { lbl_heading }
			};

			// This async void method is started without awaiting. On non-iOS its branch has no
			// await, so the WebView is already the content when the constructor returns.
			BrowserLinkAsync(testid);
		}

		private async void BrowserLinkAsync(string testId)
		{
			var url = "https://203.0.113.10/ClinicApp/DESIGN/lab/labreportnew.aspx?testid="+testId;

			if (Device.OS == TargetPlatform.iOS)
			{
				await CrossShare.Current.OpenBrowser(url);
			}else
			{
                                WebView browser = new WebView();
                                browser.Source = url;
				browser.VerticalOptions = LayoutOptions.FillAndExpand;
				browser.HorizontalOptions = LayoutOptions.FillAndExpand;
				Content = browser;
         
					Title = "Reports";
			}

		}
	}
}
