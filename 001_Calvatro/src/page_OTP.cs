/*
 * Runs the second login step: it compares the four-digit code typed by the user with the code
 * handed over by page_Login. On a match it downloads five data sets and rebuilds the local
 * database from them. The five web requests start together and are awaited in turn, and only the
 * detail reply decides success. Tables are dropped, recreated and filled through the iMyInterface
 * service, and the mobile number is stored as the local user. On iOS the navigation stack is then
 * cut back to the root page; on other platforms the user is asked to restart and the app is
 * closed.
 */
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Calvatro
{
    public class page_OTP : ContentPage
    {
        ScrollView scrvw;
        Entry ent_1;
        ActivityIndicator actind;
        string mobile = "";
         string otp = "";
        Label lbl_1;
        /// <summary>
        /// pass_mobile must have at least four characters for the label below; page_Login passes
        /// only ten-character input.
        /// </summary>
        public page_OTP(string pass_mobile, string pass_otp)
        {
            mobile = pass_mobile;
            otp = pass_otp;

        Image img_1 = new Image
            {
                Source = Device.OnPlatform
                (
                    "SYRAVIO.jpg",
                    "SYRAVIO.jpg",
                    ""
                ),
                HeightRequest = 200
            };

        Button btnSubmit = new Button
        {
            Text = "Submit",
            BackgroundColor = Color.FromHex("4CAF50"),
            BorderWidth = 1,
            BorderRadius = 2,
            TextColor = Color.White
        };
        btnSubmit.Clicked += OnbtnSubmitClicked;

        // Shows the last four characters: for a ten-digit number this is Substring(6, 4), its
        // final four digits.
        lbl_1 = new Label { Text = "Please enter 4 digit OTP sent to Your Mobile ending with: " + mobile.Substring(mobile.Length-4,4), HorizontalOptions = LayoutOptions.Center };

        ent_1 = new Entry
        {
           Placeholder = "Enter 4 digit OTP"
                ,
                Keyboard = Keyboard.Numeric,
                BackgroundColor = Color.FromHex("F5FFFA"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
        };

        // This field's indicator stays hidden; Func_Proceed shows a local indicator of its own
        // instead.
        actind = new ActivityIndicator
        {

            HorizontalOptions = LayoutOptions.CenterAndExpand,
            Color = Color.Black
                        ,
            IsVisible = false,
            IsRunning = true
        };


        StackLayout stk_2 = new StackLayout
        {
            Children = {
                        img_1,
                        lbl_1,
                        actind
                    }
        };
            

            stk_2.Spacing = 25;
            
               // Horizontal row that holds the entry and the Submit button side by side on
               // platforms other than iOS.
               StackLayout stk_optbtn = new StackLayout
        {
            Orientation = StackOrientation.Horizontal,

        };

            Padding = new Thickness(15, Device.OnPlatform<int>(20, 0, 0), 5, 5);
        BackgroundColor = Color.White;
            Title = "SYRAVIO Login";
           // On iOS there is no button, and the fourth typed digit submits. On other platforms the
           // entry and the button share the horizontal row.
           if (Device.OS == TargetPlatform.iOS)
           {
               stk_2.Children.Add(ent_1);
               ent_1.TextChanged += (object sender, TextChangedEventArgs args) =>
               {
                   if (ent_1.Text.Length == 4)
                   Func_Proceed(otp);
               };
           }
           else
           {
               ent_1.HorizontalOptions = LayoutOptions.StartAndExpand;
               btnSubmit.HorizontalOptions = LayoutOptions.End;
               stk_optbtn.Children.Add(ent_1);
                stk_optbtn.Children.Add(btnSubmit);
                stk_2.Children.Add(stk_optbtn);
               
        }
            
            
            scrvw= new ScrollView { Content = stk_2 };

        Content = scrvw;
    }
    private async void OnbtnSubmitClicked(object sender, EventArgs e)
    {
            Func_Proceed(otp);
            
    }
         /// <summary>
         /// Compares against the otp field rather than the argument; both callers pass that same
         /// field.
         /// </summary>
         public async void Func_Proceed(string pass_data)
         {
             bool bool_indic = true;
             try
             {
                 // A null Text throws on Length and goes to the catch, which shows the same
                 // prompt.
                 if (ent_1.Text.Length != 4)
                 {

                     await DisplayAlert("Error", "Please enter 4 digit OTP", "Retry");
                     if (Device.OS == TargetPlatform.iOS)
                     {
                         // On iOS the page is replaced with a new page_OTP for the same number and
                         // code, which clears the input; no new code is requested.
                         Navigation.InsertPageBefore(new page_OTP(mobile,otp ), this);
                         await Navigation.PopAsync();
                         bool_indic = false;
                     }
                     else
                     {
                         bool_indic = false;
                     }

                 }
             }
             catch
             {
                 await DisplayAlert("Error", "Please enter 4 digit OTP", "Retry");
                 if (Device.OS == TargetPlatform.iOS)
                 {
                     Navigation.InsertPageBefore(new page_OTP(mobile,otp), this);
                     await Navigation.PopAsync();

                 }
                 bool_indic = false;
             }

             if (bool_indic)
             {
                 // A wrong code costs no request: the entry is cleared and the label asks again,
                 // so on iOS the next four digits trigger another check.
                 if (otp != ent_1.Text)
                 {
                     ent_1.Text = "";
                     lbl_1.Text = "Incorrect OTP. Please reenter";
                 }
                 else
                 {
                      ActivityIndicator actind = new ActivityIndicator {

                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        Color = Color.Black
                        ,
                        IsVisible = true,
                        IsRunning = true
                    };
                
                    Content = actind;
                     Title ="Wait. Data Loading";



                
                 iMyInterface db_local = DependencyService.Get<iMyInterface>(DependencyFetchTarget.GlobalInstance);

                 clWebService obj_clWebService = new clWebService();
               // All five requests start here before any await, so they run at the same time;
               // awaiting them in order below only collects their results.
               Task<string> task_Detail= obj_clWebService.GetRest_Async_Main("GetData_novar", "Tb_Detail_All_Select");
               Task<string> task_OfficeB= obj_clWebService.GetRest_Async_Main("GetData_novar", "Tb_OfficeB_All_Select");
               Task<string> task_Assoc= obj_clWebService.GetRest_Async_Main("GetData_novar", "Tb_Assoc_All_Select");
                Task<string> task_Update= obj_clWebService.GetRest_Async_Main("GetData_novar", "App_Update_All_Select");
                Task<string> task_Notif= obj_clWebService.GetRest_Async_Main("GetData_novar", "App_Notifications_All_Select");
                
                
                 string str_Detail = await task_Detail;
                 string str_OfficeB= await task_OfficeB;
                 string str_Assoc= await task_Assoc;
                 string str_Update= await task_Update;
                 string str_Notif= await task_Notif;
 
                 // Only the detail reply is checked for the $$$$ success marker; the other four
                 // replies are checked only for NoData further down.
                 if (str_Detail.Contains("$$$$"))
                 {
                  str_Detail = str_Detail.Replace("$$$$", "");
                  str_OfficeB = str_OfficeB.Replace("$$$$", "");
                  str_Assoc = str_Assoc.Replace("$$$$", "");
                  str_Update = str_Update.Replace("$$$$", "");
                  str_Notif = str_Notif.Replace("$$$$", "");
                  
                  // When the string returned by db_create_file starts with 1 or 2, the file is
                  // deleted and created again before the tables are built.
                  string bool_v1  = db_local.db_create_file("Polo.db3");
                   if (bool_v1.Substring(0,1) == "1" |bool_v1.Substring(0,1) == "2" )
                   {
                    bool_v1 = db_local.db_delete_file("Polo.db3");
                    bool_v1 = db_local.db_create_file("Polo.db3");

                   }

                       // Every table is dropped before it is created, so the load replaces earlier
                       // rows rather than adding to them.
                       db_local.db_non_query("Polo.db3", "DROP TABLE Tb_Detail");
                       db_local.db_non_query("Polo.db3", "DROP TABLE  Tb_OfficeB");
                       db_local.db_non_query("Polo.db3", "DROP TABLE  Tb_Assoc");
                       db_local.db_non_query("Polo.db3", "DROP TABLE  App_Update");
                       db_local.db_non_query("Polo.db3", "DROP TABLE  App_Notifications");
                       db_local.db_non_query("Polo.db3", "DROP TABLE  Local_User");
                        db_local.db_non_query("Polo.db3", "DROP TABLE  Local_Interests");


                   string query0 = "";
                    // These column lists fix the order of the values in the bulk inserts below,
                    // because those statements name no columns.
                    query0 = "CREATE TABLE [Tb_Detail]( [Detail_Id] [bigint] PRIMARY KEY NOT NULL, [Detail_Name] [varchar](200) NULL, [Detail_Data] [varchar](1000) NULL, [Detail_Photo] [varchar](200) NULL, [Detail_Audio] [varchar](200) NULL, [Detail_Video] [varchar](200) NULL, [Detail_Pdf] [varchar](200) NULL, [Detail_Mod_On] [varchar](200) NULL, [Detail_Mod_By] [varchar](200) NULL, [Detail_Indic] [varchar](200) NULL, [Rec_State] [varchar](200) NULL, [Rec_Operation] [varchar](200) NULL)";
                    db_local.db_non_query("Polo.db3", query0);

              query0 ="CREATE TABLE [Tb_OfficeB]([OfficeB_Id] [bigint] PRIMARY KEY NOT NULL, [OfficeB_Name] [varchar](200) NULL, [OfficeB_Position] [varchar](200) NULL, [OfficeB_Rank] [varchar](200) NULL, [OfficeB_MemDir_Id] [varchar](200) NULL, [OfficeB_Assoc_Id] [varchar](200) NULL, [OfficeB_Mod_On] [varchar](200) NULL, [OfficeB_Mod_By] [varchar](200) NULL, [OfficeB_Indic] [varchar](200) NULL, [Rec_State] [varchar](200) NULL, [Rec_Operation] [varchar](200) NULL)";
              db_local.db_non_query("Polo.db3", query0);

                 query0= "CREATE TABLE [Tb_Assoc]( [Assoc_Id] [bigint] PRIMARY KEY NOT NULL, [Assoc_Year] [varchar](200) NULL, [Assoc_Data] [varchar](200) NULL, [Assoc_Achievements] [varchar](200) NULL, [Assoc_Mod_On] [varchar](200) NULL, [Assoc_Mod_By] [varchar](200) NULL, [Assoc_Indic] [varchar](200) NULL, [Rec_State] [varchar](200) NULL, [Rec_Operation] [varchar](200) NULL)";
                       db_local.db_non_query("Polo.db3", query0);

                       query0= "CREATE TABLE [App_Update]( [Id] [bigint] PRIMARY KEY NOT NULL, [Update_Date] [varchar](100) NULL)";
                       db_local.db_non_query("Polo.db3", query0);

                       query0= "CREATE TABLE [App_Notifications]( [Id] [bigint] PRIMARY KEY NOT NULL, [Type] [varchar](100) NULL, [Content] [varchar](100) NULL, [Detail] [varchar](1500) NULL, [Tag] [varchar](100) NULL, [DateN] [varchar](100) NULL, [Indic] [varchar](100) NULL, [Created_On] [varchar](100) NULL, [Created_By] [varchar](100) NULL, [Photo] [varchar](100) NULL, [ReadInd] [varchar](100) NULL, [Rec_State] [varchar](10) NULL, [Rec_Operation] [varchar](10) NULL)";
                       db_local.db_non_query("Polo.db3", query0);

                     query0= "CREATE TABLE [Local_User]( [Id] [bigint] PRIMARY KEY NOT NULL, [Mobile] [varchar](100) NULL)";
                      db_local.db_non_query("Polo.db3", query0);

                       query0= "CREATE TABLE [Local_Interests]( [Id] [bigint] PRIMARY KEY NOT NULL, [Local_Tags] [varchar](100) NULL)";
                       db_local.db_non_query("Polo.db3", query0);

                       // As in page_Login, the first and last characters of the payload are
                       // dropped. The result then goes to db_insert_bulk with a prefix that stops
                       // at the opening parenthesis.
                       str_Detail = str_Detail.Substring(1, str_Detail.Length - 2);
                       query0 = "INSERT INTO [Tb_Detail] VALUES (";
                       // Detail rows get no NoData check, because this branch is entered only when
                       // this reply holds the marker.
                       db_local.db_insert_bulk("Polo.db3",query0,str_Detail);


                       // A reply containing NoData leaves its table created but empty.
                       if (!str_OfficeB.Contains("NoData"))
                       {
                       str_OfficeB = str_OfficeB.Substring(1, str_OfficeB.Length - 2);
                       query0 = "INSERT INTO [Tb_OfficeB] VALUES (";
                       db_local.db_insert_bulk("Polo.db3",query0,str_OfficeB);
                       }

                       if (!str_Assoc.Contains("NoData"))
                       {
                       str_Assoc = str_Assoc.Substring(1, str_Assoc.Length - 2);
                       query0 = "INSERT INTO [Tb_Assoc] VALUES (";
                       db_local.db_insert_bulk("Polo.db3",query0,str_Assoc);
                       }

                       if (!str_Update.Contains("NoData"))
                       {
                       str_Update = str_Update.Substring(1, str_Update.Length - 2);
                       query0 = "INSERT INTO [App_Update] VALUES (";
                       db_local.db_insert_bulk("Polo.db3",query0,str_Update);
                       }

                       if (!str_Notif.Contains("NoData"))
                       {
                       str_Notif = str_Notif.Substring(1, str_Notif.Length - 2);
                       query0 = "INSERT INTO [App_Notifications] VALUES (";
                       db_local.db_insert_bulk("Polo.db3",query0,str_Notif);
                       }

                    // Single quotes are doubled so the number stays one SQL string literal, e.g.
                    // a'b becomes a''b. The row always takes Id 1, which is free because the table
                    // was just recreated.
                    query0 = "INSERT INTO [Local_User] VALUES (1,'" + mobile.Replace("'", "''") + "')";
                    db_local.db_non_query("Polo.db3",query0);

                       DependencyService.Get<iMyInterface>(DependencyFetchTarget.GlobalInstance).db_copy_file_2("Garvevan.sqlite");
                       
                       
                       
                   // actind here is the local indicator declared in this branch, which hides the
                   // field of the same name.
                   actind.IsVisible = false;
                   Content = scrvw;
                   Title = "Larkmoor Login";
                  
                   if (Device.OS == TargetPlatform.iOS)
                   {
                    // Removes every page between the root and this one, reading the live count for
                    // the index. Example: the stack [root, A, login, otp] has a count of 4. The
                    // loop removes index 2 (login), then index 1 (A), leaving [root, otp], and the
                    // pop then shows root.
                    for (int i = Navigation.NavigationStack.Count; i > 2; i--)
                            {
                                Navigation.RemovePage(Navigation.NavigationStack[Navigation.NavigationStack.Count - 2]);
                            }
                       
                    // Errors from the pop are swallowed, so the async void method ends quietly.
                    try
                            {
                                await Navigation.PopAsync();
                            } catch
                           {
                           }
                        }
                        else
                        {
                            // Other platforms keep the stack as it is; the user is told to
                            // restart, and the app is closed through the service.
                            await DisplayAlert("Success", "Please Restart the app", "OK");
                            DependencyService.Get<iMyInterface>(DependencyFetchTarget.GlobalInstance).close_Application();
                           
                        }
                    
                }
                
                
                 else
                 {
                  // DisplayAlert returns true for the accept button, here Try Later, which closes
                  // the app; Try Again returns false and goes back to the root page.
                  if (await DisplayAlert("Error", "There is some error in data loading. Try Later", "Try Later", "Try Again"))
                 {
                     db_local.close_Application();

                 }
                 else
                 {
                     await Navigation.PopToRootAsync();
                 }
                 }


                     
                 }
                 

             }

         }

        
        
      public void insert_members()
       {
       }
}
}
