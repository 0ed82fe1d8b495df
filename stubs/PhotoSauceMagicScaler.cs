// Stand-in for the package PhotoSauce.MagicScaler, which is not served here. Only the members
// SauceImageResizer calls; the resize and encoding are done by Magick.NET.
using System.IO;
using ImageMagick;

namespace PhotoSauce.MagicScaler
{
    public enum FileFormat
    {
        Png
    }

    public class ProcessImageSettings
    {
        public int Width { get; set; }
        public int Height { get; set; }
        public FileFormat SaveFormat { get; set; }
    }

    public static class MagicImageProcessor
    {
        /// <summary>
        /// Decodes the input, resizes it to exactly Width x Height and writes it to the output in
        /// SaveFormat, whose only value is Png.
        /// </summary>
        public static void ProcessImage(Stream input, Stream output, ProcessImageSettings settings)
        {
            using (var image = new MagickImage(input))
            {
                image.Resize(new MagickGeometry((uint)settings.Width, (uint)settings.Height) { IgnoreAspectRatio = true });
                image.Write(output, MagickFormat.Png);
            }
        }
    }
}
