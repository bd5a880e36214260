/*
 * Drives the app through AppHarness: each test starts it, acts on the current page or the database
 * it exposes, and checks what results. Start gives a fresh app unless keepData is true, so rows
 * written after one start are seen at the next. The database tests follow the row text format
 * shown here, in which fields end with #C#, rows end with ~R~, and results begin with 0~ on
 * success or 1~ on failure.
 */
using System.IO;
using Xunit;

namespace Calvatro.Tests
{
    /// <summary>Issue 3: the program starts as on the phone; the local database (DatabaseDetails) works.</summary>
    public class StartTests
    {
        [Fact]
        public void Start_shows_sign_in_and_a_blank_user_name_is_refused()
        {
            var app = AppHarness.Start();
            Assert.IsType<Ivy.Sign_In>(app.Page);
            Assert.Contains("==== Sign In ====", app.Text);
            // Tapping with the user name empty must raise an alert and stay on Sign_In.
            app.Tap("LOG IN");
            Assert.Equal("Error", app.AlertTitle);
            Assert.Equal("Username cannot be blank", app.Alert);
            // Answering the alert clears it, which the null check then confirms.
            app.Answer("Ok");
            Assert.Null(app.Alert);
            Assert.IsType<Ivy.Sign_In>(app.Page);
        }

        [Fact]
        public void Back_on_the_first_page_warns_then_ends_the_app()
        {
            var app = AppHarness.Start();
            // The first back press only shows a toast, and the app closes on the second.
            app.Back();
            Assert.Equal("Press back again to exit", Android.Widget.Toast.Last);
            Assert.False(app.Closed);
            app.Back();
            Assert.True(app.Closed);
        }

        [Fact]
        public void Saved_associate_starts_at_the_associate_home()
        {
            // This start only makes AppHarness.Db available, so the table can be written before
            // the real start below.
            AppHarness.Start();
            var db = AppHarness.Db;
            db.db_non_query("Polo.db3", "CREATE TABLE [tb_local_user_ffs]([Id] [bigint] PRIMARY KEY NOT NULL,[Name] [varchar](300) NULL,[Phone_no] [varchar](300) NULL,[Email_Id] [varchar](300) NULL,[Designation] [varchar](300) NULL)");
            db.db_insert_bulk("Polo.db3", "INSERT INTO [tb_local_user_ffs] VALUES (", "\"Id#C#Name#C#Phone_no#C#Email_Id#C#Designation#C#~R~7#C#Asha#C#9000000001#C#asha@northwind.example#C#Associate#C#~R~\"");
            // keepData: true keeps the Associate row, and the app then opens IxteZo.Home inside a
            // MasterBasePage rather than Sign_In.
            var app = AppHarness.Start(keepData: true);
            Assert.IsType<IxteZo.Home>(app.Page);
            Assert.IsType<MasterBasePage>(app.Ui(() => Xamarin.Forms.Application.Current.MainPage));
        }

        [Fact]
        public void A_start_argument_of_no_listed_form_opens_the_guest_home()
        {
            var app = AppHarness.Start("4");
            Assert.IsType<MasterBasePage>(app.Ui(() => Xamarin.Forms.Application.Current.MainPage));
            Assert.IsType<Ivy.Home>(app.Page);
            // Opening the menu from the guest home shows MasterList_Guest.
            app.Ui(() => app.Screen.OpenMenu());
            Assert.IsType<MasterList_Guest>(app.Page);
        }

        [Fact]
        public void Local_database_stores_and_reads_back_rows()
        {
            AppHarness.Start();
            var db = AppHarness.Db;
            Assert.IsType<Droid.DatabaseDetails>(db);
            Assert.Equal("0~", db.db_non_query("Polo.db3", "CREATE TABLE [t_city]([Id] [bigint] PRIMARY KEY NOT NULL,[City_Name] [varchar](300) NULL)"));
            // As a server reply: quoted, header first, every field and row closed; the pieces outside are skipped.
            Assert.Equal("0~", db.db_insert_bulk("Polo.db3", "INSERT INTO [t_city] VALUES (", "\"Id#C#City_Name#C#~R~1#C#Pune (West)#C#~R~2#C#O'Hare#C#~R~\""));
            // Reading back gives the header first, with parentheses stored as ^* and ^# and the
            // apostrophe dropped, so "Pune (West)" becomes "Pune ^*West^#" and "O'Hare" becomes
            // "OHare".
            Assert.Equal("Id#C#City_Name#C#~R~1#C#Pune ^*West^##C#~R~2#C#OHare#C#~R~", db.db_data_reader_with_column("Polo.db3", "Select * from t_city order by Id"));
            // A failing row keeps none of the batch.
            Assert.StartsWith("1~", db.db_insert_bulk("Polo.db3", "INSERT INTO [t_city] VALUES (", "~R~3#C#Nashik#C#~R~1#C#again#C#~R~"));
            Assert.Equal("0~", db.db_non_query("Polo.db3", "DELETE FROM t_city WHERE Id = 1"));
            // With the column count given as 2, the rows come back without the header line.
            Assert.Equal("2#C#OHare#C#~R~", db.db_data_reader("Polo.db3", "Select * from t_city", 2));
            // A query that matches no rows returns an empty string, not just a header.
            Assert.Equal("", db.db_data_reader_with_column("Polo.db3", "Select * from t_city where Id = 9"));
            // A query on a table that does not exist returns a result starting with 1~ instead of
            // throwing.
            Assert.StartsWith("1~", db.db_data_reader_with_column("Polo.db3", "Select * from t_none"));
            Assert.True(File.Exists(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "Polo.db3")));
        }

        [Fact]
        public void Picture_is_resized_for_upload()
        {
            AppHarness.Start();
            using var bmp = new SkiaSharp.SKBitmap(40, 20);
            var png = SkiaSharp.SKImage.FromBitmap(bmp).Encode(SkiaSharp.SKEncodedImageFormat.Png, 100).ToArray();
            // A 40×20 PNG is resized to exactly 10×5, and the returned bytes must decode as an
            // image.
            using var small = SkiaSharp.SKBitmap.Decode(AppHarness.Db.ResizeImage(png, 10, 5));
            Assert.Equal((10, 5), (small.Width, small.Height));
        }
    }
}
