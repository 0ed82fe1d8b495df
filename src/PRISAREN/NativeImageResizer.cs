/*
 * Declares IImageResizer and a GDI+ implementation of it. The implementation draws the stored
 * bitmap, stretched to the exact requested size, onto a new 32-bit ARGB bitmap using high-quality
 * smoothing, pixel offset and bicubic interpolation.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace PRISAREN
{
    public interface IImageResizer
    {
        Bitmap Resize(int width, int height);
    }

    public class NativeImageResizer : IImageResizer
    {
        private readonly Bitmap _image;

        public NativeImageResizer(Bitmap image)
        {
            _image = image;
        }

        public Bitmap Resize(int width, int height)
        {
            // The result is a new bitmap that the caller owns; the aspect ratio is not kept.
            var newImage = new Bitmap(width, height, PixelFormat.Format32bppArgb);

            using (var graphics = Graphics.FromImage(newImage))
            {
                graphics.SmoothingMode = SmoothingMode.HighQuality;
                graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.DrawImage(_image, 0, 0, width, height);

                // Returning inside the using block disposes the Graphics object but not newImage.
                return newImage;
            }
        }
    }
}
