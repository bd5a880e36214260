using System;
using SkiaSharp;

namespace Calvatro.Droid
{
    public class clImageResize
    {
        /// <summary>
        /// Scales the picture to width x height (aspect not kept) and returns it as JPEG.
        /// </summary>
        public static byte[] ResizeImageAndroid(byte[] imageData, float width, float height)
        {
            using (SKBitmap original = SKBitmap.Decode(imageData))
            using (SKBitmap resized = original.Resize(new SKImageInfo((int)width, (int)height), new SKSamplingOptions(SKFilterMode.Linear)))
            using (SKImage image = SKImage.FromBitmap(resized))
            using (SKData data = image.Encode(SKEncodedImageFormat.Jpeg, 100))
            {
                return data.ToArray();
            }
        }
    }
}
