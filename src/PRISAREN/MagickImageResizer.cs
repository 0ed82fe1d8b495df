/*
 * Implements IImageResizer with ImageMagick: each Resize call converts the stored bitmap to an
 * image, resizes it at full quality and converts it back to a new Bitmap.
 */
using ImageMagick;
using System.Drawing;

namespace PRISAREN
{
    public class MagickImageResizer: IImageResizer
    {
        private readonly Bitmap _image;

        public MagickImageResizer(Bitmap image)
        {
            _image = image;
        }

        public Bitmap Resize(int width, int height)
        {
            using (var magick = new ImageMagick.Factories.MagickImageFactory().Create(_image))
            {
                magick.Quality = 100;
                // ImageMagick keeps the aspect ratio here and fits the result inside width by
                // height, so one side can come out smaller than requested.
                magick.Resize((uint)width, (uint)height);
                return magick.ToBitmap();
            }
        }
    }
}
