/*
 * Builds the home menu for the logged-in user and sends each menu tap to a page. The constructor
 * subscribes push notifications to the "All" topic and reads the stored user row from the local
 * database in GetUSerData. It then starts GetCityIdAsync, which looks up the user's centre over
 * REST by Centre_Id. GetUSerData must run first, because both the centre lookup and the menu from
 * Get_Data depend on the fields it sets. User_type "C" gets the centre menu and any other value
 * gets the technician menu. The lookup is async void, so myCentre may still be its empty default
 * when an item is tapped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calvatro.Ivy;
using Calvatro.Model;
using Calvatro.myViewCells;
using Plugin.RestClient;
using Plugin.Connectivity;
using Newtonsoft.Json;
using Plugin.FirebasePushNotification;
using Xamarin.Forms;

namespace Calvatro.Polo
{
	public class Technician_Home: ContentPage
	{
		ListView lv_List;
		Image img1;
		Label lbl_city;
		Label lbl_icon_city;
		StackLayout stkimg;
		StackLayout stk_map;Picker city_picker;
		/// <summary>
		/// myCentre starts as an empty object and is replaced when the centre lookup returns; its
		/// City_Id is passed to the Tests and Health Packages pages.
		/// </summary>
		ToolbarItem new_tb;CollectionCentre myCentre=new CollectionCentre();
		string Centre_Id;string User_mob;string User_Id;string User_type;
		List<Snr_list> new_snr_list=new List<Snr_list> ();
		List<Order_Item> myItems =new List<Order_Item>();
		/// <summary>
		/// patient_details and Order1 start as new empty objects and are passed unchanged to the
		/// add-collection pages.
		/// </summary>
		Patient_Name patient_details=new Patient_Name();
		Order Order1=new Order();
		public Technician_Home()
		{var fcmSubs = CrossFirebasePushNotification.Current;fcmSubs.Subscribe("All");
			GetUSerData ();GetCityIdAsync ();
			Title = "Home";
			BackgroundColor = Color.FromHex ("#ddd");new_tb = new ToolbarItem { Icon = "logout.png", Priority = 1,Order = ToolbarItemOrder.Primary };
			new_tb.Clicked += New_tb_Clicked;ToolbarItems.Add (new_tb);
			DataTemplate home=new DataTemplate(typeof(home_view_cell));
			lv_List = new ListView{ItemTemplate=home,VerticalOptions=LayoutOptions.FillAndExpand,SeparatorColor=Color.FromHex("#ddd"),
				HasUnevenRows=true};
			lv_List.ItemsSource =Get_Data();
			lv_List.ItemSelected+=async (object sender,SelectedItemChangedEventArgs e )=>{
			if (e.SelectedItem == null) {
				return;
				}
				var item=(List_data) e.SelectedItem;
			// No page opens without a connection, and the selection is cleared below in either
			// case.
			if (CrossConnectivity.Current.IsConnected)  {
				// For user type "C", ids 0, 2 and 3 open centre pages; for any other type, ids 1,
				// 2 and 3 open technician pages. Ids 4 and 5 open the same pages for both, keyed
				// by the centre's City_Id.
				if(User_type=="C")
				{
					if(item.Id=="0"){
				await Navigation.PushAsync(new Technician_Allocation(Centre_Id));
						}
					else if(item.Id=="2"){
				await Navigation.PushAsync(new Technician_User_Detail(Order1,patient_details.Name,new_snr_list));
						}
						else if(item.Id=="3"){
						await Navigation.PushAsync(new Technician_Pending_Center(Centre_Id));
						}
				}
				else{
					if(item.Id=="1"){
				await Navigation.PushAsync(new Technician_Collection(User_Id));
						}
					else if(item.Id=="2"){
				await Navigation.PushAsync(new Technician_User_Detail_Add(Order1,patient_details.Name,new_snr_list));

					}
					else if(item.Id=="3"){
						await Navigation.PushAsync(new Technician_Pending(User_Id));
					}
				}
					if(item.Id=="4"){
						await Navigation.PushAsync(new TestDetailList(myCentre.City_Id));}
					else  if(item.Id=="5"){
						await Navigation.PushAsync(new PackageDetailList(myCentre.City_Id));}
				}else{
				await DisplayAlert("Internet Error","Please try after some time. Make sure that you have active internet","Ok");
				}
				(sender as ListView).SelectedItem = null;
			};

			img1 = new Image{Source="screen.jpg",Aspect=Aspect.AspectFit};
			stkimg=new StackLayout{Children={img1}};
			city_picker = new Picker { Title = "select City",IsVisible=false,
				HorizontalOptions=LayoutOptions.FillAndExpand,BackgroundColor=Color.Transparent
			};
			city_picker.Items.Add ("Chandigarh");
			city_picker.Items.Add ("Punjab");
			city_picker.Items.Add ("Haryana");
			city_picker.Items.Add ("Mohali");
			// Only the picker's items and its default index of 1 are set here; the picker starts
			// hidden.
			city_picker.SelectedIndex=1;
			lbl_city = new Label{Text="Select City"};
                lbl_icon_city=new Label{
					FontFamily="FontAwesome",
					Text="\uf041",
                };
                stk_map=new StackLayout{Orientation=StackOrientation.Horizontal, Children={lbl_icon_city,lbl_city}};
			StackLayout st = new StackLayout{Children={stkimg,lv_List}};
			
			Content=st;
		}
		void New_tb_Clicked (object sender, EventArgs e)
		{
			// The logout page is pushed without being awaited.
			Navigation.PushAsync (new Tech_Logout ());
		}
		void GetUSerData(){iMyInterface dependency_get;int Id=0;
			int Indicator=0;int Centre=0;int phone=0;string columns="";
			dependency_get = DependencyService.Get<iMyInterface> ();
			// columns is empty, so the query selects every column of the local user table.
			string query ="Select *"+columns+" from "+"tb_local_user_Tech";
			string dataString =dependency_get .db_data_reader_with_column ("Polo.db3",query);
			// The reader returns rows joined by "~R~"; the first row holds the column names, and
			// fields are joined by "#C#". A trailing separator leaves an empty last piece, so both
			// loops stop one short. For example, "Id#C#Indicator#C#~R~7#C#T#C#~R~" gives one data
			// row with Id at index 0 and Indicator at index 1, so User_Id is "7" and User_type is
			// "T".
			string[] tbls = dataString.Split(new string[] { "~R~" }, StringSplitOptions.None);
			string[] columnNames = tbls[0].Split(new string[] { "#C#" }, StringSplitOptions.None);
			for (int i = 1; i < tbls.Length-1; i++)
			{string[] tblColoumn = tbls[i].Split(new string[]{"#C#"},StringSplitOptions.None);
			// A missing column leaves its index at 0, so that field is read from the first column;
			// if there are several rows, the last row's values win.
			for(int j=0;j < columnNames.Length-1;j++)
			{if (columnNames[j]=="Id"){Id = j;}else if (columnNames[j]=="Tech_Name"){}
			else if (columnNames[j]=="Indicator"){Indicator = j;}else if (columnNames[j]=="Centre_Id"){Centre = j;}else if (columnNames[j] == "Phone_no"){phone = j;}
			}User_mob=tblColoumn[phone];Centre_Id=tblColoumn[Centre];User_Id=tblColoumn[Id];User_type=tblColoumn[Indicator];}
		}

		async void GetCityIdAsync()
		{
			RestClient<CollectionCentre> restClient=new RestClient<CollectionCentre>();
			// A failed lookup is told; myCentre then stays the empty default.
			try {
			myCentre=await restClient.GetAsyncDataNoList("Center/By_Id/"+Centre_Id);
			} catch (Exception) {
			await DisplayAlert("Internet Error","Please try after some time. Make sure that you have active internet","Ok");
			}
		}
public List<List_data>Get_Data()
				{
					// The menu is chosen once from User_type when the page is built and is not
					// rebuilt later.
					if(User_type=="C")
					{ return new List<List_data>{
							new List_data{Id="0",Test="Allocate Technician",img_icon="collection.png"},
							new List_data{Id="2",img_icon="add_new.png",Test="Add New Collection"},
							new List_data{ Id="4",img_icon="test.png", Test="Tests"},
							new List_data{ Id="5",Test="Health Packages",img_icon="health.png"}
						};
					}
					else{
					return new List<List_data>{
						new List_data{ Id="1",img_icon="collection.png", Test="Alloted Collections"},
						new List_data{Id="2",img_icon="add_new.png",Test="Add New Collection"},
						new List_data{ Id="4",img_icon="test.png", Test="Tests"},
						new List_data{ Id="5",Test="Health Packages",img_icon="health.png"}                                               
					};
				}
				}

		public class List_data1 {
			public string Id{ set; get; }
			public string Test{ set; get; }
			public string Rate{ set; get; }
			public string Precaution{ set; get; }
			public string Report{ set; get; }
			public string Sample{ set; get; }
			public string Panel{ set; get; }
			public string Add{ set; get; }
		}

		/// <summary>
		/// One menu row: Id picks the target page in the tap handler, and Get_Data fills Test and
		/// img_icon as the row's text and image name.
		/// </summary>
		public class List_data{
			public string Id{ set; get; }
			public string Icon{ set; get; }
			public string Test{ set; get; }
			public string img_icon{ set; get; }       
		}	}}
