// Stand-in for the ImageCircle plugin (no registry here serves it): a circle image is drawn as a
// plain Image with a border colour and thickness.
using Xamarin.Forms;

namespace ImageCircle.Forms.Plugin.Abstractions
{
    public class CircleImage : Image
    {
        public Color BorderColor { get; set; }
        public int BorderThickness { get; set; }
    }
}
