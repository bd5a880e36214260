/*
 * Carries a whole order: its id and the customer's mobile, the money breakdown, how and where the
 * sample is collected, scheduling and status fields, the assigned technician and location. It also
 * holds the order's item lines and payments as two lists. It is a plain property bag with no logic
 * of its own.
 */
using System.Collections.Generic;

namespace Calvatro.Model
{
    public class Order
    {
        public long Id { get; set; }
        public string Order_Id { get; set; }
        public string User_Mobile { get; set; }

        /// <summary>
        /// Sub_Total, Discount_Amount, Collection_Charges and Total_Amount are strings, so any sum
        /// or comparison must parse them first; nothing here keeps them consistent with each other.
        /// </summary>
        public string Sub_Total { get; set; }

        public string Discount_Amount { get; set; }

        public string Collection_Charges { get; set; }

        public string Coupon { get; set; }

        public string Total_Amount { get; set; }

        public string Collection_Type { get; set; }

        public string Collection_Address { get; set; }

        public string Center_Id { get; set; }

        public string City_Id { get; set; }

        /// <summary>
        /// Date_Time, Date and Time are three separate strings, and the class does not derive one
        /// from the others, so each must be set on its own.
        /// </summary>
        public string Date_Time { get; set; }
        public string Date { get; set; }
        public string Time { get; set; }
        public string Status { get; set; }
        public string Origin { get; set; }
        public string Allocate_Status { get; set; }
        public string Origin_Id { get; set; }
        public string IP { get; set; }

        public string OTP { get; set; }

       public string Technician { get; set; }

       public string Collection_Date { get; set; }
       public string Collection_Time { get; set; }
       /// <summary>
       /// Coordinates are stored as text, so callers must parse them before doing any numeric work.
       /// </summary>
       public string LAT { get; set; }
       public string LONG { get; set; }

        public string Rec_state { get; set; }
        public string Modify_On { get; set; }
        public string Modify_By { get; set; }
        public string Temp { get; set; }
        public string Temp1 { get; set; }

        public string Temp2 { get; set; }

        public string Temp3 { get; set; }
        public string Temp4 { get; set; }





        /// <summary>
        /// Neither list has an initializer, so both are null on a new Order until a caller assigns
        /// them.
        /// </summary>
        public List<Order_Item> Items { get; set; }
        public List<Payment> payment { get; set; }
        

    }
}
