/*
 * Shows the pending bills of one center as a list page. The constructor builds the row template,
 * the list and a search box, then starts Get_DataAsync without awaiting it. Get_DataAsync fetches
 * the center's pending payments from the REST service, drops rows whose pending amount is "0",
 * reverses the order and binds the result to the list. Tapping a row opens
 * Technician_Pending_Billing for that payment.
 */
using System;
using Xamarin.Forms;
using System.Collections.Generic;
using Newtonsoft.Json;
using Calvatro.Model;
using System.Linq;

namespace Calvatro.Polo
{
	public class Technician_Pending_Center : ContentPage
	{
		ListView lv_tech;

		Entry ent_search;
		/// <summary>
		/// These row labels are reassigned each time the template builds a row, so they only refer
		/// to the views of the most recently created row.
		/// </summary>
		Label lbl_id, lbl_name, lbl_date, lbl_indic;
		StackLayout stk_date;
		Label lbl_amount, lbl_pending;
		StackLayout stk_amount;
		Label lbl_paid;
		StackLayout stk, stk_main;

		string center_id;

		List<Order> myorder = new List<Order>();
		/// <summary>
		/// Replaced by each successful fetch; if the request throws, it keeps its previous
		/// contents, which is an empty list on the first load.
		/// </summary>
		List<Pending_Payments> pending_Payments = new List<Pending_Payments>();

		public Technician_Pending_Center (String centrid)
		{

			Title = "Pending Bills";
			center_id = centrid;
			BackgroundColor = Color.FromHex ("#EAEAEA");

			// The factory runs once per displayed row and binds by property name to each
			// Pending_Payments item: Id (hidden), Name, Date, Status, Order_Amount, Pending_Amount
			// and Payment_Amount.
			DataTemplate dt = new DataTemplate(() =>
				{
					lbl_id = new Label
					{
						HorizontalOptions = LayoutOptions.FillAndExpand,
							TextColor = Color.FromHex("#0076be"),
							FontSize = 18,
                            IsVisible = false
					};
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
						Children =
						{
							lbl_date,lbl_indic
						}
					};

					lbl_amount = new Label
					{
						HorizontalOptions = LayoutOptions.FillAndExpand,
							FontSize = 15,
							TextColor = Color.LightGray,
					};
					lbl_amount.SetBinding(Label.TextProperty, "Order_Amount");

					lbl_pending = new Label
					{
						HorizontalOptions = LayoutOptions.EndAndExpand,
							FontSize = 15,
							TextColor = Color.Maroon,
					};
					lbl_pending.SetBinding(Label.TextProperty, "Pending_Amount");

					stk_amount = new StackLayout
					{
						Orientation = StackOrientation.Horizontal,
						Children =
						{
							lbl_amount,lbl_pending
						}
					};

					lbl_paid = new Label
					{
						HorizontalOptions = LayoutOptions.FillAndExpand,
							TextColor = Color.LightGray,
					};
					lbl_paid.SetBinding(Label.TextProperty, "Payment_Amount");

					stk = new StackLayout
					{
						Margin = new Thickness(0, 2),
						BackgroundColor = Color.White,
						Padding = new Thickness(10),
						Children = 
						{
							lbl_id,lbl_name,stk_date,stk_amount ,lbl_paid
						}
					};

					return new ViewCell { View = stk };
				});

	
			lv_tech = new ListView
			{
				HasUnevenRows = true,
				SeparatorColor = Color.Transparent,
				ItemTemplate = dt,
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
				Children =
				{
					ent_search,lv_tech
				}
			};

			Content = stk_main;

			// The constructor cannot await, so the page returns right away and the loading
			// indicator covers it until the request finishes.
			Get_DataAsync();
		}


		async void Lv_tech_ItemSelectedAsync(object sender, SelectedItemChangedEventArgs e)
		{
			if (e.SelectedItem == null)
				return; //ItemSelected is called on deselection, which results in SelectedItem being set to null
			  
			// The cast holds because Get_DataAsync only ever sets ItemsSource to a list of
			// Pending_Payments.
			var person = (Pending_Payments)e.SelectedItem;
			// Once navigation returns, the selection is cleared so the same row can be tapped
			// again; that clearing fires this handler with null, which the guard above ignores.
			await Navigation.PushAsync(new Technician_Pending_Billing(person));//---Center_Bill Detail
			((ListView)sender).SelectedItem = null;
		}


		public async void Get_DataAsync()
		{
			ActivityIndicator indicator = new ActivityIndicator
			{
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				Color = Color.Black,
				IsVisible = true,
				IsRunning = true,
			};
			// The indicator replaces the whole page while loading, and stk_main is put back at the
			// end, also after a failed request (which shows the error first).
			Content = indicator;
			// Changed back to "Pending Bills" once loading ends, whether or not the request
			// succeeded.
			Title = "Wait";

			var rest = new Plugin.RestClient.RestClient<Pending_Payments>();
			try
			{
				// The center id is appended to the path, so centrid "12" requests
				// "/Order/PendingByCenterId/12".
				pending_Payments = await rest.GetAsyncData("/Order/PendingByCenterId/" + center_id);
			}
			catch (Exception)
			{
				await DisplayAlert("Error", "Please try after some time", "Ok");
			}
			// A null result from the service is passed on to ItemsSource as is, so it shows an
			// empty list and not an error.
			if (pending_Payments != null)
			{
				// This is an exact string comparison, so a value like "0.00" or "" is kept.
				// Reverse flips the service's order; for example, A, B, C is shown as C, B, A.
				pending_Payments = pending_Payments.Where (x=>x.Pending_Amount!="0").Reverse ().ToList ();
			}
			lv_tech.ItemsSource = pending_Payments;
			Title = "Pending Bills"; 
			Content = stk_main;
		}

		public class Tech
		{
			public string Name { get; set; }
			public string Date { get; set; }
			public string Status { get; set; }
			public string Total { get; set; }
			public string Pending { get; set; }
			public string Paid { get; set; }
		}
	}
}
