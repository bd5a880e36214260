/*
 * Lists a patient's reports, looked up by mobile number, and opens a tapped report in the external
 * browser by its test id. The constructor builds the list view, starts BrowserLinkAsync and shows
 * the list as the page content. BrowserLinkAsync loads Employee records through EmployeesServices
 * and binds them, or on a null result replaces the app's main page.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Calvatro.myViewCells;
using Plugin.Share;
using TestXamarinApp.Services;
using TestXamarinApp.Model;
using System.Net.Http;

namespace Calvatro.Polo
{
	public class report_mobile_lis : ContentPage
	{

		Label lbl_heading, lbl_cond;

		List<Employee> employees = new List<Employee>();

		StackLayout stk;

		string Usr_mob;
		string Usr_email;
		string Usr_name;

		ScrollView scr;

		ListView lv_List;

		public report_mobile_lis(string mobile)
		{

			Title = "Reports";

			BackgroundColor = Color.FromHex("#efeeed");

			Padding = new Thickness(10, 10, 10, 10);

			Style s = new Style(typeof(Label));

			s.Setters.Add(new Setter
				{
					Property = Label.FontFamilyProperty,
					Value = Device.OnPlatform("Raleway", "Raleway.ttf#Raleway", null)
				});
			s.Setters.Add(new Setter
				{
					Property = Label.FontSizeProperty,
					Value = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
				});
			s.Setters.Add(new Setter
				{
					Property = Label.TextColorProperty,
					Value = Color.White
				});

			var div_cell = new DataTemplate(typeof(select_report_cell));

			lv_List = new ListView
			{
				ItemTemplate = div_cell,
				SeparatorColor = Color.FromHex("#ddd"),
				HasUnevenRows = true
			};

			BrowserLinkAsync(mobile);

			lv_List.ItemSelected += (sender, e) =>
			{

				if (e.SelectedItem == null) return;

				// The selected Employee's test_id is appended as the testid query value of the
				// report address.
				string sid = ((Employee)e.SelectedItem).test_id;

				var url2 = "https://203.0.113.20/ClinicApp/Design/lab/labreportnew.aspx?testid="+ sid;

				CrossShare.Current.OpenBrowser(url2);

				((ListView)sender).SelectedItem = null;
			};

			Content = lv_List;

			Padding = new Thickness(0, 0, 0, 0);
		}




		private async void BrowserLinkAsync(string mob)
		{
			try
			{
				employees = await new EmployeesServices().GetEmployeesAsync(mob);
			}
			catch (Exception)
			{
				// Any exception from the lookup is shown as a connectivity alert and leaves the
				// list empty.
				await DisplayAlert("Internet Error", "Please try after some time. Make sure that you have active internet", "Ok");
				return;
			}

			if (employees == null)
			{
				
					await DisplayAlert("Message", "We could not find any records with this mobile number. Please try again or contact our helpline", "Ok");
					// Replacing MainPage with a new MasterBasePage leaves this page and its
					// navigation stack behind.
					Application.Current.MainPage = new MasterBasePage("1");
				}
				else{

				lv_List.ItemsSource = employees;
			}
		}
	}


}
