/*
 * Drops five local tables in Polo.db3 through a platform service, one statement at a time, then
 * shows the sign-in page.
 */
using Xamarin.Forms;

namespace Calvatro.Ivy
{
    public partial class Tech_Logout : ContentPage
    {

        private void DropAllTables()
        {
            iMyInterface _myInterface = DependencyService.Get<iMyInterface>();
            _myInterface.db_non_query("Polo.db3", "DROP TABLE tb_local_user");
            _myInterface.db_non_query("Polo.db3", "DROP TABLE tb_local_OrderTable");
            _myInterface.db_non_query("Polo.db3", "DROP TABLE tb_local_CityTable");
            _myInterface.db_non_query("Polo.db3", "DROP TABLE tb_local_user_ffs");
            _myInterface.db_non_query("Polo.db3", "DROP TABLE tb_local_user_Tech");
            // Setting a new root page discards the previous navigation stack, so Back cannot
            // return to the logged-out pages.
            Application.Current.MainPage = new NavigationPage(new Sign_In());
        }
    }
}
