/*
 * Holds one calendar event: its name, type, contact id, venue, start and end times, and display
 * colour.
 */
using System;
using Xamarin.Forms;
namespace Calvatro
{
    public class Meeting
    {
        #region Property
        public string EventName { get; set; }
        public string Type { get; set; }
        public string ContactID { get; set; }
        public string Venue { get; set; }
        public DateTime From { get; set; }
        public DateTime To { get; set; }
        /// <summary>
        /// Lowercase, unlike the other properties; bindings must use "color".
        /// </summary>
        public Color color { get; set; }
        #endregion
    }

}
