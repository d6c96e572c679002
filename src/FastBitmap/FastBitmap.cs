using System;
using System.Drawing.Imaging;
using System.Drawing;

namespace FastBitmap
{
    /// <summary>
    /// Provides fast Bitmap operations through direct memory access
    /// to PixelData structures
    /// </summary>
    public class FastBitmap
    {
        
        /// <summary>
        /// Scales the source by nearest neighbour to fill this bitmap, writing destination pixels
        /// in row order. Both bitmaps stay locked for the whole copy and are unlocked at the end.
        /// </summary>
        public unsafe void DrawBitmap(System.Drawing.Bitmap source)
        {
            FastBitmap source_fb = new FastBitmap(source);
            this.LockBitmap();
            source_fb.LockBitmap();

            PixelData * pb = source_fb[0, 0];
            PixelData * pdest = (PixelData *) pBase;

            // Source pixels per destination pixel. A 480-wide source drawn into 240 gives 2.0, so
            // destination column 3 reads source column 6, at byte offset 24.
            double x_multiplier = (double)source.Width / this.Width;
            double y_multiplier = (double)source.Height / this.Height;

            

            int[] xoffset = new int[this.Width];
            long[] yoffset = new long[this.Height];

            for (int i = 0; i < this.Width;i++)
            {
                xoffset[i] = (int)(i * x_multiplier) * sizeof(PixelData);
            }

            // Row start addresses use Width × 4 as the stride, which is the row length of a 32bpp
            // image.
            for (int y = 0; y < this.Height;y++)
            {
                yoffset[y] = (long)pb + ((int)(y * y_multiplier) * source.Width * sizeof(PixelData));
            }

            for (int j = 0; j < this.Height; j++)
            {
                
                long offset = yoffset[j];
                for (int i = 0; i < this.Width; i++)
                {
                    
                    
                    PixelData * p = (PixelData*) (offset+xoffset[i]);
                    *pdest = *p;
                    
                    // The destination pointer only ever advances, so destination rows are written
                    // back to back.
                    pdest++;
                    
                }
            }

            source_fb.UnlockBitmap();
            this.UnlockBitmap();

        }
        
        /// <summary>
        /// pointer to first pixel
        /// </summary>
        unsafe private byte* pBase = null;
        unsafe private PixelData* pCurrentPixel = null;
        private Bitmap bitmap;
        /// <summary>
        /// Row stride in bytes, set by LockBitmap; the indexer depends on it.
        /// </summary>
        private int stride;


        // The BitmapData class allows us to access the width member of the class, but
        // this value may be rounded up to the next DWORD (4-byte value) if the width of
        // the bitmap is not a mulitple of 4.
        private BitmapData bitmapData = null;
        
        /// <summary>
        /// X location of current pixel
        /// </summary>
        private int xLocation = 0;
        /// <summary>
        /// Y location of current pixel
        /// </summary>
        private int yLocation = 0;

        /// <summary>
        /// Pixel dimensions are read once in the constructor and not refreshed afterwards.
        /// </summary>
        private System.Drawing.Point size;
        /// <summary>
        /// Bitmap width in pixels
        /// </summary>
        public int Width
        {
            get { return size.X; }
        }
        /// <summary>
        /// Bitmap height in pixels
        /// </summary>
        public int Height
        {
            get { return size.Y; }
        }
        /// <summary>
        /// Create a FastBitmap object
        /// </summary>
        /// <param name="bitmap"></param>
        public unsafe FastBitmap(Bitmap bitmap)
        {
            this.bitmap = bitmap;
            System.Drawing.GraphicsUnit unit = System.Drawing.GraphicsUnit.Pixel;
            System.Drawing.RectangleF bounds = bitmap.GetBounds(ref unit);
            size = new System.Drawing.Point((int)bounds.Width, (int)bounds.Height);
        }

        /// <summary>
        /// Save Bitmap
        /// </summary>
        /// <param name="filename"></param>
        public void Save(string filename)
        {
            // Always writes JPEG, whatever extension filename has.
            bitmap.Save(filename, ImageFormat.Jpeg);
        }
        /// <summary>
        /// Dispose of Bitmap
        /// </summary>
        public void Dispose()
        {
            // Disposes the Bitmap passed to the constructor, so the caller's bitmap can no longer
            // be used.
            this.bitmap.Dispose();
            
        }
        /// <summary>
        /// Bitmap Size
        /// </summary>
        public Point Size
        {
            get { return size; }
        }

        public Bitmap Bitmap
        {
            get { return bitmap; }
        }
        /// <summary>
        /// Convert to grayscale
        /// </summary>
        public unsafe void GrayScale()
        {
            this.LockBitmap();

            PixelData* p = (PixelData*) pBase;

            // Pixels are walked as one run of Width × Height, which relies on 32bpp rows being
            // four bytes per pixel with no gap.
            int len = size.X * size.Y;

            for (int i = 0; i < len; i++)
            {
                p->GrayScale();
                p++;
            }
            this.UnlockBitmap();

        }
        /// <summary>
        /// Initialize CurrentPixel
        /// </summary>
        public unsafe void InitCurrentPixel()
        {
            // Leaves the bitmap locked; GetNextPixel unlocks it on the call after the last pixel.
            this.LockBitmap();
            pCurrentPixel = (PixelData *) pBase;
            xLocation = 0;
            yLocation = 0;
        }
        /// <summary>
        /// Initialize CurrentPixel, specifying coordinates
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public unsafe void InitCurrentPixel(int x, int y)
        {

            // pBase is null whenever the bitmap is unlocked, so this rejects use before
            // LockBitmap.
            if (pBase == null)
            {
                throw new InvalidOperationException("Bitmap must be locked before calling InitCurrentPixel()");

            }
            this.pCurrentPixel = this[x, y];
            xLocation = x;
            yLocation = y;
        }

        // Conceptually similar to STL iteration

        /// <summary>
        /// Returns a pointer to the current pixel
        /// </summary>
        /// <returns></returns>
        public unsafe PixelData* GetNextPixel()
        {
            // Store pointer to return
            PixelData* p = pCurrentPixel;

            // The call after the last pixel unlocks the bitmap and returns null.
            if (yLocation == size.Y)
            {
                this.UnlockBitmap();
                return null;
            }
            
            // At the end of a row, moves to the start of the next row through the indexer instead
            // of incrementing.
            if (xLocation == (size.X -1 ))
            {
                xLocation = 0;
                yLocation++;
                // The last pixel is returned while the bitmap is still locked.
                if (yLocation == size.Y)
                {
                    return pCurrentPixel;
                }
                else
                {
                    pCurrentPixel = this[0,yLocation ];
                }
            }
            else
            {
                xLocation++;
                pCurrentPixel++;
            }
            
            
            return p;
        }
        /// <summary>
        /// Returns a pointer to the pixel at the specified coordinates
        /// </summary>
        public unsafe PixelData * this [ int x , int y ]
        {
            get
            {

                // Valid only while locked; x and y are not bounds-checked.
                return (PixelData *) (pBase + (y * stride) + (x * sizeof(PixelData)));
            }
            
        }
        internal bool locked = false;
        /// <summary>
        /// Lock bitmap data so that it may be accessed in byte and pixel level
        /// </summary>
        public unsafe void LockBitmap()
        {
            // Locks the whole image as Format32bppArgb whatever its stored format, so the
            // PixelData layout always applies. Locking again before UnlockBitmap makes LockBits
            // throw.
            System.Drawing.GraphicsUnit unit = System.Drawing.GraphicsUnit.Pixel;


            System.Drawing.RectangleF bounds = bitmap.GetBounds(ref unit);
            Rectangle rect = new Rectangle((int)bounds.X, (int)bounds.Y,
                (int)bounds.Width, (int)bounds.Height);

            // Four bytes per pixel always gives a multiple of 4, so the rounding below never
            // changes it; 240 pixels give 960 bytes.
            stride = (int)(bounds.Width) * sizeof(PixelData);
            if (stride % 4 != 0)
            {
                stride = 4 * ((stride / 4) + 1);

            }
            //Lock the bitmap's bits.  
            //Format32bppArgb means the bitmap pixels are represented by a 32-bit ARGB value.
           
            bitmapData = bitmap.LockBits(rect, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

            //Get the address of the first line.
            
            pBase = (byte *)bitmapData.Scan0.ToPointer();
            locked = true;


        }
        /// <summary>
        /// Unlock bitmap
        /// </summary>
        public unsafe void UnlockBitmap()
        {
            bitmap.UnlockBits(bitmapData);
            bitmapData = null;
            // Clearing pBase is what InitCurrentPixel(x, y) checks for.
            pBase = null;
            locked = false;
        }
    }
}
