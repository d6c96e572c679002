/*
 * Tracks the device paths of one interface class by polling them every 100 ms on a timer thread,
 * raising an add event for each newly seen path and a remove event for each path that vanished.
 * Start polls at once and announces every current path before the timer begins. Stop disposes the
 * timer and forgets all paths, so the next Start announces everything again. The path list doubles
 * as the lock, so Start, Stop and ticks never overlap, and handlers run while it is held.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using PlugAndPlay;

namespace GarleVio.Tools
{
    public delegate void DeviceEventDelegate(string devicePath);

    /// <summary>
    /// Watches the plugged devices of one interface class by polling their list.
    /// </summary>
    public class UsbDeviceMonitor
    {
        public event DeviceEventDelegate OnDeviceAdd;
        public event DeviceEventDelegate OnDeviceRemove;

        private Guid interfaceClass;
        private List<string> present = new List<string>();
        private Timer timer = null;

        public UsbDeviceMonitor(Guid interfaceClass)
        {
            this.interfaceClass = interfaceClass;
        }

        /// <summary>
        /// Announces every device plugged in now, then watches until Stop.
        /// </summary>
        public void Start()
        {
            lock (present)
            {
                Poll(true);
                if (timer == null)
                {
                    timer = new Timer(Tick, null, 100, 100);
                }
            }
        }

        public void Stop()
        {
            lock (present)
            {
                if (timer != null)
                {
                    timer.Dispose();
                    timer = null;
                }
                present.Clear();
            }
        }

        private void Tick(object state)
        {
            lock (present)
            {
                // A tick that was already running when Stop came raises nothing.
                if (timer != null) Poll(false);
            }
        }

        private void Poll(bool announceAll)
        {
            List<string> now = DeviceInterfaces.GetPaths(interfaceClass);
            // Iterates over a copy because the loop removes entries from the list.
            foreach (string path in present.ToArray())
            {
                if (!now.Contains(path))
                {
                    present.Remove(path);
                    if (OnDeviceRemove != null) OnDeviceRemove(path);
                }
            }
            foreach (string path in now)
            {
                bool known = present.Contains(path);
                if (!known) present.Add(path);
                // With announceAll, a path that is already known is announced again but not added
                // twice.
                if ((announceAll || !known) && OnDeviceAdd != null) OnDeviceAdd(path);
            }
        }
    }
}
