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
            // The format is detected from the stream content, so both readers behave the same.
            using (var image = new MagickImage(stream))
            {
                return image.ToBitmap();
            }
        }

        public Bitmap ReadTga(Stream stream)
        {
            using (var image = new MagickImage(stream))
            {
                return image.ToBitmap();
            }
        }
    }
}
