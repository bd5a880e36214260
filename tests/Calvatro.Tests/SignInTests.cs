/*
 * Checks patient sign-in end to end and holds the helpers the other test classes import
 * statically. Server reads one row of the stub server's database. Loaded waits a step out. Here
 * finds the test sources' folder. The success test follows LOG IN to the city page, compares the
 * locally stored user with the server's row, picks a city and opens the member menu. The two
 * failure tests check the alert, that the sign-in page stays and the start of the local user
 * table.
 */
using System.IO;
using System.Runtime.CompilerServices;
using Microsoft.Data.Sqlite;
using Xamarin.Forms;
using Xunit;

namespace Calvatro.Tests
{
    /// <summary>Issue 4: a patient signs in, picks a city and sees the member home.</summary>
    public class SignInTests
    {
        /// <summary>One row of the server's store, cells joined by '|' (read-only).</summary>
        internal static string Server(string sql, params object[] args)
        {
            // Opened read-only on lab.db under the stub server's run folder, so tests can read the
            // server's data but not change it.
            using var db = new SqliteConnection("Data Source=" + Path.Combine(Here(), "../../stubs/Server/.run/lab.db") + ";Mode=ReadOnly");
            db.Open();
            var c = db.CreateCommand();
            c.CommandText = sql;
            // Arguments bind in order to @p1, @p2 and so on, so callers' SQL must use those names.
            for (int i = 0; i < args.Length; i++) c.Parameters.AddWithValue("@p" + (i + 1), args[i]);
            using var r = c.ExecuteReader();
            // No row gives null, which callers check with Assert.Null.
            if (!r.Read()) return null;
            var cells = new string[r.FieldCount];
            // A NULL cell becomes an empty string so its separator is kept; values 1, NULL and x
            // join to "1||x".
            for (int i = 0; i < cells.Length; i++) cells[i] = r.IsDBNull(i) ? "" : System.Convert.ToString(r.GetValue(i));
            return string.Join("|", cells);
        }
        /// <summary>Waits out a page's loading indicator (Settle can return while a reply body is still being read).</summary>
        internal static void Loaded(AppHarness app)
        {
            // Passes as soon as a dialog is up, or once the rendered screen has no loading text
            // and the page title is not Wait. && binds tighter than ||, so a dialog alone ends the
            // wait. On timeout the message is the screen text, and Settle runs only after the
            // wait.
            Assert.True(app.WaitFor(() => app.Screen.Dialogs.Count > 0 || !app.Screen.Render().Contains("(loading...)") && app.Screen.Page?.Title != "Wait"), app.Text);
            app.Settle();
        }
        /// <summary>
        /// CallerFilePath fills in the calling source file's path at compile time, so the result is
        /// that file's folder.
        /// </summary>
        internal static string Here([CallerFilePath] string file = null) => Path.GetDirectoryName(file);

        [Fact]
        public void Patient_signs_in_picks_a_city_and_sees_the_home()
        {
            var app = AppHarness.Start();
            app.Type("Your Registered Mobile", "9876543210");
            app.Type("Password", "asha123");
            app.Tap("LOG IN");
            Loaded(app);
            // Null means sign-in raised no dialog.
            Assert.Null(app.Alert);
            Assert.IsType<Polo.select_city>(app.Page);
            Assert.Equal("Select your location", app.Title);
            Assert.Contains("Label: Mumbai", app.Text);
            Assert.Contains("Label: Nagpur", app.Text);
            // the signed-in user as the server holds it, kept locally
            Assert.Equal(Server("SELECT Id, Name, Mobile, Email, City FROM users WHERE Mobile = '9876543210'") + "|",
                AppHarness.Db.db_data_reader("Polo.db3", "Select * from tb_local_user", 5).Replace("#C#", "|").Replace("~R~", ""));

            app.TapRow("Pune");
            Loaded(app);
            Assert.IsType<Ivy.Home>(app.Page);
            // The application's main page is replaced by MasterBasePage, whose menu OpenMenu then
            // shows.
            Assert.IsType<MasterBasePage>(app.Ui(() => Application.Current.MainPage));
            Assert.Equal("Pune ", app.Find<ToolbarItem>("Pune").Text);
            // The local city table dump starts with its column header, then the picked city's row.
            Assert.Contains("City_Id#C#City_Name#C#~R~1#C#1#C#Pune #C#~R~", AppHarness.Db.db_data_reader_with_column("Polo.db3", "Select * from tb_local_CityTable"));
            Assert.Contains("Book a Test", app.Text);
            app.Ui(() => app.Screen.OpenMenu());
            Assert.IsType<MasterList_Member>(app.Page);
            foreach (var item in new[] { "Home", "View Reports", "Notifications", "Feedback", "Our Locations", "Contact Us", "Privacy Policy", "Logout" })
                Assert.Contains(item, app.Text);
            // Home in the menu returns to the member home page.
            app.TapRow("Home");
            Assert.IsType<Ivy.Home>(app.Page);
        }

        [Fact]
        public void Wrong_password_is_refused()
        {
            var app = AppHarness.Start();
            app.Type("Your Registered Mobile", "9876543210");
            app.Type("Password", "asha124");
            app.Tap("LOG IN");
            Loaded(app);
            // A wrong password gives this alert and leaves the app on the sign-in page.
            Assert.Equal("Incorrect Credentials. Please try again.", app.Alert);
            app.Answer("Ok");
            Assert.IsType<Ivy.Sign_In>(app.Page);
            Assert.StartsWith("1~", AppHarness.Db.db_data_reader_with_column("Polo.db3", "Select * from tb_local_user"));
        }

        [Fact]
        public void A_call_the_server_cannot_answer_is_reported_and_sign_in_starts_over()
        {
            // a password too long for a request line: the call fails and clWebService hands back "IE~" and its message
            var app = AppHarness.Start();
            app.Type("Your Registered Mobile", "9876543210");
            app.Type("Password", new string('x', 9000));
            app.Tap("LOG IN");
            Loaded(app);
            // This path's title is Error, where a lost network elsewhere gives Internet Error.
            Assert.Equal("Error", app.AlertTitle);
            Assert.Equal("Please try after some time", app.Alert);
            app.Answer("Ok");
            Assert.IsType<Ivy.Sign_In>(app.Page);
            Assert.StartsWith("1~", AppHarness.Db.db_data_reader_with_column("Polo.db3", "Select * from tb_local_user"));
        }
    }
}
