/*
 * Records a cancelled order: the reason, the price, discount and collection amounts, collection
 * details, and the payment mode and transaction id. It also holds a status, a timestamp, the IP
 * address, and record-state and audit fields. All values except Id are strings, so totals must be
 * parsed before any arithmetic.
 */
namespace Calvatro.Model
{
	public class Tb_OrderCancel
	{
        public long Id { get; set; }
        public string Order_Id { get; set; }
        public string Reason { get; set; }
        public string Total_Price { get; set; }
        public string Disc_Price { get; set; }
        public string Collection_Charges { get; set; }
        public string Collection_Type { get; set; }
        public string Collection_Remarks { get; set; }
        public string Payment_Mode { get; set; }
        public string Trans_Id { get; set; }
        public string Status { get; set; }


        /// <summary>
        /// Timestamp is free text; nothing here fixes its format.
        /// </summary>
        public string Timestamp { get; set; }
        public string IP_Address { get; set; }
        public string Rec_State { get; set; }
        public string Rec_Count { get; set; }
        public string Rec_Operation { get; set; }
        public string Modify_By { get; set; }
        public string Modify_On { get; set; }

        public string Temp { get; set; }
        public string Temp1 { get; set; }
        public string  Temp2 { get; set; }
	}
}
