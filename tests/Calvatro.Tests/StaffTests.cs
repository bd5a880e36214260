/*
 * Covers the staff side of the app. Technicians and centres sign in through SignIn, then the tests
 * drive allocation, date changes, sample collection, billing, cancellation, new collections,
 * browsing and log out screen by screen through AppHarness. After each step they read the lab
 * server's database through Lab, a read-only scalar query, and the phone's local tables through
 * Local, asserting on the exact values written. Network-failure tests wrap one tap or start in
 * app.LabDown. They then check the alert, the page left open, and that the server kept no change.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Microsoft.Data.Sqlite;
using Xamarin.Forms;
using Xunit;

namespace Calvatro.Tests
{
    /// <summary>Issue 7: the staff jobs (Polo) - sign-in, allocation, date change, collection, billing with the lab,
    /// cancellation, new collection, test/package lists, log out. Orders NW1101..NW1106 are seeded for these tests.</summary>
    public class StaffTests
    {
        // ---- the jobs ----

        [Fact]
        public void Technician_and_centre_sign_in_to_their_own_menus()
        {
            // A technician lands on the staff home with the Alloted Collections row, and the local
            // tech table stores the signed-in staff row.
            var app = SignIn("Phlebotomist", "9123456780", "tech123");
            Assert.IsType<Polo.Technician_Home>(app.Page);
            app.Find<Label>("Alloted Collections");
            Assert.Contains("1#C#Ravi Kumar#C#T#C#9123456780#C#1#C#1#C#PNQ01#C#Pune #C#", Local("tb_local_user_Tech"));

            // A centre lands on the same home type but with a different menu, without Alloted
            // Collections.
            app = SignIn("Center", "pune.central@northwind.example", "centre123");
            Assert.IsType<Polo.Technician_Home>(app.Page);
            app.Find<Label>("Allocate Technician");
            Assert.DoesNotContain("Alloted Collections", app.Text);
            Assert.Contains("1#C#Northwind Diagnostics Pune Central#C#C#C#null#C#1#C#1#C#PNQ01#C#nocity #C#", Local("tb_local_user_Tech"));
        }

        [Fact]
        public void Staff_sign_in_refuses_a_blank_password_and_wrong_credentials()
        {
            var app = AppHarness.Start();
            app.Tap("If you are a Northwind Associate, Click Here");
            app.Pick(null, "Phlebotomist");
            app.Type("Your Registered Mobile", "9123456780");
            // With the password field still empty, LOG IN stops at the blank-password check.
            app.Tap("LOG IN");
            Assert.Equal("Password cannot be blank", app.Alert);
            app.Answer();
            app.Type("Password", "wrong");
            app.Tap("LOG IN");
            Assert.Equal("Incorrect Credentials. Please try again.", app.Alert);
            app.Answer();
            Assert.IsType<Ivy.Sign_In>(app.Page);
            Assert.StartsWith("1~", AppHarness.Db.db_data_reader_with_column("Polo.db3", "Select * from tb_local_user_Tech"));
        }

        [Fact]
        public void Staff_sign_in_sends_a_password_whole_and_reports_a_lost_network()
        {
            var app = AppHarness.Start();
            // Runs once per role. The centre types an email where the technician types a mobile.
            foreach (var (role, user) in new[] { ("Phlebotomist", "9123456780"), ("Center", "pune.central@northwind.example") })
            {
                // a slash typed in a password is part of the password, not of the request's path
                app.Tap("If you are a Northwind Associate, Click Here");
                app.Pick(null, role);
                app.Type(role == "Center" ? "Enter center email" : "Your Registered Mobile", user);
                app.Type("Password", "tech/123");
                app.Tap("LOG IN");
                Assert.Equal("Incorrect Credentials. Please try again.", app.Alert);
                app.Answer();
                app.Tap("If you are a Northwind Associate, Click Here");
                app.Pick(null, role);
                app.Type(role == "Center" ? "Enter center email" : "Your Registered Mobile", user);
                app.Type("Password", role == "Center" ? "centre123" : "tech123");
                // The right password under LabDown gives Internet Error and leaves the sign-in
                // page open.
                app.LabDown(() => app.Tap("LOG IN"));
                Assert.Equal("Internet Error", app.AlertTitle);
                app.Answer();
                Assert.IsType<Ivy.Sign_In>(app.Page);
            }
            // After both roles fail, the local tech table is checked as in the other failed
            // sign-ins.
            Assert.StartsWith("1~", AppHarness.Db.db_data_reader_with_column("Polo.db3", "Select * from tb_local_user_Tech"));
        }

        [Fact]
        public void Centre_allocates_a_technician_to_an_order()
        {
            var app = SignIn("Center", "pune.central@northwind.example", "centre123");
            app.TapRow("Allocate Technician");
            app.TapRow("Ms. Kavya Iyer");
            Assert.IsType<Polo.Technician_Center_User_Detail>(app.Page);
            app.Find<Label>("Lipid Profile");
            app.Find<Label>("House 101, Baner Road, Pune 411045");
            // Allocation starts by tapping the box around the label, then a technician row.
            TapBox(app, "ACCEPT AND ALLOCATE");
            app.TapRow("Sunil Patil");
            Assert.Equal("Technician Alloted Successfully. \n", app.Alert);
            app.Answer();
            Assert.IsType<Polo.Technician_Home>(app.Page);
            // Lab's SQL concatenates columns with ||, so one scalar carries status, technician id
            // and address.
            Assert.Equal("Approved|2|House 101, Baner Road, Pune 411045", Lab("SELECT Allocate_Status || '|' || Technician || '|' || Collection_Address FROM orders WHERE Order_Id = 'NW1101'"));
            // ORDER BY Id DESC makes the scalar come from the newest payment row for the order.
            Assert.Equal("COD|0|Pending|C|1", Lab("SELECT Mode || '|' || Payment_Amount || '|' || Status || '|' || Temp || '|' || Modify_By FROM payments WHERE Order_Id = 'NW1101' ORDER BY Id DESC"));
        }

        [Fact]
        public void Allocation_list_reports_a_lost_network()
        {
            var app = SignIn("Center", "pune.central@northwind.example", "centre123");
            app.LabDown(() => app.TapRow("Allocate Technician"));
            Assert.Equal("Internet Error", app.AlertTitle);
            app.Answer();
            Assert.IsType<Polo.Technician_Allocation>(app.Page);
            Assert.Equal("My Collections", app.Title);
        }

        [Fact]
        public void Centre_requests_a_new_date_and_time()
        {
            var app = SignIn("Center", "pune.central@northwind.example", "centre123");
            app.TapRow("Allocate Technician");
            app.TapRow("Mr. Farhan Ali");
            TapBox(app, "MODIFICATION REQUEST");
            Assert.IsType<Polo.Technician_Change_Date>(app.Page);
            // The date is set three days ahead. 16:30 comes back as 04:30 PM in the stored time.
            var day = DateTime.Today.AddDays(3);
            var date = app.Find<DatePicker>();
            var time = app.Find<TimePicker>();
            // The picker values are set directly on the UI side instead of opening the pickers.
            app.Ui(() => { date.Date = day; time.Time = new TimeSpan(16, 30, 0); });
            app.Tap("SUBMIT");
            Assert.Equal("Request For Modification Sent.", app.Alert);
            app.Answer();
            Assert.IsType<Polo.Technician_Home>(app.Page);
            // The order's date is stored as yyyy-MM-dd.
            Assert.Equal("Modify|" + day.ToString("yyyy-MM-dd") + "|04:30 PM", Lab("SELECT Allocate_Status || '|' || Date || '|' || Time FROM orders WHERE Order_Id = 'NW1102'"));
        }

        [Fact]
        public void Centre_allocation_and_date_change_survive_a_lost_network()
        {
            var app = SignIn("Center", "pune.central@northwind.example", "centre123");
            app.TapRow("Allocate Technician");
            app.TapRow("Ms. Asha Rao");
            TapBox(app, "ACCEPT AND ALLOCATE");
            // The failed allocation keeps the technician search page open with its list.
            app.LabDown(() => app.TapRow("Sunil Patil"));
            Assert.Equal("Please try after some time", app.Alert);
            app.Answer();
            Assert.Equal("Search Technician", app.Title);
            app.Find<Label>("Sunil Patil");
            app.Ui(() => { app.Page.Navigation.PopAsync(); });  // the navigation bar's back arrow
            // Back on the order page, the date-change path is tried with the lab down too.
            TapBox(app, "MODIFICATION REQUEST");
            app.LabDown(() => app.Tap("SUBMIT"));
            Assert.Equal("Please try after some time", app.Alert);
            app.Answer();
            Assert.Equal("Select New Date & Time", app.Title);
            app.Find<DatePicker>();
            Assert.Equal("Pending|", Lab("SELECT Allocate_Status || '|' || Technician FROM orders WHERE Order_Id = 'NW1001'"));
        }

        [Fact]
        public void Technician_collects_samples_with_added_tests_and_chosen_package_tests()
        {
            // OpenPatient leaves the app on the patient's form for this order.
            var app = OpenPatient("NW1103", "Meena Pillai");
            app.Tap("Add Tests");
            Toggle(app, "Calcium");
            app.Tap("Proceed");
            app.Find<Label>("Calcium");
            app.TapRow("Diabetes Care");
            Assert.IsType<Polo.SNR_List>(app.Page);
            Toggle(app, "HbA1c");
            app.Tap("Proceed");
            var total = app.Find<Label>("Total Payable");
            // The amount is the second child of the StackLayout holding the Total Payable label.
            Assert.Equal("1549", app.Ui(() => ((Label)((StackLayout)total.Parent).Children[1]).Text));
            // The previous value is saved and restored in finally, so other tests see
            // CALVATRO_POSITION unchanged.
            var was = Environment.GetEnvironmentVariable("CALVATRO_POSITION");
            Environment.SetEnvironmentVariable("CALVATRO_POSITION", "18.5590,73.7868");  // the Geolocator stand-in's fix
            try { app.Tap("Proceed"); }
            finally { Environment.SetEnvironmentVariable("CALVATRO_POSITION", was); }
            Assert.IsType<Polo.Technician_Billing>(app.Page);
            app.Find<Entry>("Enter Barcode");
            // The coordinates read back as 18.559, the trailing zero dropped, and the order total
            // matches the 1549 shown.
            Assert.Equal("Pending|Approved|18.559|73.7868|1549", Lab("SELECT Status || '|' || Allocate_Status || '|' || LAT || '|' || LONG || '|' || Total_Amount FROM orders WHERE Order_Id = 'NW1103'"));
            // group_concat over a sorted subquery lists the P-marked items of this patient in name
            // order.
            Assert.Equal("Calcium,Complete Blood Count,Diabetes Care", Lab("SELECT group_concat(Temp) FROM (SELECT Temp FROM order_items WHERE Order_Id = 'NW1103' AND Patient_Name = 'Meena Pillai' AND Temp2 = 'P' ORDER BY Temp)"));
        }

        [Fact]
        public void Package_tests_of_a_collection_report_a_lost_network()
        {
            var app = OpenPatient("NW1103", "Meena Pillai");
            app.LabDown(() => app.TapRow("Diabetes Care"));
            Assert.Equal("Internet Error", app.AlertTitle);
            app.Answer();
            Assert.IsType<Polo.SNR_List>(app.Page);
            Assert.Equal("SNR List", app.Title);
            app.Find<Button>("Proceed");
        }

        [Fact]
        public void Tests_left_with_back_stay_off_and_a_list_the_lab_cannot_send_opens_empty()
        {
            var app = OpenPatient("NW1103", "Meena Pillai");
            // The dialog is waited for inside LabDown, because the list page opens before its data
            // arrives.
            app.LabDown(() => { app.Tap("Add Tests"); Assert.True(app.WaitFor(() => app.Screen.Dialogs.Count > 0), app.Text); });
            Assert.Equal("Internet Error", app.AlertTitle);
            app.Answer();
            Assert.IsType<Ivy.TestList>(app.Page);
            // No switch in the render means the list opened empty.
            Assert.DoesNotContain("Switch:", app.Text);
            app.Ui(() => { app.Page.Navigation.PopAsync(); });  // the navigation bar's back arrow
            app.Tap("Add Tests");
            Toggle(app, "Serum Iron");
            // This switch is turned on and then the page is left with back instead of Proceed.
            app.Ui(() => { app.Page.Navigation.PopAsync(); });
            Assert.IsType<Polo.Technician_User_Detail>(app.Page);
            app.Tap("Add Tests");
            var iron = app.Find<Label>("Serum Iron");
            // Walks up from the label to its ViewCell and reads that row's switch. It must be off
            // when the list is opened again.
            Assert.False(app.Ui(() => { Element e = iron; while (e is not ViewCell) e = e.Parent; return ((ViewCell)e).View.Descendants().OfType<Switch>().First().IsToggled; }));
        }

        [Fact]
        public void Collection_form_stops_at_its_first_failing_check()
        {
            var app = OpenPatient("NW1103", "Meena Pillai");
            // The checks run in order: name, then mobile, then email. Each alert names only the
            // first failing field.
            app.Type("Enter Name", "");
            app.Type("Enter Mobile", "98111");
            app.Tap("Proceed");
            Assert.Equal("Please Enter Name", app.Alert);
            app.Answer();
            app.Type("Enter Name", "Meena Pillai");
            app.Tap("Proceed");
            Assert.Equal("Please Enter 10-digit Number", app.Alert);
            app.Answer();
            app.Type("Enter Mobile", "9811100103");
            app.Type("Enter Email", "");
            // Add Tests runs the same checks and stops on the empty email.
            app.Tap("Add Tests");
            Assert.Equal("Please Enter email ID", app.Alert);
            app.Answer();
            Assert.IsType<Polo.Technician_User_Detail>(app.Page);
        }

        [Fact]
        public void Technician_bills_the_patient_and_registers_the_visit_with_the_lab()
        {
            var app = OpenPatient("NW1104", "Vikas Rane");
            app.Tap("Proceed");
            // Ticks modulo 100000000 leaves at most eight digits, so the barcode varies from run
            // to run.
            var barcode = "NWB" + DateTime.Now.Ticks % 100000000;
            app.Type("Enter Barcode", barcode);
            app.Tap("Submit");
            app.Find<Label>("Payment Due: 1000");
            app.TapRow("Cash");
            app.Type("Enter amount paid", "1000");
            app.Tap("Proceed");
            Assert.Equal("Order Placed Successfully.", app.Alert);
            app.Answer();
            Assert.IsType<Polo.Technician_Home>(app.Page);
            // The UHID the lab assigned to this barcode is read first, then expected in the
            // payment, registration and user rows.
            var uhid = Lab("SELECT UHID FROM lis_visits WHERE BarcodeNo = $p1", barcode);
            Assert.Equal("Vikas Rane|LT1,LT10|PNQ01|CASH:950", Lab("SELECT PName || '|' || TestIDs || '|' || CentreId || '|' || PaymentDetail FROM lis_visits WHERE BarcodeNo = $p1", barcode));
            Assert.Equal("1000|CASH|Complete|" + uhid, Lab("SELECT Payment_Amount || '|' || Mode || '|' || Status || '|' || Rec_Count FROM payments WHERE Order_Id = 'NW1104' ORDER BY Id DESC"));
            Assert.Equal(uhid, Lab("SELECT UHID FROM registrations WHERE Order_Id = 'NW1104' ORDER BY Id DESC"));
            Assert.Equal(uhid, Lab("SELECT Rec_Operation FROM users WHERE Name = 'Vikas Rane' AND Mobile = '9811100104'"));
            // Every item of the billed order carries the same Temp2 value.
            Assert.Equal("A", Lab("SELECT group_concat(DISTINCT Temp2) FROM order_items WHERE Order_Id = 'NW1104'"));
        }

        [Fact]
        public void Billing_asks_for_a_barcode_and_shows_the_lab_refusing_one_it_already_has()
        {
            var app = OpenPatient("NW1105", "Leela Menon");
            app.Tap("Proceed");
            app.Tap("Submit");
            Assert.Equal("Please Enter Barcode No.", app.Alert);
            app.Answer();
            // The lab side is expected to hold this barcode already, so billing with it fails.
            app.Type("Enter Barcode", "NWB0001");
            app.Tap("Submit");
            app.TapRow("Cash");
            app.Type("Enter amount paid", "750");
            app.Tap("Proceed");
            Assert.Equal("Fail: Barcode NWB0001 is already registered", app.Alert);
            app.Answer();
            Assert.IsType<Polo.Technician_Billing>(app.Page);
            app.Find<Entry>("Enter Barcode");
            // The registration's VisitID reads as the text "null", and no payment for this order
            // is marked Complete.
            Assert.Equal("null", Lab("SELECT VisitID FROM registrations WHERE Order_Id = 'NW1105' ORDER BY Id DESC"));
            Assert.Equal("0", Lab("SELECT count(*) FROM payments WHERE Order_Id = 'NW1105' AND Status = 'Complete'"));
        }

        [Fact]
        public void Technician_cancels_an_order_giving_a_reason()
        {
            var app = OpenPatient("NW1106", "Omkar Joshi");
            app.Tap("Cancel Order");
            Assert.IsType<Polo.CancelReason>(app.Page);
            app.Tap("Yes");
            app.Tap("Confirm");
            // Confirm with an empty reason is refused.
            Assert.Equal("Please Enter Reason", app.Alert);
            app.Answer();
            var reason = app.Find<Editor>();
            // The editor's text is set on the UI side rather than typed.
            app.Ui(() => reason.Text = "Patient is travelling");
            app.Tap("Confirm");
            Assert.Equal("Order Cancelled Successfully", app.Alert);
            app.Answer();
            Assert.IsType<Polo.Technician_Home>(app.Page);
            // Each group_concat of DISTINCT values is a single letter, so all items share one
            // Rec_State and one Temp2.
            Assert.Equal("D|A", Lab("SELECT group_concat(DISTINCT Rec_State) || '|' || group_concat(DISTINCT Temp2) FROM order_items WHERE Order_Id = 'NW1106'"));
            Assert.Equal("Patient is travelling|Omkar Joshi|9811100106", Lab("SELECT Reason || '|' || Total_Price || '|' || Disc_Price FROM order_cancels WHERE Order_Id = 'NW1106' ORDER BY Id DESC"));
        }

        [Fact]
        public void Technician_work_survives_a_lost_network_and_a_cancellation_keeps_the_order_date()
        {
            var app = SignIn("Phlebotomist", "9123456780", "tech123");
            // The lambda reassigns app to a new start that keeps data, so the app opens already
            // signed in while the lab is down.
            app.LabDown(() => app = AppHarness.Start(keepData: true));  // the next start, signed in
            Assert.Equal("Please try after some time. Make sure that you have active internet", app.Alert);
            app.Answer();
            Assert.IsType<Polo.Technician_Home>(app.Page);
            // Each list page still opens after the failure and must not be left on the Wait title.
            foreach (var (row, page) in new[] { ("Tests", typeof(Polo.TestDetailList)), ("Health Packages", typeof(Polo.PackageDetailList)), ("Alloted Collections", typeof(Polo.Technician_Collection)) })
            {
                app.LabDown(() => app.TapRow(row));
                Assert.Equal("Please try after some time", app.Alert);
                app.Answer();
                Assert.IsType(page, app.Page);
                Assert.NotEqual("Wait", app.Title);
                app.Ui(() => { app.Page.Navigation.PopAsync(); });
            }
            app.TapRow("Alloted Collections");
            app.TapRow("NW1002");
            app.TapRow("Rohan Mehta");
            // Proceed fails with the lab down and leaves the form open for the cancellation below.
            app.LabDown(() => app.Tap("Proceed"));
            Assert.Equal("Please try after some time", app.Alert);
            app.Answer();
            app.Find<Entry>("Enter Name");
            app.Tap("Cancel Order");
            app.Tap("Yes");
            var reason = app.Find<Editor>();
            app.Ui(() => reason.Text = "Moved to another city");
            app.LabDown(() => app.Tap("Confirm"));
            Assert.Equal("Please try after some time", app.Alert);
            app.Answer();
            // Confirm is tried again outside LabDown and succeeds.
            app.Tap("Confirm");
            Assert.Equal("Order Cancelled Successfully", app.Alert);
            app.Answer();
            // The order keeps its own date (the failed Proceed had written it day first).
            Assert.Equal(DateTime.Today.AddDays(1).ToString("yyyy-MM-dd") + "|D|A", Lab("SELECT Date || '|' || (SELECT group_concat(DISTINCT Rec_State) || '|' || " +
                "group_concat(DISTINCT Temp2) FROM order_items WHERE Order_Id = 'NW1002') FROM orders WHERE Order_Id = 'NW1002'"));
        }

        [Fact]
        public void Technician_creates_a_new_collection_and_reaches_billing()
        {
            var app = SignIn("Phlebotomist", "9123456780", "tech123");
            app.TapRow("Add New Collection");
            app.Type("Enter Name", "Nisha Kale");
            app.Pick("Title", "Ms.");
            app.Type("Age", "27");
            app.Pick("Gender", "Female");
            app.Type("Enter Mobile", "9811100107");
            app.Type("Enter Email", "nisha.kale@example.com");
            app.Tap("Add Tests");
            // A new collection uses its own test and package pages, not the ones an allotted order
            // opens.
            Assert.IsType<Ivy.TestListAdd>(app.Page);
            Toggle(app, "Calcium");
            app.Tap("Proceed");
            app.Tap("Add Packages");
            Assert.IsType<Ivy.PackageListAdd>(app.Page);
            Toggle(app, "Diabetes Care");
            app.Tap("Proceed");
            app.TapRow("Diabetes Care");
            Assert.IsType<Polo.SNR_List1>(app.Page);
            Toggle(app, "HbA1c");
            app.Tap("Proceed");
            // The second Proceed leaves the form for billing.
            app.Tap("Proceed");
            Assert.IsType<Polo.Technician_Billing>(app.Page);
            // max(Id) picks the newest order made for this patient name by technician 1.
            var id = Lab("SELECT max(Id) FROM orders WHERE Temp = 'Nisha Kale' AND Technician = '1'");
            // 1249 less the package's 999 leaves 250 for the added test.
            Assert.Equal("TechApp|Complete|Approved|H|1|1249", Lab("SELECT Origin || '|' || Status || '|' || Allocate_Status || '|' || Collection_Type || '|' || Center_Id || '|' || Total_Amount FROM orders WHERE Id = $p1", id));
            Assert.Equal("Calcium,Diabetes Care", Lab("SELECT group_concat(Temp) FROM (SELECT Temp FROM order_items WHERE Order_Id = (SELECT Order_Id FROM orders WHERE Id = $p1) ORDER BY Temp)", id));
            app.Type("Enter Barcode", "NWB" + DateTime.Now.Ticks % 100000000);
            app.Tap("Submit");
            app.Find<Label>("Nisha Kale");
            app.Find<Label>("Payment Due: 1249");
        }

        [Fact]
        public void Package_tests_of_a_new_collection_report_a_lost_network()
        {
            // The form is filled by NewCollection and no test is added before the package.
            var app = NewCollection("Nisha Kale", "9811100107");
            app.Tap("Add Packages");
            Toggle(app, "Diabetes Care");
            app.Tap("Proceed");
            app.LabDown(() => app.TapRow("Diabetes Care"));
            Assert.Equal("Internet Error", app.AlertTitle);
            app.Answer();
            Assert.IsType<Polo.SNR_List1>(app.Page);
            Assert.Equal("SNR List", app.Title);
            app.Find<Button>("Proceed");
        }

        [Fact]
        public void New_collection_checks_the_form_before_a_package_and_comes_back_from_billing()
        {
            var app = NewCollection("Arjun Desai", "9811100108");
            app.Tap("Add Packages");
            Toggle(app, "Diabetes Care");
            app.Tap("Proceed");
            app.Type("Enter Email", "");
            // Tapping the package row checks the form first, so the empty email stops there.
            app.TapRow("Diabetes Care");
            Assert.Equal("Please Enter email ID", app.Alert);
            app.Answer();
            Assert.IsType<Polo.Technician_User_Detail_Add>(app.Page);
            app.Type("Enter Email", "arjun@example.com");
            // The Proceed under LabDown fails and, as the count below shows, creates no order.
            app.LabDown(() => app.Tap("Proceed"));
            Assert.Equal("Please try after some time", app.Alert);
            app.Answer();
            Assert.Equal("0", Lab("SELECT count(*) FROM orders WHERE Temp = 'Arjun Desai'"));
            app.Tap("Proceed");
            Assert.IsType<Polo.Technician_Billing>(app.Page);
            // Back from billing returns to the patient form.
            app.Ui(() => { app.Page.Navigation.PopAsync(); });
            Assert.Equal("User Details", app.Title);
            app.Find<Entry>("Enter Name");
        }

        [Fact]
        public void Billing_survives_a_lost_network_and_takes_an_amount_with_paise()
        {
            var app = NewCollection("Farida Shaikh", "9811100109");
            app.Tap("Add Tests");
            Toggle(app, "Calcium");
            app.Tap("Proceed");
            app.Tap("Proceed");
            var barcode = "NWB" + DateTime.Now.Ticks % 100000000;
            app.Type("Enter Barcode", barcode);
            app.Tap("Submit");
            app.TapRow("Cash");
            // An amount with paise is kept as typed: the payment row below reads 150.50.
            app.Type("Enter amount paid", "150.50");
            app.LabDown(() => app.Tap("Proceed"));
            Assert.Equal("Please try after some time", app.Alert);
            app.Answer();
            app.Find<Entry>("Enter amount paid");
            app.Tap("Proceed");
            Assert.Equal("Order Placed Successfully.", app.Alert);
            app.Answer();
            var order = Lab("SELECT Order_Id FROM orders WHERE Temp = 'Farida Shaikh'");
            Assert.Equal("150.50|CASH|Pending", Lab("SELECT Payment_Amount || '|' || Mode || '|' || Status FROM payments WHERE Order_Id = $p1 ORDER BY Id DESC", order));
            // The lab visit records the test's price, CASH:250, not the amount typed.
            Assert.Equal("CASH:250", Lab("SELECT PaymentDetail FROM lis_visits WHERE BarcodeNo = $p1", barcode));
        }

        /// <summary>Technician 1 starts a new collection and fills the patient's form.</summary>
        static AppHarness NewCollection(string name, string mobile)
        {
            // Starts as technician 1 and leaves the app on the filled form, ready for Add Tests or
            // Add Packages.
            var app = SignIn("Phlebotomist", "9123456780", "tech123");
            app.TapRow("Add New Collection");
            app.Type("Enter Name", name);
            app.Pick("Title", "Mrs.");
            app.Type("Age", "41");
            app.Pick("Gender", "Female");
            app.Type("Enter Mobile", mobile);
            // The email is the first word of the name in lower case at example.com.
            app.Type("Enter Email", name.Split(' ')[0].ToLower() + "@example.com");
            return app;
        }

        [Fact]
        public void Staff_browse_the_tests_and_packages_of_the_centre_city()
        {
            var app = SignIn("Phlebotomist", "9123456780", "tech123");
            app.TapRow("Tests");
            Assert.IsType<Polo.TestDetailList>(app.Page);
            app.Find<Label>("Complete Blood Count");
            app.Type("Search Test", "vita");
            app.Find<Label>("Vitamin B12");
            app.Find<Label>("Vitamin D (25-OH)");
            Assert.DoesNotContain("Complete Blood Count", app.Text);
            app.Ui(() => { app.Page.Navigation.PopAsync(); });  // the navigation bar's back arrow
            app.TapRow("Health Packages");
            Assert.IsType<Polo.PackageDetailList>(app.Page);
            app.Find<Label>("Full Body Checkup");
            app.Find<Label>("Diabetes Care");
        }

        [Fact]
        public void Log_out_drops_the_local_tables_and_cancel_goes_home()
        {
            var app = SignIn("Phlebotomist", "9123456780", "tech123");
            // The first toolbar item opens the log-out page.
            app.Tap(app.Ui(() => app.Page.ToolbarItems[0]));
            Assert.IsType<Ivy.Tech_Logout>(app.Page);
            app.Tap("Cancel");
            Assert.IsType<Polo.Technician_Home>(app.Page);
            app.Tap(app.Ui(() => app.Page.ToolbarItems[0]));
            app.Tap("Confirm Log Out");
            Assert.IsType<Ivy.Sign_In>(app.Page);
            // After log out the local tech table starts as in the failed sign-ins.
            Assert.StartsWith("1~", AppHarness.Db.db_data_reader_with_column("Polo.db3", "Select * from tb_local_user_Tech"));
        }

        // ---- helpers ----

        static AppHarness SignIn(string role, string user, string password)
        {
            var app = AppHarness.Start();
            app.Tap("If you are a Northwind Associate, Click Here");
            app.Pick(null, role);
            // A centre signs in with the email field, a technician with the mobile field.
            app.Type(role == "Center" ? "Enter center email" : "Your Registered Mobile", user);
            app.Type("Password", password);
            app.Tap("LOG IN");
            // Returns right after LOG IN. Callers go on tapping rows of whatever page opens.
            return app;
        }

        /// <summary>Technician 1 opens the order among his allotted collections, then the patient's form.</summary>
        static AppHarness OpenPatient(string orderId, string patient)
        {
            var app = SignIn("Phlebotomist", "9123456780", "tech123");
            app.TapRow("Alloted Collections");
            app.TapRow(orderId);
            app.TapRow(patient);
            Assert.IsType<Polo.Technician_User_Detail>(app.Page);
            return app;
        }

        /// <summary>Taps the tappable box around a label (the page puts the gesture on the label's layout).</summary>
        static void TapBox(AppHarness app, string text)
        {
            var label = app.Find<Label>(text);
            // The label's parent is fetched on the UI side and tapped, because the gesture is on
            // the layout.
            app.Tap(app.Ui(() => label.Parent));
        }

        /// <summary>Switches on (taps, unless already on) the switch in the list row showing that text.</summary>
        static void Toggle(AppHarness app, string row)
        {
            var label = app.Find<Label>(row);
            var sw = app.Ui(() =>
            {
                Element e = label;
                while (e is not ViewCell) e = e.Parent;
                return ((ViewCell)e).View.Descendants().OfType<Switch>().First();
            });
            // Taps only when the switch is off, so a call never turns an on switch off.
            if (!app.Ui(() => sw.IsToggled)) app.Tap(sw);
        }

        /// <summary>
        /// Dumps the whole local table with its column header in the reader's ~R~ and #C# form.
        /// </summary>
        static string Local(string table) => AppHarness.Db.db_data_reader_with_column("Polo.db3", "Select * from " + table);

        /// <summary>First value of a read-only query on the lab server's store.</summary>
        static string Lab(string sql, params string[] args)
        {
            using var db = new SqliteConnection("Data Source=" + LabDb() + ";Mode=ReadOnly");
            db.Open();
            var c = db.CreateCommand();
            c.CommandText = sql;
            // Parameters are named $p1, $p2 here where Server uses @p1. The callers' SQL in this
            // class uses the $ form.
            for (int i = 0; i < args.Length; i++) c.Parameters.AddWithValue("$p" + (i + 1), args[i]);
            // ExecuteScalar gives the first column of the first row. Convert.ToString turns both a
            // missing row and a database NULL into an empty string.
            return Convert.ToString(c.ExecuteScalar());
        }

        /// <summary>
        /// Built from this source file's folder and made absolute, so the path doesn't depend on
        /// the working directory.
        /// </summary>
        static string LabDb([CallerFilePath] string here = "") =>
            Path.GetFullPath(Path.Combine(Path.GetDirectoryName(here), "..", "..", "stubs", "Server", ".run", "lab.db"));
    }
}
