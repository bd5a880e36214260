/*
 * Covers creating an account and resetting a forgotten password, both gated by an OTP that the
 * server stores and the test reads back from its database. NewMobile supplies an unused number so
 * sign-up can run again and again against the same server, and TypeOtp fills the OTP field
 * directly. Each flow is also run with one request dropped by an outage, to check that the user is
 * told and can resend with no half-made account or changed password. The sign-up outage test needs
 * exact timing, so it holds the UI thread until the server log shows the first request and only
 * then takes the server offline.
 */
using System;
using System.IO;
using System.Threading;
using Xamarin.Forms;
using Xunit;
using static Calvatro.Tests.SignInTests;

namespace Calvatro.Tests
{
    /// <summary>Issue 5, jobs 1-2: sign up with an OTP; reset a forgotten password with an OTP.</summary>
    public class PatientAccountTests
    {
        /// <summary>A 10-digit mobile no user has yet.</summary>
        static string NewMobile()
        {
            var rnd = new Random();
            string m;
            // A "7" followed by a number from 100000000 to 999999998 always gives ten digits.
            // Server returns null when no user row matches, so the loop repeats only while the
            // number is already taken.
            do m = "7" + rnd.Next(100000000, 999999999); while (Server("SELECT 1 FROM users WHERE Mobile = @p1", m) != null);
            return m;
        }

        static void TypeOtp(AppHarness app, string otp)
        {
            // The OTP entry is taken as the first view shown after rendering. Its text is set on
            // the UI thread rather than typed by label.
            var entry = app.Ui(() => app.Screen.Render() != null ? app.Screen.Shown[0] as Entry : null);
            app.Ui(() => entry.Text = otp);
            app.Tap("Verify OTP");
        }

        [Fact]
        public void New_patient_signs_up_with_the_otp_then_signs_in()
        {
            var mobile = NewMobile();
            var app = AppHarness.Start();
            app.Tap("Not Registered Yet? Sign Up Now");
            Assert.IsType<Ivy.OTP>(app.Page);
            app.Type("Enter Mobile", mobile);
            app.Tap("SEND OTP");
            Loaded(app);
            Assert.Equal("OTP has been sent to your mobile", app.Alert);
            app.Answer("Ok");
            Loaded(app);
            Assert.IsType<Ivy.Verify>(app.Page);
            var otp = Server("SELECT OTP FROM otps WHERE Mobile = @p1 AND Purpose = 'signup' ORDER BY Id DESC", mobile);
            // The stored sign-up code is exactly four digits.
            Assert.Matches("^[0-9]{4}$", otp);
            TypeOtp(app, otp);
            Assert.Null(app.Alert);
            Assert.Contains("Create Details", app.Text);
            // The title picker has no caption, so it is picked by its option alone.
            app.Pick(null, "Dr.");
            app.Type("Name", "Ravi Shankar");
            app.Pick("Gender", "Male");
            app.Type("Enter Age", "52");
            app.Type("Email ID", "ravi.s@example.com");
            app.Type("Password", "ravi52");
            // the sign-up cannot reach the lab: its alert, and the form stays to send again
            app.LabDown(() => { app.Tap("Sign Up"); app.WaitFor(() => app.Screen.Dialogs.Count > 0); });
            Assert.Equal("Internet Error", app.AlertTitle);
            app.Answer();
            // The failed sign-up created no user row, so the second tap starts from nothing.
            Assert.Null(Server("SELECT 1 FROM users WHERE Mobile = @p1", mobile));
            app.Tap("Sign Up");
            Loaded(app);
            Assert.Null(app.Alert);
            Assert.IsType<Ivy.Preference>(app.Page);
            // The preference switch is turned on before Submit moves on to city selection.
            app.Tap(app.Find<Switch>());
            app.Tap("Submit");
            Loaded(app);
            Assert.IsType<Polo.select_city>(app.Page);
            app.TapRow("Pune");
            Loaded(app);
            Assert.IsType<Ivy.Home>(app.Page);
            // The stored age has ",Years" appended, and the chosen title lands in Temp1.
            Assert.Equal("Ravi Shankar|52,Years|Male|ravi.s@example.com|ravi52|Dr.",
                Server("SELECT Name, Age, Gender, Email, Password, Temp1 FROM users WHERE Mobile = @p1", mobile));

            // A new harness signs in with the new credentials and lands on city selection.
            app = AppHarness.Start();
            app.Type("Your Registered Mobile", mobile);
            app.Type("Password", "ravi52");
            app.Tap("LOG IN");
            Loaded(app);
            Assert.Null(app.Alert);
            Assert.IsType<Polo.select_city>(app.Page);
        }

        [Fact]
        public void Sign_up_refuses_a_bad_or_known_mobile_and_a_wrong_otp()
        {
            var app = AppHarness.Start();
            app.Tap("Not Registered Yet? Sign Up Now");
            app.Tap("SEND OTP");
            // An empty mobile, then a five-digit one, are each refused with their own message.
            Assert.Equal("Please Enter Mobile Number", app.Alert);
            app.Answer("Ok");
            app.Type("Enter Mobile", "98765");
            app.Tap("SEND OTP");
            Assert.Equal("Please Enter 10-digit Number", app.Alert);
            app.Answer("Ok");
            app.Type("Enter Mobile", "9876543210");
            app.Tap("SEND OTP");
            Loaded(app);
            // A number that already has an account is refused, and the flow returns to Sign_In.
            Assert.Equal("This mobile number already exists.", app.Alert);
            app.Answer("Ok");
            Assert.IsType<Ivy.Sign_In>(app.Page);

            var mobile = NewMobile();
            app.Tap("Not Registered Yet? Sign Up Now");
            app.Type("Enter Mobile", mobile);
            app.Tap("SEND OTP");
            Loaded(app);
            app.Answer("Ok");
            Loaded(app);
            TypeOtp(app, "");
            // An empty OTP gives one message, a wrong four-digit code another, and neither reaches
            // Create Details.
            Assert.Equal("Incorrect OTP.", app.Alert);
            app.Answer("Ok");
            var otp = Server("SELECT OTP FROM otps WHERE Mobile = @p1 AND Purpose = 'signup' ORDER BY Id DESC", mobile);
            TypeOtp(app, otp == "1000" ? "1001" : "1000");
            Assert.Equal("Invalid OTP. Please try again.", app.Alert);
            app.Answer("OK");
            Assert.DoesNotContain("Create Details", app.Text);
        }

        [Fact]
        public void Sign_up_reports_an_otp_request_the_lab_drops()
        {
            var mobile = NewMobile();
            var app = AppHarness.Start();
            app.Tap("Not Registered Yet? Sign Up Now");
            app.Type("Enter Mobile", mobile);
            var send = app.Find<Button>("SEND OTP");
            // The number's lookup gets through; the OTP request the same tap sends next is dropped. The main thread
            // (where the request would start) is held until the server has logged the lookup, then the outage begins.
            var run = Path.Combine(Here(), "../../stubs/Server/.run");
            // The tap is made directly on the screen inside a UI-thread callback, and the test
            // does not wait for its dialogs here.
            app.Ui(() => { app.Screen.Tap(send); return 0; });
            app.Ui(() =>
            {
                // The server log is polled every 20 ms, up to 1500 times (about 30 seconds), for
                // the number lookup; writing the offline marker then starts the outage. Because
                // this runs on the UI thread, the OTP request cannot start before the marker
                // exists.
                for (int i = 0; i < 1500 && !File.ReadAllText(Path.Combine(run, "server.log")).Contains("Tb_User_Select_By_Pk_App [" + mobile + "]"); i++) Thread.Sleep(20);
                File.WriteAllText(Path.Combine(run, "offline"), "");
                return 0;
            });
            // The finally block removes the marker even if Loaded throws, so the outage never
            // carries into later tests.
            try { Loaded(app); }
            finally { File.Delete(Path.Combine(run, "offline")); }
            Assert.Equal("Internet Error", app.AlertTitle);
            app.Answer("Ok");
            Assert.IsType<Ivy.OTP>(app.Page);
            Assert.Equal("Sign Up", app.Title);
            // No OTP row of any purpose exists for this mobile, so the dropped request stored
            // nothing.
            Assert.Null(Server("SELECT OTP FROM otps WHERE Mobile = @p1", mobile));
        }

        [Fact]
        public void Forgotten_password_is_reset_with_the_otp()
        {
            const string mobile = "9876543221";
            // The old password is kept to check that it is unchanged after the failed reset and
            // refused after the successful one.
            var old = Server("SELECT Password FROM users WHERE Mobile = @p1", mobile);
            // The new password is "kp" followed by four digits, chosen afresh on each run.
            var fresh = "kp" + new Random().Next(1000, 9999);
            var app = AppHarness.Start();
            app.Tap("Forgot Password?");
            app.Tap("SEND OTP");
            // SEND OTP with an empty number is refused before any request is made.
            Assert.Equal("Please enter mobile number", app.Alert);
            app.Answer("Ok");
            app.Type("Enter Registered Mobile Number", mobile);
            app.Tap("SEND OTP");
            Loaded(app);
            Assert.Equal("OTP has been sent to your mobile", app.Alert);
            app.Answer("Ok");
            Loaded(app);
            Assert.IsType<Ivy.change_pwd>(app.Page);
            TypeOtp(app, Server("SELECT OTP FROM otps WHERE Mobile = @p1 AND Purpose = 'password' ORDER BY Id DESC", mobile));
            Assert.Null(app.Alert);
            // The reset form pre-fills the account's email.
            Assert.Equal("kiran.patil@example.com", app.Find<Entry>("Email ID").Text);
            app.Type("Password", fresh);
            // the reset cannot reach the lab: its alert, the password unchanged, and the form stays to send again
            app.LabDown(() => { app.Tap("submit"); app.WaitFor(() => app.Screen.Dialogs.Count > 0); });
            Assert.Equal("Internet Error", app.AlertTitle);
            app.Answer();
            // The failed reset left the stored password unchanged.
            Assert.Equal(old, Server("SELECT Password FROM users WHERE Mobile = @p1", mobile));
            app.Tap("submit");
            Loaded(app);
            Assert.Equal("Password changed successfully", app.Alert);
            app.Answer("Ok");
            Assert.IsType<Ivy.Sign_In>(app.Page);
            Assert.Equal(fresh, Server("SELECT Password FROM users WHERE Mobile = @p1", mobile));

            app.Type("Your Registered Mobile", mobile);
            app.Type("Password", old);
            app.Tap("LOG IN");
            Loaded(app);
            // The old password is refused after the reset, and the new one then signs in to city
            // selection.
            Assert.Equal("Incorrect Credentials. Please try again.", app.Alert);
            app.Answer("Ok");
            app.Type("Your Registered Mobile", mobile);
            app.Type("Password", fresh);
            app.Tap("LOG IN");
            Loaded(app);
            Assert.Null(app.Alert);
            Assert.IsType<Polo.select_city>(app.Page);
        }
    }
}
