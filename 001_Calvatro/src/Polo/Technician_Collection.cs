/*
 * Lists the collection orders assigned to one technician and opens a patient list for the order
 * the user taps. The constructor builds the row template and the list, then starts Get_DataAsync.
 * Get_DataAsync shows a loading indicator, fetches the orders over REST, formats each order's
 * Date, Time and Temp fields, and then shows the list. If the result is empty, the app goes back
 * to a fresh home page. The tech_id field keeps the id passed in and is read only for that one
 * fetch.
 */
using System;
using Newtonsoft.Json;
using Plugin.RestClient;
using Xamarin.Forms;
using System.Collections.Generic;
using System.Linq;
using Calvatro.Model;
using Calvatro.myViewCells;

namespace Calvatro.Polo
{
	public class Technician_Collection: ContentPage
	{
		ListView lv_collection;
		string tech_id;
		/// <summary>
		/// myorder holds the last fetched orders and becomes the list's ItemsSource after a
		/// successful load.
		/// </summary>
		List<Order> myorder = new List<Order> ();List<Order_Item> new_item = new List<Order_Item> ();
		public Technician_Collection (string Tech_id)
		{tech_id = Tech_id;
			Title = "My Collections";
			BackgroundColor = Color.LightGray;		
			// Each row shows Time and Date in a fixed-width grey block on the left, then Order_Id
			// and User_Mobile, then an icon label; the label bound to Collection_Address is
			// hidden.
			var collection_template=new DataTemplate(()=>{
				var lbl_id=new Label{VerticalTextAlignment=TextAlignment.Center,HorizontalTextAlignment=TextAlignment.Center,VerticalOptions=LayoutOptions.Center,HorizontalOptions=LayoutOptions.FillAndExpand,TextColor=Color.White,FontAttributes=FontAttributes.Bold,FontSize=20};
				lbl_id.SetBinding(Label.TextProperty,"Time");
				var lbl_date=new Label{VerticalTextAlignment=TextAlignment.Center,HorizontalTextAlignment=TextAlignment.Center,VerticalOptions=LayoutOptions.Center,HorizontalOptions=LayoutOptions.FillAndExpand,TextColor=Color.White,FontSize=15};
				lbl_date.SetBinding(Label.TextProperty,"Date");
				StackLayout sk = new StackLayout{Spacing=10,Padding=new Thickness(5,10,5,10),
					BackgroundColor=Color.FromHex("#969FAA"),WidthRequest=120,
					Children={lbl_id,lbl_date}};
				var lbl_name=new Label{HorizontalOptions=LayoutOptions.FillAndExpand,TextColor=Color.FromHex ("#006193"),FontSize=17,};
				lbl_name.SetBinding (Label.TextProperty, "Order_Id");
				var lbl_add=new Label{HorizontalOptions=LayoutOptions.FillAndExpand,
					FontSize=15,IsVisible=false};
				lbl_add.SetBinding (Label.TextProperty, "Collection_Address");
				var lbl_mobile=new Label{HorizontalOptions=LayoutOptions.FillAndExpand,
					FontSize=15};
				lbl_mobile.SetBinding (Label.TextProperty, "User_Mobile");

				var sk2 = new StackLayout{Spacing = 15,Padding=new Thickness(2,5,0,5),HorizontalOptions=LayoutOptions.FillAndExpand,Children={ 
						lbl_name,lbl_mobile
					}
				};
				var  lbl_arrow = new Label {  VerticalOptions = LayoutOptions.Center, FontFamily = "FontAwesome",
					Text = "\uf054", };

				StackLayout sk3 = new StackLayout{Padding=new Thickness(0,0,5,0),Margin=new Thickness(0,2),BackgroundColor=Color.White,	Orientation=StackOrientation.Horizontal,Children = {
						sk,sk2,lbl_arrow	}                    
				};

				return new ViewCell{View=sk3};
			});

			lv_collection = new ListView{ItemTemplate=collection_template,HasUnevenRows=true,
				SeparatorColor=Color.FromHex("#ddd")};
			lv_collection.ItemSelected+=async (object sender,SelectedItemChangedEventArgs e)=>
				{
				// Setting SelectedItem back to null below raises this event again with a null
				// item, and this check ignores it.
				if(e.SelectedItem==null){
				return;
					}
				var order = (Order) e.SelectedItem;
					Patient_Name Pm=new Patient_Name();

					// The first item fills the patient details; an order with no items has none to
					// fill. Every page that writes items stores Age as "value,unit".
					Order_Item o = order.Items.FirstOrDefault();
					if (o != null) {
						Pm.Address=o.Address;
						Pm.Age=o.Age.Split(',')[0];
						Pm.age_duration=o.Age.Split(',')[1];
						Pm.Gender=o.Gender;
						Pm.Email=o.Rec_Operation;
						Pm.Mobile=o.Mobile;
						Pm.Name=o.Patient_Name;
					}
					Pm.Items=order.Items;
					Pm.order=order;
					Pm.payment=order.payment;
				// The push is awaited before the selection is cleared, so the same row can be
				// tapped again after returning.
				await Navigation.PushAsync(new Technician_Collection_PatientListByOrder(order));
				lv_collection.SelectedItem=null;	
			};

		
			Content=lv_collection;
// This is async void, so a failed request is handled inside it, not by the constructor.
Get_DataAsync (tech_id);
		}public async void Get_DataAsync(string tecid){
			
			var loader=new ActivityIndicator{
				HorizontalOptions=LayoutOptions.CenterAndExpand,
				Color=Color.Black,
				IsVisible=true,
				IsRunning=true,
			}; Content = loader;
			Title = "Wait";
				RestClient<Order> OrderClass=new RestClient<Order> ();
				// The technician id is added to the path without encoding. A failed request shows
				// the error and puts the (empty) list back.
				try {
				myorder=await OrderClass.GetAsyncData("Technician/Collections/"+tecid);
				} catch (Exception) {
				await DisplayAlert ("Error", "Please try after some time", "Ok");
				Title = "My Collections";
				Content=lv_collection;
				return;
				}
			   
			if (myorder == null||myorder.Count==0) {

			await 	DisplayAlert ("Alert", "No Record Found", "Ok");
			// Replacing MainPage drops this page's whole navigation stack instead of popping back
			// to the previous page.
			Application.Current.MainPage=new NavigationPage(new Technician_Home());

			} else {
				foreach (var item in myorder) {
					try
					{
						// Temp gets the patient name of the first item whose Order_Id equals the
						// order's; if no item matches, temp is null and reading it throws into the
						// catch below.
						Order_Item temp=item.Items.Where(x => x.Order_Id == item.Order_Id).FirstOrDefault();
						item.Temp=temp.Patient_Name;
						// A midnight time is appended so the stored date parses as a DateTime,
						// which follows the device culture. The result is rewritten as a two-digit
						// day, the full month name and a four-digit year, so day 5 of March
						// becomes "05 March" followed by the year.
						item.Date=Convert.ToDateTime(item.Date+" 12:00:00 AM").ToString("dd MMMM yyyy");
						item.Time = item.Time.ToUpper();

					}
				
					catch{
						// Any failure in the three steps above lands here. Temp becomes "No Name"
						// and the remaining steps for that order are skipped, so its Date or Time
						// stays as received.
						item.Temp="No Name";
					}

				}


				lv_collection.ItemsSource = myorder;	
				Title = "My Collections";
				Content=lv_collection;

			}




		}

	}
}
