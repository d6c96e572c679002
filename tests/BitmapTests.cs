/*
 * Checks the FastBitmap helpers and the monochrome buffer against small bitmaps whose expected
 * pixels can be worked out by hand. Numbered gives every pixel a distinct red value, so any read
 * order or scaling step can be traced back to one source pixel.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using FastBitmap;
using GarleVio.Tools;
using Xunit;

public unsafe class BitmapTests
{
    // A bitmap whose pixel (x, y) has red 10x + y.
    static Bitmap Numbered(int width, int height)
    {
        Bitmap bitmap = new Bitmap(width, height);
        for (int y = 0; y < height; y++)
            for (int x = 0; x < width; x++)
                bitmap.SetPixel(x, y, Color.FromArgb(10 * x + y, 0, 0));
        return bitmap;
    }

    [Fact]
    public void MonochromeBufferLightsPixelsOfLuma128AndUp()
    {
        Bitmap bitmap = new Bitmap(2, 2);
        bitmap.SetPixel(0, 0, Color.FromArgb(127, 127, 127));
        bitmap.SetPixel(1, 0, Color.FromArgb(128, 128, 128));
        bitmap.SetPixel(0, 1, Color.White);
        bitmap.SetPixel(1, 1, Color.Black);

        // The buffer is row-major, (0,0), (1,0), (0,1), (1,1): 127 grey is just under the
        // threshold, 128 grey just reaches it, so the result is 0, 1, 1, 0.
        Assert.Equal(new byte[] { 0, 1, 1, 0 }, Buffers.GetMonochromeBuffer(bitmap));
    }

    [Fact]
    public void DrawBitmapScalesByNearestNeighbour()
    {
        Bitmap target = new Bitmap(2, 1);
        // The 4x2 source drawn onto a 2x1 target takes every second column of row 0.
        new FastBitmap.FastBitmap(target).DrawBitmap(Numbered(4, 2));
        Assert.Equal(0, target.GetPixel(0, 0).R);
        // Red 20 is 10 × 2 + 0, the source pixel (2, 0), not a blend of its neighbours.
        Assert.Equal(20, target.GetPixel(1, 0).R);
    }

    [Fact]
    public void GrayScaleTurnsPureRedTo76()
    {
        Bitmap bitmap = new Bitmap(1, 1);
        bitmap.SetPixel(0, 0, Color.Red);
        new FastBitmap.FastBitmap(bitmap).GrayScale();
        // 76 is 0.299 × 255 = 76.2 rounded down, and the same value lands in all three channels.
        Assert.Equal(Color.FromArgb(76, 76, 76), bitmap.GetPixel(0, 0));
    }

    [Fact]
    public void PixelWalksFromTheStartOrFromAPointOnALockedBitmap()
    {
        FastBitmap.FastBitmap fb = new FastBitmap.FastBitmap(Numbered(3, 2));
        // The walk runs twice to show that reaching the end leaves the bitmap ready for a fresh
        // walk.
        for (int walk = 0; walk < 2; walk++)
        {
            fb.InitCurrentPixel();
            int[] reds = new int[6];
            for (int i = 0; i < 6; i++) reds[i] = fb.GetNextPixel()->red;
            // Numbered(3, 2) read row by row gives 10x + y as 0, 10, 20, then 1, 11, 21; after the
            // sixth pixel the walk returns null.
            Assert.Equal(new[] { 0, 10, 20, 1, 11, 21 }, reds);
            Assert.True(fb.GetNextPixel() == null);
        }

        fb.LockBitmap();
        Assert.Equal(21, fb[2, 1]->red);
        fb.InitCurrentPixel(1, 0);
        int[] rest = new int[5];
        for (int i = 0; i < 5; i++) rest[i] = fb.GetNextPixel()->red;
        // Starting at (1, 0) skips only the first pixel, so five remain.
        Assert.Equal(new[] { 10, 20, 1, 11, 21 }, rest);
        Assert.True(fb.GetNextPixel() == null);
        // Once a walk begun on an explicitly locked bitmap has ended, starting another one throws.
        Assert.Throws<InvalidOperationException>(() => fb.InitCurrentPixel(0, 0));

        // The last pixel is handed out while still locked, so what is written to it is kept.
        Bitmap rgb = new Bitmap(2, 1, PixelFormat.Format24bppRgb);
        fb = new FastBitmap.FastBitmap(rgb);
        fb.InitCurrentPixel();
        fb.GetNextPixel();
        fb.GetNextPixel()->red = 99;
        Assert.True(fb.GetNextPixel() == null);
        Assert.Equal(99, rgb.GetPixel(1, 0).R);
    }

    [Fact]
    public void SaveAlwaysWritesJpeg()
    {
        string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
        new FastBitmap.FastBitmap(new Bitmap(4, 4)).Save(file);
        byte[] written = File.ReadAllBytes(file);
        File.Delete(file);
        // FF D8 is the JPEG start-of-image marker, written even though the file name ends in .png.
        Assert.Equal(new byte[] { 0xFF, 0xD8 }, new[] { written[0], written[1] });
    }

    [Fact]
    public void PixelDataFromColorAndEquality()
    {
        PixelData pixel = PixelData.FromColor(Color.FromArgb(4, 3, 2, 1));
        Assert.Equal(new[] { 4, 3, 2, 1 }, new int[] { pixel.alpha, pixel.red, pixel.green, pixel.blue });
        Assert.True(pixel.Equals(PixelData.FromColor(Color.FromArgb(4, 3, 2, 1))));
        Assert.False(pixel.Equals(PixelData.FromColor(Color.FromArgb(5, 3, 2, 1))));
        // A Color with the same four values is still not equal, because it is not a PixelData.
        Assert.False(pixel.Equals(Color.FromArgb(4, 3, 2, 1)));
    }
}
