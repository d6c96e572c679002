using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using GarleVio.Tools;
using GX3;
using PlugAndPlay;
using Xunit;

// These tests share the stand-in list of plugged devices and the console, so they stay in one class.
public class DisplayTests : IDisposable
{
    static readonly Guid GXClass = new Guid("{2C9213E2-AC26-485c-8E26-0C3221353407}");
    readonly string device = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".pbm");
    readonly StringWriter output = new StringWriter();
    readonly TextWriter console = Console.Out;
    readonly GXDriver driver = new GXDriver();

    public DisplayTests()
    {
        // The capture is wrapped so that writes from more than one thread do not interleave in the
        // StringWriter.
        Console.SetOut(TextWriter.Synchronized(output));
    }

    public void Dispose()
    {
        driver.CloseDisplay();
        Console.SetOut(console);
        DeviceInterfaces.Unplug(device);
        File.Delete(device);
    }

    static void WaitFor(Func<bool> condition)
    {
        // Polls up to 50 times at 50 ms, about 2.5 s, for events raised asynchronously; the final
        // assertion turns a timeout into a failure.
        for (int i = 0; i < 50 && !condition(); i++) Thread.Sleep(50);
        Assert.True(condition());
    }

    [Fact]
    public void OpenDisplayOpensThePluggedDeviceInASession()
    {
        DeviceInterfaces.Plug(GXClass, device);
        driver.OpenDisplay();
        Assert.Contains("\"LCD Studio\" on " + device, output.ToString());
    }

    [Fact]
    public void WithNoDevicePluggedNothingOpensAndFramesAreSkipped()
    {
        // A device under an unrelated interface class is not the GX class, so the driver finds no
        // device.
        DeviceInterfaces.Plug(Guid.NewGuid(), device);
        driver.OpenDisplay();
        driver.DrawFrame(new Bitmap(240, 64));
        Assert.Equal("", output.ToString());
        Assert.False(File.Exists(device));
    }

    [Fact]
    public void DrawFrameOpensTheDisplayAndWritesThePackedFrame()
    {
        DeviceInterfaces.Plug(GXClass, device);
        Bitmap frame = new Bitmap(240, 64);
        frame.SetPixel(10, 0, Color.White);
        frame.SetPixel(239, 63, Color.White);

        driver.DrawFrame(frame);

        byte[] written = File.ReadAllBytes(device);
        Assert.Equal("P4\n240 64\n", System.Text.Encoding.ASCII.GetString(written, 0, 10));
        // One bit a pixel packs a 240-pixel row into 30 bytes, and 30 × 64 rows gives 1920 bytes
        // after the 10-byte header.
        Assert.Equal(10 + 1920, written.Length);
        // Pixel (10, 0) is in byte 10 / 8 = 1 at bit 10 % 8 = 2 from the top, so 0x80 >> 2 = 0x20.
        Assert.Equal(0x20, written[10 + 1]);
        // Pixel (239, 63) is in byte 63 × 30 + 239 / 8 = 1919 at bit 7, giving 0x01.
        Assert.Equal(0x01, written[10 + 1919]);
        Assert.Equal(2, written.Skip(10).Count(b => b != 0));
    }

    [Fact]
    public void BacklightReachesOnlyAnOpenDevice()
    {
        driver.SetBacklight(1, 2, 3);
        Assert.Equal("", output.ToString());

        DeviceInterfaces.Plug(GXClass, device);
        driver.OpenDisplay();
        driver.SetBacklight(255, 128, 0);
        Assert.Contains("backlight 255 128 0", output.ToString());
    }

    [Fact]
    public void UnpluggingClosesAndTheNextFrameAfterReplugReopens()
    {
        Bitmap frame = new Bitmap(240, 64);
        DeviceInterfaces.Plug(GXClass, device);
        driver.OpenDisplay();

        DeviceInterfaces.Unplug(device);
        WaitFor(() => output.ToString().Contains(device + " closed"));
        driver.DrawFrame(frame);
        Assert.False(File.Exists(device));

        DeviceInterfaces.Plug(GXClass, device);
        driver.DrawFrame(frame);
        Assert.True(File.Exists(device));
        // Two sessions named "LCD Studio" show that the frame after replugging opened the device
        // again.
        Assert.Equal(2, Regex.Matches(output.ToString(), "LCD Studio").Count);
    }

    [Fact]
    public void CloseDisplayClosesTheDevice()
    {
        DeviceInterfaces.Plug(GXClass, device);
        driver.OpenDisplay();
        driver.CloseDisplay();
        driver.SetBacklight(1, 2, 3);
        // The backlight call after closing prints nothing, so the closed line stays last.
        Assert.EndsWith(device + " closed" + Environment.NewLine, output.ToString());
    }

    [Fact]
    public void MonitorAnnouncesPresentDevicesThenChangesUntilStopped()
    {
        List<string> events = new List<string>();
        UsbDeviceMonitor monitor = new UsbDeviceMonitor(GXClass);
        monitor.OnDeviceAdd += path => { lock (events) events.Add("+" + path); };
        monitor.OnDeviceRemove += path => { lock (events) events.Add("-" + path); };
        Func<string, bool> seen = e => { lock (events) return events.Contains(e); };
        DeviceInterfaces.Plug(GXClass, device);
        DeviceInterfaces.Plug(Guid.NewGuid(), device + ".other");

        monitor.Start();
        // The second Start announces the already-plugged device again, which is why "+device" is
        // expected twice.
        monitor.Start();
        DeviceInterfaces.Plug(GXClass, device + ".b");
        WaitFor(() => seen("+" + device + ".b"));
        DeviceInterfaces.Unplug(device);
        WaitFor(() => seen("-" + device));
        monitor.Stop();
        DeviceInterfaces.Unplug(device + ".b");
        DeviceInterfaces.Unplug(device + ".other");
        // The pause gives any event after Stop time to arrive; the final list shows that none did.
        Thread.Sleep(300);

        Assert.Equal(new[] { "+" + device, "+" + device, "+" + device + ".b", "-" + device }, events);
    }
}
