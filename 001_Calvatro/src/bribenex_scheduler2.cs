/*
 * Holds an empty page class and Meeting2, an event record for scheduling.
 */
using System;
using Xamarin.Forms;

namespace Calvatro
{
    public class bribenex_scheduler2 : ContentPage
    {
        public bribenex_scheduler2()
        {
        }
    }

    /// <summary>
    /// Same shape as Meeting, except it uses Title and ID instead of EventName and ContactID.
    /// </summary>
    public class Meeting2
    {
        #region Property
      
            public string Type { get; set; }
            public string Title { get; set; }
            public string ID { get; set; }
            public string Venue { get; set; }
            public DateTime From { get; set; }
            public DateTime To { get; set; }
            public Color color { get; set; }
        #endregion
    }
}
