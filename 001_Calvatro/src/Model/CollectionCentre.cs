/*
 * Describes one collection centre: the city it belongs to, its name, type, address and photograph,
 * plus record-state and audit fields. It has no logic, and every value except Id is a string.
 */
namespace Calvatro.Model
{
    public class CollectionCentre
    {
        public long Id { get; set; }
        public string City_Id { get; set; }
        public string Centre_Name { get; set; }
        public string Center_Type { get; set; }
        public string Address { get; set; }
        public string Photograph { get; set; }
        /// <summary>
        /// Rec_State, Rec_Count and Rec_Operation are free strings here; nothing in this class
        /// limits which values they may take.
        /// </summary>
        public string Rec_State { get; set; }
        public string Rec_Count { get; set; }
        public string Rec_Operation { get; set; }
        public string Modify_By { get; set; }
        public string Modify_On { get; set; }
        public string Temp { get; set; }
        public string Temp1 { get; set; }
        public string Temp2 { get; set; }
    }
}
