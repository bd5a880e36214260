namespace Calvatro.Model
{
    /// <summary>
    /// A payment against an order; Rec_Count carries the lab's UHID and Temp the user type.
    /// </summary>
    public class Payment
    {
        public long Id { get; set; }
        public string Order_Id { get; set; }
        public string Payment_Amount { get; set; }
        public string Mode { get; set; }
        public string Reference { get; set; }
        public string Status { get; set; }
        public string Date { get; set; }
        public string Rec_State { get; set; }
        public string Rec_Operation { get; set; }
        public string Rec_Count { get; set; }
        public string Modify_By { get; set; }
        public string Modify_On { get; set; }
        public string Temp { get; set; }
    }
}
