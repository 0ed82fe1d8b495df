/*
 * Resizes a bitmap with PhotoSauce MagicScaler by saving it to PNG in memory, processing that
 * stream into another PNG stream and loading the result as a new Bitmap.
 */
using PhotoSauce.MagicScaler;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace PRISAREN
{
    public class SauceImageResizer
    {
        public Bitmap Resize(Bitmap image, int width, int height)
        {
            var settings = new ProcessImageSettings
            {
                Width = width,
                Height = height,
                SaveFormat = FileFormat.Png
            };

            using var imageStream = new MemoryStream();
            image.Save(imageStream, ImageFormat.Png);
            // Rewound so the processor reads the PNG from its start.
            imageStream.Position = 0;

            // Not disposed here, because a GDI+ Bitmap created from a stream needs the stream to
            // stay open for the bitmap's lifetime.
            var processedImageStream = new MemoryStream();
            MagicImageProcessor.ProcessImage(imageStream, processedImageStream, settings);

            // Rewound so the Bitmap constructor reads the processed PNG from its start.
            processedImageStream.Position = 0;

            return new Bitmap(processedImageStream);
        }

    }
}
