// Stand-in for the package Magick.NET.SystemDrawing (the bridge between Magick.NET and
// System.Drawing), which is not served here. Only the members this library calls, converting
// through PNG bytes.
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using ImageMagick.Factories;

namespace ImageMagick
{
    public static class SystemDrawingExtensions
    {
        public static IMagickImage<byte> Create(this IMagickImageFactory<byte> factory, Bitmap bitmap)
        {
            using (var stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Png);
                stream.Position = 0;
                return factory.Create(stream);
            }
        }

        public static Bitmap ToBitmap(this IMagickImage<byte> image)
        {
            using (var stream = new MemoryStream())
            {
                image.Write(stream, MagickFormat.Png);
                stream.Position = 0;
                using (var png = new Bitmap(stream))
                {
                    // Copied, so the returned bitmap does not depend on the stream.
                    return new Bitmap(png);
                }
            }
        }
    }
}
