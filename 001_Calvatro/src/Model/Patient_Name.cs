using System.Collections.Generic;

namespace Calvatro.Model
{
    /// <summary>
    /// A patient of an order as the staff pages pass it between them; never posted.
    /// </summary>
    public class Patient_Name
    {
        public string Name { get; set; }
        public string Address { get; set; }
        public string Age { get; set; }
        public string age_duration { get; set; }
        public string Gender { get; set; }
        public string Email { get; set; }
        public string Mobile { get; set; }
        public List<Order_Item> Items { get; set; }
        public Order order { get; set; }
        public List<Payment> payment { get; set; }
    }
}
