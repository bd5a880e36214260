/*
 * Builds a page where the user chooses home or centre collection for an order, sets a date and
 * time, and either types an address or opens a centre picker. The constructor reads the city, user
 * and order tables from the local Polo.db3 database through a platform service, which returns each
 * table as one delimited string that is split into a header and rows. On submit, the order row's
 * Id is read again and the server order with that Id is fetched over REST. That order is updated
 * with the totals, collection type, address and schedule, posted back, and the app's main page is
 * replaced by a summary page. The remaining methods post '~'-joined payloads to named operations
 * on a web API using a Basic authorization header.
 */
using System;
using System.Net.Http;
using System.Text;
using Xamarin.Forms;

namespace Calvatro.Ivy
{
    public class Collection : ContentPage
    {
        /// <summary>
        /// Item 0 is home collection and item 1 is centre collection; AddData and
        /// Collection_SelectedIndexChanged branch on these indexes.
        /// </summary>
        private Picker collection;
        private DatePicker cdate;
        private TimePicker ctime;
        /// <summary>
        /// An Entry rather than a picker: it shows the chosen centre's name, and focusing it opens
        /// the centre selection page.
        /// </summary>
        private Entry picker_center;
        private Entry address;
        private Entry street;
        private Entry locality;
        private Entry city;
        private Entry pin;
        private Button submit;
        private string CentreType;
        private string CentreId;
        private string SubTotal;
        private string Discount;
        private string TotalAmount;
        private string CouponCode;
        /// <summary>
        /// Filled by GetUserOid from the O_Id column of the last row in the local order table.
        /// </summary>
        private string User_Oids;
        private string ordertb_Id;
        private string col_type;
        /// <summary>
        /// Cityname and CityId come from the last row of the local city table; CityId is sent to
        /// the centre selector and written into the order.
        /// </summary>
        private string Cityname;
        private string CityId;
        private string User_mob;
        /// <summary>
        /// User_Oid and User_TableOid are filled on submit from the local order table;
        /// User_TableOid is the order Id used in the REST path.
        /// </summary>
        private string User_Oid;
        private string User_TableOid;
        private string User_email;
        private string User_name;

        /// <summary>
        /// The totals and coupon arrive as strings and are written into the order unchanged. An
        /// empty centre name means no centre is chosen yet; any other value preselects centre
        /// collection.
        /// </summary>
        public Collection(string centreid, string centre, string centreType, string subtotal, string discount, string totalamt, string couponCode)
		{
			Title = "Collection Details";
			BackgroundColor = Color.FromHex("#efeeed");
			Padding = new Thickness(10, 10, 10, 10);
            CentreType = centreType;
            CentreId = centreid;
            CouponCode = couponCode;

            SubTotal = subtotal;
            Discount = discount;
            TotalAmount = totalamt;

            collection = new Picker { Title = "Select Collection Type", HorizontalOptions = LayoutOptions.FillAndExpand };
            collection.Items.Add("Home Collection");
            collection.Items.Add("Centre Collection");

            // Subscribed before SelectedIndex is set below, so preselecting centre collection
            // already runs the handler and shows the centre fields.
            collection.SelectedIndexChanged += Collection_SelectedIndexChanged;

            // All inputs start hidden; the collection-type handler reveals the set that matches
            // the choice. MinimumDate blocks dates before today.
            cdate = new DatePicker { HorizontalOptions = LayoutOptions.FillAndExpand, MinimumDate = DateTime.Today, IsVisible = false};
            picker_center = new Entry { HorizontalOptions = LayoutOptions.FillAndExpand, IsVisible = false, Keyboard = Keyboard.Plain };
            picker_center.Focused += Picker_center_FocusedAsync;
            ctime = new TimePicker { HorizontalOptions = LayoutOptions.FillAndExpand, IsVisible = false };
            address = new Entry { HorizontalOptions = LayoutOptions.FillAndExpand, Placeholder = "Address", IsVisible = false };
            locality = new Entry { HorizontalOptions = LayoutOptions.FillAndExpand, Placeholder = "Locality", IsVisible = false };
            street = new Entry { HorizontalOptions = LayoutOptions.FillAndExpand, Placeholder = "Street", IsVisible = false };
            city = new Entry { HorizontalOptions = LayoutOptions.FillAndExpand, Placeholder = "City", IsVisible = false };
            pin = new Entry { HorizontalOptions = LayoutOptions.FillAndExpand, Placeholder = "Pincode", Keyboard = Keyboard.Numeric, IsVisible = false };

            submit = new Button { Text = "SUBMIT", BackgroundColor = Color.FromHex("#f0ad4e"), HorizontalOptions = LayoutOptions.FillAndExpand, TextColor = Color.White, IsVisible = false };
            submit.Clicked += Submit_ClickedAsync;

            if (centre == "")
            {
                // AddData treats this exact text, or an empty string, as "no centre chosen".
                picker_center.Text = "Select Center";
            }
            else
            {
                picker_center.Text = centre;
                collection.SelectedIndex = 1;
                // The handler is attached a second time here, so every later selection change runs
                // it twice. It only sets visibility, so running it again gives the same result.
                collection.SelectedIndexChanged += Collection_SelectedIndexChanged;
            }

            // Runs after the city Entry is created because it writes into it. If the city table
            // has no usable row, it replaces the main page.
            CheckCIty();
            GetUserData();
            GetUserOid();

            var layout = new StackLayout { Padding = new Thickness(40, 20, 40, 0) };

            layout.Children.Add(collection);
            layout.Children.Add(picker_center);
            layout.Children.Add(cdate);
            layout.Children.Add(ctime);
            layout.Children.Add(address);
            layout.Children.Add(street);
            layout.Children.Add(locality);
            layout.Children.Add(city);
            layout.Children.Add(pin);
            layout.Children.Add(submit);            

            Content = layout;
		}

        /// <summary>
        /// Reads every row of the local order table and keeps the O_Id value of the last row in
        /// User_Oids. For example, the string "Id#C#O_Id#C#~R~5#C#42#C#~R~" splits into a header,
        /// one row and an empty tail. The header gives columns ["Id","O_Id",""], the loop finds
        /// O_Id at index 1, and User_Oids becomes "42".
        /// </summary>
        private void GetUserOid()
        {
            var _iMyInterface = DependencyService.Get<iMyInterface>();
            int O_Id = 0;
            string Tablename = "tb_local_OrderTable";
            string where = "Select * from " + Tablename;
            string DataFromDbreader = _iMyInterface.db_data_reader_with_column("Polo.db3", where);
            var COlumn_Name = DataFromDbreader.Split(new string[] { "~R~" }, StringSplitOptions.None);
            var column = COlumn_Name[0].Split(new string[] { "#C#" }, StringSplitOptions.None);
            // Starts at 1 to skip the header piece and stops before the last piece, so the text
            // after the final "~R~" is never read. With no data rows the field keeps its previous
            // value.
            for (var a1 = 1; a1 < COlumn_Name.Length - 1; a1++)
            {
                var split = COlumn_Name[a1].Split(new string[] { "#C#" }, StringSplitOptions.None);
                // The last header entry is not checked. If "O_Id" is never found, the index stays
                // 0 and the first column's value is taken.
                for (var b = 0; b < column.Length - 1; b++)
                {
                    if (column[b] == "O_Id")
                    {
                        O_Id = b;
                    }
                }
                User_Oids = split[O_Id];
            }
        }

        /// <summary>
        /// Reads the local city table and keeps the City_Name and City_Id values of the last row.
        /// The page counts as valid only when the header has an "Id" column and at least one data
        /// row exists, because chkrows is set inside the row loop. With no rows, or no "Id" column,
        /// the user is sent back to the main page.
        /// </summary>
        private void CheckCIty()
        {
            var _iMyInterface = DependencyService.Get<iMyInterface>();
            string chkrows = "0";
            int city_Name = 0;
            int city_Id = 0;
            string Tablename = "tb_local_CityTable";
            string where = "Select * from " + Tablename;
            string DataFromDbreader = _iMyInterface.db_data_reader_with_column("Polo.db3", where);
            var COlumn_Name = DataFromDbreader.Split(new string[] { "~R~" }, StringSplitOptions.None);
            var column = COlumn_Name[0].Split(new string[] { "#C#" }, StringSplitOptions.None);
            for (var a1 = 1; a1 < COlumn_Name.Length - 1; a1++)
            {
                var split = COlumn_Name[a1].Split(new string[] { "#C#" }, StringSplitOptions.None);
                for (var b = 0; b < column.Length - 1; b++)
                {
                    if (column[b] == "Id")
                    {
                        chkrows = "1";
                    }
                    else if (column[b] == "City_Name")
                    {
                        city_Name = b;
                    }
                    else if (column[b] == "City_Id")
                    {
                        city_Id = b;
                    }
                }
                // A missing column leaves its index at 0, so the first column's value is used
                // instead.
                Cityname = split[city_Name];
                CityId = split[city_Id];
            }
            if (chkrows == "1")
            {
                // The city comes from the stored city and is shown read-only, so the home address
                // always uses that city.
                city.Text = Cityname;
                city.IsEnabled = false;
            }
            else
            {
                // This call is not awaited, so control moves straight on to replacing the main
                // page.
                DisplayAlert("Error", "An Error Occured", "OK");
                Application.Current.MainPage = new MasterBasePage("1");
            }
        }

        /// <summary>
        /// Each time the field gains focus, a new modal centre selector is pushed and receives the
        /// city and order totals.
        /// </summary>
        private async void Picker_center_FocusedAsync(object sender, FocusEventArgs e)
        {
            await Navigation.PushModalAsync(new Polo.select_center(CityId,SubTotal,Discount,TotalAmount,CouponCode));
        }

        /// <summary>
        /// Index 0 shows the home-address inputs. Any other index shows the centre field and hides
        /// the address inputs. Date, time and submit are visible in both cases.
        /// </summary>
        private void Collection_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (collection.SelectedIndex == 0)
            {
                picker_center.IsVisible = false;
                cdate.IsVisible = true;
                ctime.IsVisible = true;
                address.IsVisible = true;
                street.IsVisible = true;
                locality.IsVisible = true;
                city.IsVisible = true;
                pin.IsVisible = true;
                submit.IsVisible = true;
            }
            else
            {
                picker_center.IsVisible = true;
                cdate.IsVisible = true;
                ctime.IsVisible = true;
                address.IsVisible = false;
                street.IsVisible = false;
                locality.IsVisible = false;
                city.IsVisible = false;
                pin.IsVisible = false;
                submit.IsVisible = true;
            }
        }

        /// <summary>
        /// Reads the local user table the same way as the other readers and keeps the Name, Email
        /// and Mobile values of the last row. A column that is not found makes its value come from
        /// column 0.
        /// </summary>
        private void GetUserData()
        {
            var _iMyInterface = DependencyService.Get<iMyInterface>();
            string Tablename = "tb_local_user";
            string where = "Select * from " + Tablename;
            string DataFromDbreader = _iMyInterface.db_data_reader_with_column("Polo.db3", where);
            int Name = 0;
            int Email = 0;
            int Mobile = 0;
            var COlumn_Name = DataFromDbreader.Split(new string[] { "~R~" }, StringSplitOptions.None);
            var column = COlumn_Name[0].Split(new string[] { "#C#" }, StringSplitOptions.None);
            for (var a1 = 1; a1 < COlumn_Name.Length - 1; a1++)
            {
                var split = COlumn_Name[a1].Split(new string[] { "#C#" }, StringSplitOptions.None);
                for (var b = 0; b < column.Length - 1; b++)
                {
                    if (column[b] == "Name")
                    {
                        Name = b;

                    }
                    else if (column[b] == "Email")
                    {
                        Email = b;

                    }
                    else if (column[b] == "Mobile")
                    {
                        Mobile = b;

                    }
                }
                // User_mob is later written into the order as Origin_Id. Submit overwrites it with
                // the order table's Mobile column when that table has rows.
                User_mob = split[Mobile];
                User_email = split[Email];
                User_name = split[Name];
            }
        }

        /// <summary>
        /// Reads the local order table again to get the last row's Id, O_Id, Email and Mobile.
        /// AddData runs only if the header has an "Id" column and at least one row exists;
        /// otherwise the tap does nothing.
        /// </summary>
        private async void Submit_ClickedAsync(object sender, EventArgs e)
        {
            var _iMyInterface = DependencyService.Get<iMyInterface>();
            string chkrows = "0";
            int UserOid_b = 0;
            int TableOid_b = 0;
            int Mobile_b = 0;
            int Email_b = 0;
            string Tablename = "tb_local_OrderTable";
            string where = "Select * from " + Tablename;
            string DataFromDbreader = _iMyInterface.db_data_reader_with_column("Polo.db3", where);
            var COlumn_Name = DataFromDbreader.Split(new string[] { "~R~" }, StringSplitOptions.None);
            var column = COlumn_Name[0].Split(new string[] { "#C#" }, StringSplitOptions.None);
            for (var a1 = 1; a1 < COlumn_Name.Length - 1; a1++)
            {
                var split = COlumn_Name[a1].Split(new string[] { "#C#" }, StringSplitOptions.None);
                for (var b = 0; b < column.Length - 1; b++)
                {
                    if (column[b] == "Id")
                    {
                        TableOid_b = b;
                        chkrows = "1";
                    }
                    else if (column[b] == "O_Id")
                    {
                        UserOid_b = b;
                    }
                    else if (column[b] == "Email")
                    {
                        Email_b = b;
                    }
                    else if (column[b] == "Mobile")
                    {
                        Mobile_b = b;
                    }
                }
                // Columns missing from the order table fall back to index 0, so in that case these
                // values come from the first column.
                User_mob = split[Mobile_b];
                User_email = split[Email_b];
                User_Oid = split[UserOid_b];
                User_TableOid = split[TableOid_b];
            }
            if (chkrows == "1")
            {
                // AddData swaps the page content for a busy indicator, so the form is kept here
                // and put back if any step throws.
                var form = Content;
                try
                {
                    // The order Id read from the local row is passed as the last argument and
                    // becomes the REST resource id.
                    await AddData(User_mob, User_email, User_Oid, User_TableOid);
                }
                catch (Exception)
                {
                    await DisplayAlert("Error", "An Error Occured", "OK");
                    Title = "Collection Details";
                    Content = form;
                }
            }
        }

        /// <summary>
        /// Validates the visible inputs for the chosen collection type. On success it fetches order
        /// Id from "api/Orders/{Id}", overwrites the collection, totals and schedule fields, posts
        /// the order back, and makes a Summary page the new main page. If a check fails, an alert
        /// is shown and nothing is sent. An index other than 0 or 1 does nothing.
        /// </summary>
        private async System.Threading.Tasks.Task AddData(string usrmob, string usremail, string usroid, string Id)
        {
            var Indictator = new ActivityIndicator { HorizontalOptions = LayoutOptions.CenterAndExpand, Color = Color.Black, IsVisible = true, IsRunning = true };
            string coll_type = "";

            if (collection.SelectedIndex == 0)
            {
                // Checks run in field order and stop at the first empty or null field, so only one
                // message is shown per tap.
                if(address.Text == "" || address.Text == null)
                {
                    await DisplayAlert("Error", "Please Enter Address", "Ok");
                }
                else if (street.Text == "" || street.Text == null)
                {
                    await DisplayAlert("Error", "Please Enter Street", "Ok");
                }
                else if (locality.Text == "" || locality.Text == null)
                {
                    await DisplayAlert("Error", "Please Enter Locality", "Ok");
                }
                else if (city.Text == "" || city.Text == null)
                {
                    await DisplayAlert("Error", "Please Enter City", "Ok");
                }
                else if (pin.Text == "" || pin.Text == null)
                {
                    await DisplayAlert("Error", "Please Enter Pin", "Ok");
                }
                else
                {
                    // Content and Title are replaced before the network calls. Submit_ClickedAsync
                    // restores the form if the fetch or the post throws.
                    Content = Indictator;
                    Title = "Wait";
                    coll_type = "H";
                    Model.Order post = new Model.Order();

                    Plugin.RestClient.RestClient<Model.Order> clientPost = new Plugin.RestClient.RestClient<Model.Order>();
                    // Starts from the server's current copy of the order, so fields not set below
                    // keep their server values.
                    post = await clientPost.GetAsyncDataNoList("api/Orders/" + Id);
                    // City is left out of this string; the order gets the city through City_Id
                    // instead. For example, "12 Main", "North St", "Lakeside", "560001" becomes
                    // "12 Main, North St, Lakeside, 560001".
                    string Delivery_Address = address.Text + ", " + street.Text + ", " + locality.Text + ", " + pin.Text;
                    post.City_Id = CityId;
                    post.Sub_Total = SubTotal;
                    post.Discount_Amount = Discount;
                    post.Total_Amount = TotalAmount;
                    post.Collection_Type = coll_type;
                    post.Collection_Address = Delivery_Address;
                    // The date is written as day/month/four-digit year. The TimeSpan text, for
                    // example "14:30:00", is parsed as that time today and formatted as "02:30
                    // PM".
                    post.Date = cdate.Date.ToString("dd/MM/yyyy"); post.Time = Convert.ToDateTime(ctime.Time.ToString()).ToString("hh:mm tt");
                    post.Status = "";
                    // Each submit resets the order to an empty Status, "Pending" allocation and
                    // "U" in Temp4, whatever the server held before.
                    post.Allocate_Status = "Pending";
                    post.Origin_Id = User_mob;
                    post.Temp4 = "U";
                    post.Date_Time = DateTime.Now.ToString();
                    Plugin.RestClient.RestClient<Model.Order> clientPost1 = new Plugin.RestClient.RestClient<Model.Order>();
                    await clientPost1.PostAsyncDataUser(post);
                    // The main page is replaced rather than pushed, so the user cannot go back to
                    // this form. Summary receives the user O_Id, the type letter, the order Id and
                    // the coupon.
                    Application.Current.MainPage = new NavigationPage(new Summary(usroid,coll_type,Id,CouponCode));
                }
            }
            else if (collection.SelectedIndex == 1)
            {
                // Only the placeholder text and an empty string count as unchosen; a null Text
                // goes on to the centre branch.
                if (picker_center.Text == "Select Center" || picker_center.Text == "")
                {
                    await DisplayAlert("Error", "Please select center ", "Ok");
                }
                else
                {
                    Content = Indictator;
                    Title = "Wait";
                    coll_type = "C";
                    Model.Order post = new Model.Order();

                    Plugin.RestClient.RestClient<Model.Order> clientPost = new Plugin.RestClient.RestClient<Model.Order>();
                    post = await clientPost.GetAsyncDataNoList("api/Orders/" + Id);
                    post.Collection_Type = coll_type;
                    post.Sub_Total = SubTotal;
                    post.Discount_Amount = Discount;
                    post.Total_Amount = TotalAmount;
                    // For centre collection, the centre's displayed name stands in as the
                    // collection address, and Center_Id is set only in this branch.
                    post.Collection_Address = picker_center.Text;
                    post.Center_Id = CentreId;
                    post.City_Id = CityId;
                    post.Date_Time = DateTime.Now.ToString();
                    // Same date and time formatting as the home branch.
                    post.Date = cdate.Date.ToString("dd/MM/yyyy"); post.Time = Convert.ToDateTime(ctime.Time.ToString()).ToString("hh:mm tt");
                    post.Status = "";
                    post.Allocate_Status = "Pending";
                    post.Origin_Id = User_mob;
                    post.Temp4 = "U";
                    Plugin.RestClient.RestClient<Model.Order> clientPost1 = new Plugin.RestClient.RestClient<Model.Order>();
                    await clientPost1.PostAsyncDataUser(post);
                    Application.Current.MainPage = new NavigationPage(new Summary(usroid,coll_type,Id, CouponCode));
                }
            }
        }

        private void UpdateOrder()
        {
        }

        /// <summary>
        /// Sends an update for a home collection as one '~'-separated string. The fields are name,
        /// mobile, the comma-joined address, city, date, time, "H", and the user id three times,
        /// all prefixed with the operation name, which also ends the URL. As an async void method,
        /// a caller cannot await it; a failed status is reported only by an alert.
        /// </summary>
        protected async void updcollectionHAsync(string usroid)
        {
            // Unlike AddData, the parts here are joined with commas and no spaces, and the city is
            // a separate field.
            string address_full = address.Text + "," + street.Text + "," + locality.Text + "," + pin.Text;
            string opearteion = (User_name + "~" + User_mob + "~" + address_full + "~" + city.Text + "~" + cdate.Date.ToString() + "~" + ctime.Time.ToString() + "~H~" + usroid + "~" + usroid + "~" + usroid);
            HttpClient client = new HttpClient();
            // Builds the Basic authorization value by Base64-encoding a fixed "user:password"
            // pair, as the scheme requires.
            var plainTextBytes = Encoding.UTF8.GetBytes("<api-user>" + ":" + "<api-password>");
            string val = Convert.ToBase64String(plainTextBytes);
            client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", val);

            string opearteion1 = ("Tb_Collection_Update_App" + "~" + opearteion);
            // Every '.' in the whole payload becomes the text "dot", including in the address,
            // email or time. For example, "x.y" is sent as "xdoty".
            opearteion1 = opearteion1.Replace(".", "dot");
            string url = "https://cms.example/api/polo/Post_Multiple_Data_10/Tb_Collection_Update_App";
            // StringContent sends the payload as plain text with no form encoding, so the '~'
            // separators reach the server as written.
            StringContent content = new StringContent(opearteion1);
            var response = await client.PostAsync(url, content);
            if (!response.IsSuccessStatusCode)
            {
                await DisplayAlert("Error", "An Error Occured", "OK");
            }
        }
        /// <summary>
        /// Same payload as the home update, sent to the insert operation instead, with
        /// "Tb_Collection_Insert_App" as both prefix and URL suffix.
        /// </summary>
        protected async void collectionHAsync(string usroid)
        {
            string address_full = address.Text + "," + street.Text + "," + locality.Text + "," + pin.Text;
            string opearteion = (User_name + "~" + User_mob + "~" + address_full + "~" + city.Text + "~" + cdate.Date.ToString() + "~" + ctime.Time.ToString() + "~H~" + usroid + "~" + usroid + "~" + usroid);
            HttpClient client = new HttpClient();
            var plainTextBytes = Encoding.UTF8.GetBytes("<api-user>" + ":" + "<api-password>");
            string val = Convert.ToBase64String(plainTextBytes);
            client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", val);

            string opearteion1 = ("Tb_Collection_Insert_App" + "~" + opearteion);
            opearteion1 = opearteion1.Replace(".", "dot");
            string url = "https://cms.example/api/polo/Post_Multiple_Data_10/Tb_Collection_Insert_App";
            StringContent content = new StringContent(opearteion1);
            var response = await client.PostAsync(url, content);
            if (!response.IsSuccessStatusCode)
            {
                await DisplayAlert("Error", "An Error Occured", "OK");
            }
        }
        /// <summary>
        /// Centre version of the collection insert: a single space stands in for the address field,
        /// and the type marker is "C".
        /// </summary>
        protected async void collectionCAsync(string usroid)
        {
            string opearteion = (User_name + "~" + User_mob + "~ ~" + city.Text + "~" + cdate.Date.ToString() + "~" + ctime.Time.ToString() + "~C~" + usroid + "~" + usroid + "~" + usroid);
            HttpClient client = new HttpClient();
            var plainTextBytes = Encoding.UTF8.GetBytes("<api-user>" + ":" + "<api-password>");
            string val = Convert.ToBase64String(plainTextBytes);
            client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", val);

            string opearteion1 = ("Tb_Collection_Insert_App" + "~" + opearteion);
            opearteion1 = opearteion1.Replace(".", "dot");
            string url = "https://cms.example/api/polo/Post_Multiple_Data_10/Tb_Collection_Insert_App";
            StringContent content = new StringContent(opearteion1);
            var response = await client.PostAsync(url, content);
            if (!response.IsSuccessStatusCode)
            {
                await DisplayAlert("Error", "An Error Occured", "OK");
            }
        }
        /// <summary>
        /// Centre version of the collection update, with the same payload layout as
        /// collectionCAsync but the update operation name.
        /// </summary>
        protected async void UpdcollectionCAsync(string usroid)
        {
            string opearteion = (User_name + "~" + User_mob + "~ ~" + city.Text + "~" + cdate.Date.ToString() + "~" + ctime.Time.ToString() + "~C~" + usroid + "~" + usroid + "~" + usroid);
            HttpClient client = new HttpClient();
            var plainTextBytes = Encoding.UTF8.GetBytes("<api-user>" + ":" + "<api-password>");
            string val = Convert.ToBase64String(plainTextBytes);
            client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", val);

            string opearteion1 = ("Tb_Collection_Update_App" + "~" + opearteion);
            opearteion1 = opearteion1.Replace(".", "dot");
            string url = "https://cms.example/api/polo/Post_Multiple_Data_10/Tb_Collection_Update_App";
            StringContent content = new StringContent(opearteion1);
            var response = await client.PostAsync(url, content);
            if (!response.IsSuccessStatusCode)
            {
                await DisplayAlert("Error", "An Error Occured", "OK");
            }
        }

        /// <summary>
        /// Posts the order's address details for centre collection. The fields are mobile, user id,
        /// date, time, "NA" for the three street-level parts, the trimmed centre name, email, and a
        /// trailing "C" type marker.
        /// </summary>
        private async void AddUserAddressCenter(string usermobile,string useremail,string useroid)
        {
            // Trim is called on picker_center.Text, so this throws if the centre field's Text is
            // null.
            string opearteion = (usermobile + "~" + useroid + "~" + cdate.Date.ToString()
                + "~" + ctime.Time.ToString() + "~NA~NA~NA~" + picker_center.Text.Trim() + "~" + useremail + "~C");
            HttpClient client = new HttpClient();
            var plainTextBytes = Encoding.UTF8.GetBytes("<api-user>" + ":" + "<api-password>");
            string val = Convert.ToBase64String(plainTextBytes);
            client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", val);

            string opearteion1 = ("Tb_Address_Details_Order_Insert_App" + "~" + opearteion);
            opearteion1 = opearteion1.Replace(".", "dot");
            string url = "https://cms.example/api/polo/Post_Multiple_Data_10/Tb_Address_Details_Order_Insert_App";
            StringContent content = new StringContent(opearteion1);
            var response = await client.PostAsync(url, content);
            if (!response.IsSuccessStatusCode)
            {
                await DisplayAlert("Error", "An Error Occured", "OK");
            }
        }

        /// <summary>
        /// Same payload as AddUserAddressCenter, sent to the address update operation.
        /// </summary>
        private async void UpdUserAddressCenter(string usermobile, string useremail, string useroid)
        {
            string opearteion = (usermobile + "~" + useroid + "~" + cdate.Date.ToString() + "~" + ctime.Time.ToString() + "~NA~NA~NA~" + picker_center.Text.Trim() + "~" + useremail + "~C");
            HttpClient client = new HttpClient();
            var plainTextBytes = Encoding.UTF8.GetBytes("<api-user>" + ":" + "<api-password>");
            string val = Convert.ToBase64String(plainTextBytes);
            client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", val);

            string opearteion1 = ("Tb_Address_Details_Order_Update_App" + "~" + opearteion);
            opearteion1 = opearteion1.Replace(".", "dot");
            string url = "https://cms.example/api/polo/Post_Multiple_Data_10/Tb_Address_Details_Order_Update_App";
            StringContent content = new StringContent(opearteion1);
            var response = await client.PostAsync(url, content);
            if (!response.IsSuccessStatusCode)
            {
                await DisplayAlert("Error", "An Error Occured", "OK");
            }
        }

        /// <summary>
        /// Posts home address details as mobile, user id, date, time, address, street, locality,
        /// city, pincode and email. Unlike the centre version it has no trailing type marker, and
        /// empty fields are sent as empty segments between the separators.
        /// </summary>
        private async void AddUserAddressHome(string usermobile, string useremail, string useroid)
        {
            string opearteion = (usermobile + "~" + useroid + "~" + cdate.Date.ToString()
                + "~" + ctime.Time.ToString() + "~" + address.Text + "~" + street.Text + "~" + locality.Text + "~" + city.Text + "~" + pin.Text + "~" + useremail);
            HttpClient client = new HttpClient();
            var plainTextBytes = Encoding.UTF8.GetBytes("<api-user>" + ":" + "<api-password>");
            string val = Convert.ToBase64String(plainTextBytes);
            client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", val);

            string opearteion1 = ("Tb_Address_Details_Order_Insert_App" + "~" + opearteion);
            opearteion1 = opearteion1.Replace(".", "dot");
            string url = "https://cms.example/api/polo/Post_Multiple_Data_10/Tb_Address_Details_Order_Insert_App";
            StringContent content = new StringContent(opearteion1);
            var response = await client.PostAsync(url, content);
            if (!response.IsSuccessStatusCode)
            {
                // The home address methods use a different alert text from the rest of the page's
                // network calls.
                await DisplayAlert("Error", "Some Error Occured", "OK");
            }
        }

        /// <summary>
        /// Same payload as AddUserAddressHome, sent to the address update operation.
        /// </summary>
        private async void UpdUserAddressHome(string usermobile, string useremail, string useroid)
        {
            string opearteion = (usermobile + "~" + useroid + "~" + cdate.Date.ToString()
                + "~" + ctime.Time.ToString() + "~" + address.Text + "~" + street.Text + "~" + locality.Text + "~" + city.Text + "~" + pin.Text + "~" + useremail);
            HttpClient client = new HttpClient();
            var plainTextBytes = Encoding.UTF8.GetBytes("<api-user>" + ":" + "<api-password>");
            string val = Convert.ToBase64String(plainTextBytes);
            client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", val);

            string opearteion1 = ("Tb_Address_Details_Order_Update_App" + "~" + opearteion);
            opearteion1 = opearteion1.Replace(".", "dot");
            string url = "https://cms.example/api/polo/Post_Multiple_Data_10/Tb_Address_Details_Order_Update_App";
            StringContent content = new StringContent(opearteion1);
            var response = await client.PostAsync(url, content);
            if (!response.IsSuccessStatusCode)
            {
                await DisplayAlert("Error", "Some Error Occured", "OK");
            }
        }
    }
}
