/*
 * Shows a log-out confirmation page with a prompt, a confirm button, a cancel button and a note
 * about signing in again. Cancel puts a fresh MasterBasePage back as the app's root. Confirm drops
 * five tables from the local Polo.db3 database through a platform service resolved by
 * DependencyService, and then makes the sign-in page the new root. The page keeps no state of its
 * own between these steps.
 */
using System;
using Xamarin.Forms;
using Plugin.Geolocator;
using System.Net.Http.Headers;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using ImageCircle.Forms.Plugin.Abstractions;
using Plugin.Connectivity;
using Plugin.Share;
using Plugin.Share.Abstractions;
namespace Calvatro.Ivy
{
    public class Logout : ContentPage
    {
        public Logout()
        {


            // Style for the Labels
            var txtPlainDarkIvyAccount = new Style(typeof(Label))
            {
                Setters = {
                new Setter {
                    // Only lblLogoutInfo uses this style; lblLogoutID keeps the default label font
                    // and colour.
                    Property = Label.FontSizeProperty,
                    Value = 18
                },

                new Setter {
                    Property = Label.TextColorProperty,
                    Value = Color.Black
                    
                },
            },
            };


            var lblLogoutInfo = new Label
            {
                Text = "Are you sure you want to log out ?",
                Style = txtPlainDarkIvyAccount
            };

            var btnLogOut = new Button
            {
                Text = "Confirm Log Out",
                BackgroundColor = Color.FromHex("#337ab7"),
                TextColor = Color.White,
                BorderRadius = 4
            };

            var btnCancel = new Button
            {
                Text = "Cancel",
                BackgroundColor = Color.White,
                TextColor = Color.FromHex("#337ab7"),
                BorderRadius = 4
            };
            
            var lblLogoutID = new Label
            {
                Text = "If you log out, you will be required to enter your username and password the next time you visit."
            };

            BackgroundColor = Color.LightGray;

            Title = "Log Out";

            Padding = new Thickness(20, 25, 20, 20);

            // Children stack top to bottom in the order listed, 22 units apart.
            var stackLogout = new StackLayout
            {
                Spacing = 22,

                Children =
                {
                    lblLogoutInfo, //Are you sure you want to log out ?
                    btnLogOut,
                    btnCancel,
                    lblLogoutID

                }


                
            };

            Content = stackLogout;

            // Handlers are attached once, so each tap runs its handler once.
            btnLogOut.Clicked += Btn_LogOut_Clicked;
            btnCancel.Clicked += Btn_Cancel_Clicked;


        }

        private void Btn_Cancel_Clicked(object sender, EventArgs e)
        {
            
            // Setting MainPage swaps the whole root and discards this page's navigation stack; the
            // "1" is passed through unchanged.
            App.Current.MainPage = new MasterBasePage("1");
        }

     

        private void Btn_LogOut_Clicked(object sender, EventArgs e)
        {
           

            DropAllTables();
            
        }

        /// <summary>
        /// Clears the local tables and then leaves for sign-in, so no signed-in page stays
        /// reachable.
        /// </summary>
        private void DropAllTables()
        {


            // DependencyService returns the platform implementation of iMyInterface that does the
            // database work.
            iMyInterface objDB = DependencyService.Get<iMyInterface>();
            // Each statement is sent on its own; the five drops run in order and no result is
            // checked.
            objDB.db_non_query("Polo.db3",
                "DROP TABLE tb_local_user");

            objDB.db_non_query("Polo.db3",
                "DROP TABLE tb_local_OrderTable");
            objDB.db_non_query("Polo.db3",
                "DROP TABLE tb_local_CityTable");

            objDB.db_non_query("Polo.db3",
               "DROP TABLE tb_local_user_ffs");

            objDB.db_non_query("Polo.db3",
              "DROP TABLE tb_local_user_Tech");




            // Sign_In is wrapped in a NavigationPage so the pages it pushes have a navigation
            // stack.
            App.Current.MainPage = new NavigationPage(new Sign_In());

          
        }
    }
}
