/*
 * Asks to confirm cancelling an order, collects a reason, and sends the cancellation. Tapping Yes
 * only reveals the reason editor and Confirm. Confirm posts the order first, then posts a
 * Tb_OrderCancel built from the order id, the reason and the first item marked "D". On success, or
 * on Cancel, a new navigation root is opened at Technician_Home. If a call fails, the previous
 * form is put back so Confirm can be pressed again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using Calvatro.Ivy;
using Calvatro.Model;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Calvatro.Polo
{
	public class CancelReason : ContentPage
	{
		Label lbl_header, lbl_footer;
		Button btn_LogOut,btn_Cancel,btn_confirm;
		Editor edt_reason;
        string patient_name;
        Order myOrder = new Order();
        Tb_OrderCancel cancel = new Tb_OrderCancel();
        List<Order_Item> item = new List<Order_Item>();

        public CancelReason(Order order)
		{
            var LabelStyle = new Style(typeof(Label))
            {
                Setters =
                    {
                        new Setter { Property = Label.FontSizeProperty, Value = 18},
                        new Setter { Property = Label.TextColorProperty, Value = Color.Black},
                    },
            };
            // item and myOrder.Items refer to the same list, as list assignment copies only the
            // reference.
            item = order.Items;
            myOrder = order;
			lbl_header = new Label { Text = "Are you sure you want to Cancel the Order ?" ,Style= LabelStyle};
			// This is the Yes button; pressing it reveals the reason form.
			btn_LogOut = new Button { Text = "Yes",BorderRadius=4  };
			btn_LogOut.BackgroundColor = Color.FromHex("#337ab7");
			btn_LogOut.TextColor = Color.White;
            btn_Cancel = new Button { Text = "Cancel" };
            btn_Cancel.BackgroundColor = Color.White;
            btn_Cancel.TextColor = Color.FromHex("#337ab7");
            btn_Cancel.BorderRadius = 4;

            // The footer, editor and Confirm stay hidden until Yes is pressed.
            lbl_footer = new Label { Text = "Please add the reason below for the cancellation of the order.", IsVisible = false };

			edt_reason = new Editor
			{
				BackgroundColor = Color.White,
				TextColor = Color.Black, 
                HeightRequest=150,
                IsVisible=false
			};
			btn_confirm = new Button { Text = "Confirm", BackgroundColor = Color.FromHex("#337ab7"),TextColor=Color.White,BorderRadius=4,IsVisible=false };
            btn_confirm.Clicked += Btn_confirm_ClickedAsync;
			BackgroundColor = Color.LightGray;
			Title = "Order Cancellation";
			Padding = new Thickness(20, 25, 20, 20);
			StackLayout stkMob = new StackLayout
			{
				Spacing = 22,Children = {
					lbl_header,btn_LogOut, lbl_footer,edt_reason, btn_confirm,btn_Cancel
				}
			};
			Content = stkMob;
			btn_LogOut.Clicked += Btn_LogOut_ClickedAsync;
            btn_Cancel.Clicked += Btn_Cancel_Clicked;
		}

        async void Btn_confirm_ClickedAsync(object sender, EventArgs e)
        {
            // A missing or empty reason stops here; text of spaces alone passes.
            if(edt_reason.Text=="" || edt_reason.Text== null)
            {
                await DisplayAlert("Alert", "Please Enter Reason", "Ok");
                return;
            }
            ActivityIndicator indicator = new ActivityIndicator
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Color = Color.Black,
                IsVisible = true,
                IsRunning = true
            };

            // The form is kept, to be put back when a call fails.
            View form = Content;
            Content = indicator;
            Title = "Wait";
            try
            {
                var res = new Plugin.RestClient.RestClient<Order>();
                var resulting = await res.PostAsyncData(myOrder);
                // Strips the first and last characters, so "\"12\"" becomes 12. A reply shorter
                // than two characters throws and lands in the catch.
                resulting = resulting.Substring(1, resulting.Length - 2);
                cancel.Order_Id = myOrder.Order_Id;
                cancel.Reason = edt_reason.Text;
                Order_Item deleted_item = new Order_Item();
                // deleted_item ends as the first item with Rec_State "D". If none has it, the
                // value is null and the next line throws into the catch. An empty list leaves the
                // blank item from above.
                foreach (Order_Item list in item)
                {
                    deleted_item = item.Where(x => x.Rec_State == "D").FirstOrDefault();
                }
                patient_name = deleted_item.Patient_Name;
                // The patient name goes into Total_Price and the mobile into Disc_Price.
                cancel.Total_Price = patient_name;
                cancel.Disc_Price = deleted_item.Mobile;
                var res1 = new Plugin.RestClient.RestClient<Tb_OrderCancel>();
                await res1.PostAsyncCancelData(cancel);
            }
            catch (Exception)
            {
                // A lost network or an error status: the cancellation is not told as done, and
                // Confirm can be pressed again.
                await DisplayAlert("Error", "Please try after some time", "Ok");
                Title = "Order Cancellation";
                Content = form;
                return;
            }

            // Reached only after both posts complete without throwing.
            await DisplayAlert("Alert", "Order Cancelled Successfully", "Ok");
                Application.Current.MainPage = new NavigationPage(new Technician_Home());
        }

        private void Btn_Cancel_Clicked(object sender, EventArgs e)
        {
            Application.Current.MainPage = new NavigationPage(new Technician_Home());
        }

        /// <summary>
        /// Only swaps the prompt for the reason form; nothing is sent here.
        /// </summary>
        async void Btn_LogOut_ClickedAsync(object sender, EventArgs e)
		{
			lbl_header.IsVisible = false;
			btn_LogOut.IsVisible = false;
            lbl_footer.IsVisible = true;
            edt_reason.IsVisible = true;
			btn_confirm.IsVisible = true;
		}

		/// <summary>
		/// Drops five local tables from Polo.db3, then makes the sign-in page the new navigation
		/// root.
		/// </summary>
		void DropAllTables()
		{
			iMyInterface OBj_Dependancy = DependencyService.Get<iMyInterface>();
			OBj_Dependancy.db_non_query("Polo.db3", "DROP TABLE tb_local_user");
			OBj_Dependancy.db_non_query("Polo.db3", "DROP TABLE tb_local_OrderTable");
			OBj_Dependancy.db_non_query("Polo.db3", "DROP TABLE tb_local_CityTable");
			OBj_Dependancy.db_non_query("Polo.db3", "DROP TABLE tb_local_user_ffs");
			OBj_Dependancy.db_non_query("Polo.db3", "DROP TABLE tb_local_user_Tech");

			Application.Current.MainPage = new NavigationPage(new Sign_In());
		}
	}
}
