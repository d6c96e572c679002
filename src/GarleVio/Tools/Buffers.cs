using System.Drawing;

namespace GarleVio.Tools
{
    public static class Buffers
    {
        /// <summary>
        /// One byte a pixel, rows top to bottom: 1 where the pixel's luma is 128 or more, else 0.
        /// </summary>
        public static unsafe byte[] GetMonochromeBuffer(Bitmap b)
        {
            FastBitmap.FastBitmap fb = new FastBitmap.FastBitmap(b);
            byte[] buffer = new byte[fb.Width * fb.Height];
            fb.LockBitmap();
            for (int y = 0; y < fb.Height; y++)
            {
                for (int x = 0; x < fb.Width; x++)
                {
                    if (fb[x, y]->luma >= 128)
                    {
                        buffer[y * fb.Width + x] = 1;
                    }
                }
            }
            fb.UnlockBitmap();
            return buffer;
        }
    }
}
