/*
 * Shows a single Create button; tapping it asks a platform service from DependencyService to
 * create the Polo.db3 file and then creates the Cart table in it, whose Id is a bigint primary key
 * and whose other columns are nullable varchar.
 */
using System;
using Xamarin.Forms;

namespace Calvatro.Ivy
{
    public class Database : ContentPage
    {
        Button create;
        public Database()
        {
            create = new Button() { Text = "Create" };
            create.Clicked += Create_Clicked;
            StackLayout s = new StackLayout();
            s.Children.Add(create);
            Content = s;
        }

        private void Create_Clicked(object sender, EventArgs e)
        {
            iMyInterface i = DependencyService.Get<iMyInterface>();
            string d = i.db_create_file("Polo.db3");
            string query = "";

            // Only the first character of the create call's reply is tested; on "1" or "2" the
            // file is deleted and created again, so the table is built in a freshly made file.
            if (d.Substring(0,1) == "1" || d.Substring(0, 1) == "2")
            {
                d = i.db_delete_file("Polo.db3");
                d = i.db_create_file("Polo.db3");
            }
            query = "CREATE TABLE [Cart]( [Id] [bigint] PRIMARY KEY NOT NULL, [Item_Id] [varchar](200) NULL, " +
                 "[Item_Name] [varchar](200) NULL, [Price] [varchar](2000) NULL, [Total_Price] [varchar](200) NULL, " +
                 "[Collection_Charge] [varchar](200) NULL, [User_Mob] [varchar](200) NULL,[City] [varchar](200) NULL," +
                 "[User_Email_Id] [varchar](200) NULL,[User_Name] [varchar](200) NULL, [Temp] [varchar](200) NULL, [Temp1] [varchar](200) NULL, " +
                 "[Temp2] [varchar](200) NULL)";

            i.db_non_query("Polo.db3", query);
        }
    }
}
