/*
 * Builds the log-out confirmation page entirely in code: a question, confirm and cancel buttons,
 * and a note, stacked vertically. Confirming calls DropAllTables, which drops the local tables and
 * replaces the root page with sign-in. Cancelling replaces the root page with a new technician
 * home page rather than popping back.
 */
using System;
using Xamarin.Forms;
using ImageCircle.Forms.Plugin.Abstractions;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using Plugin.Geolocator.Abstractions;

namespace Calvatro.Ivy
{
    public partial class Tech_Logout : ContentPage
    {
        public Tech_Logout()
        {
            // Only the question label uses this style; the note keeps the default font size and
            // color.
            var labelStyle = new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.FontSizeProperty, Value = 18 },
                    new Setter { Property = Label.TextColorProperty, Value = Color.Black }

                }
            };
            Label Lbl_FFS;
            Button Btn_LogOut, Btn_Cancel;
            Label Lbl_Note;

            BackgroundColor = Color.LightGray;
            Title = "Log Out";
            Padding = new Thickness(20, 25, 20, 20);

            Lbl_FFS = new Label { Text = "Are you sure you want to log out ?", Style = labelStyle };
            Btn_LogOut = new Button { Text = "Confirm Log Out",BackgroundColor = Color.FromHex("#337ab7"), BorderRadius = 4, TextColor = Color.White };
            Btn_Cancel = new Button { Text = "Cancel", BackgroundColor = Color.White, TextColor = Color.FromHex("#337ab7"), BorderRadius = 4 };
            Lbl_Note = new Label { Text = "If you log out, you will be required to enter your username and password the next time you visit." };

            Content = new StackLayout
            {
                Spacing = 22,
                Children = { 
                        Lbl_FFS,
                        Btn_LogOut,
                    Btn_Cancel,
                    Lbl_Note,
                }
            };

            Btn_LogOut.Clicked += Btn_LogOut_Clicked;
            Btn_Cancel.Clicked += Btn_Cancel_Clicked;
        }

        void Btn_Cancel_Clicked(object sender, EventArgs e)
        {
            // A new NavigationPage root discards whatever stack led here, so the home page is
            // built from scratch.
            Application.Current.MainPage = new NavigationPage(new Calvatro.Polo.Technician_Home());
        }

        void Btn_LogOut_Clicked(object sender, EventArgs e)
        {
            // There is no further prompt, so the tables are dropped as soon as this button is
            // tapped.
            DropAllTables();
        }

       
    }




}
