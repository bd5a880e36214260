/*
 * A plain property bag with no logic; with Newtonsoft.Json each property maps to the JSON field of
 * the same name, so renaming one changes the data exchanged.
 */
namespace Calvatro.Model
{
    /// <summary>
    /// What the lab's registration returned for an order.
    /// </summary>
    public class Tb_Registration_Return
    {
        public string Order_Id { get; set; }
        public string Message { get; set; }
        public string VisitID { get; set; }
        public string UHID { get; set; }
        public string User_Mobile { get; set; }
        public string Rec_State { get; set; }
        public string Rec_Operation { get; set; }
        public string Modify_By { get; set; }
        public string Modify_On { get; set; }
    }
}
