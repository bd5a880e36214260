/*
 * Covers the member menu pages as the same seeded patient as the cart tests: reports behind an
 * OTP, notifications, feedback, locations, contact, privacy policy and logout. Every test except
 * the one launched with a notification argument signs in through Patient2CartTests.SignedIn. OTPs
 * are read back from the server database. Pages that leave the app are checked through what the
 * harness records: console output, started Android intents and web view sources.
 */
using System;
using System.IO;
using Xamarin.Forms;
using Xunit;
using static Calvatro.Tests.SignInTests;

namespace Calvatro.Tests
{
    /// <summary>Issue 6: reports, notifications and the member menu pages, as H6's own seeded patient (9876543266).</summary>
    public class Patient2MenuTests
    {
        /// <summary>View Reports up to the OTP form for that mobile; returns the OTP the server sent.</summary>
        static string SendOtp(AppHarness app, string mobile)
        {
            app.Menu("View Reports");
            Assert.IsType<Polo.report_opt>(app.Page);
            app.Type("Enter 10-digit Mobile Number", mobile);
            app.Tap("Send OTP");
            Assert.Equal("OTP has been sent to the mobile", app.Alert);
            app.Answer();
            // Reading the newest report OTP for that mobile from the server database lets the test
            // type the real code.
            return Server("SELECT OTP FROM otps WHERE Mobile = @p1 AND Purpose = 'report' ORDER BY Id DESC LIMIT 1", mobile);
        }

        [Fact]
        public void Reports_of_a_mobile_after_its_otp()
        {
            var app = Patient2CartTests.SignedIn();
            var otp = SendOtp(app, "9876543266");
            // This is a code that is sure to be wrong: 1001 when the real one is 1000, and 1000
            // otherwise.
            app.Type("Enter OTP", otp == "1000" ? "1001" : "1000");
            app.Tap("Verify OTP");
            Assert.Equal("Incorrect OTP.", app.Alert);
            app.Answer();
            app.Type("Enter OTP", otp);
            app.Tap("Verify OTP");
            Assert.IsType<Polo.report_mobile_lis>(app.Page);
            var text = app.Text;
            // In the text dump, the HbA1c report appears above the Thyroid Profile report.
            Assert.True(text.IndexOf("Label: HbA1c") < text.IndexOf("Label: Thyroid Profile"), text);
            Assert.Contains("Label: 12-12-2025", text);

            var browser = new StringWriter();
            var stdout = Console.Out;
            // Opening a report is written to standard output. Output is captured for the tap and
            // restored in finally, even if the tap throws, so later output is not swallowed.
            Console.SetOut(browser);
            try { app.TapRow("HbA1c"); } finally { Console.SetOut(stdout); }
            Assert.Contains("[browser] https://203.0.113.20/ClinicApp/Design/lab/labreportnew.aspx?testid=R2002", browser.ToString());
        }

        [Fact]
        public void Reports_of_a_mobile_after_a_refused_number_and_a_lost_network()
        {
            var app = Patient2CartTests.SignedIn();
            app.Menu("View Reports");
            // A number containing a hyphen is refused, and the page stays on Reports.
            app.Type("Enter 10-digit Mobile Number", "98765-4326");
            app.Tap("Send OTP");
            Assert.Equal("Please Enter a valid Mobile No.", app.Alert);
            app.Answer();
            Assert.Equal("Reports", app.Title);
            app.Type("Enter 10-digit Mobile Number", "9876543266");
            app.LabDown(() => app.Tap("Send OTP"));
            Assert.Equal("Internet Error", app.AlertTitle);
            app.Answer();
            Assert.Equal("Reports", app.Title);
            app.Tap("Send OTP");
            Assert.Equal("OTP has been sent to the mobile", app.Alert);
            app.Answer();
            app.Type("Enter OTP", Server("SELECT OTP FROM otps WHERE Mobile = '9876543266' AND Purpose = 'report' ORDER BY Id DESC LIMIT 1"));
            // A failed verification still shows its alert and then lands on the report list.
            app.LabDown(() => app.Tap("Verify OTP"));
            Assert.Equal("Internet Error", app.AlertTitle);
            app.Answer();
            Assert.IsType<Polo.report_mobile_lis>(app.Page);
        }

        [Fact]
        public void A_mobile_without_reports_is_told_so()
        {
            var app = Patient2CartTests.SignedIn();
            var otp = SendOtp(app, "9000000066");
            app.Type("Enter OTP", otp);
            app.Tap("Verify OTP");
            Assert.Equal("We could not find any records with this mobile number. Please try again or contact our helpline", app.Alert);
            app.Answer();
            // For a mobile with no reports, the alert is followed by a return to the member home.
            Assert.IsType<Ivy.Home>(app.Page);
        }

        [Fact]
        public void Notifications_list_and_open_one()
        {
            var app = Patient2CartTests.SignedIn();
            app.Menu("Notifications");
            Assert.IsType<Polo.Notifications>(app.Page);
            Assert.Contains("Label: Free Home Sample Collection", app.Text);
            app.TapRow("Monsoon Health Package");
            Assert.IsType<Polo.Notification_detail>(app.Page);
            Assert.Equal("Notification", app.Title);
            Assert.Contains("Label: Fever, dengue and typhoid tests together at a lower rate this monsoon.", app.Text);
            Assert.Contains("Label: 15-06-2026", app.Text);
        }

        [Fact]
        public void Starting_with_a_notification_argument_opens_it()
        {
            // Starting with "N,1" skips sign-in and opens the notification detail, with
            // MasterBasePage as the main page.
            var app = AppHarness.Start("N,1");
            Assert.IsType<MasterBasePage>(app.Ui(() => Application.Current.MainPage));
            Assert.IsType<Polo.Notification_detail>(app.Page);
            Assert.Equal("Notification", app.Title);
            Assert.Contains("Label: Free Home Sample Collection", app.Text);
            Assert.Contains("Label: Northwind Diagnostics", app.Text);
        }

        [Fact]
        public void Member_menu_pages()
        {
            var app = Patient2CartTests.SignedIn();
            app.Menu("Feedback");
            app.Tap("Proceed");
            // Proceed is refused until a collection type is picked.
            Assert.Equal("Please select Center or Home Collection", app.Alert);
            app.Answer();
            app.Pick("Home or Center Collection", "Home Collection");
            app.Tap("Proceed");
            Assert.Equal("Feedback For Home Collection", app.Title);
            // The feedback page's URL carries the profile name and today's date, joined by '~'.
            Assert.Equal("https://lab.example/app/Home_Collection_FeedBack.aspx?wid=Vikram Nair~" + DateTime.Today, ((UrlWebViewSource)app.Find<WebView>().Source).Url);

            app.Menu("Our Locations");
            // Our Locations lists centres from both city 1 and city 2, not only the signed-in
            // city.
            Assert.Contains("Label: " + Server("SELECT Centre_Name FROM centres WHERE City_Id = 2"), app.Text);
            Assert.Contains("Label: " + Server("SELECT Address FROM centres WHERE City_Id = 1"), app.Text);

            app.Menu("Contact Us");
            app.TapRow("18005550100");
            Assert.Equal("Call 18005550100?", app.Alert);
            app.Answer("Yes");
            Assert.Null(app.Alert);
            // Answering Yes raises no further alert and starts a CALL intent; the last recorded
            // intent is compared.
            Assert.Equal("android.intent.action.CALL tel:18005550100", Android.Content.Context.Started[^1].ToString());

            app.Menu("Privacy Policy");
            Assert.Equal("http://www.privacy-site.example/app/Privacy_Policy.html", ((UrlWebViewSource)app.Find<WebView>().Source).Url);

            app.Menu("Logout");
            // Cancelling the logout keeps the member home.
            app.Tap("Cancel");
            Assert.IsType<Ivy.Home>(app.Page);
            app.Menu("Logout");
            app.Tap("Confirm Log Out");
            Assert.IsType<Ivy.Sign_In>(app.Page);
            // After the logout, the local user row starts with "1~".
            Assert.StartsWith("1~", AppHarness.Db.db_data_reader_with_column("Polo.db3", "Select * from tb_local_user"));
            // A fresh start over the kept local data opens Sign_In, so the logout holds across
            // restarts.
            Assert.IsType<Ivy.Sign_In>(AppHarness.Start(keepData: true).Page);
        }
    }
}
