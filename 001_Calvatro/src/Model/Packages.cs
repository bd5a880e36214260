/*
 * Describes a test package: its name and constituents, a rate, and record-state and audit fields.
 * It adds a bool flag on top of the stored values.
 */
namespace Calvatro.Model
{
    public  class Packages
    {
        public long Id { get; set; }
        public string Package_Name { get; set; }
        public string Package_Constituent { get; set; }
        public string Rec_State { get; set; }
        public string Rec_Count { get; set; }
        public string Rec_Operation { get; set; }
        public string Modify_By { get; set; }
        public string Modify_On { get; set; }
        public string Temp { get; set; }
        public string Temp1 { get; set; }
        public string Temp2 { get; set; }
        public string Temp3 { get; set; }
        public string Constituent { get; set; }
        public string Rate { get; set; }
        /// <summary>
        /// IsToggeled is the only bool here and starts false on every new instance; nothing in this
        /// class sets it.
        /// </summary>
        public bool IsToggeled { get; set; }
    }
}
