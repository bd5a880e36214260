/*
 * Label renderer that switches the native text view to the FontAwesome.ttf asset typeface.
 */
using Xamarin.Forms.Platform.Android;
using Android.Graphics;

using Xamarin.Forms;

namespace DORDAVIO.Android.Renderers
{
    public class FontAwesomeIconRenderer : LabelRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);

            // Null OldElement means the renderer's first attachment, so the typeface is set only
            // once.
            if (e.OldElement == null)
            {
                Control.Typeface = Typeface.CreateFromAsset(Forms.Context.Assets, "FontAwesome.ttf");
            }

        }
    }
}
