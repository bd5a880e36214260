/*
 * Drives the app through the cart, checkout, collection and payment screens as one seeded patient,
 * and checks both what the screens show and the rows left in the server database. SignedIn and
 * CartWith build each test's starting state. InRow and Totals read the live view tree and the
 * harness's text dump. BookForSelf and HomeCollection step from the cart to the Summary page in
 * the order the app requires: cart, Book_Me, Collection, Summary. Several tests wrap a single tap
 * in LabDown to see how that step reports an outage and whether it can be repeated afterwards.
 */
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xunit;
using static Calvatro.Tests.SignInTests;

namespace Calvatro.Tests
{
    /// <summary>Issue 6: cart, checkout and payment, as H6's own seeded patient (9876543266, coupon CARE15).</summary>
    public class Patient2CartTests
    {
        /// <summary>Signs in as H6's patient and picks Pune (which empties the cart): the member home.</summary>
        internal static AppHarness SignedIn()
        {
            var app = AppHarness.Start();
            app.Type("Your Registered Mobile", "9876543266");
            app.Type("Password", "vikram123");
            app.Tap("LOG IN");
            app.TapRow("Pune");
            // The Home type check confirms that both the sign-in and the city pick went through
            // before any test builds on this state.
            Assert.IsType<Ivy.Home>(app.Page);
            return app;
        }

        /// <summary>Signed in, adds the named tests on Book a Test and opens the cart by that page's cart footer.</summary>
        internal static AppHarness CartWith(params string[] tests)
        {
            var app = SignedIn();
            // The tests are added from the Book a Test list, so every name passed in must be a row
            // label on that page.
            app.TapRow("Book a Test");
            foreach (var t in tests)
            {
                // InRow limits the search to the row showing the test's name, so the tap adds that
                // test and not whichever add button comes first on the page.
                app.Tap(InRow(app, t, v => v is Button));
                app.WaitFor(() => app.Screen.Dialogs.Count > 0);   // the reply's body may still be read when the taps settle
                // Each add must raise its own confirmation. Answering it clears the dialog list,
                // so the next WaitFor waits for a fresh dialog rather than the previous one.
                Assert.Equal("Added To Cart", app.Alert);
                app.Answer();
            }
            var rs = app.Find<Label>("Rs");
            // The footer's "Rs" label is not tappable itself, so the walk climbs parents until it
            // reaches a view that carries a gesture recognizer, and taps that view. The walk runs
            // inside Ui because it reads the live element tree.
            app.Tap(app.Ui(() => { Element e = rs; while (!(e is View v && v.GestureRecognizers.Count > 0)) e = e.Parent; return e; }));
            Assert.IsType<Ivy.Cart>(app.Page);
            return app;
        }

        /// <summary>The first view matching in the list row that shows that label.</summary>
        static View InRow(AppHarness app, string label, System.Func<View, bool> match)
        {
            // The label is found first; its ViewCell ancestor then bounds the search, so a match
            // cannot come from a neighbouring row.
            var l = app.Find<Label>(label);
            return app.Ui(() =>
            {
                Element e = l;
                while (e is not ViewCell) e = e.Parent;
                // The search is depth-first and preorder: a view is tested before its children,
                // and only Layout<View> containers are descended, so the first match in layout
                // order wins. For a row holding a label and a Remove button, the predicate "is
                // Button" returns that button.
                View Find(View v) => match(v) ? v : (v as Layout<View>)?.Children.Select(Find).FirstOrDefault(x => x != null);
                return Find(((ViewCell)e).View);
            });
        }

        /// <summary>
        /// In the text dump, each caption line ending in "Label: SUB TOTAL", "Label: DISCOUNT" or
        /// "Label: TOTAL" is followed by the line holding its value. The method takes that value
        /// and joins the three with spaces; items of 1500 and 650 with no coupon give "2150 0
        /// 2150".
        /// </summary>
        static string Totals(AppHarness app) => string.Join(" ", new[] { "SUB TOTAL", "DISCOUNT", "TOTAL" }.Select(n =>
        {
            var t = app.Text.Split('\n');
            var i = System.Array.FindIndex(t, x => x.EndsWith("Label: " + n));
            return t[i + 1].Split("Label: ")[1];
        }));

        /// <summary>Checkout as the signed-in patient (Booking for Self) up to the Collection page.</summary>
        static void BookForSelf(AppHarness app, bool checkName = false)
        {
            app.Tap("CHECKOUT");
            Assert.IsType<Ivy.Book_Me>(app.Page);
            // With checkName, the empty form is submitted first so the name check fires before
            // anything is filled in.
            if (checkName)
            {
                app.Tap("Proceed");
                Assert.Equal("Please Enter Name", app.Alert);
                app.Answer();
            }
            // Turning on the booking-for-self switch fills the form from the signed-in profile,
            // which the name check on the next line confirms.
            app.Tap(app.Find<Switch>());
            Assert.Equal("Vikram Nair", app.Find<Entry>("Name").Text);
            app.Tap("Proceed");
            Assert.IsType<Ivy.Collection>(app.Page);
        }

        static void HomeCollection(AppHarness app)
        {
            // Picking home collection brings up the address fields. All four are filled because
            // SUBMIT refuses a home collection without an address.
            app.Pick("Select Collection Type", "Home Collection");
            app.Type("Address", "Flat 9"); app.Type("Street", "Baner Road"); app.Type("Locality", "Baner"); app.Type("Pincode", "411045");
            app.Tap("SUBMIT");
            Assert.IsType<Ivy.Summary>(app.Page);
        }

        [Fact]
        public void Cart_lists_removes_and_takes_a_coupon_off_again()
        {
            var app = CartWith("Vitamin D (25-OH)", "Lipid Profile");
            Assert.Contains("Rs 1500/-", app.Text);
            // 1500 + 650 = 2150 for the sub total, and with no coupon the discount is 0 and the
            // total equals the sub total.
            Assert.Equal("2150 0 2150", Totals(app));

            app.Tap(InRow(app, "Vitamin D (25-OH)", v => v is Button b && b.Text == "Remove"));
            Assert.DoesNotContain("Vitamin D", app.Text);
            // Removal deletes the server's cart row as well as the list row; the count is read
            // straight from the database.
            Assert.Equal("0", Server("SELECT count(*) FROM cart WHERE User_Mob = '9876543266' AND Item_Id = '436'"));
            Assert.Equal("650 0 650", Totals(app));

            app.Type("Have a Coupon ?", "CARE15");
            app.Tap("Apply");
            Assert.Null(app.Alert);
            Assert.Equal("650 98 552", Totals(app));   // 15% of 650, rounded
            // Once a coupon is applied, its entry is disabled, so no second code can be entered on
            // top of it.
            Assert.False(app.Find<Entry>("CARE15").IsEnabled);

            // Cancel takes the coupon off again: the discount returns to 0, the entry is
            // re-enabled and Apply is shown once more.
            app.Tap("Cancel");
            Assert.Equal("650 0 650", Totals(app));
            Assert.True(app.Find<Entry>("Have a Coupon ?").IsEnabled);
            Assert.NotNull(app.Find<Button>("Apply"));
        }

        [Fact]
        public void Removing_an_item_while_the_lab_is_out_of_reach_keeps_it()
        {
            var app = CartWith("Lipid Profile");
            // The removal and the wait for its dialog both happen inside the outage. The screen
            // text is passed as the failure message, so a missing alert shows what was on screen.
            app.LabDown(() => { app.Tap(InRow(app, "Lipid Profile", v => v is Button b && b.Text == "Remove")); Assert.True(app.WaitFor(() => app.Screen.Dialogs.Count > 0), app.Text); });
            Assert.Equal("Internet Error", app.AlertTitle);
            app.Answer();
            Assert.IsType<Ivy.Cart>(app.Page);
            Assert.Contains("Label: Lipid Profile", app.Text);
            // After the error, the page, the list row and the server's cart row are all unchanged.
            Assert.Equal("1", Server("SELECT count(*) FROM cart WHERE User_Mob = '9876543266' AND Item_Id = '10'"));
        }

        [Fact]
        public void Coupon_must_be_given_and_known()
        {
            var app = CartWith("Lipid Profile");
            app.Tap("Apply");
            Assert.Equal("Coupon Code cannot be blank", app.Alert);
            app.Answer();
            app.Type("Have a Coupon ?", "NOSUCH1");
            app.Tap("Apply");
            Assert.Equal("Message", app.AlertTitle);
            Assert.Equal("Invalid Coupon Code", app.Alert);
            app.Answer();
            // An unknown code is reported under the title "Message", and answering it leaves the
            // cart for the member home.
            Assert.IsType<Ivy.Home>(app.Page);
        }

        [Fact]
        public void Checkout_to_a_home_collection_and_pay_later_stores_the_order()
        {
            var app = CartWith("Lipid Profile");
            // The coupon-use count is taken before the order, so the end of the test can check
            // that placing the order adds exactly one row.
            var coupons = Server("SELECT count(*) FROM user_discounts WHERE Mobile = '9876543266' AND Coupon = 'CARE15'");
            app.Type("Have a Coupon ?", "CARE15");
            app.Tap("Apply");
            BookForSelf(app, checkName: true);
            // The order row already exists once Book_Me's Proceed has gone through. The newest Id
            // is taken as this test's order, and splitting on '|' gives Id, then Order_Id.
            var order = Server("SELECT Id, Order_Id FROM orders WHERE User_Mobile = '9876543266' ORDER BY Id DESC LIMIT 1").Split('|');
            // The app's local database keeps the same pair, joined by "#C#" and followed by the
            // patient's mobile; the "~R~" markers are stripped before comparing.
            Assert.Equal(order[0] + "#C#" + order[1] + "#C#9876543266#C#", AppHarness.Db.db_data_reader("Polo.db3", "Select * from tb_local_OrderTable", 3).Replace("~R~", ""));

            app.Pick("Select Collection Type", "Home Collection");
            // SUBMIT with Home Collection but an empty address is refused before HomeCollection
            // fills the fields.
            app.Tap("SUBMIT");
            Assert.Equal("Please Enter Address", app.Alert);
            app.Answer();
            HomeCollection(app);
            var text = app.Text;
            Assert.Contains("Label: Vikram Nair", text);
            Assert.Contains("Label: Lipid Profile", text);
            Assert.Contains("Label: Flat 9, Baner Road, Baner, 411045", text);
            // below Pune's threshold (1000) the city's delivery charge (100) is added
            Assert.Matches("Total Price: \\n.*Label: 552\\n.*Collection Charges: \\n.*Label: 100\\n.*Total Payable: \\n.*Label: 652", text);

            app.Tap("Pay Later");
            // The confirmation quotes the Order_Id read from the server right after checkout, so
            // the message belongs to this order.
            Assert.Equal("Order Placed Successfully. \nYour Order no. is " + order[1] + "\nOur team will get back to you shortly. ", app.Alert);
            app.Answer();
            Assert.IsType<Ivy.Home>(app.Page);
            // Worked figures: sub total 650; 15% of 650 is 97.5, stored as 98; collection charge
            // 100; total 650 - 98 + 100 = 652. The address is the four fields joined with ", ".
            Assert.Equal("Pending|H|650|98|100|652|Flat 9, Baner Road, Baner, 411045|1", Server("SELECT Status, Collection_Type, Sub_Total, Discount_Amount, Collection_Charges, Total_Amount, Collection_Address, City_Id FROM orders WHERE Id = @p1", order[0]));
            // The item row stores the age as "34,Years", the title in the Address column and the
            // item's price, 650, in Temp1.
            Assert.Equal("10|Vikram Nair|34,Years|Male|Mr.|650", Server("SELECT Item_Id, Patient_Name, Age, Gender, Address, Temp1 FROM order_items WHERE Order_Id = @p1", order[1]));
            // Pay Later records a cash-on-delivery payment that is still pending.
            Assert.Equal("COD|Pending", Server("SELECT Mode, Status FROM payments WHERE Order_Id = @p1", order[1]));
            Assert.Equal("0", Server("SELECT count(*) FROM cart WHERE User_Mob = '9876543266'"));
            // Placing the order records one use of the coupon.
            Assert.Equal(int.Parse(coupons) + 1, int.Parse(Server("SELECT count(*) FROM user_discounts WHERE Mobile = '9876543266' AND Coupon = 'CARE15'")));
        }

        [Fact]
        public void Submit_and_pay_later_while_the_lab_is_out_of_reach_are_reported_and_can_be_done_again()
        {
            var app = CartWith("Lipid Profile");
            var coupons = Server("SELECT count(*) FROM user_discounts WHERE Mobile = '9876543266' AND Coupon = 'CARE15'");
            app.Type("Have a Coupon ?", "CARE15");
            app.Tap("Apply");
            BookForSelf(app);
            var order = Server("SELECT Id, Order_Id FROM orders WHERE User_Mobile = '9876543266' ORDER BY Id DESC LIMIT 1").Split('|');
            app.Pick("Select Collection Type", "Home Collection");
            app.Type("Address", "Flat 9"); app.Type("Street", "Baner Road"); app.Type("Locality", "Baner"); app.Type("Pincode", "411045");
            // During the first outage, SUBMIT's error alert leaves the user on Collection Details
            // with the typed address kept. The second SUBMIT, after the outage, therefore succeeds
            // without retyping.
            app.LabDown(() =>
            {
                app.Tap("SUBMIT");
                app.WaitFor(() => app.Screen.Dialogs.Count > 0);
                Assert.Equal("An Error Occured", app.Alert);
                app.Answer();
            });
            Assert.Equal("Collection Details", app.Title);
            Assert.Equal("Flat 9", app.Find<Entry>("Address").Text);
            app.Tap("SUBMIT");
            Assert.IsType<Ivy.Summary>(app.Page);

            app.LabDown(() =>
            {
                app.Tap("Pay Later");
                // the cart's removal and the order's update each report the failure
                for (int i = 0; i < 2; i++)
                {
                    app.WaitFor(() => app.Screen.Dialogs.Count > 0);
                    Assert.Equal("Please try after some time", app.Alert);
                    app.Answer();
                }
            });
            // Neither failed step left a status on the order.
            Assert.Equal("", Server("SELECT ifnull(Status, '') FROM orders WHERE Id = @p1", order[0]));
            app.Ui(() => { app.Page.Navigation.PopAsync(); });   // the sign-in page the cart's failure opened
            Assert.IsType<Ivy.Summary>(app.Page);
            Assert.Equal("Summary", app.Title);
            // Repeating Pay Later from the same Summary page places the order. The order then
            // shows Pending and exactly one coupon use, so the failed attempt recorded none.
            app.Tap("Pay Later");
            app.WaitFor(() => app.Screen.Dialogs.Count > 0);
            Assert.StartsWith("Order Placed Successfully.", app.Alert);
            app.Answer();
            Assert.Equal("Pending", Server("SELECT Status FROM orders WHERE Id = @p1", order[0]));
            Assert.Equal(int.Parse(coupons) + 1, int.Parse(Server("SELECT count(*) FROM user_discounts WHERE Mobile = '9876543266' AND Coupon = 'CARE15'")));
        }

        [Fact]
        public void Checkout_at_a_centre_of_the_city()
        {
            var app = CartWith("Lipid Profile");
            BookForSelf(app);
            app.Pick("Select Collection Type", "Centre Collection");
            app.Tap("SUBMIT");
            // Centre collection needs a centre, and SUBMIT without one is refused.
            Assert.Equal("Please select center ", app.Alert);
            app.Answer();
            app.Tap("Select Center");
            Assert.IsType<Polo.select_center>(app.Page);
            // The list shows centre 2 of city 1 and nothing from city 2, so the centres follow the
            // city chosen at sign-in.
            Assert.Contains("Label: " + Server("SELECT Centre_Name FROM centres WHERE City_Id = 1 AND Id = 2"), app.Text);
            Assert.DoesNotContain("Label: " + Server("SELECT Centre_Name FROM centres WHERE City_Id = 2"), app.Text);
            // Picking a centre returns to Collection with that centre selected, so SUBMIT now goes
            // through.
            app.TapRow("Northwind Kothrud Collection Centre");
            Assert.IsType<Ivy.Collection>(app.Page);
            app.Tap("SUBMIT");
            Assert.IsType<Ivy.Summary>(app.Page);
            // a centre collection has no delivery charge
            Assert.Matches("Collection Charges: \\n.*Label: 0\\n.*Total Payable: \\n.*Label: 650\\n(.*\\n)*.*Label: Northwind Kothrud Collection Centre", app.Text);
            // The order row has type C, centre id 2 and the centre's name in place of an address.
            Assert.Equal("C|2|Northwind Kothrud Collection Centre", Server("SELECT Collection_Type, Center_Id, Collection_Address FROM orders WHERE User_Mobile = '9876543266' ORDER BY Id DESC LIMIT 1"));
        }

        /// <summary>The patient and gender of the newest order's items.</summary>
        static string LastOrderPatient() => Server("SELECT Patient_Name, Gender FROM order_items WHERE Order_Id = " +
            "(SELECT Order_Id FROM orders WHERE User_Mobile = '9876543266' ORDER BY Id DESC LIMIT 1)");

        [Fact]
        public void Checkout_for_someone_else_keeps_the_form_through_an_outage_and_takes_the_shown_gender()
        {
            var app = CartWith("Lipid Profile");
            app.Tap("CHECKOUT");
            app.Type("Name", "Arjun Nair"); app.Type("Age", "61"); app.Type("Mobile", "9811100166"); app.Type("Email", "arjun.nair@example.com");
            // Proceed is tapped during the outage, and the wait confirms that its alert appears.
            app.LabDown(() => { app.Tap("Proceed"); Assert.True(app.WaitFor(() => app.Screen.Dialogs.Count > 0), app.Text); });
            Assert.Equal("Internet Error", app.AlertTitle);
            app.Answer();
            Assert.IsType<Ivy.Book_Me>(app.Page);
            // The typed details survive the failed attempt, so the second Proceed sends them
            // unchanged.
            Assert.Equal("Arjun Nair", app.Find<Entry>("Name").Text);
            // no gender picked: the one the form shows
            app.Tap("Proceed");
            Assert.IsType<Ivy.Collection>(app.Page);
            // No gender was picked, yet the stored row says Male, the value the form displays by
            // default.
            Assert.Equal("Arjun Nair|Male", LastOrderPatient());
        }

        [Fact]
        public void Booking_for_self_waits_for_the_profile()
        {
            var app = CartWith("Lipid Profile");
            app.Tap("CHECKOUT");
            // The switch and Proceed are captured before the outage so that exactly these views
            // are tapped again later.
            var self = app.Find<Switch>();
            var proceed = app.Find<Button>("Proceed");
            // Turning the switch on during the outage makes the profile fetch fail.
            app.LabDown(() => { app.Tap(self); Assert.True(app.WaitFor(() => app.Screen.Dialogs.Count > 0), app.Text); });
            Assert.Equal("Please try after some time", app.Alert);
            app.Answer();
            // After the failed fetch, Proceed is left disabled.
            Assert.False(app.Ui(() => proceed.IsEnabled));
            // This second tap turns the switch back off, so the next tap switches it on again and
            // starts a new profile fetch.
            app.Tap(self);
            // switched on and Proceed tapped at once, before the profile has arrived: nothing is booked yet
            var orders = Server("SELECT count(*) FROM orders");
            // Both taps run in one UI-thread callback, so the profile reply cannot be handled
            // between them; Proceed is reached while the name is still empty.
            app.Ui(() => { app.Screen.Tap(self); app.Screen.Tap(proceed); });
            Assert.IsType<Ivy.Book_Me>(app.Page);
            Assert.Equal(orders, Server("SELECT count(*) FROM orders"));
            var name = app.Find<Entry>("Name");
            // The wait lasts until the profile fills the name; only then does Proceed create the
            // order.
            Assert.True(app.WaitFor(() => name.Text == "Vikram Nair"), app.Text);
            app.Tap(proceed);
            Assert.IsType<Ivy.Collection>(app.Page);
            Assert.Equal("Vikram Nair|Male", LastOrderPatient());
        }

        [Fact]
        public void Centres_of_the_city_on_a_lost_network()
        {
            var app = CartWith("Lipid Profile");
            BookForSelf(app);
            app.Pick("Select Collection Type", "Centre Collection");
            // Only the Select Center tap is inside the outage. The page still opens, and the
            // failure is shown as an alert.
            app.LabDown(() => app.Tap("Select Center"));
            Assert.Equal("Internet Error", app.AlertTitle);
            app.Answer();
            Assert.IsType<Polo.select_center>(app.Page);
            // The failed load does not leave the loading placeholder on the list.
            Assert.DoesNotContain("(loading...)", app.Text);
        }

        [Fact]
        public void Pay_online_opens_the_unpaid_payment_page_and_cancel_cancels_the_order()
        {
            var app = CartWith("Lipid Profile");
            BookForSelf(app);
            HomeCollection(app);
            var order = Server("SELECT Id, Order_Id FROM orders WHERE User_Mobile = '9876543266' ORDER BY Id DESC LIMIT 1").Split('|');

            app.Tap("Pay Online");
            var url = app.Find<WebView>().Source as UrlWebViewSource;
            // The payment URL carries the patient's name, email and mobile, the amount and the
            // Order_Id. The amount is 650 + 100 collection charge = 750, because no coupon was
            // applied.
            Assert.Equal("https://lab-payments.example/app/payu_send_app.aspx?wid=Vikram Nair,vikram.nair@example.com,9876543266,750," + order[1], url.Url);
            // Fetching the payment page directly shows that the order is still unpaid.
            Assert.Contains("Status: Unpaid", new HttpClient().GetStringAsync(url.Url).Result);

            app.Tap("Cancel");
            Assert.Equal("Are you sure you want to cancel order ?", app.Alert);
            // Answering No keeps the Summary page open and leaves the order's status empty.
            app.Answer("No");
            Assert.IsType<Ivy.Summary>(app.Page);
            Assert.Equal("", Server("SELECT ifnull(Status, '') FROM orders WHERE Id = @p1", order[0]));
            app.Tap("Cancel");
            app.Answer("Yes");
            Assert.IsType<Ivy.Home>(app.Page);
            // Cancelling with Yes marks the order Cancelled and sets Rec_state to D.
            Assert.Equal("Cancelled|D", Server("SELECT Status, Rec_state FROM orders WHERE Id = @p1", order[0]));
        }

        [Fact]
        public void Cancel_while_the_lab_is_out_of_reach_is_reported()
        {
            var app = CartWith("Lipid Profile");
            BookForSelf(app);
            HomeCollection(app);
            var order = Server("SELECT Id FROM orders WHERE User_Mobile = '9876543266' ORDER BY Id DESC LIMIT 1");
            app.LabDown(() =>
            {
                app.Tap("Cancel");
                app.Answer("Yes");
                // Two failure alerts come up during the outage, and each one is answered in turn.
                for (int i = 0; i < 2; i++)
                {
                    app.WaitFor(() => app.Screen.Dialogs.Count > 0);
                    Assert.Equal("Please try after some time", app.Alert);
                    app.Answer();
                }
            });
            Assert.IsType<Ivy.Home>(app.Page);
            // The app still returns home, but the order's status stays empty because the
            // cancellation never reached the server.
            Assert.Equal("", Server("SELECT ifnull(Status, '') FROM orders WHERE Id = @p1", order));
        }
    }
}
