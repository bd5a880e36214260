/*
 * Shows one switch per topic parsed from a delimited string. On Save it replaces the local
 * IMA_Interests table with the labels of the toggled switches.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Calvatro
{
    public class page_Interests : ContentPage
    {
        private List<String> lst;

        public page_Interests(String pass_data)
        {
            lst = new List<string>();

            var newBtn = new Button
            {
                Text = "Save",
                BackgroundColor = Color.FromHex("4CAF50"),
                TextColor = Color.White,
                BorderWidth = 1,
                BorderRadius = 2
            };

            var l1 = new StackLayout {};
            List<Switch> switches = new List<Switch>();
            List<Label> labels = new List<Label>();
            // Drops the first character, so pass_data must be non-empty. "#T~R~Golf#C#1~R~"
            // becomes "T~R~Golf#C#1~R~".
            pass_data = pass_data.Substring(1, pass_data.Length-1);
            String[] a1 = pass_data.Split(new String[] { "~R~" }, StringSplitOptions.None);
            // Skips the header row and the trailing segment; that example gives one switch
            // labelled "Golf", the first column of its row.
            for (int i = 1; i <= a1.Length - 2; i++)
            {
                String[] a2 = a1[i].Split(new String[] { "#C#" }, StringSplitOptions.None);
                // Switches start off, so saving without toggling again clears earlier choices.
                Switch s = new Switch { HorizontalOptions = LayoutOptions.EndAndExpand };
                Label t = new Label { HorizontalOptions = LayoutOptions.StartAndExpand, Text = a2[0] };
                // The switches and labels lists stay index-aligned, and the Save handler relies on
                // this to pair each switch with its text.
                switches.Add(s);
                labels.Add(t);
                l1.Children.Add(new StackLayout
                {
                    Spacing = 0,
                    Orientation = StackOrientation.Horizontal,
                    Children  =
                            {t,s}
                });
            }

            l1.Children.Add(newBtn);

            Padding = new Thickness(15, Device.OnPlatform(20, 0, 0), 5, 5);
            BackgroundColor = Color.White;

            ToolbarItem toolbarItem = new ToolbarItem
            {
                Text = "Home",
                Order = ToolbarItemOrder.Primary,
                Command = new Command(() => { Navigation.PopToRootAsync(); })
            };
            ToolbarItems.Add(toolbarItem);

            Content = l1;

            newBtn.Clicked += async (sender, args) =>
            {
                // The alert is awaited before anything is written, so the message appears even if
                // the writes that follow fail.
                await DisplayAlert("Success", "Interest Options Updated Successfully", "Go Back");

                iMyInterface iMyDB1 = DependencyService.Get<iMyInterface>();
                // The table is dropped and recreated on each save, so the stored set is exactly
                // the current toggles.
                iMyDB1.db_non_query("Polo.db3", "DROP TABLE IMA_Interests");
                String strQuery1 = "CREATE TABLE IMA_Interests([interests] VARCHAR(50))";
                iMyDB1.db_non_query("Polo.db3", strQuery1);
                for (int i = 0; i < switches.Count; i++)
                {
                    if (switches[i].IsToggled)
                    { Label l2 = labels[i]; strQuery1 = "INSERT INTO [IMA_Interests] VALUES ('" + (l2.Text ?? "").Replace("'", "''") + "')"; iMyDB1.db_non_query("Polo.db3", strQuery1); }
                }
                await Navigation.PopAsync();
            };
        }
        public class list_data
        {
            public string Topic { get; set; }
        }
    }
}
