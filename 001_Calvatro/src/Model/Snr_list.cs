/*
 * Links an item or package to an order and a patient name, together with a LISId and two spare
 * string fields.
 */
namespace Calvatro.Model
{
   public class Snr_list
    {
        public long Id { get; set; }
        public string Item_Id { get; set; }
        public string Package_Id { get; set; }
        public string Order_Id { get; set; }
        public string Patient_Name { get; set; }
        public string LISId { get; set; }
        public  string Temp1 { get; set; }
        public  string Temp2 { get; set; }
    }
}
