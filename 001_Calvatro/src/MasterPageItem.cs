using System;

namespace Calvatro
{
    /// <summary>
    /// A side-menu row: its text, its icon (file name or FontAwesome glyph) and the page it opens.
    /// </summary>
    public class MasterPageItem
    {
        public string Title { get; set; }
        public string IconSource { get; set; }
        public Type TargetType { get; set; }
    }
}
