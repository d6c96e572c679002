// Stand-in for the GX display's vendor driver. The device is not on these machines: each frame
// is written to the device path as a binary PBM picture (240x64, a lit dot shows black), and the
// other calls print one line each.
using System;
using System.IO;
using System.Text;

namespace DriverTest
{
    public class GXDriver
    {
        readonly string devicePath;
        int sessions;

        public GXDriver(string devicePath)
        {
            this.devicePath = devicePath;
        }

        public int CreateSession(string name)
        {
            Console.WriteLine("GX session {0} \"{1}\" on {2}", ++sessions, name, devicePath);
            return sessions;
        }

        public void SetBackLight(int session, int r, int g, int b)
        {
            Console.WriteLine("GX session {0} backlight {1} {2} {3}", session, r, g, b);
        }

        public void SendFrame(int session, byte[] frame)
        {
            using (FileStream file = File.Create(devicePath))
            {
                byte[] header = Encoding.ASCII.GetBytes("P4\n240 64\n");
                file.Write(header, 0, header.Length);
                file.Write(frame, 0, frame.Length);
            }
        }

        public void Close()
        {
            Console.WriteLine("GX device {0} closed", devicePath);
        }
    }
}
