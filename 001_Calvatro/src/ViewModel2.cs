/*
 * Builds the calendar's event list by reading rows from a local database file through the platform
 * iMyInterface service and turning each row into a Meeting in ListOfMeeting. The constructor first
 * fills two fixed lists of titles and colours. It then runs BookingAppointments, which loads
 * stored bookings from Calendar, adds an all-day block for each Sunday around today, and appends
 * the user's own entries from Local_Calendar. Each table read returns one delimited string whose
 * first record holds the column names, so values are matched to fields by column name rather than
 * by position.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;
namespace Calvatro
{
    public class ViewModel2 :ContentPage
    {
        /// <summary>
        /// Filled with ten fixed titles, some repeated, by InitializeDataForBookings.
        /// </summary>
        List<string> meeting_collection;
        /// <summary>
        /// Eleven fixed colours, one more than meeting_collection holds.
        /// </summary>
        private List<Color> color_collection;

        /// <summary>
        /// Items are appended in three passes, in this order: Calendar rows, then Sundays, then
        /// Local_Calendar rows.
        /// </summary>
        public ObservableCollection<Meeting> ListOfMeeting= new ObservableCollection<Meeting>();

        public ViewModel2()
        {
            ListOfMeeting = new ObservableCollection<Meeting>();
            // The fixed lists are filled before the database is read; BookingAppointments does not
            // read them.
            InitializeDataForBookings();
            BookingAppointments();
        }

        private void BookingAppointments()
        {
            // Rows whose temp is 'Delete' are left out, and only rows with temp2 equal to '1' are
            // loaded.
            string strquery = " Select * from Calendar where temp != 'Delete' and temp2 == '1'";

            // The same obj serves both database reads in this method.
            iMyInterface obj = DependencyService.Get<iMyInterface>();

            string data = obj.db_data_reader_with_column("Polo.db3", strquery);

            // The reply holds records split on ~R~ and fields split on #C#, with record 0 holding
            // the column names; e.g. "Id#C#Title#C#~R~7#C#Demo#C#~R~" gives the header [Id, Title,
            // ""] and one data record.
            string[] readrecord = data.Split(new string[] { "~R~" },StringSplitOptions.None);
            string[] readcolumn = readrecord[0].Split(new string[] { "#C#" }, StringSplitOptions.None);

            // i runs from 1 to Length-2, so the header record is skipped and the last piece is not
            // parsed; that piece is empty when the reply ends with ~R~, as in the example above.
            for (int i = 1; i <= readrecord.Length - 1-1; i++)
            {
                string[] recordvalue = readrecord[i].Split(new string[] { "#C#" },StringSplitOptions.None);
                // Any column absent from the reply leaves its variable empty.
                string pType = "";
                string AppDate = "";
                string AppDate1 = "";
                string meetingTitle="";
                string venue = "";
                string ContactID = "";

                // k stops at Length-2 for the same reason, so in the example only Id and Title are
                // matched.
                for (int k = 0; k <= readcolumn.Length - 1-1; k++)
                {
                    if (readcolumn[k] == "Type")
                    {
                        pType = recordvalue[k];
                    }
                    else if (readcolumn[k] == "Id")
                    {
                        ContactID = recordvalue[k];
                    }
                    else if (readcolumn[k] == "Venue")
                    {
                        venue = recordvalue[k];
                    }
                    else if (readcolumn[k] == "Title")
                    {
                        meetingTitle = recordvalue[k];
                    }
                    else if (readcolumn[k] == "Date_From")
                    {
                        AppDate = recordvalue[k];
                    }
                    else if (readcolumn[k] == "Date_To")
                    {
                        AppDate1 = recordvalue[k];
                    }
                }

                DateTime FromDate;
                DateTime ToDate;

                // Both dates must match the exact pattern given, or ParseExact throws
                // FormatException and the rest of the load stops; a missing date column gives an
                // empty string and fails the same way.
                FromDate = DateTime.ParseExact(AppDate, "dd-MM-yyyy HH:mm:sss",null);                
                ToDate = DateTime.ParseExact(AppDate1, "dd-MM-yyyy HH:mm:sss", null);                

                // Joins the row Id and its Type with '#', e.g. Id 42 and Type Holiday give
                // "42#Holiday".
                ContactID = ContactID + "#" + pType;

                    Meeting ss = new Meeting();
                     ss.From = FromDate;
                     ss.To = ToDate;
                     ss.EventName = meetingTitle;
                     ss.ContactID = ContactID;
                     ss.Venue = venue;
                     ss.Type = pType;

                    // Holiday rows get Color.Green on Android and a fixed hex colour elsewhere;
                    // all other types share one hex colour.
                    if(pType=="Holiday")
                    {
                    if (Device.OS == TargetPlatform.Android)
                    {
                        ss.color = Color.Green;
                    }
                    else
                    {
                        ss.color = Color.FromHex("DCDCDC");
                    }
                    }
                    else
                    {
                        ss.color=Color.FromHex("20B2AA");
                    }

                    ListOfMeeting.Add(ss);

            }

            // The Sunday blocks cover a window that starts 30 days before today and runs 200 days
            // further.
            DateTime Now = DateTime.Today;

            Now = Now.AddDays(-30);

            // After a Sunday is found, z jumps by 6 and the loop's own z++ adds 1, so each later
            // pass lands on the next Sunday; e.g. if the start day is a Wednesday, z is 4, then
            // 11, then 18, and so on up to 200.
            for (int z = 0; z <= 200; z++)
            {
                DateTime Dt = Now.AddDays(z);
                // DayOfWeek.ToString() gives the enum name, so comparing it with "Sunday" does not
                // depend on culture.
                string str_Day = Dt.DayOfWeek.ToString();
                if (str_Day == "Sunday")
                {
                    // Each block runs from midnight to 23:59 of that Sunday.
                    DateTime Dt1 = Dt.AddHours(23);
                    Dt1 = Dt1.AddMinutes(59);


                    Meeting ss = new Meeting();
                    ss.From = Dt;
                    ss.To = Dt1;
                    ss.EventName = "Sunday";
                    ss.ContactID = "";
                    ss.Venue = "";
                    ss.Type = "";
                    ss.color = Color.FromHex("DCDCDC");
                    ListOfMeeting.Add(ss);

                    z = z + 6;
                }

            }


            // Local_Calendar holds the entries saved by bribenex_scheduler_add and is parsed with
            // the same split and column-name lookup as above.
            strquery = "Select * from Local_Calendar";
            data = obj.db_data_reader_with_column("Polo.db3", strquery);
            readrecord = data.Split(new string[] { "~R~" }, StringSplitOptions.None);
            readcolumn = readrecord[0].Split(new string[] { "#C#" }, StringSplitOptions.None);


            for (int i = 1; i <= readrecord.Length - 1 - 1; i++)
            {
                string[] recordvalue = readrecord[i].Split(new string[] { "#C#" }, StringSplitOptions.None);
                string AppDate = "";
                string AppDate1 = "";
                string meetingTitle = "";


                for (int k = 0; k <= readcolumn.Length - 1 - 1; k++)
                {
                    if (readcolumn[k] == "Title")
                    {
                        meetingTitle = recordvalue[k];
                    }
                    else if (readcolumn[k] == "Date_From")
                    {
                        AppDate = recordvalue[k];
                    }
                    else if (readcolumn[k] == "Date_To")
                    {
                        AppDate1 = recordvalue[k];
                    }

                }

                // Convert.ToDateTime parses with the current culture, which matches the
                // DateTime.ToString() text the add page writes, so both pages must run under the
                // same culture.
                DateTime FromDate = Convert.ToDateTime(AppDate);
                DateTime ToDate = Convert.ToDateTime(AppDate1);

                Meeting ss = new Meeting();
                ss.From = FromDate;
                ss.To = ToDate;
                ss.EventName = meetingTitle;
                ss.ContactID = "";
                ss.Venue = "";
                ss.Type = "";
                // Local entries have no contact, venue or type, and all of them share one fixed
                // hex colour.
                ss.color = Color.FromHex("DEB887");
                ListOfMeeting.Add(ss);


            }




        }

        /// <summary>
        /// Builds both lists from scratch, so a second call replaces them rather than adding to
        /// them.
        /// </summary>
        private void InitializeDataForBookings()
        {
            this.meeting_collection = new List<string>();
            
            this.meeting_collection.Add("GeneralMeeting");
            this.meeting_collection.Add("Plan Execution");
            this.meeting_collection.Add("Project Plan");
            this.meeting_collection.Add("Consulting");
            this.meeting_collection.Add("Performance Check");
            this.meeting_collection.Add("Yoga Therapy");
            this.meeting_collection.Add("Plan Execution");
            this.meeting_collection.Add("Project Plan");
            this.meeting_collection.Add("Consulting");
            this.meeting_collection.Add("Performance Check");

            this.color_collection = new List<Color>();

            this.color_collection.Add(Color.FromHex("#117EB4"));
            this.color_collection.Add(Color.FromHex("#B4112E"));
            this.color_collection.Add(Color.FromHex("#C44343"));
            this.color_collection.Add(Color.FromHex("#11B45E"));
            this.color_collection.Add(Color.FromHex("#43BEC4"));
            this.color_collection.Add(Color.FromHex("#B4112E"));
            this.color_collection.Add(Color.FromHex("#C44343"));
            this.color_collection.Add(Color.FromHex("#117EB4"));
            this.color_collection.Add(Color.FromHex("#C4435A"));
            this.color_collection.Add(Color.FromHex("#DF5348"));
            this.color_collection.Add(Color.FromHex("#43c484"));


        }




        /// <summary>
        /// Returns a new list of three fixed Points on each call, in the order they are added.
        /// </summary>
        private List<Point> GettingTimeRanges()
        {
            List<Point> collection = new List<Point>();

            collection.Add(new Point(9, 11));
            collection.Add(new Point(12, 14));
            collection.Add(new Point(15, 17));

            return collection;
        }

    }

}
