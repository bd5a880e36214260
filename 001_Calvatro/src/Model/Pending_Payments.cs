/*
 * Holds one payment row: the order it belongs to, the amount paid, the order amount and the amount
 * still pending, plus a name, status and date, all as strings.
 */
namespace Calvatro.Model
{
    public class Pending_Payments
    {
        public long Id { get; set; }
        public string Order_Id { get; set; }
        public string Payment_Amount { get; set; }
        public string Name { get; set; }
        public string Order_Amount { get; set; }
        public string Status { get; set; }
        public string Date { get; set; }
        public string Pending_Amount { get; set; }
    }
}
