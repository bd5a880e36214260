/*
 * Wraps a single string Status value and has no other members.
 */
namespace Calvatro.Model
{
    public class PoloStatus
    {
        public string Status { get; set; }
    }
}
