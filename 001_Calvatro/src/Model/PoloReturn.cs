/*
 * Carries three string values returned together: a patient id, a ledger transaction number and a
 * success value.
 */
namespace Calvatro.Model
{
    public class PoloReturn
    {
        public string Patient_ID { get; set; }    
        public string LedgertransactionNo { get; set; }
        public string Success { get; set; }
    }
}
