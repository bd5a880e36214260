/*
 * Shows one technician's pending bills. The constructor builds a search field above a list whose
 * cells bind to Pending_Payments properties, then starts Get_DataAsync. Get_DataAsync swaps the
 * page for a spinner, fetches the bills for tech_id over REST, drops those whose Pending_Amount is
 * the text "0", reverses the rest and restores the list. Tapping a row opens
 * Technician_Pending_Billing for that bill. stk_main must exist before Get_DataAsync runs, because
 * the load puts it back as the page content.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Forms;
using Calvatro.Model;
using Plugin.RestClient;
using Plugin.Geolocator;
using ImageCircle.Forms.Plugin.Abstractions;
using Syncfusion.ListView.XForms;
using Plugin.Share;
using Plugin.Share.Abstractions;

namespace Calvatro.Polo
{
	public class Technician_Pending : ContentPage
	{
		private ListView lv_tech;
		private Entry ent_search;
		private Label lbl_id, lbl_name, lbl_date, lbl_indic;
		private StackLayout stk_date;
		private Label lbl_amount, lbl_pending;
		private StackLayout stk_amount;
		private Label lbl_paid;
		private StackLayout stk;
		private StackLayout stk_main;


		/// <summary>
		/// Appended to the request path "/technician/pending/" to choose whose bills are fetched.
		/// </summary>
		string tech_id;

		/// <summary>
		/// Starts as an empty list, so a failed first load shows an empty list rather than binding
		/// null.
		/// </summary>
		List<Pending_Payments> pending_Payments = new List<Pending_Payments>();

		public Technician_Pending(string tecid)
		{
			Title = "Pending Bills";
			tech_id = tecid;
			BackgroundColor = Color.FromHex("#EAEAEA");

			// The factory runs once per created cell and reassigns these fields each time, so they
			// only refer to the newest cell's views. Each row gets its values through the
			// bindings, not through the fields.
			DataTemplate temp = new DataTemplate(() =>
			{
				lbl_id = new Label
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					TextColor = Color.FromHex("#0076be"),
					FontSize = 18,
					IsVisible = false
				};

				// Id is bound but the label stays hidden, so it never shows on screen.
				lbl_id.SetBinding(Label.TextProperty, "Id");

				lbl_name = new Label
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					TextColor = Color.FromHex("#0076be"),
					FontSize = 18,
				};

				lbl_name.SetBinding(Label.TextProperty, "Name");

				lbl_date = new Label
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					FontSize = 15,
					TextColor = Color.Gray
				};

				lbl_date.SetBinding(Label.TextProperty, "Date");

				lbl_indic = new Label
				{
					HorizontalOptions = LayoutOptions.EndAndExpand,
					FontSize = 15,
					TextColor = Color.Maroon
				};

				lbl_indic.SetBinding(Label.TextProperty, "Status");

				stk_date = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					Children = { lbl_date, lbl_indic }
				};

				lbl_amount = new Label
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					FontSize = 15,
					TextColor = Color.LightGray
				};

				lbl_amount.SetBinding(Label.TextProperty, "Order_Amount");

				lbl_pending = new Label
				{
					HorizontalOptions = LayoutOptions.EndAndExpand,
					FontSize = 15,
					TextColor = Color.Maroon
				};

				lbl_pending.SetBinding(Label.TextProperty, "Pending_Amount");

				stk_amount = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					Children = { lbl_amount, lbl_pending }
				};

				lbl_paid = new Label
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					TextColor = Color.LightGray
				};

				lbl_paid.SetBinding(Label.TextProperty, "Payment_Amount");

				stk = new StackLayout
				{
					Margin = new Thickness(0, 2),
					BackgroundColor = Color.White,
					Padding = new Thickness(10),
					Children = { lbl_id, lbl_name, stk_date, stk_amount, lbl_paid }
				};

				return new ViewCell
				{
					View = stk
				};

			});


			lv_tech = new ListView
			{
				HasUnevenRows = true,
				SeparatorColor = Color.Transparent,
				ItemTemplate = temp,
			};

			lv_tech.ItemSelected += Lv_tech_ItemSelectedAsync;

			ent_search = new Entry
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Placeholder = "SEARCH",
				HorizontalTextAlignment = TextAlignment.Center,
				Margin = new Thickness(2, 4),
				BackgroundColor = Color.White,
			};

			stk_main = new StackLayout
			{
				Children = { ent_search, lv_tech }
			};

			Content = stk_main;

			// Not awaited: the constructor returns at once and the list fills in when the call
			// completes (a failed call shows an error there).
			Get_DataAsync();


		}

		async void Lv_tech_ItemSelectedAsync(object sender, SelectedItemChangedEventArgs e)
		{
			// Clearing SelectedItem after navigation raises this event again with null, and this
			// check ignores that call.
			if (e.SelectedItem == null)
				return;

			var pending_bill = (Pending_Payments)e.SelectedItem;

			// The selection is cleared only after the push completes, so tapping the same row
			// again later fires the event again.
			await Navigation.PushAsync(new Technician_Pending_Billing(pending_bill));

			((ListView)sender).SelectedItem = null;
		}

		public async void Get_DataAsync()
		{
			// Replaces the whole page, search field included, until stk_main is restored at the
			// end.
			Content = new ActivityIndicator
			{
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				Color = Color.Black,
				IsVisible = true,
				IsRunning = true,
			};

			Title = "Wait";

			// A failed request shows the error; the list is then put back as it was.
			try
			{
				pending_Payments = await new RestClient<Pending_Payments>().GetAsyncData("/technician/pending/" + tech_id);
			}
			catch (Exception)
			{
				await DisplayAlert("Error", "Please try after some time", "Ok");
			}

			if (pending_Payments != null)
			{
				// The comparison is on exact text. For example, the amounts "0", "150", "0", "300"
				// for bills A to D leave B and D, which reversal turns into D, B.
				pending_Payments = pending_Payments.Where(x => x.Pending_Amount != "0").Reverse().ToList();
			}

			// If the REST call returned null, this binds null and the list shows no rows.
			lv_tech.ItemsSource = pending_Payments;

			Title = "Pending Bills";
			Content = stk_main;
		}



		/// <summary>
		/// A plain holder of strings; the list template binds to Pending_Payments, not to this
		/// type.
		/// </summary>
		public class Tech
		{
			public String Name { get; set; }
			public String Date { get; set; }
			public String Status { get; set; }
			public String Total { get; set; }
			public String Pending { get; set; }
			public String Paid { get; set; }
		}


	}
}
