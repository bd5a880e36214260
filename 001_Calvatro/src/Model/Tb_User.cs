/*
 * Carries a patient user's fields with no logic; every field but the numeric Id is a string, and
 * with Newtonsoft.Json each property name is its JSON field name.
 */
namespace Calvatro.Model
{
    /// <summary>
    /// A patient user; Rec_Operation carries the lab's UHID once registered.
    /// </summary>
    public class Tb_User
    {
        public long Id { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Age stays text, so callers must parse it before any numeric check or arithmetic.
        /// </summary>
        public string Age { get; set; }
        public string City { get; set; }
        public string Email { get; set; }
        public string Gender { get; set; }
        public string Mobile { get; set; }
        public string Password { get; set; }
        public string OTP { get; set; }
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
