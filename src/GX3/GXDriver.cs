using System;
using DriverTest;
using GarleVio.Tools;
using System.Threading;
using System.Drawing;

namespace GX3
{
    public class GXDriver : LcdStudio.Core.InternalPlugins.AbstractGraphicDisplay
    {
        /// <summary>
        /// Events from this monitor set and clear CurrentPath.
        /// </summary>
        UsbDeviceMonitor mon = new UsbDeviceMonitor(new Guid("{2C9213E2-AC26-485c-8E26-0C3221353407}"));

        private DriverTest.GXDriver BaseDriver = null;
        /// <summary>
        /// Stays -1 until OpenDisplay creates a session.
        /// </summary>
        int _SessionID = -1;

        string CurrentPath = "";
        public GXDriver()
        {
            mon.OnDeviceAdd += new DeviceEventDelegate(mon_OnDeviceAdd);
            mon.OnDeviceRemove += new DeviceEventDelegate(mon_OnDeviceRemove);
        }


       
        /// <summary>
        /// Does nothing while no device is open.
        /// </summary>
        public override void SetBacklight(int r, int g, int b)
        {
            if (BaseDriver != null)
            {
                BaseDriver.SetBackLight(_SessionID, r, g, b);
            }
        }



        

        /// <summary>
        /// Dropping the driver makes the next DrawFrame try to open the display again.
        /// </summary>
        void mon_OnDeviceRemove(string devicePath)
        {
            if (BaseDriver != null)
            {
                BaseDriver.Close();
                BaseDriver = null;
                this.CurrentPath = null;
            }
        }

        void mon_OnDeviceAdd(string devicePath)
        {
            this.CurrentPath = devicePath;
        }

        public override void OpenDisplay()
        {
            this.CurrentPath = "";
            mon.Start();

            // Gives OnDeviceAdd 250 ms to record a path; if none arrives, BaseDriver stays null
            // and nothing is opened.
            Thread.Sleep(250);

            if (this.CurrentPath != "")
            {
                BaseDriver = new DriverTest.GXDriver(this.CurrentPath);

                _SessionID = BaseDriver.CreateSession("LCD Studio");
            }
            
        }

        public override void CloseDisplay()
        {
            mon.Stop();
            if (BaseDriver != null)
            {
                BaseDriver.Close();
                BaseDriver = null;
                this.CurrentPath = "";
            }
        }
       
        /// <summary>
        /// Translates a bitmap into a usable GX frame, named for the DrawFrame method below
        /// </summary>
        private static byte[] GetFrame(Bitmap b)
        {
            //Get the width from the argument bitmap.  All graphics displays should return the entire
            //width of the LCD attached.
            int width = b.Width;

            //Get one monochrome bitmap buffer from a second class.
			byte[] pixels = Buffers.GetMonochromeBuffer(b);
			
            //Calculate the length of the outgoing byte array.
            int len = width * (b.Height / 8);

            //Prepare a new array of the rounded size.
            byte[] frame = new byte[len];

            //I cannot find a faster way to pack monochrome bit data.  Memory data is handled in MSB format.
            //The array that has been created is an 8x smaller array that is simply a packed version of the larger.
            for (int i = 0; i < pixels.Length; i++)
            {
				//Locate the current target byte
				int cell = i/8;
				//Locate target bit
				int bit = i %8;
				
	            // pixels holds one byte per pixel; any nonzero value sets the bit.
	            if (pixels[i] !=0)
				{
					// Most significant bit first: pixel 10 sets byte 1 with mask 0x20. A 240×64
					// frame packs into 1920 bytes.
					frame[cell] |= (byte)(1 << (7-bit)); 
				}
			}
            //Return byte array
            return frame;
        }
        
       /// <summary>
        /// Draws the 240x64 bitmap to the display.  DrawFrame is passed a Bitmap of the size declared below.
        /// </summary>
        /// <param name="b">240x64 Bitmap to draw.</param>
        public override void DrawFrame(Bitmap b)
        {
            // While no driver exists, every frame retries opening, blocking at least 250 ms.
            // Failures are swallowed and that frame is skipped.
            try
            {
                if (BaseDriver == null)
                    OpenDisplay();
            }
            catch
            {
            }
            
            //Check that the device is ready to talk
            if (BaseDriver != null)
            {
                //Draw the frame, calling GetFrame to translate the bitmap.
                this.BaseDriver.SendFrame(_SessionID, GetFrame(b));
            }
        }
        /// <summary>
        /// Devices height
        /// </summary>
        public override int Height
        {
            get { return 64; }
        }
        /// <summary>
        /// Devices width
        /// </summary>
        public override int Width
        {
            get { return 240; }
        }
        public override LcdStudio.Base.Fps DefaultFPS
        {
            get
            {
                return LcdStudio.Base.Fps.Fps_4;
            }
        }

        
    }
}
