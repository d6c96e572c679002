// Stand-in for the operating system's list of plugged device interfaces: the device paths
// plugged in under each interface class GUID.
using System;
using System.Collections.Generic;

namespace PlugAndPlay
{
    public static class DeviceInterfaces
    {
        static readonly Dictionary<string, Guid> plugged = new Dictionary<string, Guid>();

        public static void Plug(Guid interfaceClass, string devicePath)
        {
            lock (plugged) plugged[devicePath] = interfaceClass;
        }

        public static void Unplug(string devicePath)
        {
            lock (plugged) plugged.Remove(devicePath);
        }

        public static List<string> GetPaths(Guid interfaceClass)
        {
            List<string> paths = new List<string>();
            lock (plugged)
            {
                foreach (KeyValuePair<string, Guid> device in plugged)
                {
                    if (device.Value == interfaceClass) paths.Add(device.Key);
                }
            }
            return paths;
        }
    }
}
