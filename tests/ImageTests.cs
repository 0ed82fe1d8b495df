/*
 * Checks the image readers and resizers against a red-and-blue test picture, sampling one pixel
 * from each half to confirm that size and orientation survive.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using ImageMagick;
using PRISAREN;
using Xunit;

public class ImageTests
{
    // 40x20: the left half red, the right half blue.
    private static Bitmap TwoColours()
    {
        var bitmap = new Bitmap(40, 20);
        using (var graphics = Graphics.FromImage(bitmap))
        {
            graphics.Clear(Color.Red);
            graphics.FillRectangle(Brushes.Blue, 20, 0, 20, 20);
        }
        return bitmap;
    }

    private static void AssertTwoColours(Bitmap bitmap, int width, int height)
    {
        Assert.Equal(width, bitmap.Width);
        Assert.Equal(height, bitmap.Height);
        // The sampled pixels sit one column in from each edge, away from the colour boundary that
        // scaling blurs.
        Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(1, height / 2).ToArgb());
        Assert.Equal(Color.Blue.ToArgb(), bitmap.GetPixel(width - 2, height / 2).ToArgb());
    }

    /// <summary>
    /// Saves the test picture as PNG and lets Magick.NET re-encode it, so the readers get real DDS
    /// or TGA data.
    /// </summary>
    private static MemoryStream Encode(MagickFormat format)
    {
        var png = new MemoryStream();
        TwoColours().Save(png, ImageFormat.Png);
        png.Position = 0;
        var stream = new MemoryStream();
        using (var image = new MagickImage(png))
        {
            image.Write(stream, format);
        }
        stream.Position = 0;
        return stream;
    }

    [Fact]
    public void ReadsDdsAndTga()
    {
        var reader = new MagickImageReader();
        AssertTwoColours(reader.ReadDds(Encode(MagickFormat.Dds)), 40, 20);
        AssertTwoColours(reader.ReadTga(Encode(MagickFormat.Tga)), 40, 20);
    }

    [Fact]
    public void MagickResizerKeepsAspectRatio()
    {
        // A 20x20 box fitted to a 40x20 source keeps the 2:1 ratio, giving 20x10.
        AssertTwoColours(new MagickImageResizer(TwoColours()).Resize(20, 20), 20, 10);
    }

    [Fact]
    public void NativeResizerGivesExactSize()
    {
        // This resizer stretches to exactly the requested size and ignores the aspect ratio.
        AssertTwoColours(new NativeImageResizer(TwoColours()).Resize(30, 7), 30, 7);
    }

    [Fact]
    public void SauceResizerGivesExactSize()
    {
        AssertTwoColours(new SauceImageResizer().Resize(TwoColours(), 30, 7), 30, 7);
    }
}
