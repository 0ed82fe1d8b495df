using System.Drawing;
using ImageMagick;
using System.IO;

namespace PRISAREN
{
    public interface IImageReader
    {
        Bitmap ReadDds(Stream stream);
        Bitmap ReadTga(Stream stream);
    }

    public class MagickImageReader : IImageReader
    {
        public Bitmap ReadDds(Stream stream)
        {
            // DDS has a signature, so the format is detected from the stream content.
            using (var image = new MagickImage(stream))
            {
                return image.ToBitmap();
            }
        }

        public Bitmap ReadTga(Stream stream)
        {
            // TGA has no signature, so ImageMagick is told the format.
            using (var image = new MagickImage(stream, MagickFormat.Tga))
            {
                return image.ToBitmap();
            }
        }
    }
}
