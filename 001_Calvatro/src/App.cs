using System;
using Xamarin.Forms;

namespace Calvatro
{
    /// <summary>
    /// The application. A pushed notification ("N,&lt;id&gt;") opens its page; otherwise a user that a sign-in saved
    /// in the local tables (sign-out drops them) goes to that user's home, and anyone else to Sign In.
    /// </summary>
    public class App : Application
    {
        public App(string param)
        {
            if (param != null)
            {
                MainPage = new MasterBasePage(param);
            }
            else if (Has_Rows("tb_local_user_ffs"))
            {
                MainPage = new MasterBasePage("11");
            }
            else if (Has_Rows("tb_local_user_Tech"))
            {
                MainPage = new NavigationPage(new Polo.Technician_Home());
            }
            else if (Has_Rows("tb_local_user") && Has_Rows("tb_local_CityTable"))
            {
                // A customer is home once select_city has saved a city after sign-in.
                MainPage = new MasterBasePage("1");
            }
            else
            {
                MainPage = new NavigationPage(new Ivy.Sign_In());
            }
        }

        /// <summary>
        /// The local reader gives "" for no rows and "1~" and the message for a missing table; a row ends with "~R~".
        /// </summary>
        bool Has_Rows(string table)
        {
            string data = DependencyService.Get<iMyInterface>().db_data_reader_with_column("Polo.db3", "Select * from " + table);
            return data.Contains("~R~");
        }
    }
}
