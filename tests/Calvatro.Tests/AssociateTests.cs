using System;
using System.Linq;
using Xamarin.Forms;
using Xunit;
using static Calvatro.Tests.SignInTests;

namespace Calvatro.Tests
{
    /// <summary>Issue 8: the field associates' jobs (IxteZo). Meera Joshi (user 1) signs in and logs calls on her
    /// seeded schedule for today in Pune; Nikhil Desai (user 3) adds schedules.</summary>
    public class AssociateTests
    {
        /// <summary>
        /// A "latitude,longitude" pair for the app to read from CALVATRO_POSITION; the stored call
        /// rows below show it split into Latitude 18.5204 and Longitude 73.8567.
        /// </summary>
        const string Position = "18.5204,73.8567";

        /// <summary>From the first page through "If you are a Northwind Associate" and the Marketing sign-in.</summary>
        static AppHarness SignIn(string mobile, string password)
        {
            // Start() without keepData deletes the local database files, so sign-in always begins
            // on the first page as on a fresh install.
            var app = AppHarness.Start();
            app.Tap("If you are a Northwind Associate, Click Here");
            app.Type("Your Registered Mobile", mobile);
            app.Type("Password", password);
            app.Tap("LOG IN");
            // Loaded is called after every step that changes page or fetches data, so the
            // assertions that follow read the page the step ends on.
            Loaded(app);
            return app;
        }

        /// <summary>
        /// TapRow(string) finds the label by text, climbs to its cell and taps that row of the
        /// enclosing list, so homeRow must match a row label on the home list.
        /// </summary>
        static void Open(AppHarness app, string homeRow) { app.TapRow(homeRow); Loaded(app); }

        /// <summary>Taps the strip (a layout with a tap gesture) holding that label, e.g. "ADD CALL".</summary>
        static void TapStrip(AppHarness app, string text)
        {
            // Starts at the label and climbs parents until it reaches a View with at least one
            // gesture recognizer; the label itself counts if it carries one.
            Element e = app.Find<Label>(text);
            while (!(e is View v && v.GestureRecognizers.Count > 0)) e = e.Parent;
            // Uses the Tap(object) overload, which taps this element directly instead of looking
            // up a control by text again.
            app.Tap(e);
            Loaded(app);
        }

        /// <summary>
        /// Find&lt;Editor&gt;() with no text takes the first editor on screen, and its Text is set
        /// on the UI thread; Ui(Action) then settles before returning.
        /// </summary>
        static void Describe(AppHarness app, string text) { var ed = app.Find<Editor>(); app.Ui(() => ed.Text = text); }

        /// <summary>Describes the call and submits it from the stand-in position; the call is added.</summary>
        static void SubmitCall(AppHarness app, string note)
        {
            Describe(app, note);
            // The variable is process-wide, so the finally below resets it to null even if Tap's
            // settle or crash assertion throws; otherwise later steps and tests would inherit the
            // fixed position.
            Environment.SetEnvironmentVariable("CALVATRO_POSITION", Position);
            try { app.Tap("Submit"); } finally { Environment.SetEnvironmentVariable("CALVATRO_POSITION", null); }
            // Tap has already settled, so the alert is open; Answer() with no argument presses the
            // last button.
            Assert.Equal("Call Added Successfully", app.Alert);
            app.Answer();
            Loaded(app);
        }

        /// <summary>
        /// Returns the listed columns of user 1's call with that description as one '|'-joined
        /// string, or null when there is none; unique notes keep this to the current run's call.
        /// </summary>
        static string StoredCall(string note) =>
            Server("SELECT Schedule_Id, Call_Details_Date, Call_Type, Latitude, Longitude, Joint, Joint_Name, City_Id, Doctor_Name, Doctor_Id FROM calls WHERE User_Id = '1' AND Description = @p1", note);

        /// <summary>
        /// The same dd-MM-yyyy form is used as the query parameter for both schedule and call dates
        /// in the queries below.
        /// </summary>
        static string Today => DateTime.Now.ToString("dd-MM-yyyy");

        [Fact]
        public void Associate_signs_in_to_the_associate_home_and_the_next_start_opens_it()
        {
            // Sign-in as user 1 (mobile 9988776655).
            var app = SignIn("9988776655", "ffs123");
            Assert.IsType<IxteZo.Home>(app.Page);
            Assert.IsType<MasterBasePage>(app.Ui(() => Application.Current.MainPage));
            // The reader's output lists the column names first and then each row, with #C# between
            // columns and ~R~ after each row; one row means exactly one local associate.
            Assert.Equal("Id#C#Name#C#Phone_no#C#Email_Id#C#Designation#C#~R~1#C#Meera Joshi#C#9988776655#C#meera.joshi@northwind.example#C#Field Associate#C#~R~",
                AppHarness.Db.db_data_reader_with_column("Polo.db3", "Select * from tb_local_user_ffs"));
            app.Ui(() => app.Screen.OpenMenu());
            // The regex needs the name, Home, Add City and Logout labels in that order; (.*\n)*
            // lets other lines sit between them.
            Assert.Matches("Label: Meera Joshi\\n(.*\\n)*.*Label: Home\\n(.*\\n)*.*Label: Add City\\n(.*\\n)*.*Label: Logout", app.Text);

            // keepData leaves the local database in place, so the stored associate row makes the
            // restart open the associate home without signing in.
            app = AppHarness.Start(keepData: true);
            Assert.IsType<IxteZo.Home>(app.Page);
            Assert.Contains("Label: Apply for Leave", app.Text);
        }

        [Fact]
        public void Associate_sign_in_refuses_a_long_mobile_and_wrong_credentials()
        {
            var app = AppHarness.Start();
            app.Tap("If you are a Northwind Associate, Click Here");
            // Eleven digits: the alert appears while typing, before any submit, and the next
            // assertion shows the field has been cleared.
            app.Type("Your Registered Mobile", "99887766551");
            Assert.Equal("Please enter a valid mobile number", app.Alert);
            app.Answer();
            Assert.Equal("", app.Find<Entry>("Your Registered Mobile").Text);

            // SignIn restarts the app with cleared data before trying the wrong password.
            app = SignIn("9988776655", "ffs999");
            Assert.Equal("Incorrect Credentials. Please try again.", app.Alert);
            app.Answer();
            Assert.IsType<Ivy.Sign_In>(app.Page);
            // The local table read begins with the same "1~" prefix that the logout test checks
            // after its confirm.
            Assert.StartsWith("1~", AppHarness.Db.db_data_reader_with_column("Polo.db3", "Select * from tb_local_user_ffs"));
        }

        [Fact]
        public void Associate_adds_a_schedule_and_the_same_date_and_city_updates_it()
        {
            // the first day ahead with no schedule of Nikhil's
            var day = DateTime.Today.AddDays(1);
            while (Server("SELECT Id FROM schedules WHERE User_Id = '3' AND Schedule_date = @p1", day.ToString("dd-MM-yyyy")) != null) day = day.AddDays(1);
            // The date must be formatted the same way as in the search loop above, so every later
            // query hits the schedule this test creates.
            var date = day.ToString("dd-MM-yyyy");

            var app = SignIn("9988776657", "ffs789");
            Open(app, "Add New Schedule");
            var picker = app.Find<DatePicker>();
            // The date is set on the control directly, with no date dialog opened.
            app.Ui(() => picker.Date = day);
            app.Tap("Select City");
            Loaded(app);
            // Tapping a city row returns to Add_Sch with the city entry filled, as the next three
            // assertions check.
            app.TapRow("Nagpur");
            Loaded(app);
            Assert.IsType<IxteZo.Add_Sch>(app.Page);
            Assert.Equal(day, app.Find<DatePicker>().Date);
            Assert.Equal("Nagpur", app.Find<Entry>("Select City").Text);
            app.Type("Number of calls planned", "4");
            app.Tap("Submit");
            Assert.Equal("Schedule Added Successfully", app.Alert);
            app.Answer();
            Loaded(app);
            // Expected row: city, city id 3, four planned calls and status p.
            Assert.Equal("Nagpur|3|4|p", Server("SELECT City, City_Id, Number_of_doctors, Status FROM schedules WHERE User_Id = '3' AND Schedule_date = @p1", date));
            Assert.Matches($"Label: {date}\\n.*Label: Nagpur\\n.*Label: 4\\n", app.Text);

            // A second submit for the same date and city must update the schedule: the alert text
            // changes, and the row count stays at 1 while the planned number becomes 6.
            app.Type("Number of calls planned", "6");
            app.Tap("Submit");
            Assert.Equal("Schedule Updated Successfully", app.Alert);
            app.Answer();
            Loaded(app);
            Assert.Equal("1|6", Server("SELECT count(*), max(Number_of_doctors) FROM schedules WHERE User_Id = '3' AND Schedule_date = @p1", date));
            Assert.Matches($"Label: {date}\\n.*Label: Nagpur\\n.*Label: 6\\n", app.Text);
        }

        [Fact]
        public void Schedule_form_comes_back_when_the_lab_is_out_of_reach()
        {
            // Same search for a free day as in the previous test, so the first submit below always
            // adds a new schedule.
            var day = DateTime.Today.AddDays(1);
            while (Server("SELECT Id FROM schedules WHERE User_Id = '3' AND Schedule_date = @p1", day.ToString("dd-MM-yyyy")) != null) day = day.AddDays(1);
            var date = day.ToString("dd-MM-yyyy");
            var app = SignIn("9988776657", "ffs789");
            // the list cannot load: its alert, then the form all the same
            app.LabDown(() => { Open(app, "Add New Schedule"); Assert.Equal("Please try after some time", app.Alert); });
            app.Answer();
            Assert.Equal("Add Schedule", app.Title);
            var picker = app.Find<DatePicker>();
            app.Ui(() => picker.Date = day);
            app.Tap("Select City");
            Loaded(app);
            app.TapRow("Pune");
            Loaded(app);
            app.Type("Number of calls planned", "4");
            app.Tap("Submit");
            Assert.Equal("Schedule Added Successfully", app.Alert);
            app.Answer();
            Loaded(app);

            // the next submit's check fails: nothing is posted on the last check's answer, the form comes back
            app.Type("Number of calls planned", "6");
            // Only this submit's check runs while the server is down; the entry is left at 6 so
            // the next assertions can show it was kept.
            app.LabDown(() => { app.Tap("Submit"); Assert.Equal("Please try after some time", app.Alert); });
            app.Answer();
            // No second alert follows the answer, and the stored schedule still has the planned
            // number 4, so nothing was posted.
            Assert.Null(app.Alert);
            Assert.Equal("Add Schedule", app.Title);
            Assert.Equal("6", app.Find<Entry>("Number of calls planned").Text);
            Assert.Equal("1|4", Server("SELECT count(*), max(Number_of_doctors) FROM schedules WHERE User_Id = '3' AND Schedule_date = @p1", date));
        }

        [Fact]
        public void Schedule_needs_a_city_and_a_number_of_calls()
        {
            var app = SignIn("9988776657", "ffs789");
            Open(app, "Add New Schedule");
            // Submitting an empty form: the city check comes before the number-of-calls check,
            // which is reached only after a city is picked.
            app.Tap("Submit");
            Assert.Equal("Please select a city", app.Alert);
            app.Answer();
            app.Tap("Select City");
            Loaded(app);
            app.TapRow("Pune");
            Loaded(app);
            app.Tap("Submit");
            Assert.Equal("No. of calls cannot be blank", app.Alert);
            app.Answer();
            Assert.IsType<IxteZo.Add_Sch>(app.Page);
        }

        [Fact]
        public void Associate_logs_a_call_on_todays_schedule()
        {
            // Reads the seeded schedule's Id and planned count; the count appears in the header,
            // and the Id must come back as the stored call's Schedule_Id.
            var schedule = Server("SELECT Id, Number_of_doctors FROM schedules WHERE User_Id = '1' AND Schedule_date = @p1 AND City = 'Pune'", Today).Split('|');
            // A random six-character suffix keeps each run's description unique, so StoredCall
            // finds only this run's call.
            var note = "Lipid panel follow-up, left 2 brochures. " + Guid.NewGuid().ToString("N").Substring(0, 6);
            var app = SignIn("9988776655", "ffs123");
            Open(app, "Today's Schedule");
            Assert.Equal("Today's Schedule", app.Title);
            Assert.Matches($"Label: {DateTime.Now:dd MMMM yyyy}\\n.*Label: Pune\\n.*Label: {schedule[1]} Calls\\n", app.Text);

            // ADD CALL is a label inside a layout that carries the tap gesture, so TapStrip is
            // used instead of Tap.
            TapStrip(app, "ADD CALL");
            Assert.IsType<IxteZo.Add_Today_Call>(app.Page);
            app.Tap("Select Doctor");
            Loaded(app);
            Assert.IsType<IxteZo.select_doc>(app.Page);
            Assert.Contains("Label: Anil Mehta", app.Text);
            // The doctor list holds only doctors of the schedule's city; the doctor checked here
            // belongs to another city.
            Assert.DoesNotContain("Label: Rahul Verma", app.Text);   // a Mumbai doctor
            app.TapRow("Sneha Kulkarni");
            Loaded(app);
            Assert.IsType<IxteZo.Add_Today_Call>(app.Page);
            app.Tap("Joint Call (optional)");
            Loaded(app);
            Assert.IsType<IxteZo.select_employee_all>(app.Page);
            app.TapRow("Karan Shah");
            Loaded(app);
            // Both entries are found by their new text, which shows each picker page wrote its
            // choice back into the form.
            Assert.Equal("Sneha Kulkarni", app.Find<Entry>("Sneha Kulkarni").Text);
            Assert.Equal("Karan Shah", app.Find<Entry>("Joint Call (optional)").Text);
            app.Pick("Select Call Type", "Follow Up");
            SubmitCall(app, note);

            Assert.IsType<IxteZo.Add_call>(app.Page);
            Assert.Equal($"{schedule[0]}|{Today}|Follow Up|18.5204|73.8567|Yes|Karan Shah|1|Sneha Kulkarni|2",
                StoredCall(note));
            var calls = int.Parse(Server("SELECT count(*) FROM calls WHERE User_Id = '1' AND Call_Details_Date = @p1", Today));
            // The list on Add_call must hold exactly as many items as user 1 has calls today on
            // the server.
            Assert.Equal(calls, app.Ui(() => app.Find<ListView>().ItemsSource.Cast<object>().Count()));
            // The list shows the doctor's name in upper case, after a "Dr." prefix.
            Assert.Contains("Label: Dr. SNEHA KULKARNI", app.Text);
        }

        [Fact]
        public void Call_needs_a_doctor_and_a_description()
        {
            var app = SignIn("9988776655", "ffs123");
            Open(app, "Today's Schedule");
            TapStrip(app, "ADD CALL");
            // Submitting with no doctor selected: this check comes before the description check,
            // which needs a doctor and a call type to be set first.
            app.Tap("Submit");
            Assert.Equal("Please select a doctor", app.Alert);
            app.Answer();
            app.Tap("Select Doctor");
            Loaded(app);
            app.TapRow("Anil Mehta");
            Loaded(app);
            app.Pick("Select Call Type", "New Call");
            app.Tap("Submit");
            Assert.Equal("Description cannot be blank", app.Alert);
            app.Answer();
            Assert.IsType<IxteZo.Add_Today_Call>(app.Page);
        }

        [Fact]
        public void Call_without_a_location_fix_or_the_lab_goes_back_to_todays_schedule()
        {
            var note = "Call not made. " + Guid.NewGuid().ToString("N").Substring(0, 6);
            var app = SignIn("9988776655", "ffs123");
            Open(app, "Today's Schedule");
            // Fill rebuilds the form from the Add_call page, because every failed submit in this
            // test lands back on that page.
            void Fill()
            {
                TapStrip(app, "ADD CALL");
                app.Tap("Select Doctor");
                Loaded(app);
                app.TapRow("Anil Mehta");
                Loaded(app);
                app.Pick("Select Call Type", "New Call");
                Describe(app, note);
            }
            Fill();
            // "none" makes the app find no location fix for this tap.
            Environment.SetEnvironmentVariable("CALVATRO_POSITION", "none");
            try { app.Tap("Submit"); } finally { Environment.SetEnvironmentVariable("CALVATRO_POSITION", null); }
            Assert.Equal("Unable to get your location. Please enable location services and try again.", app.Alert);
            app.Answer();
            Loaded(app);
            Assert.IsType<IxteZo.Add_call>(app.Page);

            Fill();
            // This time a fix is available, but the post cannot reach the server; the result is
            // the same Add_call page, and no call is stored.
            app.LabDown(() => { app.Tap("Submit"); Assert.Equal("An error occured. Please try again later", app.Alert); });
            app.Answer();
            Loaded(app);
            Assert.IsType<IxteZo.Add_call>(app.Page);
            Assert.Null(StoredCall(note));
        }

        [Fact]
        public void Associate_logs_an_unscheduled_call()
        {
            var note = "Walk-in visit, asked for 3.5 kg of sample kits. " + Guid.NewGuid().ToString("N").Substring(0, 6);
            var app = SignIn("9988776655", "ffs123");
            Open(app, "Add Unscheduled Call");
            Assert.Equal("Unscheduled Call", app.Title);
            // The unscheduled list uses a different strip label than today's schedule.
            TapStrip(app, "ADD A CALL");
            Assert.IsType<IxteZo.Add_Other_Call>(app.Page);
            app.Tap("Select City");
            Loaded(app);
            app.TapRow("Mumbai");
            Loaded(app);
            app.Tap("Select Doctor");
            Loaded(app);
            // The unscheduled flow uses its own doctor and joint-associate picker pages, and its
            // doctor list is filtered by the city chosen on the form.
            Assert.IsType<IxteZo.select_doc2>(app.Page);
            Assert.DoesNotContain("Label: Anil Mehta", app.Text);   // a Pune doctor
            app.TapRow("Farah Khan");
            Loaded(app);
            app.Tap("Joint Call (optional)");
            Loaded(app);
            Assert.IsType<IxteZo.select_employee_all2>(app.Page);
            app.TapRow("Nikhil Desai");
            Loaded(app);
            // The city and doctor entries are found by their filled-in text, as in the scheduled
            // call test.
            Assert.Equal("Mumbai", app.Find<Entry>("Mumbai").Text);
            Assert.Equal("Farah Khan", app.Find<Entry>("Farah Khan").Text);
            Assert.Equal("Nikhil Desai", app.Find<Entry>("Joint Call (optional)").Text);
            app.Pick("Select Call Type", "New Call");
            SubmitCall(app, note);

            Assert.IsType<IxteZo.Add_call_Outside>(app.Page);
            // Expected row: Schedule_Id 0 for a call outside any schedule, Joint Yes with the
            // joint associate's name, city id 2, and doctor id 4.
            Assert.Equal($"0|{Today}|New Call|18.5204|73.8567|Yes|Nikhil Desai|2|Farah Khan|4",
                StoredCall(note));
            // The list on this page counts only today's calls with Schedule_Id 0.
            var calls = int.Parse(Server("SELECT count(*) FROM calls WHERE User_Id = '1' AND Call_Details_Date = @p1 AND Schedule_Id = '0'", Today));
            Assert.Equal(calls, app.Ui(() => app.Find<ListView>().ItemsSource.Cast<object>().Count()));
            Assert.Matches("Label: Dr. FARAH KHAN\\n.*Label: Mumbai", app.Text);
        }

        [Fact]
        public void Unscheduled_calls_page_and_form_come_back_when_the_lab_or_a_location_fix_fails()
        {
            var note = "Call not sent. " + Guid.NewGuid().ToString("N").Substring(0, 6);
            var app = SignIn("9988776655", "ffs123");
            // the day's calls cannot load: its alert, then the page with its ADD A CALL strip
            app.LabDown(() => { Open(app, "Add Unscheduled Call"); Assert.Equal("Please try after some time", app.Alert); });
            // The alert is answered after the flag is removed, and the page still opens with its
            // strip, so Fill can start from it.
            app.Answer();
            Assert.Equal("Unscheduled Call", app.Title);
            void Fill()
            {
                TapStrip(app, "ADD A CALL");
                app.Tap("Select City");
                Loaded(app);
                app.TapRow("Mumbai");
                Loaded(app);
                app.Tap("Select Doctor");
                Loaded(app);
                app.TapRow("Farah Khan");
                Loaded(app);
                app.Pick("Select Call Type", "Follow Up");
                Describe(app, note);
            }
            Fill();
            Environment.SetEnvironmentVariable("CALVATRO_POSITION", "none");
            try { app.Tap("Submit"); } finally { Environment.SetEnvironmentVariable("CALVATRO_POSITION", null); }
            Assert.Equal("Unable to get your location. Please enable location services and try again.", app.Alert);
            app.Answer();
            Loaded(app);
            // After a failed location fix the app returns to the unscheduled list page, so the
            // form must be filled again.
            Assert.IsType<IxteZo.Add_call_Outside>(app.Page);

            // the post cannot reach the lab: its alert, then the form as it was
            Fill();
            // Unlike the scheduled call, a failed post here leaves the Add Call form open with the
            // doctor and description still filled in.
            app.LabDown(() => { app.Tap("Submit"); Assert.Equal("An error occured. Please try again later", app.Alert); });
            app.Answer();
            Assert.Equal("Add Call", app.Title);
            Assert.Equal("Farah Khan", app.Find<Entry>("Farah Khan").Text);
            Assert.Equal(note, app.Find<Editor>().Text);
            Assert.Null(StoredCall(note));
        }

        [Fact]
        public void Associate_adds_a_city_that_is_then_offered_for_schedules()
        {
            // The random suffix gives each run a new city name, so the server lookup below finds
            // this run's row.
            var city = "Wai " + Guid.NewGuid().ToString("N").Substring(0, 6);
            var app = SignIn("9988776655", "ffs123");
            app.Menu("Add City");
            Assert.IsType<IxteZo.Add_City>(app.Page);
            app.Type("Enter New City", city);
            app.Tap("Submit");
            Assert.Equal("City Added Successfully", app.Alert);
            app.Answer();
            // After a successful add, the app goes back to Home.
            Assert.IsType<IxteZo.Home>(app.Page);
            // Created_By holds the id of the user who added the city, here user 1.
            Assert.Equal("1", Server("SELECT Created_By FROM ffs_cities WHERE City = @p1", city));

            Open(app, "Add New Schedule");
            app.Tap("Select City");
            Loaded(app);
            // The new city must appear in the schedule's city list; picking it fills the city
            // entry.
            app.TapRow(city);
            Loaded(app);
            Assert.Equal(city, app.Find<Entry>("Select City").Text);
        }

        [Fact]
        public void Add_city_refuses_a_blank_city()
        {
            var app = SignIn("9988776655", "ffs123");
            app.Menu("Add City");
            // The blank check runs before any post; the page stays on Add_City.
            app.Tap("Submit");
            Assert.Equal("Please enter a City", app.Alert);
            app.Answer();
            Assert.IsType<IxteZo.Add_City>(app.Page);
        }

        [Fact]
        public void Add_city_reports_a_post_that_cannot_reach_the_lab()
        {
            var city = "Wai " + Guid.NewGuid().ToString("N").Substring(0, 6);
            var app = SignIn("9988776655", "ffs123");
            app.Menu("Add City");
            app.Type("Enter New City", city);
            // A failed post still returns to Home after the alert, and the server has no row for
            // the city.
            app.LabDown(() => { app.Tap("Submit"); Assert.Equal("An error occured. Please try again later", app.Alert); });
            app.Answer();
            Assert.IsType<IxteZo.Home>(app.Page);
            Assert.Null(Server("SELECT Id FROM ffs_cities WHERE City = @p1", city));
        }

        [Fact]
        public void Home_rows_open_the_doctor_and_leave_web_forms()
        {
            var app = SignIn("9988776655", "ffs123");
            Environment.SetEnvironmentVariable("CALVATRO_POSITION", Position);
            // The position must be set while the row opens, because it goes into the long and lat
            // parameters of the web form's URL.
            try { Open(app, "Add New Doctor/Client"); } finally { Environment.SetEnvironmentVariable("CALVATRO_POSITION", null); }
            Assert.Equal("Add Doctor/Client", app.Title);
            Assert.Equal("https://fieldforms.example/app/ffsdoc.aspx?usrname=Meera Joshi&usrid=1&usremail=meera.joshi@northwind.example&usrmob=9988776655&long=73.8567&lat=18.5204",
                ((UrlWebViewSource)app.Find<WebView>().Source).Url);
            // Taps the Home control to go back to the home list before opening the leave form.
            app.Tap("Home");
            Open(app, "Apply for Leave");
            Assert.Equal("Apply For Leave", app.Title);
            Assert.Equal("https://leave-portal.example/app/leave.aspx?Uname=Meera Joshi&id=1&useremail=meera.joshi@northwind.example",
                ((UrlWebViewSource)app.Find<WebView>().Source).Url);
        }

        [Fact]
        public void Add_doctor_without_a_location_fix_stays_home()
        {
            var app = SignIn("9988776655", "ffs123");
            Environment.SetEnvironmentVariable("CALVATRO_POSITION", "none");
            // TapRow is used instead of Open, because the page does not change; only an alert
            // appears.
            try { app.TapRow("Add New Doctor/Client"); } finally { Environment.SetEnvironmentVariable("CALVATRO_POSITION", null); }
            Assert.Equal("Unable to get your location. Please enable location services and try again.", app.Alert);
            app.Answer();
            Assert.IsType<IxteZo.Home>(app.Page);
            var list = app.Find<ListView>();
            // The selection must be cleared: a row left selected would not raise ItemSelected when
            // the same row is tapped again.
            Assert.Null(app.Ui(() => list.SelectedItem));
        }

        [Fact]
        public void Logout_cancel_returns_home_and_confirm_drops_the_local_tables()
        {
            var app = SignIn("9988776655", "ffs123");
            app.Menu("Logout");
            Assert.IsType<IxteZo.Logout>(app.Page);
            // Cancel on the Logout page goes back to Home, and nothing is cleared.
            app.Tap("Cancel");
            Assert.IsType<IxteZo.Home>(app.Page);

            app.Menu("Logout");
            app.Tap("Confirm Log Out");
            // After the confirm, the sign-in page shows, and a restart with kept data opens that
            // page too, not the associate home.
            Assert.IsType<Ivy.Sign_In>(app.Page);
            Assert.StartsWith("1~", AppHarness.Db.db_data_reader_with_column("Polo.db3", "Select * from tb_local_user_ffs"));
            Assert.IsType<Ivy.Sign_In>(AppHarness.Start(keepData: true).Page);
        }
    }
}
