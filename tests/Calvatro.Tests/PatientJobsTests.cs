/*
 * Drives the patient side of the app through AppHarness and checks both the screen and the
 * server's rows. Each test signs one seeded patient in through Home, which also picks a city, then
 * walks the home rows, adds tests or packages to the cart, or uploads a prescription. The server's
 * rows are read through Server. Open, Up and TapIn each end with Loaded, so every step waits for
 * the loading indicator to clear before the next assertion reads the screen. Picking a city
 * empties this patient's cart, so a test starting from Home can assert exact footer totals.
 * Failure paths wrap one tap in app.LabDown and then check the alert, the page that stays open and
 * that no row was written.
 */
using System;
using System.IO;
using System.Linq;
using Xamarin.Forms;
using Xunit;
using static Calvatro.Tests.SignInTests;

namespace Calvatro.Tests
{
    /// <summary>Issue 5, jobs 3-8, as the seeded patient only these tests use (its cart is emptied when a city is picked).</summary>
    public class PatientJobsTests
    {
        /// <summary>
        /// Used by Home's sign-in and by every cart query in this class, so the cart rows checked
        /// belong to this patient.
        /// </summary>
        const string Mobile = "9876543220";

        /// <summary>Signs Neha in and picks the city: the member home.</summary>
        static AppHarness Home(string city = "Pune")
        {
            // Each call starts a fresh app, so a test never inherits pages or dialogs from
            // another.
            var app = AppHarness.Start();
            app.Type("Your Registered Mobile", Mobile);
            app.Type("Password", "neha123");
            app.Tap("LOG IN");
            // The first Loaded waits for the city list after LOG IN, and the second waits for the
            // member home after the city row is tapped; without them TapRow or the type check
            // would run against a page still loading.
            Loaded(app);
            app.TapRow(city);
            Loaded(app);
            // Failing here points at sign-in or the city pick rather than at whatever the test
            // does next.
            Assert.IsType<Ivy.Home>(app.Page);
            return app;
        }

        /// <summary>
        /// Open taps a list row and Up pops the top page. Both wait on Loaded so the next check
        /// sees the settled page.
        /// </summary>
        static void Open(AppHarness app, string row) { app.TapRow(row); Loaded(app); }
        /// <summary>The navigation bar's back arrow.</summary>
        static void Up(AppHarness app) { app.Ui(() => { app.Page.Navigation.PopAsync(); }); Loaded(app); }

        /// <summary>Taps the first button with that text after the label with rowText (the row's own button).</summary>
        static void TapIn(AppHarness app, string rowText, string button)
        {
            // Runs on the UI side so rendering and the tap see one consistent screen. The label is
            // matched by trimmed text. The button is the first one with the given text at or after
            // that label in render order, so when every row carries ADD TO CART, the one tapped is
            // the button following the wanted row.
            app.Ui(() =>
            {
                app.Screen.Render();
                var shown = app.Screen.Shown;
                int i = shown.FindIndex(o => o is Label l && l.Text?.Trim() == rowText);
                // Without this check a missing label gives -1, and Skip(-1) keeps the whole list,
                // so another row's button would be tapped.
                Assert.True(i >= 0, rowText + " not on screen");
                app.Screen.Tap(shown.Skip(i).OfType<Button>().First(b => b.Text == button));
            });
            Loaded(app);
        }

        /// <summary>The cart footer's total (the label after "Rs").</summary>
        static string Footer(AppHarness app) => app.Ui(() =>
        {
            app.Screen.Render();
            var labels = app.Screen.Shown.OfType<Label>().ToList();
            // FindLastIndex takes the last "Rs" label on screen and returns the text of the label
            // right after it. If no "Rs" label is shown the index is -1 + 1 = 0, and the first
            // label's text comes back instead.
            return labels[labels.FindLastIndex(l => l.Text == "Rs") + 1].Text;
        });

        /// <summary>
        /// Returns the columns in the SELECT's order joined by '|' as Server builds them, or null
        /// when the patient has no cart row for that item name.
        /// </summary>
        static string CartRow(string itemName) =>
            Server("SELECT Item_Id, Price, Total_Price, Collection_Charge, User_Email_Id, User_Name FROM cart WHERE User_Mob = @p1 AND Item_Name = @p2", Mobile, itemName);

        [Fact]
        public void Home_rows_open_their_pages_and_a_new_city_empties_the_cart()
        {
            var app = Home();
            // The toolbar item shows the city name followed by a space.
            Assert.Equal("Pune ", app.Find<ToolbarItem>("Pune").Text);
            Open(app, "Book a Test");
            Assert.IsType<Ivy.Test>(app.Page);
            // Puts an item in the cart first, so the cart page has something to show and the city
            // change below has something to remove.
            TapIn(app, "Uric Acid", "ADD TO CART");
            app.Answer("OK");
            Up(app);
            Open(app, "Preventive Health Packages");
            Assert.IsType<Ivy.Package>(app.Page);
            Up(app);
            Open(app, "Tests By Medical Conditions");
            Assert.IsType<Polo.Test_By_Condition>(app.Page);
            Up(app);
            Open(app, "Upload My Prescription");
            Assert.IsType<Ivy.Upload>(app.Page);
            Up(app);
            Open(app, "Customize My Package");
            Assert.IsType<Ivy.Customize>(app.Page);
            Up(app);
            Open(app, "View Cart");
            Assert.IsType<Ivy.Cart>(app.Page);
            Assert.Contains("Uric Acid", app.Text);
            Up(app);

            // The cart row must exist before the city change; otherwise the count of 0 checked at
            // the end would prove nothing.
            Assert.NotNull(CartRow("Uric Acid"));
            // The toolbar city opens the city picker again.
            app.Tap("Pune");
            Loaded(app);
            Assert.IsType<Polo.select_city>(app.Page);
            app.TapRow("Mumbai");
            Loaded(app);
            Assert.IsType<Ivy.Home>(app.Page);
            Assert.Equal("Mumbai ", app.Find<ToolbarItem>("Mumbai").Text);
            // The local city table, in the reader's ~R~ row and #C# column markers, now holds the
            // newly picked city with its trailing space.
            Assert.Contains("~R~1#C#2#C#Mumbai #C#~R~", AppHarness.Db.db_data_reader_with_column("Polo.db3", "Select * from tb_local_CityTable"));
            Assert.Equal("0", Server("SELECT count(*) FROM cart WHERE User_Mob = @p1", Mobile));
        }

        [Fact]
        public void City_list_on_a_lost_network_leaves_the_city_page()
        {
            var app = Home();
            // The tap on the toolbar city runs while LabDown is in effect. Once the alert is
            // dismissed the city page must be open with its title and no leftover loading text.
            app.LabDown(() => app.Tap("Pune"));
            Assert.Equal("Please try after some time", app.Alert);
            app.Answer();
            Assert.IsType<Polo.select_city>(app.Page);
            Assert.Equal("Select your location", app.Title);
            Assert.DoesNotContain("(loading...)", app.Text);
        }

        [Fact]
        public void A_test_is_found_by_typing_and_added_to_the_cart()
        {
            // Mumbai is picked so the list shows that city's prices, which the Rs 700 label
            // checks.
            var app = Home("Mumbai");
            Open(app, "Book a Test");
            Assert.Contains("Label: Rs 700/-", app.Text);   // Lipid Profile at Mumbai's rate
            // Typing filters the list: both matching tests stay and the unmatched row disappears.
            app.Type("Search Test", "vita");
            var text = app.Text;
            Assert.Contains("Vitamin B12", text);
            Assert.Contains("Vitamin D (25-OH)", text);
            Assert.DoesNotContain("Lipid Profile", text);
            TapIn(app, "Vitamin B12", "ADD TO CART");
            Assert.Equal("Added To Cart", app.Alert);
            app.Answer("OK");
            // 950 is the first test's price alone, since picking the city emptied the cart.
            Assert.Equal("950", Footer(app));
            Assert.Equal("244|950|T|2 Days|neha.joshi@example.com|Neha Joshi", CartRow("Vitamin B12"));
            TapIn(app, "Vitamin D (25-OH)", "ADD TO CART");
            app.Answer("OK");
            // The footer is a running total: 2500 − 950 leaves 1550 for the second test.
            Assert.Equal("2500", Footer(app));
            // the same test again is refused
            TapIn(app, "Vitamin B12", "ADD TO CART");
            // A repeated add is refused with an alert. The count below confirms item 244 still has
            // exactly one cart row.
            Assert.Equal("User already Exists", app.Alert);
            app.Answer("OK");
            Assert.Equal("1", Server("SELECT count(*) FROM cart WHERE User_Mob = @p1 AND Item_Id = '244'", Mobile));
        }

        /// <summary>The lab out of reach (the phone still online) when ADD TO CART is tapped.</summary>
        static void AddWhileLabDown(AppHarness app, string row)
        {
            // The dialog is waited for and dismissed inside the LabDown block, so the alert is
            // read while that block is still in effect.
            app.LabDown(() =>
            {
                TapIn(app, row, "ADD TO CART");
                app.WaitFor(() => app.Screen.Dialogs.Count > 0);
                Assert.Equal("Internet Error", app.AlertTitle);
                Assert.Equal("Please try after some time. Make sure that you have active internet", app.Alert);
                app.Answer();
            });
        }

        [Fact]
        public void A_test_added_while_the_lab_is_out_of_reach_is_reported()
        {
            var app = Home();
            Open(app, "Book a Test");
            AddWhileLabDown(app, "Uric Acid");
            Assert.IsType<Ivy.Test>(app.Page);
            // Null from CartRow means the failed add wrote no cart row.
            Assert.Null(CartRow("Uric Acid"));
        }

        [Fact]
        public void Tests_for_a_condition_are_added_to_the_cart()
        {
            var app = Home();
            Open(app, "Tests By Medical Conditions");
            Assert.Equal("Medical Conditions", app.Title);
            foreach (var c in new[] { "Anaemia", "Arthritis", "Diabetes", "Heart Health", "Thyroid" }) Assert.Contains(c, app.Text);
            Open(app, "Thyroid");
            Assert.IsType<Polo.Test_cond_data>(app.Page);
            Assert.Contains("Thyroid Profile (T3 T4 TSH)", app.Text);
            // The condition page lists only that condition's tests, so a test from another
            // condition must be absent.
            Assert.DoesNotContain("HbA1c", app.Text);
            TapIn(app, "Free T4", "ADD TO CART");
            Assert.Equal("Added To Cart", app.Alert);
            app.Answer("OK");
            // 400 is the one test's price, the cart being empty after Home.
            Assert.Equal("400", Footer(app));
            Assert.Equal("459|400|T|Next Day|neha.joshi@example.com|Neha Joshi", CartRow("Free T4"));
        }

        [Fact]
        public void Adding_a_condition_test_on_a_lost_network_is_reported()
        {
            var app = Home();
            Open(app, "Tests By Medical Conditions");
            Open(app, "Thyroid");
            // The dialog here is read after LabDown returns, unlike AddWhileLabDown, which reads
            // it inside the block.
            app.LabDown(() => TapIn(app, "Free T4", "ADD TO CART"));
            Assert.Equal("Internet Error", app.AlertTitle);
            app.Answer();
            Assert.IsType<Polo.Test_cond_data>(app.Page);
            Assert.Null(CartRow("Free T4"));
        }

        [Fact]
        public void Health_packages_are_added_from_the_list_and_from_the_details()
        {
            var app = Home();
            Open(app, "Preventive Health Packages");
            Assert.Equal("Health Packages", app.Title);
            Assert.Contains("Full Body Checkup", app.Text);
            TapIn(app, "Diabetes Care", "ADD TO CART");
            // Packages answer with a different alert text than single tests.
            Assert.Equal("Added To Cart successfully", app.Alert);
            app.Answer("OK");
            Assert.Equal("999", Footer(app));
            // The third column reads P for a package where single tests give T.
            Assert.Equal("2|999|P|Same Day|neha.joshi@example.com|Neha Joshi", CartRow("Diabetes Care"));

            Open(app, "Full Body Checkup");
            Assert.IsType<Ivy.package_details>(app.Page);
            Assert.Contains("Lipid Profile", app.Text);
            // The details page shows the same footer total, still 999 from the first package.
            Assert.Equal("999", Footer(app));
            TapIn(app, "Full Body Checkup", "ADD TO CART");
            Assert.Equal("Added To Cart successfully", app.Alert);
            app.Answer("OK");
            var row = CartRow("Full Body Checkup");
            Assert.NotNull(row);
            // The second package's price is read from its cart row rather than fixed in the test,
            // then checked on screen and in the footer. If it were 2499, the footer would have to
            // read 3498.
            var price = row.Split('|')[1];
            Assert.Contains("Rs " + price + "/-", app.Text);
            Assert.Equal((999 + int.Parse(price)).ToString(), Footer(app));
        }

        [Fact]
        public void A_package_added_while_the_lab_is_out_of_reach_is_reported()
        {
            var app = Home();
            Open(app, "Preventive Health Packages");
            // Both adds run through AddWhileLabDown, one from the list and one from the details
            // page.
            AddWhileLabDown(app, "Diabetes Care");
            Assert.IsType<Ivy.Package>(app.Page);
            Open(app, "Full Body Checkup");
            AddWhileLabDown(app, "Full Body Checkup");
            Assert.IsType<Ivy.package_details>(app.Page);
            // After both failed adds the patient has no cart rows at all.
            Assert.Equal("0", Server("SELECT count(*) FROM cart WHERE User_Mob = @p1", Mobile));
        }

        [Fact]
        public void A_customized_package_is_designed_and_added_to_the_cart()
        {
            var app = Home();
            Open(app, "Customize My Package");
            app.Type("Your Name", "Neha");
            // "3o" contains a letter, so Proceed refuses it and clears the field, which the next
            // assertions check.
            app.Type("Age in Years", "3o");
            app.Tap("Proceed");
            Assert.Equal("Please Enter Valid Age", app.Alert);
            app.Answer("Ok");
            Assert.Equal("", app.Find<Entry>("Age in Years").Text);
            app.Type("Age in Years", "32");
            app.Tap("Proceed");
            Loaded(app);
            Assert.Contains("Hi Neha. Please answer the following questions", app.Text);
            app.Tap("Submit");
            // Submitting with no switch turned on is refused before any result page opens.
            Assert.Equal("Please select atleast one condition", app.Alert);
            app.Answer("Ok");
            // Only the first switch found is turned on.
            app.Tap(app.Find<Switch>());   // joint pains
            app.Tap("Submit");
            Loaded(app);
            var text = app.Text;
            Assert.Contains("Customized Package", text);
            Assert.Contains("Uric Acid", text);
            Assert.Contains("Complete Blood Count", text);   // from the adult basic package
            Assert.Contains("Rs 3499/-", text);   // package 799 + tests 250 + 500 + 450 + 1500
            app.Tap("ADD TO CART");
            Assert.Equal("Added To Cart", app.Alert);
            app.Answer("OK");
            Assert.Equal("3499", Footer(app));
            // The first column begins with a comma followed by the package and test ids. The price
            // column matches the 3499 shown.
            Assert.Equal(",2,44,29,436,1,256,10,356|3499|P|4 Days|neha.joshi@example.com|Neha Joshi", CartRow("Customized Package"));
        }

        [Fact]
        public void A_customized_package_the_lab_cannot_take_is_reported()
        {
            var app = Home();
            Open(app, "Customize My Package");
            app.Type("Your Name", "Neha");
            app.Type("Age in Years", "32");
            app.Tap("Proceed");
            Loaded(app);
            app.Tap(app.Find<Switch>());
            app.Tap("Submit");
            Loaded(app);
            // The WaitFor result is asserted with the screen text as its message, so a timeout
            // shows what was on screen.
            app.LabDown(() => { app.Tap("ADD TO CART"); Assert.True(app.WaitFor(() => app.Screen.Dialogs.Count > 0), app.Text); });
            Assert.Equal("Internet Error", app.AlertTitle);
            app.Answer();
            // After the failure the app is back on the customize page, not the package result.
            Assert.IsType<Ivy.Customize>(app.Page);
            Assert.Null(CartRow("Customized Package"));
        }

        [Fact]
        public void A_prescription_photo_is_uploaded()
        {
            // A unique name in the temp folder keeps repeated or parallel runs from sharing one
            // file.
            var photo = Path.Combine(Path.GetTempPath(), "h5-prescription-" + Guid.NewGuid().ToString("N") + ".png");
            // a 2x2 PNG
            File.WriteAllBytes(photo, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAIAAAACCAIAAAD91JpzAAAAFklEQVR4nGP8z8DAwMDAxMDAwMDAAAANHQEDasKb6QAAAABJRU5ErkJggg=="));
            // Set before Home starts the app. The finally block clears it so later tests don't see
            // a photo path.
            Environment.SetEnvironmentVariable("CALVATRO_PHOTO", photo);
            try
            {
                var app = Home();
                Open(app, "Upload My Prescription");
                // A fresh email makes the prescriptions lookups below match only this run's row.
                var email = "h5." + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.com";
                app.Type("Enter Name", "Neha Joshi");
                app.Type("Age", "32");
                app.Type("Enter Email", email);
                // Focus goes to the mobile field and then to the name field, so the mobile check
                // runs when the field is left and raises the 10-digit alert for the short number.
                app.Tap("Enter Mobile");
                app.Type("Enter Mobile", "98765");
                app.Tap("Enter Name");
                Assert.Equal("Please enter 10-digit mobile number", app.Alert);
                app.Answer("Ok");
                app.Type("Enter Mobile", Mobile);
                app.Tap("Submit");
                // Submit before any photo is taken is refused.
                Assert.Equal("Please upload an image", app.Alert);
                app.Answer("Ok");
                app.Tap(app.Find<Image>());   // camera
                Loaded(app);
                // the upload cannot reach the lab: its alert, and the filled form stays to submit again
                app.LabDown(() => { app.Tap("Submit"); Assert.True(app.WaitFor(() => app.Screen.Dialogs.Count > 0), app.Text); });
                Assert.Equal("An Error Occured. Please try again later.", app.Alert);
                app.Answer();
                // The failed upload stored no prescription row.
                Assert.Null(Server("SELECT Name FROM prescriptions WHERE Email = @p1", email));
                app.Tap("Submit");
                Loaded(app);
                Assert.Equal("Your prescription has been submitted successfully. ", app.Alert);
                app.Answer("OK");
                Assert.IsType<Ivy.Home>(app.Page);
                var row = Server("SELECT Name, Age, Age_Unit, Mobile, Mobile2, Photo, File FROM prescriptions WHERE Email = @p1", email);
                // Mobile2 repeats the mobile, and the Photo column starts with PhotoMem-. The
                // seventh column is the stored file name used below.
                Assert.StartsWith("Neha Joshi|32|Years|9876543220|9876543220|PhotoMem-", row);
                // Here() is this source file's folder, so the uploads folder is found relative to
                // the test sources.
                var file = Path.Combine(Here(), "../../stubs/Server/.run/uploads", row.Split('|')[6]);
                Assert.Equal(new byte[] { 0xFF, 0xD8 }, File.ReadAllBytes(file).Take(2));   // the resized JPEG
            }
            finally
            {
                // Runs even when an assertion fails, so the variable and the temp file are removed
                // either way.
                Environment.SetEnvironmentVariable("CALVATRO_PHOTO", null);
                File.Delete(photo);
            }
        }
    }
}
