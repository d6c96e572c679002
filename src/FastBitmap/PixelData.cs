/*
 * Holds one pixel as four bytes that FastBitmap reads by pointer from a locked 32-bit ARGB bitmap,
 * and turns a pixel gray from a weighted sum of its color channels.
 */
using System.Drawing;

namespace FastBitmap
{/// <summary>
    /// Represents a single Pixel
    /// </summary>
    public struct PixelData
    {
        /// <summary>
        /// Field order must stay blue, green, red, alpha to match the bitmap's byte order.
        /// </summary>
        public byte blue;
        public byte green;
        public byte red;
        public byte alpha;

        public static PixelData FromColor(Color color)
        {
            PixelData pd = new PixelData();

            pd.blue = color.B;
            pd.red = color.R;
            pd.green = color.G;
            pd.alpha = color.A;
            return pd;
        }
        public int luma
        {
            // The weights sum to 1, so the result stays within 0 to 255; pure red 255 gives 76.
            get { return (int)(red * .3f + green * .59 + blue * .11); }

        }
        public void GrayScale()
        {
            byte luma = (byte)this.luma;
            red = luma;
            green = luma;
            blue = luma;
        }
        public override int GetHashCode()
        {
            return (red << 24) + (green << 16) + (blue << 8) + (alpha);
        }
        public override bool Equals(object obj)
        {
            if (obj is PixelData)
            {
                PixelData pd = (PixelData)obj;
                // Each channel fills its own byte of the code, so equal codes mean all four bytes
                // match.
                return (this.GetHashCode() == pd.GetHashCode());
            }
            return false;
       }
    }
}
