// Does the host program's part: loads the plug-in, drives each registered display with a picture
// and a backlight colour, then unloads the plug-in.
// Arguments: picture, device file, r, g, b.
using System;
using System.Collections.Generic;
using System.Drawing;
using GX3;
using LcdStudio.Core.InternalPlugins;
using LcdStudio.Core.Services;
using PlugAndPlay;

class Program
{
    static void Main(string[] args)
    {
        HardwareRegistry registry = new HardwareRegistry();
        ServiceManager.AddService(typeof(IHardwareRegistry), registry);
        GX3Plugin plugin = new GX3Plugin();
        plugin.Initialize(null);

        // The GX device's interface class, as GX3.GXDriver watches it.
        DeviceInterfaces.Plug(new Guid("{2C9213E2-AC26-485c-8E26-0C3221353407}"), args[1]);
        foreach (KeyValuePair<Type, string> driver in registry.Drivers)
        {
            Console.WriteLine("Driver: " + driver.Value);
            AbstractGraphicDisplay display = (AbstractGraphicDisplay)Activator.CreateInstance(driver.Key);
            display.OpenDisplay();
            display.SetBacklight(int.Parse(args[2]), int.Parse(args[3]), int.Parse(args[4]));
            using (Bitmap picture = new Bitmap(Image.FromFile(args[0])))
            using (Bitmap frame = new Bitmap(display.Width, display.Height))
            {
                new FastBitmap.FastBitmap(frame).DrawBitmap(picture);
                display.DrawFrame(frame);
            }
            display.CloseDisplay();
        }

        plugin.Unload(null);
        Console.WriteLine("Drivers registered after unloading: " + registry.Drivers.Count);
    }
}
