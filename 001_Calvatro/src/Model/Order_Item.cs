namespace Calvatro.Model
{
    /// <summary>
    /// One test or package of an order. Address holds the patient's title, Rec_Operation the email
    /// and Rec_Count the discount percent; Temp is the item name and Temp1 its price.
    /// </summary>
    public class Order_Item
    {
        public long Id { get; set; }
        public string Order_Id { get; set; }
        public string Item_Id { get; set; }
        public string Item_Type { get; set; }
        public string Patient_Name { get; set; }
        public string Age { get; set; }
        public string Gender { get; set; }
        public string Mobile { get; set; }
        public string Address { get; set; }
        public string Rec_State { get; set; }
        public string Rec_Operation { get; set; }
        public string Rec_Count { get; set; }
        public string Modify_By { get; set; }
        public string Modify_On { get; set; }
        public string Temp { get; set; }
        public string Temp1 { get; set; }
        public string Temp2 { get; set; }
    }
}
