/*
 * Adds a city to the remote service. On load it reads the signed-in user from the local database,
 * and on submit it posts the entered city with that user's id. The page content is swapped for a
 * spinner during the post. Both success and failure end by replacing the main page, so the form is
 * not shown again after a submit.
 */
using System;

using Xamarin.Forms;
using System.Net.Http;
using System.Net;
using System.Text;
using System.Net.Http.Headers;
using System.Linq;

namespace Calvatro.IxteZo
{
	public class Add_City : ContentPage
	{
        /// <summary>
        /// Filled by GetUSerDetails from the local table; of these fields, only user_id is used by
        /// the submit handler.
        /// </summary>
        string user_id;
        string user_mob;
        string user_email;
        string user_name;
        string user_cred;
        string user_level;
        Label lbl_footer;
        Entry entry_City_name;
        Button btn_submit;
		public Add_City ()
		{
            // Runs before the form is built, so user_id is ready by the time Submit can be
            // pressed.
            GetUSerDetails();
			Title = "Add New City";
			BackgroundColor = Color.FromHex("#efeeed");
			Padding = new Thickness(10, 10, 10, 10);

            entry_City_name = new Entry { Placeholder = "Enter New City", HorizontalOptions = LayoutOptions.FillAndExpand,Keyboard=Keyboard.Default };
            btn_submit = new Button { Text = "Submit", BackgroundColor = Color.FromHex("#f0ad4e"), TextColor = Color.White, BorderRadius = 4 };
            btn_submit.Clicked += Btn_submit_ClickedAsync;

            var grid1 = new StackLayout
            {
                Children = { entry_City_name, btn_submit } ,
                Orientation = StackOrientation.Vertical
                ,
                Padding = new Thickness(7, 7, 7, 7),
                Margin = new Thickness(5, 5, 5, 5),
                BackgroundColor = Color.White,
                Spacing=22
            };
            Content = grid1;
		}

        async void Btn_submit_ClickedAsync(object sender, EventArgs e)
        {
            // A null or empty name shows an error and nothing is posted.
            if (!string.IsNullOrEmpty(entry_City_name.Text))
            {
                var load_inc = new ActivityIndicator { HorizontalOptions = LayoutOptions.CenterAndExpand, Color = Color.Black, IsVisible = true, IsRunning = true };
                this.Content = load_inc;
                this.Title = "Wait";
                string my_data = "";

                var client = new HttpClient();
                var authValue = string.Format("{0}:{1}", "YOUR_API_USER", "YOUR_API_PASSWORD");
                var plainText = Convert.ToBase64String(Encoding.UTF8.GetBytes(authValue));
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", plainText);

                string empty = " ";
                // The record is the city name, the user id, then fourteen single-space fields, all
                // joined by '~'. With the procedure name in front, the posted string has seventeen
                // '~'-separated parts.
                my_data = entry_City_name.Text + "~" + user_id + "~" + empty +
                    "~" + empty + "~" + empty + "~" + empty + "~" + empty + "~" + empty + "~" + empty + "~" + empty + "~" + empty +
                    "~" + empty + "~" +  empty + "~" + empty + "~"  + empty;
                string str = "Tb_City_Insert_ffs_App~" + my_data;
                // Periods become "dot" across the whole string. For example, a city "St. Ives" is
                // sent as "Stdot Ives".
                str = str.Replace(".", "dot");
                var plainText1 = Convert.ToBase64String(Encoding.UTF8.GetBytes(str));
                string url = "https://cms.example/api/app/Post_Multiple_Data_15/Tb_City_Insert_ffs_App";
                var content = new StringContent(my_data);
                // Only this prefixed, dot-replaced string is posted; it replaces the content made
                // from the bare record.
                content = new StringContent(str);
                // A lost network or a timeout throws: the post counts as failed, below.
                HttpResponseMessage result = null;
                try { result = await client.PostAsync(url, content); }
                catch (Exception) { }
                // result stays null when the post threw, so that case also takes the error branch.
                if (result != null && result.IsSuccessStatusCode)
                {
                    await DisplayAlert("SUCCESS", "City Added Successfully", "OK");
                    // The spinner replaced the form above, so both branches leave by replacing the
                    // main page.
                    Application.Current.MainPage = new MasterBasePage("11");
                }
                else
                {
                    await DisplayAlert("Error", "An error occured. Please try again later", "OK");
                    Application.Current.MainPage = new MasterBasePage("11");
                }
            }
            else
            {
                await DisplayAlert("Error", "Please enter a City", "Ok");
                return;

            }
        }

        /// <summary>
        /// Parses the local user table reply, with rows split by "~R~" and fields by "#C#", and
        /// copies Id, Name, Email_Id and Phone_no. A column missing from the header falls back to
        /// index 0. With several rows the last one wins, and with no rows the fields stay null.
        /// </summary>
        void GetUSerDetails()
        {
            int retId = 0;
            int retname = 0;
            int retemail = 0;
            int retphone = 0;
            iMyInterface obj = DependencyService.Get<iMyInterface>();
            string query = "Select * from tb_local_user_ffs";
            string data = obj.db_data_reader_with_column("Polo.db3", query);
            string[] recs = data.Split(new string[] { "~R~" }, StringSplitOptions.None);
            string[] reccol = recs[0].Split(new string[] { "#C#" }, StringSplitOptions.None);
            // For example, "Id#C#Name#C#~R~5#C#X#C#~R~" splits into the header, one row and an
            // empty tail, so only index 1 is read. The inner loop bound also excludes the header's
            // trailing empty piece.
            for (int idx1 = 1; idx1 < recs.Length - 1; idx1++)
            {
                string[] reccol2 = recs[idx1].Split(new string[] { "#C#" }, StringSplitOptions.None);
                for (int rrr = 0; rrr < reccol.Length - 1; rrr++)
                {
                    if (reccol[rrr] == "Id")
                    {
                        retId = rrr;
                    }
                    else if (reccol[rrr] == "Name")
                    {
                        retname = rrr;
                    }
                    else if (reccol[rrr] == "Email_Id")
                    {
                        retemail = rrr;
                    }
                    else if (reccol[rrr] == "Phone_no")
                    {
                        retphone = rrr;
                    }
                }
                user_id = reccol2[retId];
                user_mob = reccol2[retphone];
                user_email = reccol2[retemail];
                user_name = reccol2[retname];
                
            }

        }

        private void Btn_Cancel_Clicked(object sender, EventArgs e)
        {
            Application.Current.MainPage = new MasterBasePage("11");
        }
    }
}
